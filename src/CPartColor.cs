/*
 * Holds one part color's ID, money type, cost, change and lock flags and icon name; Reset restores
 * every field to its default.
 */
using UnityEngine;

public class CPartColor
{
	public int m_iColorID = 0;
	public int m_iMoneyType = 0;
	public int m_iCost = 0;
	public bool m_bChange = false;
	public bool m_bLock = false;
	public string m_sIcon = string.Empty;
	
	public void Reset()
	{
		m_iColorID = 0;
		m_iMoneyType = 0;
		m_iCost = 0;
		m_bChange = false;
		m_bLock = false;
		m_sIcon = string.Empty;
	}	
}
