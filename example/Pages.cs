// The start's store, friend, option and achievement pages (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	static void ShopScene()
	{
		Obj("ScrollPoint", typeof(ScrollPoints));
		Obj("ScrollPointMarket", typeof(ScrollPoints));
		Obj("TypeScrollMenu", typeof(CUIScrollMenu));
		Obj("ShopScrollMenu", typeof(CUIScrollMenu));
		Obj("ShopScrollMenuMarket", typeof(CUIScrollMenu));
		Obj("ShowcaseBoard", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBoardMarket", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBuyItem", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBuyItemMarket", typeof(StoreShowcaseBoard));
		Obj("AchievementPushToast", typeof(AchievementPushToast));
		Inspector(PageWithViewers(typeof(StorePage)).AddComponent<StoreShowcase>());
	}

	static void FriendScene(Type page)
	{
		Obj("ScrollPoint", typeof(ScrollPoints));
		Obj("FriendScrollMenu", typeof(CUIScrollMenu));
		Obj("TypeScrollMenu", typeof(CUIScrollMenu));
		PageWithViewers(page);
	}

	// OptionUI scales the "Background" and "Gear" GUITextures and tells its scroll menus apart by name.
	static void OptionScene()
	{
		Obj("Background", typeof(GUITexture));
		Obj("Gear", typeof(GUITexture));
		GameObject go = Obj("TheMain");
		ScrollMenu(go, "Options");
		ScrollMenu(go, "About");
		Inspector(go.AddComponent<OptionUI>());
	}

	static void AchievementScene()
	{
		Obj("Background", typeof(GUITexture));
		Obj("Gear", typeof(GUITexture));
		Obj("LeftScrollMenu", typeof(CUIScrollMenu));
		Obj("AchievementPushToast", typeof(AchievementPushToast));
		// AchievementView uses the scroll points, tool bar and info panel on its own object.
		Page(typeof(ScrollPoints), typeof(KUIToolBar), typeof(UIAchevementInfo), typeof(AchievementView));
	}

	// The base models the store and friend pages show the player on (art that isn't here), once the tables
	// are loaded.
	static void ShopModelPrefabs()
	{
		foreach (string sBase in new string[] { "human_base_shop", "robot_base_shop" })
			EngineHost.Prefab("PC/Base/" + sBase).AddComponent<CCharacterAttr>();
	}
}
