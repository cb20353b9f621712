using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item row; fields are read in fixed column order, so the table columns must match this
/// sequence.
/// </summary>
public class ItemTableEntry : GUtTableEntry
{
    public int m_iID = 0;                    //아이템 ID 

    public int m_iNameID = 0;                //Name
    public string m_sIcon;                   //Icon

    public int m_iType = 0;                  //type 1=Weapon 2=human 3=Weapon + Support Item, 4 = robot, 5 = part
    public int m_iPartID = 0;                //Parts

    public string m_sModelName;             //Model Name
    public string m_sMaterial;             //material
    public string m_sFemaleModelName;             //Female Model Name
    public string m_sFemaleMaterial;             //Female material

    public int m_iSet = 0;                                  //1=PartSet_1, 2=PartSet_2, 3=PartSet_3, 4=PartSet_4, 5=PartSet_5, 6=PartSet_6, 7=PartSet_7
    public int m_iMaxHP = 0;                                //Max HP Plus Value
    public int m_iMaxHPPercent = 0;                         //Max HP Plus percent(0.1Persent=10)
    public int m_iAtk = 0;                                  //Attack Plus Value
    public int m_iDef = 0;                                  //Defence Plus Value (No Control)
    public int m_iPenetrate = 0;                            //Penetrate Plus Value
    public int m_iArmor = 0;                                //Armor Plus Value
    public int m_iMoveSpeed = 0;                            //Move Speed Plus Value
    public int m_iAtkSpeed = 0;                             //Attack Speed Plus Value
    public int m_iChangeCharge = 0;                         //Change Gauge Plus %(0.1Persent=10)
    public int m_iSkillCharge = 0;                          //Skill Gauge Plus %(0.1Persent=10)

    public int m_iMusoSkillID = 0;                          //Third skillId 미사용
    public int m_iSkillAID = 0;                             //1수 swingready시전
    public int m_iSkillBID = 0;                             //2수 swingatk시전
    public int m_iSkillCID = 0;                             //3수 swingready_2시전
    public int m_iInfluenceID = 0;                          //Skill Gauge 사용시 능력치 변화 버프 ID

    public string m_sSFX1;                   //No Longer Use, 로봇 발사이펙트, 사용중지
    public string m_sSFX2;                   //로봇 발사이펙트, 사용중지
    public string m_sSFX3;                   //No Longer Use, 로봇 발사이펙트, 사용중지
    public string m_sSFX4;                   //이미션
    public string m_sSFX5;                   //액션게임 획득
    public string m_sSFX6;                   //액션게임 획득
    public string m_sShopSFX;                //상점 획득음


    /// <summary>
    /// j walks the columns in declaration order; inserting a field means shifting every later
    /// column.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;

        m_iNameID = int.Parse(sRow[j]); j++;
        m_sIcon = sRow[j]; j++;

        m_iType = int.Parse(sRow[j]); j++;
        m_iPartID = int.Parse(sRow[j]);         j++;

        m_sModelName = sRow[j].Replace("\"", string.Empty); j++;
        m_sMaterial = sRow[j].Replace("\"", string.Empty); j++;
        m_sFemaleModelName = sRow[j].Replace("\"", string.Empty); j++;
        m_sFemaleMaterial = sRow[j].Replace("\"", string.Empty); j++;

        m_iSet = int.Parse(sRow[j]); j++;
        m_iMaxHP = int.Parse(sRow[j]); j++;
        m_iMaxHPPercent = int.Parse(sRow[j]);   j++;
        m_iAtk = int.Parse(sRow[j]);            j++;
        m_iDef = int.Parse(sRow[j]);            j++;
        m_iPenetrate = int.Parse(sRow[j]);      j++;
        m_iArmor = int.Parse(sRow[j]);          j++;
        m_iMoveSpeed = int.Parse(sRow[j]); j++;
        m_iAtkSpeed = int.Parse(sRow[j]); j++;
        m_iChangeCharge = int.Parse(sRow[j]); j++;
        m_iSkillCharge = int.Parse(sRow[j]); j++;

        m_iMusoSkillID = int.Parse(sRow[j]); j++;
        m_iSkillAID = int.Parse(sRow[j]); j++;
        m_iSkillBID = int.Parse(sRow[j]); j++;
        m_iSkillCID = int.Parse(sRow[j]); j++;

        m_iInfluenceID = int.Parse(sRow[j]); j++;

        m_sSFX1 = sRow[j].Replace("\"", string.Empty); j++;
        m_sSFX2 = sRow[j].Replace("\"", string.Empty); j++;
        m_sSFX3 = sRow[j].Replace("\"", string.Empty); j++;
        m_sSFX4 = sRow[j].Replace("\"", string.Empty); j++;
        m_sSFX5 = sRow[j].Replace("\"", string.Empty); j++;
        m_sSFX6 = sRow[j].Replace("\"", string.Empty); j++;
        m_sShopSFX = sRow[j].Replace("\"", string.Empty); j++;
    }

    /// <summary>
    /// For human items when iSex is 1, a "pc1" icon prefix is swapped for "pc2", e.g. "pc1_hat"
    /// becomes "pc2_hat".
    /// </summary>
    public string GetIcon(int iSex)
    {
        if (m_iType == (int)ItemType.eHumanEquip)
        {
            if (iSex == 1)
            {
                // Substring(0, 3) throws if the icon name has fewer than three characters.
                if (m_sIcon.Substring(0, 3) == "pc1")
                {
                    return "pc2" + m_sIcon.Substring(3, m_sIcon.Length - 3);
                }
            }
        }

        return m_sIcon;
    }
}

public class CItemTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, ItemTableEntry> m_mapEntry = new Dictionary<int, ItemTableEntry>();

    public CItemTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
        {
            return null;
        }

        ItemTableEntry pEntry = new ItemTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    //per gender
    public string GetItemIcon(int iItemID)
    {
        return GetItemIcon(iItemID, MPlayerPrefab.GetInt("PC_Gender", 0));
    }

    public string GetItemIcon(int iItemID, int iSex)
    {
        if (m_mapEntry.ContainsKey(iItemID) == true)
        {
            return m_mapEntry[iItemID].GetIcon(iSex);
        }

        // Unknown ids give an empty string rather than null.
        return string.Empty;
    }


    /// <summary>
    /// Present boxes reuse the skill A column as their drop id; any other item gives 0.
    /// </summary>
    public int GetPresentDropID(int iItemID)
    {
        if (m_mapEntry.ContainsKey(iItemID) == true)
        {
            if (m_mapEntry[iItemID].m_iType == (int)ItemType.eItem)    // present
            {
                if (m_mapEntry[iItemID].m_iPartID == (int)ItemUseType.ePresent)   //box
                {
                    return m_mapEntry[iItemID].m_iSkillAID;  // drop id is here
                }
            }
        }

        return 0;
    }
}
