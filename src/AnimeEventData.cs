/*
 * Plain data holders that record animation events: one entry per event, with its time, int and
 * string parameters and its function name, and one record grouping the entries of a clip.
 */
using UnityEngine;
using System.Collections.Generic;


// 紀錄動畫撥放時的事件資料
class AnimeEventData
{
	public float  m_fTime;
	public int    m_iIntParam;
    public string m_sStringParam;
    public string m_sFunctionName;
	public AnimeEventData(string strFunction, float time, int intParam, string strParam)
	{
		m_fTime = time;
		m_iIntParam = intParam;
		m_sStringParam = strParam;
		m_sFunctionName = strFunction;
	}
	/// <summary>
	/// All four fields must match exactly, and the time is compared as a raw float with no
	/// tolerance.
	/// </summary>
	public bool CheckEqual(AnimationEvent evt)
	{
		if(m_fTime != evt.time)
			return false;
		if(m_iIntParam != evt.intParameter)
			return false;
		if(m_sStringParam != evt.stringParameter)
			return false;
		if(m_sFunctionName != evt.functionName)
			return false;
		return true;
	}
}
/// <summary>
/// 紀錄一整個動畫中的事件資料
/// </summary>
class AnimeEventRecord
{
	public AnimationClip		  m_pClip;
	public List<AnimeEventData>   m_vEventData = new List<AnimeEventData>();
}
