using UnityEngine;
using System;

/// <summary>
/// One web request queued in K1.DBCommon: the WWW, the callback that gets the DBResultSet, and
/// custom strings handed on to it. fTimepassed counts from when the request was made; Dispose drops
/// the WWW, after which the callback gets an empty result.
/// </summary>
public class DBRequest
{
	public WWW					www				= null;
	public Action<DBResultSet>	fnCallBack		= null;
	public string[]				sCustomInfos	= null;

	private float				m_fStartTime	= Time.realtimeSinceStartup;

	public float fTimepassed
	{
		get { return Time.realtimeSinceStartup - m_fStartTime; }
	}

	public void Dispose()
	{
		if(www != null)
		{
			www.Dispose();
			www = null;
		}
	}
}
