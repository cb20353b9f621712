/*
 * Shared enums for items, currencies, weapons, rewards, the store screens, tips and GUI draw
 * depth, plus a struct that holds the mesh data for one item part.
 */
using UnityEngine;
using GLib;
using System.Collections.Generic;

internal enum FightingSceneType
{
	eNormal,
	eArena,
	eTutorial,
}

internal enum ItemType
{
	eHumanWeapon = 1,
	eHumanEquip,
	eRobotWeapon,
	eRobotEquip,
	eItem,
	eBank,
	eStageShop,
	/// <summary>
	/// eReliveItemID leaves the 1 to 7 sequence for one fixed large value.
	/// </summary>
	eReliveItemID = 500030005,
}

internal enum ItemState
{
	eEquip = 1,
	eOwn,
	eOnSale,
	eOnTimeLimit,
	eNew,
	eEvent,
	/// <summary>
	/// ePotionLimit jumps to 21. The members before it run from 1 to 6.
	/// </summary>
	ePotionLimit = 21,
}

internal enum ItemUseType
{
	eHealth,
	eSkillGauge,
	eChangeGauge,
	eStrong,
	ePresent,
	eCount
}

internal enum MONEY
{
	eSilver,
	eGold,
	eMoney,
	eFriend,
	eMoneyEnd
};

internal enum MoneyType
{
	eNotForSale,
	eSilver,
	eGold,
	eDiamond,
	eRewardPoint,
	eDollar,
	eCount,
	/// <summary>
	/// eSilver_Level (11) lies past eCount (6), so eCount does not include it.
	/// </summary>
	eSilver_Level = 11,
}

internal enum PlayerWeaponType
{
	// Human
	skean = 1,
	/// <summary>
	/// The human group runs from 1 to 5 and the robot group from 6 to 8.
	/// </summary>
	hammer,
	bow,
	sword,
	knife,

	// Robot
	gun,
	knife2,
	DPC,
};

internal enum RewardType
{
	eSilver = 1,
	eFriend,
	eDiamond,
	/// <summary>
	/// eItemSuit jumps to 8, so eItem becomes 9.
	/// </summary>
	eItemSuit = 8,
	eItem,
};

internal enum SEXType
{
	eMale,
	eFemale,
};

/// <summary>
/// Holds an item ID and sex with the CombineInstance, Material and bone-name lists for that part.
/// Because this is a struct, a copy shares the same list references.
/// </summary>
internal struct SPart
{
	public int							m_iItemID;
	public int							m_iSex;
	public List<CombineInstance>		m_vCombineInstances;
	public List<Material>				m_vMaterials;
	public List<string>					m_vBones;
};

internal enum STORE_BAGINDEX
{
	eShop,
	eOwned,
	eColorChange,
}

/// <summary>
/// These start at 0, unlike the matching first six ItemType members, which start at 1.
/// </summary>
internal enum STORE_CATEGORY
{
	eHumanWeapon,
	eHumanEquip,
	eRobotWeapon,
	eRobotEquip,
	eItem,
	eBank,
}

internal enum STORE_ITEM_STATE
{
	eNone,
	eEquipped,
	eOwned,
	eSale,
	eLimitedTime,
	eNew,
	eEvent
}

internal enum STORE_SEARCH_TYPE
{
	eAll,
	eUnlocked,
	eOwned,
	eEquipped,
	eHumanWeapon,
	eHumanEquip,
	eRobotWeapon,
	eRobotEquip,
	eItem,
	eBank
}

internal enum TipStep
{
	eNone,
	eFadeIn,
	eWait,
	eFadeOut
};

/// <summary>
/// _Toppest is int.MinValue and each member adds one to it, so _Lowest is int.MinValue + 15.
/// </summary>
internal enum GUIDepth
{
	_Toppest = int.MinValue,

	// 다른 씬 or UI로 이동하는 Depth
	MProfile = _Toppest + 1,
	LetterBox = _Toppest + 2,
	CUISystemMsg = _Toppest + 3,
	CUICheckDialog = _Toppest + 4,
	CUIPrompt = _Toppest + 5,
	CUIMoreGameDialog = _Toppest + 6,

	CUILogin = _Toppest + 7,
	CUILoginRewardScrollMenu = _Toppest + 8,
	CUILoginReward = _Toppest + 9,
	CUISuggest = _Toppest + 10,

	// 전투 Depth
	FightingPlayerHUD = _Toppest + 11, // 캐릭터 위에 붙어있는 UI는 최상단에 위치한다.
	FightingShop = _Toppest + 12,
	FightingWaveClear = _Toppest + 13,
	FightingHUD = _Toppest + 14,

	_Lowest = _Toppest + 15,
}
