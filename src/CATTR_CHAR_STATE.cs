/// <summary>
/// Lists character attributes with implicit values counting up from zero, grouped into level,
/// health, gauges, currencies, upgrade levels, combat stats, charges and NPC scales.
/// </summary>
internal enum CHAR_ATTR
{
    eLv,
    eSkinType,
    eCharType,
    eExp,

    // 체력
    eHP,
    eMaxHP,
    
    //게이지
    eChangeGauge,//변신가능상태
    eSkillGauge,
    eRobotSkillGauge,
    
    eSilver,
    eGold,
    eMoney,
    eFriend,
    
    eAtkLv,
    ePenetrateLv,
    eArmorLv,
    eMaxHPLv,
    
    eAtk,
    eAtkRate,
    eAttackSpeed,
    eAttackRange,
    eMoveSpeed,
    
    eDef,
    ePenetrate,
    ePenetrateRate,
    eArmor,
    eArmorRate,
    eMaxHPRate,
    
    eChangeCharge,//변신가능횟수
    eSkillCharge,
    eRobotSkillCharge,
    
    eNPCID,
    eNPCSizeScale,
    eNPCMoveScale,
    eNPCAttackRangeScale,
  
    /// <summary>
    /// Comes after the last attribute, so its value equals the attribute count.
    /// </summary>
    eAttrEnd,
}

internal enum CHAR_TYPE
{
    ePC,
    eFriend,
    eMonster,
    eSceneObj,
}
