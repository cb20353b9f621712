/*
 * A static facade the game calls for account actions and web-service requests. Login tries
 * CAccount.AutoLogin first, and only then shows the login UI or fails the callback. Player-data
 * uploads are gated by IsPlayerDataDirty, which CAccount sets after login and which is cleared
 * after each upload attempt. LoginReward and Contact calls go out only while logged in; otherwise
 * a non-null callback gets an empty result at once. The remaining calls pass positional string
 * arrays to CWebService.DBRequest.
 */
using System;
using System.Collections.Generic;
using App;

public class CWebAPI
{
    #region ==========Static Property==========
    /// <summary>
    /// Set true by CAccount on login. UpdatePlayerData(CMainPlayer) clears it right after handing
    /// the data to the upload step.
    /// </summary>
    static public bool IsPlayerDataDirty = true;
    static private string characterID { get { return CAccount.characterID; } }
    #endregion

    #region ==========Static Function - Login / Logout==========

    static public void Login() { Login(true, null); }
    static public void Login(Action<bool> fnLoginResult) { Login(true, fnLoginResult); }
    /// <summary>
    /// If auto-login cannot start and the UI is not allowed, the callback gets false at once. If
    /// the UI is shown, the callback is not called here.
    /// </summary>
    static public void Login(bool bAllowLoginUI, Action<bool> fnLoginResult)
    {
        if (!CAccount.AutoLogin(fnLoginResult))  // Try Auto Login First
        {
            if (bAllowLoginUI) // Pop Login UI
            {
                CLoginPageUIController.popLoginMain();
            }
            else if (fnLoginResult != null) // Direct Fail
            {
                fnLoginResult(false);
            }
        }
    }

    /// <summary>
    /// The outcome arrives only through CAccount's events.
    /// </summary>
    static public void Login(string acct, string pw)
    {
        CAccount.Authenticate(acct, pw);
    }

    static public void CheckLogin()
    {
        CUICheckDialog.Popup(
            CommonData.UIContent(170033), // Please login first.
            null, 
            CommonData.UIContent(170034), // cancel
            CommonData.UIContent(170035), // OK
            (result) => // Check wheter go login now?
            {
                if (result)
                {
                    MPlayerPrefab.SetString("NextLoadingPage", "LoginPage");
                    CommonData.LoadScene("LoadingPage");
                }
            });
        CUICheckDialog.SetButtonPosType(1);
    }

    static public void Register(string acct, string nick, string pw, string pw2, string email)
    {
        CAccount.Register(acct, nick, pw, pw2, email);
    }

    /// <summary>
    /// Clearing autoLogin first makes CAccount.Logout also erase the stored account and password.
    /// </summary>
    static public void Logout()
    {
        CAccount.autoLogin = false;
        CAccount.Logout();
    }
    #endregion

    #region ==========Static Function - UpdatePlayerData==========

    // For Battle Reporting
    static public void UpdatePlayerData(CMainPlayer player)
    {
        // Does nothing unless logged in, data is dirty and a player is given.
        if (CAccount.isLoggedIn && 
            IsPlayerDataDirty && 
            player != null)
        {
            // Five color entries cover equip slots 8 to 12, so i = 0 reads slot 8. Each entry is
            // {R, G, B} from MPlayerPrefab, with -1 for a missing value, and stays null if the
            // slot index is beyond m_iEquipID.
            var equipColors = new int[5][];
            for (var i = 0; i < equipColors.Length; i++)
            {
                var equipIdx = 8 + i;
                if (equipIdx < player.m_iEquipID.Length)
                {
                    equipColors[i] = new int[] { 
                        MPlayerPrefab.GetInt("EquipColorR" + player.m_iEquipID[equipIdx], -1),
                        MPlayerPrefab.GetInt("EquipColorG" + player.m_iEquipID[equipIdx], -1),
                        MPlayerPrefab.GetInt("EquipColorB" + player.m_iEquipID[equipIdx], -1),
                    };
                }
            }

            UpdatePlayerData(player.LV, player.SEX, player.m_iEquipID, equipColors, null);
            IsPlayerDataDirty = false;
        }
    }

