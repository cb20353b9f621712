/*
 * Plain data record for one store showcase slot, holding only public fields: display name, icon as
 * a path string plus an optional loaded texture, store and item identifiers, price and level-limit
 * text, visibility, and lists of attribute strings and flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class CShowcaseEntry 
{
	public int m_iType = 1;
    public string m_sName;
	public string m_sIcon;
	public Texture2D m_tIcon = null;
	
	public int m_iStoreID;
	public int m_iItemID;
	public int m_iPart;
	public int m_iState;
    public int m_iMoneyType;
	
    //for complicate
    public bool m_bOwner;
	public bool m_bLocked;
	public string m_sItemNumber = string.Empty;
	public string m_sItemCount;
    public string m_sLvLimit;
	
	public string m_sCost;
	public string m_sNewPrice = string.Empty;
	
	public string m_sTip;
	
	public bool m_bVisible;
	
    //new attributes system
	public List<string> m_vBaseParams = new List<string>();
    public List<string> m_vParams = new List<string>();
    public List<string> m_vCompare = new List<string>();
    public List<bool> m_vPlus = new List<bool>();
    public List<bool> m_vEqual = new List<bool>();
};
