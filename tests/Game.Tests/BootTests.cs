using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void EveryTableLoadsFromResources()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		Assert.NotEmpty(CommonData.m_pMiscTable.m_mapEntry);
		Assert.NotEmpty(CommonData.m_pUIContentTable.m_mapEntry);
	}
}