    // For Lantern Page
    static public void UpdatePlayerData()
    {
        // Builds a temporary CMainPlayer from saved data, sends it through the overload above and
        // destroys the object. It needs CommonData.ReadyToUse.
        if (CAccount.isLoggedIn && IsPlayerDataDirty && CommonData.ReadyToUse)
        {
            var player = new UnityEngine.GameObject("MainPlayer").AddComponent<CMainPlayer>();
            player.LoadData();
            UpdatePlayerData(player);
            UnityEngine.Object.Destroy(player.gameObject);
        }
    }
    
    /// <summary>
    /// Requires exactly 15 equip ids and returns without sending otherwise. Equip maps each of the
    /// 15 CommonData.JsonEquip names to its id. EquipColors covers names 8 to 12 only, taking
    /// equipColors[i-8]; slot 10, for example, uses equipColors[2]. The object is serialized with
    /// MiniJSON and sent as the only argument.
    /// </summary>
    static private void UpdatePlayerData(int iLevel, int iSex, int[] iEquipIDs, int[][] equipColors, Action<CWebServiceResult> fnCallback)
    {
        // Check Equips
        if (iEquipIDs.Length != 15)
        {
            return;
        }

        var sJsonObjParam = new Dictionary<string, object>();
        sJsonObjParam["Lv"] = iLevel;
        sJsonObjParam["Sex"] = iSex;

        sJsonObjParam["Equip"] = new Dictionary<string, object>();
        for (var i = 0; i < iEquipIDs.Length; i++)
        {
            (sJsonObjParam["Equip"] as Dictionary<string, object>)[CommonData.JsonEquip[i]] = iEquipIDs[i];
        }

        sJsonObjParam["EquipColors"] = new Dictionary<string, object>();
        for (var i = 8; i < 13; i++)
        {
            (sJsonObjParam["EquipColors"] as Dictionary<string, object>)[CommonData.JsonEquip[i]] = equipColors[i-8];
        }
        
        CWebService.Request("UpdatePlayerData.php",
            new string[] { MiniJSON.Json.Serialize(sJsonObjParam) },
            fnCallback);
    }
    #endregion

    #region ==========Static Function - LoginReward==========
    /// <summary>
    /// Sends only while logged in; otherwise a non-null callback is answered at once with a result
    /// built from an empty string. The first parameter names the action.
    /// </summary>
    static private void _LoginRewardRequest(Action<CWebServiceResult> fnCallback, params string[] sParams)
    {
        if (CAccount.isLoggedIn)
        {
            CWebService.Request("LoginReward.php", sParams, fnCallback);
        }
        else if (fnCallback != null)
        {
            fnCallback(new CWebServiceResult(string.Empty));
        }
    }

    static public void GetLoginDays(Action<CWebServiceResult> fnCallback)
    {
        _LoginRewardRequest(fnCallback, "GetLoginDays");
    }

    static public void ReceiveLoginReward(string sReceiveID, Action<CWebServiceResult> fnCallback)
    {
        _LoginRewardRequest(fnCallback, "ReceiveLoginReward", sReceiveID);
    }
    #endregion

    #region ==========Static Function - Contact / Friends==========
    /// <summary>
    /// Same gating as _LoginRewardRequest, against Contact.php. The first parameter names the
    /// action and the rest are its arguments.
    /// </summary>
    static private void _ContactRequest(Action<CWebServiceResult> fnCallback, params string[] sParams)
    {
        if (CAccount.isLoggedIn)
        {
            CWebService.Request("Contact.php", sParams, fnCallback);
        }
        else if (fnCallback != null)
        {
            fnCallback(new CWebServiceResult(string.Empty));
        }
    }

