// The start's NGUI main menu scene (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The NGUI main menu: K2UIMain on the UI root picks the tablet layout (1024x768) and shows the gender
	// select (which hides the lobby viewers; "nclick GenderSelect SelectMale" or SelectFemale chooses) or,
	// with a gender saved, the lobby; the page manager finds or makes "MainPlayer" itself. "PlayerStatic"
	// (found by the login reward) shows the player's money; the main menu's items are its buttons
	// ("nclick MainMenu OnClick Shop").
	static void NGUIMainScene()
	{
		Obj("UILocalizer", typeof(K2UIControlLocalization), typeof(NGUIControlLocalizer));
		GameObject root = Obj("UI Root", typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2UIMain));
		GameObject viewersObj = Obj("PCViewers", root, typeof(K2UIPCViewers));
		K2UIPCViewers viewers = viewersObj.GetComponent<K2UIPCViewers>();
		viewers.HumanModel = Obj("HumanModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		viewers.RobotModel = Obj("RobotModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		iOSUIK2MainPageUIManager manager = Obj("iPadMainManager", root, typeof(iOSUIK2MainPageUIManager)).GetComponent<iOSUIK2MainPageUIManager>();
		GameObject genderObj = Obj("GenderSelect", root, typeof(K2UIGenderSelectManager));
		K2UIGenderSelectManager gender = genderObj.GetComponent<K2UIGenderSelectManager>();
		gender.GenderSelect = Obj("Genders", genderObj, typeof(K2UIGenderSelect)).GetComponent<K2UIGenderSelect>();
		GameObject statics = Obj("PlayerStatic", root, typeof(iOSUIPlayerStatic));
		iOSUIPlayerStatic stats = statics.GetComponent<iOSUIPlayerStatic>();
		stats.CoinLabel = Obj("CoinLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.DiamondLabel = Obj("DiamondLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.LevelLabel = Obj("LevelLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.FameLabel = Obj("FameLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		GameObject menuObj = Obj("MainMenu", root, typeof(iOSUIMainMenu));
		iOSUIMainMenu menu = menuObj.GetComponent<iOSUIMainMenu>();
		menu.Menu = menuObj.GetComponent<NGUIMenuBase>();
		menu.Menu.Items = new GameObject[5];
		string[] items = { "Play", "Shop", "Friend", "Achievement", "Option" };     // in the order of the item ids
		for (int i = 0; i < items.Length; i++)
			menu.Menu.Items[i] = Label(items[i], menuObj).gameObject;

		// Inspector references between the page's parts.
		K2UIMain main = root.GetComponent<K2UIMain>();
		main.attachedRoot = root.GetComponent<UIRoot>();
		main.iPadMainManager = manager;
		main.GenderSelectManager = gender;
		main.PCViewers = viewers;
		gender.PCViewers = viewers;
		manager.PCViewers = viewers;
		manager.PlayerStatic = stats;
		manager.MainMenu = menu;
		menu.K2MainUIManager = manager;
	}
}
