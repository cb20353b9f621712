/*
 * Shows this sprite only when its chosen condition holds: for Store, some store item contains a
 * level; for Achievement, some achievement is not yet received.
 */
using UnityEngine;

public class K2AttentionMarker : NGUIControlSprite
{
	public K2AttentionMarker.Condition CheckCondition;

	public enum Condition
	{
		undefine = -1,
		Store,
		Achievement
	}

	protected override void OnControlStart()
	{
		base.OnControlStart();
		if (this.CheckCondition == K2AttentionMarker.Condition.undefine)
		{
			return;
		}
		// This loop spins on the calling thread until CommonData is ready; nothing inside it
		// yields.
		while (!CommonData.ReadyToUse)
		{
		}
		// The sprite is hidden first, so only a met condition shows it again.
		base.EnableSprite = false;
		if (this.CheckCondition == K2AttentionMarker.Condition.Store)
		{
			if (CommonData.m_pStoreTable.IsAnyItemContainLevel())
			{
				base.EnableSprite = true;
			}
		}
		else if (this.CheckCondition == K2AttentionMarker.Condition.Achievement && CommonData.m_pAchievementTable.IsAnyAchievementNotReceived())
		{
			base.EnableSprite = true;
		}
	}
}
