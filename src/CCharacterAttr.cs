/*
 * Holds a character's attributes as one int array indexed by CHAR_ATTR and exposes typed views of
 * it. Rates and scales are stored in ten-thousandths and converted on read, so a stored AtkRate of
 * 2500 reads as 0.25. The two speeds add 1, so a stored MoveSpeed of 2000 reads as 1.2 and 0 reads
 * as 1. The character kind comes from comparing the CharType slot with CHAR_TYPE.
 */
using UnityEngine;

public class CCharacterAttr : MonoBehaviour
{
    /// <summary>
    /// Must match the length of m_AttrString and the range of CHAR_ATTR.
    /// </summary>
    private const int ATTR_MAX = 35;

    /// <summary>
    /// Static, so all instances share these names.
    /// </summary>
    public static string[] m_AttrString =
    {
        "Lv",
        "SkinType",
        "CharType",
        "Exp",
        "HP",
        "MaxHP",
        "ChangeGauge",
        "SkillGauge",
        "RobotSkillGauge",
        "Silver",
        "Gold",
        "Money",
        "Friend",
        "AtkLv",
        "PenetrateLv",
        "ArmorLv",
        "MaxHPLv",
        "Atk",
        "AtkRate",
        "AttackSpeed",
        "AttackRange",
        "MoveSpeed",
        "Def",
        "Penetrate",
        "PenetrateRate",
        "Armor",
        "ArmorRate",
        "MaxHPRate",
        "ChangeCharge",
        "SkillCharge",
        "RobotSkillCharge",
        "NPCID",
        "NPCSizeScale",
        "NPCMoveScale",
        "NPCAttackRangeScale",
    };

    /// <summary>
    /// Starts as 35 zeros, so each attribute reads as 0 until set.
    /// </summary>
    private int[] m_Attr = new int[ATTR_MAX];

    public int[] Attr
    {
        get { return m_Attr; }
        // Replaces the whole array; the typed properties below index it without a range check, so
        // an array shorter than a property's index makes that property throw.
        set { m_Attr = value; }
    }

    /// <summary>
    /// 設定屬性
    /// </summary>
    public void SetAttr(int iIndex, int iValue)
    {
        // Indexes outside 0 to ATTR_MAX - 1 are ignored.
        if (iIndex >= 0 && iIndex < ATTR_MAX)
            m_Attr[iIndex] = iValue;
    }

    /// <summary>
    /// 增加屬性
    /// </summary>
    public void AddAttr(int iIndex, int iValue)
    {
        // Same range rule as SetAttr; the sum is not clamped.
        if (iIndex >= 0 && iIndex < ATTR_MAX)
            m_Attr[iIndex] += iValue;
    }

    /// <summary>
    /// 取得屬性
    /// </summary>
    public int GetAttr(int iIndex)
    {
        if (iIndex >= 0 && iIndex < ATTR_MAX)
            return m_Attr[iIndex];

        // Out-of-range reads give 0 instead of throwing.
        return 0;
    }

    /// <summary>
    /// 是否為玩家
    /// </summary>
    public bool IsPC
    {
        get { return Attr[(int)CHAR_ATTR.eCharType] == (int)CHAR_TYPE.ePC; }
    }

    /// <summary>
    /// 是否為隊友
    /// </summary>
    public bool IsFriend
    {
        get { return Attr[(int)CHAR_ATTR.eCharType] == (int)CHAR_TYPE.eFriend; }
    }

    /// <summary>
    /// 是否為怪物
    /// </summary>
    public bool IsMonster
    {
        get { return Attr[(int)CHAR_ATTR.eCharType] == (int)CHAR_TYPE.eMonster; }
    }

    /// <summary>
    /// 是否為場景物件
    /// </summary>
    public bool IsSceneObj
    {
        get { return Attr[(int)CHAR_ATTR.eCharType] == (int)CHAR_TYPE.eSceneObj; }
    }

    /// <summary>
    /// 目前HP
    /// </summary>
    public int HP
    {
        get { return Attr[(int)CHAR_ATTR.eHP]; }
    }

    /// <summary>
    /// 最大HP
    /// </summary>
    public int MaxHP
    {
        get { return Attr[(int)CHAR_ATTR.eMaxHP]; }
    }

    /// <summary>
    /// 攻擊力
    /// </summary>
    public int Atk
    {
        get { return Attr[(int)CHAR_ATTR.eAtk]; }
    }

    /// <summary>
    /// 攻擊增傷(%)
    /// </summary>
    public float AtkRate
    {
        get { return Attr[(int)CHAR_ATTR.eAtkRate] * 0.0001f; }
    }

    /// <summary>
    /// 減傷(%)
    /// </summary>
    public float Def
    {
        get { return Attr[(int)CHAR_ATTR.eDef] * 0.0001f; }
    }

    /// <summary>
    /// 穿透
    /// </summary>
    public int Penetrate
    {
        get { return Attr[(int)CHAR_ATTR.ePenetrate]; }
    }

    /// <summary>
    /// 穿透加傷(%)
    /// </summary>
    public float PenetrateRate
    {
        get { return Attr[(int)CHAR_ATTR.ePenetrateRate] * 0.0001f; }
    }

    /// <summary>
    /// 護盾
    /// </summary>
    public int Armor
    {
        get { return Attr[(int)CHAR_ATTR.eArmor]; }
    }

    /// <summary>
    /// 移動速度
    /// </summary>
    public float MoveSpeed
    {
        // One plus the stored ten-thousandths, e.g. -3000 gives 0.7.
        get { return Attr[(int)CHAR_ATTR.eMoveSpeed] * 0.0001f + 1.0f; }
    }

    /// <summary>
    /// 攻擊速度
    /// </summary>
    public float AttackSpeed
    {
        get { return Attr[(int)CHAR_ATTR.eAttackSpeed] * 0.0001f + 1.0f; }
    }

    /// <summary>
    /// 怪物ID
    /// </summary>
    public int MonsterID
    {
        get { return Attr[(int)CHAR_ATTR.eNPCID]; }
    }
    /// <summary>
    /// 怪物體型
    /// </summary>
    public float MonsterSizeScale
    {
        // Unlike the speeds, the scales get no +1: a stored 10000 reads as 1.0, and 0 reads as 0.
        get { return Attr[(int)CHAR_ATTR.eNPCSizeScale] * 0.0001f; }
    }

    /// <summary>
    /// 怪物移動速度
    /// </summary>
    public float MonsterMoveScale
    {
        get { return Attr[(int)CHAR_ATTR.eNPCMoveScale] * 0.0001f; }
    }

    /// <summary>
    /// 怪物攻擊範圍
    /// </summary>
    public float MonsterAttackRangeScale
    {
        get { return Attr[(int)CHAR_ATTR.eNPCAttackRangeScale] * 0.0001f; }
    }
}