    static public void InviteFriend(string sCharacterID, Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "InviteFriend", sCharacterID);
    }

    static public void GetContactList(Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "GetContactList");
    }

    static public void GetHelperList(Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "GetHelperList");
    }

    static public void HireFriend(string sFriendCID, Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "HireFriend", sFriendCID);
    }

    static public void ReplyFriendInvitation(string sCharacterID, bool bAccept, Action<CWebServiceResult> fnCallback)
    {
        // Acceptance is sent as 1 or 0.
        _ContactRequest(fnCallback, "ReplyFriendInvitation", sCharacterID, bAccept ? "1" : "0");
    }

    static public void RemoveContact(eContactListType eType, string sContactCID, Action<CWebServiceResult> fnCallback)
    {
        // The list type is sent as its integer enum value.
        _ContactRequest(fnCallback, "RemoveContact", ((int)eType).ToString(), sContactCID);
    }

    static public void SearchFriendByName(string sName, Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "SearchFriendByName", sName);
    }

    static public void SearchFriendByID(string sID, Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "SearchFriendByID", sID);
    }

    static public void SearchFriendBySystem(Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "SearchFriendBySystem");
    }

    static public void UpdateHiredCount(string sHelperCID, Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "UpdateHiredCount", sHelperCID);
    }

    static public void GetAndResetHiredCount(Action<CWebServiceResult> fnCallback)
    {
        _ContactRequest(fnCallback, "GetAndResetHiredCount");
    }
    #endregion

    #region ==========Alpha Feature==========
    /// Downloads the shop data.
    static public void DownloadShopData(Action<DBResultSet> fnCallback)
    {
        CWebService.DBRequest("LoadShopData.php", null, fnCallback);
    }

    static public void RedeemPromoCode(string sPromoCode, Action<DBResultSet> fnCallback)
    {
        // Order matters: code, device identifier, then characterID, which is empty when not logged
        // in.
        var requestParam = new string[]
        {
            // PromoCode
            sPromoCode,
            // Device Unique Identifier
            UnityEngine.SystemInfo.deviceUniqueIdentifier,
            // CharacterID
            CAccount.characterID,
        };
        CWebService.DBRequest("RedeemPromoCode.php", requestParam, fnCallback);
    }

	static public void BulletinRequest(Action<DBResultSet> fnCallback)
	{
        var sCurLang = MutiLanguage.GetCurLanguage();
        CWebService.DBRequest("LoadNewsData.php", new string[] { sCurLang }, fnCallback);
	}

	static public void BackupSaveData(string sSaveData, Action<DBResultSet> fnCallback)
	{
		CWebService.DBRequest("BackupSaveData.php", new string[] { sSaveData }, fnCallback);
	}

	static public void BackupLoadData(Action<DBResultSet> fnCallback)
	{
		CWebService.DBRequest("BackupLoadData.php", null, fnCallback);
	}

	static public void Patch(int curPatchVersion, Action<DBResultSet> fnCallback)
	{
        // Sends the client version and the current language.
        CWebService.DBRequest("Patch_20130409.php", new string[] { ServerInterface.Version(), MutiLanguage.GetCurLanguage() }, fnCallback);
	}

    static public void Announcement(Action<DBResultSet> fnCallback)
	{
        CWebService.DBRequest("Announcement.php", new string[] { ServerInterface.Version(), MutiLanguage.GetCurLanguage() }, fnCallback);
	}

    static public void QUASANIALog(string UID, string transID, string productID, string status, Action<DBResultSet> callback)
    {
        // The four strings are sent in this order.
        var requestParam = new string[] 
		{
			//uniqu ID
			UID,
			//transID
			transID,
			//productID
			productID,
			//TW support Status
			status
		};
        CWebService.DBRequest("QUASANIAIapLog_Record.php", requestParam, callback);
    }
    #endregion
}
