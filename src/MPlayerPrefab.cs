/*
 * Keeps a player's saved settings in memory as two sets of int, float and string dictionaries: one
 * set for the current account and one shared "unique" set, each persisted as a JSON array of three
 * objects. Init loads the shared set from PlayerPrefs and works out the numeric account ID from
 * the stored character ID. It runs a one-time conversion from older per-key PlayerPrefs entries,
 * then loads the account's list from a DES-encrypted file under the persistent data path, falling
 * back to a PlayerPrefs copy. Getters and setters only touch the dictionaries; Save writes both
 * sets back. Login compares the signed-in character with the stored one, and on a mismatch a
 * dialog calls RestartGame to switch accounts and reload.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MPlayerPrefab
{
    /// <summary>
    /// Set at the start of Init, so CheckInit runs Init at most once per process unless Init is
    /// called directly.
    /// </summary>
    static bool m_bInit = false;
    /// <summary>
    /// True while the account-mismatch dialog opened by Login is showing; RestartGame clears it.
    /// </summary>
    public static bool m_bCheckDailog = false;

    //同時間只有一個帳號(危險)
    static int m_iCurAccountID = 0;
    //當前登入帳號不一致且PlayerPref已被寫入則需重開遊戲才允許繼續
    static bool m_bNeedRestartGame = false;

    //帳號KeyList結構(建議只存資料數字)
    static Dictionary<string, int> m_vIntKeys = new Dictionary<string, int>();
    /// <summary>
    /// Per-account values, keyed without any account prefix. Save serializes the int, float and
    /// string dictionaries in that order, and LoadGame reads them back by index, so the order must
    /// not change.
    /// </summary>
    static Dictionary<string, float> m_vFloatKeys = new Dictionary<string, float>();
    static Dictionary<string, string> m_vStringKeys = new Dictionary<string, string>();

    //共通KeyList結構(Unique)
    static Dictionary<string, int> m_vIntUniqueKeys = new Dictionary<string, int>();
    /// <summary>
    /// Shared values across accounts: CurrentPlayer, CurrentPlayerName, MaxAccountID,
    /// KeyListVersion, plus one int entry per character ID string that maps it to its numeric
    /// account ID.
    /// </summary>
    static Dictionary<string, float> m_vFloatUniqueKeys = new Dictionary<string, float>();
    static Dictionary<string, string> m_vStringUniqueKeys = new Dictionary<string, string>();

    /// <summary>
    /// Set by Login when the signed-in character differs from the stored one; reset by RestartGame.
    /// </summary>
    public static bool bNeedRestartGame
    {
        get { return m_bNeedRestartGame; }
    }

    /// <summary>
    /// Account N is stored encrypted as "N.txt" in this folder, with "CacheN.txt" used as a
    /// short-lived plaintext copy while encrypting or decrypting.
    /// </summary>
    static string DataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    //will always be 8 characters long
    private static string GetKey()
    {
        // The ASCII bytes of these 8 characters become both the DES key and the IV in EncryptFile
        // and DecryptFile. Changing the string makes existing files undecryptable, and GetKeyList
        // then deletes them and falls back to PlayerPrefs.
        string keyword = "00000000";
        return keyword.Substring(0, 8);
    }

    //Encrypt file using key
    private static void EncryptFile(string sInputFilename, string sOutputFilename, string sKey)
    {
        // Reads the whole plaintext file into memory and writes it through a DES CryptoStream into
        // the output file, which is created or overwritten.
        FileStream fsInput = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);
        FileStream fsEncrypted = new FileStream(sOutputFilename, FileMode.Create, FileAccess.Write);
        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
        DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
        ICryptoTransform desencrypt = DES.CreateEncryptor();
        CryptoStream cryptostream = new CryptoStream(fsEncrypted, desencrypt, CryptoStreamMode.Write);
        byte[] bytearrayinput = new byte[fsInput.Length];
        fsInput.Read(bytearrayinput, 0, bytearrayinput.Length);
        cryptostream.Write(bytearrayinput, 0, bytearrayinput.Length);
        // FlushFinalBlock pads and writes the last 8-byte block; without it the output is cut
        // short and DecryptFile fails.
        cryptostream.FlushFinalBlock();
        cryptostream.Flush();
        cryptostream.Close();
        fsInput.Close();
        fsEncrypted.Close();
    }

    //Decrypt file using key
    private static void DecryptFile(string sInputFilename, string sOutputFilename, string sKey)
    {
        // Decrypts by reading the file through a CryptoStream as text and writing it to the output
        // path. A wrong key or a damaged last block throws during ReadToEnd, which GetKeyList
        // catches.
        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
        DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

        FileStream fsread = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);
        ICryptoTransform desdecrypt = DES.CreateDecryptor();
        CryptoStream cryptostreamDecr = new CryptoStream(fsread, desdecrypt, CryptoStreamMode.Read);

        StreamWriter fsDecrypted = new StreamWriter(sOutputFilename);
        fsDecrypted.Write(new StreamReader(cryptostreamDecr).ReadToEnd());
        fsDecrypted.Flush();
        fsDecrypted.Close();
        cryptostreamDecr.Close();
        fsread.Close();
    }

    /// <summary>
    /// Entry point for callers that need the dictionaries filled; until Init runs, every getter
    /// returns its default.
    /// </summary>
    public static void CheckInit()
    {
        if (m_bInit == false)
        {
            Init();
        }
    }

    //註冊玩家資訊
    public static void Init()
    {
        // The flag is set before any loading, so a later CheckInit skips Init even if this run
        // throws partway through.
        m_bInit = true;

        //初始化共通設定
        LoadUniqueConfig(GetUniqueKeyList());

        // These reads depend on LoadUniqueConfig above having filled the shared dictionaries
        // first.
        string lastPlayerID = GetStringUnique("CurrentPlayer", string.Empty);
        string lastPlayerName = GetStringUnique("CurrentPlayerName", string.Empty);

        //代表原先是玩程式設計師帳號
        if (lastPlayerID != string.Empty)
        {
            //先取出前個帳號的內部ID
            m_iCurAccountID = GetIntUnique(lastPlayerID, -1);

            //解問題的小BUG
            if(m_iCurAccountID == -1)
            {
                //初始化帳號遞減數 (沒有的話就由1開始)
                if (HasKeyUnique("MaxAccountID") == false)
                    SetIntUnique("MaxAccountID", 1);

                // Runs when a character is stored but has no ID mapping. It gives that character
                // the next free account ID. For example, with MaxAccountID 3 the account becomes
                // 3, MaxAccountID becomes 4, and the mapping is recorded. Because the counter
                // starts at 1, ID 0 is left for the case with no stored character.
                m_iCurAccountID = GetIntUnique("MaxAccountID");
                SetIntUnique("MaxAccountID", m_iCurAccountID + 1);

                //初始化對應表
                SetIntUnique(lastPlayerID, m_iCurAccountID);

                //玩家遊戲資料
                SetStringUnique("CurrentPlayer", lastPlayerID);

                //寫入目前玩家的暱稱
                SetStringUnique("CurrentPlayerName", lastPlayerName);

                // Starts the new account with empty dictionaries and an empty file and PlayerPrefs
                // entry. LoadGame below then finds an empty list and returns without loading or
                // saving.
                _CreateNewKeyKist(m_iCurAccountID);
            }
        }
        else
        {
            //遊戲技術中心帳號
            m_iCurAccountID = 0;
        }

        //Version管理
        if(HasKeyUnique("KeyListVersion") == false)
        {
            // Guarded by KeyListVersion, so it runs only once. The flag is only in memory here; it
            // reaches PlayerPrefs through a later Save, such as the one LoadGame makes when the
            // key list is non-empty.
            _ConvertKeyList();
            SetIntUnique("KeyListVersion", 1);
        }

        //載入上次設定
        LoadGame(GetKeyList());
    }

    /// <summary>
    /// Returns false when there is no character ID, or when the stored character differs, in which
    /// case the restart dialog is shown. It returns true when the IDs match, or when no character
    /// was stored and this one is then adopted under the current account ID.
    /// </summary>
    public static bool Login()
    {
        //GameCenter回來的ID值還不可靠，過場單純用於判斷而已
        if (string.IsNullOrEmpty(CAccount.characterID))
            return false;

        //目前登入帳號
        string lastPlayerID = GetStringUnique("CurrentPlayer", string.Empty);
        string lastPlayerName = GetStringUnique("CurrentPlayerName", string.Empty);

        // Three outcomes: the IDs match; nothing was stored, so this character is bound to the
        // current ID; or another character was stored, which forces a restart through the dialog.
        if (CAccount.characterID != lastPlayerID)
        {
            //剛剛創人物被系統切斷過場了!
            if (lastPlayerID == string.Empty)
            {
                //目前玩家遊戲資料
                SetStringUnique("CurrentPlayer", CAccount.characterID);

                //初始化校正兩者ID對應表
                SetIntUnique(CAccount.characterID, m_iCurAccountID);

                //初始化帳號遞減數
                SetIntUnique("MaxAccountID", m_iCurAccountID + 1);
            }
            else
            {
                // A PauseController is created and paused only if none exists in the scene; an
                // existing one is left as it is here. RestartGame later looks it up by this name
                // to unpause it.
                m_bNeedRestartGame = true;

                GameObject pPauseController = GameObject.Find("PauseController");

                if (pPauseController == null)
                {
                    pPauseController = new GameObject("PauseController");
                    PauseController tPauseController = pPauseController.AddComponent<PauseController>();
                    tPauseController.PauseGame(true);
                }

                //創建對話框
                CUICheckDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[201000].m_Text,
                    CommonData.m_pUIContentTable.m_mapEntry[201001].m_Text,
                    string.Empty,
                    CommonData.m_pUIContentTable.m_mapEntry[201002].m_Text, RestartGame);

                m_bCheckDailog = true;

                return false;
            }
        }
        else
        {
            // The mapping lookup falls back to account 0. The leaderboard IDs are GameCenterTitle
            // with "101" or "102" appended, reported with PC_Lv (default 1) and Record_Total_Kill
            // (default 0).
            m_iCurAccountID = GetIntUnique(CAccount.characterID, 0);

            //存取AchievementList(GAMNE CENTER)
            AchievementCheck.UpdateAllAchievementToGameCenter();

            //純粹回報排行榜程式
            ServerInterface.ReportLeaderboardScore(CommonData.GameCenterTitle + "101", GetInt("PC_Lv", 1));
            ServerInterface.ReportLeaderboardScore(CommonData.GameCenterTitle + "102", GetInt("Record_Total_Kill", 0));
        }

        return true;
    }

    //iClound
    public static void LoadGameFromiCloud(string keylist)
    {
        // Writes the supplied JSON as the current account's list in both PlayerPrefs and the
        // encrypted file. RestartGame then reloads it: for a mapped character, it reads back
        // through GetKeyList. RestartGame does not read its bool argument.
        PlayerPrefs.SetString(m_iCurAccountID + "_KeyList", keylist);

        SaveToFile(m_iCurAccountID, keylist);

        RestartGame(true);
    }

    public static void LoadGame(string keylist)
    {
        Debug.Log("LoadGame: m_iCurAccountID = " + m_iCurAccountID);
        Debug.Log("LoadGame: KeyList = " + keylist);

        // An empty or null list leaves the current dictionaries unchanged and skips the Save at
        // the end.
        if (keylist == null || keylist == string.Empty)
        {
            Debug.Log("[Error]LoadGame: keylist is null !!");
            return;
        }

        //Clear all local data
        m_vIntKeys.Clear();
        m_vFloatKeys.Clear();
        m_vStringKeys.Clear();

        // Expects a JSON array whose elements 0, 1 and 2 are objects of int, float and string
        // values, as Save writes them. Each value goes through ToString and Parse; for example, a
        // JSON number 5 becomes "5" and then the int 5.
        List<object> datas = Json.Deserialize(keylist) as List<object>;

        IDictionary<string, object> reward_int_list = (IDictionary<string, object>)datas[0];
        foreach (string key in reward_int_list.Keys)
        {
            int value = int.Parse(reward_int_list[key].ToString());
            SetInt(key, value);
        }

        IDictionary<string, object> reward_float_list = (IDictionary<string, object>)datas[1];
        foreach (string key in reward_float_list.Keys)
        {
            float value = float.Parse(reward_float_list[key].ToString());
            SetFloat(key, value);
        }

        IDictionary<string, object> reward_string_list = (IDictionary<string, object>)datas[2];
        foreach (string key in reward_string_list.Keys)
        {
            string value = reward_string_list[key].ToString();
            SetString(key, value);
        }

        //調整好再存檔
        Save();
    }

    /// <summary>
    /// Same three-object format as LoadGame, but it fills the shared dictionaries and does not call
    /// Save.
    /// </summary>
    public static void LoadUniqueConfig(string unique_keylist)
    {
        if (unique_keylist == null || unique_keylist == string.Empty)
        {
            Debug.Log("[Error]LoadGame: Unique keylist is null !!");
            return;
        }

        m_vIntUniqueKeys.Clear();
        m_vFloatUniqueKeys.Clear();
        m_vStringUniqueKeys.Clear();

        List<object> datas = Json.Deserialize(unique_keylist) as List<object>;

        IDictionary<string, object> reward_int_list = (IDictionary<string, object>)datas[0];
        foreach (string key in reward_int_list.Keys)
        {
            int value = int.Parse(reward_int_list[key].ToString());
            SetIntUnique(key, value);
        }

        IDictionary<string, object> reward_float_list = (IDictionary<string, object>)datas[1];
        foreach (string key in reward_float_list.Keys)
        {
            float value = float.Parse(reward_float_list[key].ToString());
            SetFloatUnique(key, value);
        }

        IDictionary<string, object> reward_string_list = (IDictionary<string, object>)datas[2];
        foreach (string key in reward_string_list.Keys)
        {
            string value = reward_string_list[key].ToString();
            SetStringUnique(key, value);
        }
    }

    /// <summary>
    /// Used as the dialog callback and by LoadGameFromiCloud. It records the signed-in character as
    /// current, then either creates a new account for it or switches to its existing account, and
    /// finally goes back to the logo scene.
    /// </summary>
    public static void RestartGame(bool result)
    {
        m_bCheckDailog = false;
        m_bNeedRestartGame = false;

        //取得切換後的ID標籤
        SetStringUnique("CurrentPlayer", CAccount.characterID);
        //存本次登入角色暱稱
        SetStringUnique("CurrentPlayerName", CAccount.characterName);

        // New character: it gets MaxAccountID as its ID (0 if that key is absent), the counter
        // moves up by one, and an empty key list is created and saved.
        if (!HasKeyUnique(CAccount.characterID))
        {
            //取得ID Index
            m_iCurAccountID = GetIntUnique("MaxAccountID");

            //初始化對應表
            SetIntUnique(CAccount.characterID, m_iCurAccountID);

            //初始化帳號遞減數
            SetIntUnique("MaxAccountID", m_iCurAccountID + 1);

            //玩家遊戲資料
            SetStringUnique("CurrentPlayer", CAccount.characterID);

            //存本次登入角色暱稱
            SetStringUnique("CurrentPlayerName", CAccount.characterName);

            _CreateNewKeyKist(m_iCurAccountID);

            Save();
        }
        else
        {
            // Removes any per-key PlayerPrefs entries, in the "ID_key" form, for the account that
            // is still active, using the keys currently in memory. This happens before the ID
            // switches to the signed-in character's account.
            foreach (string key in m_vIntKeys.Keys)
            {
                PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
            }
            foreach (string key in m_vFloatKeys.Keys)
            {
                PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
            }
            foreach (string key in m_vStringKeys.Keys)
            {
                PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
            }

            //取得ID Index
            m_iCurAccountID = GetIntUnique(CAccount.characterID);

            //從PlayerPrefs重新讀取參數
            LoadGame(GetKeyList());
        }

        // Unpauses the controller paused by Login and destroys the FightingRecord object if
        // present, so neither carries over into the reloaded LogoPage scene.
        GameObject pPauseController = GameObject.Find("PauseController");
        if (pPauseController)
        {
            PauseController tPauseController = pPauseController.GetComponent<PauseController>();
            tPauseController.PauseGame(false);
        }

        GameObject pFightingRecord = GameObject.Find("FightingRecord");
        if (pFightingRecord)
        {
            UnityEngine.Object.Destroy(pFightingRecord);
        }

        CommonData.LoadScene("LogoPage");
    }
    
    /// <summary>
    /// Decrypts the account file into the cache file, reads it, deletes the cache and returns the
    /// JSON. On any exception, both files are deleted. When no file could be read, it returns the
    /// PlayerPrefs copy, which Unity returns as an empty string if absent; LoadGame treats that as
    /// nothing to load.
    /// </summary>
    public static string GetKeyList()
    {
        string cacheSourceFile = DataPath + "Cache" + m_iCurAccountID.ToString() + ".txt";
        string encryptedFile = DataPath + m_iCurAccountID.ToString() + ".txt";

        //Warning: error potential path
        //Decrypt File
        try
        {
            if (File.Exists(encryptedFile) == true)
            {
                DecryptFile(encryptedFile, cacheSourceFile, GetKey());
            }

            //Read File
            if (File.Exists(cacheSourceFile) == true)
            {
                StreamReader reader = new StreamReader(cacheSourceFile);
                string sJson = reader.ReadToEnd();
                reader.Close();
                File.Delete(cacheSourceFile);
                return sJson;
            }
        }
        catch
        {
            if (File.Exists(cacheSourceFile) == true)
            {
                File.Delete(cacheSourceFile);
            }
            if (File.Exists(encryptedFile) == true)
            {
                File.Delete(encryptedFile);
            }
        }
        //Fallen to Backup
        return UnityEngine.PlayerPrefs.GetString(m_iCurAccountID + "_KeyList");
    }

    /// <summary>
    /// The shared list is kept only in PlayerPrefs, with no encrypted file.
    /// </summary>
    public static string GetUniqueKeyList()
    {
        return UnityEngine.PlayerPrefs.GetString("Unique_KeyList");
    }

    /// <summary>
    /// Changes only the in-memory dictionary; nothing persists until Save. The same key name can
    /// exist separately in the int, float and string dictionaries.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        if (m_vIntKeys.ContainsKey(key) == true)
            m_vIntKeys[key] = value;
        else
            m_vIntKeys.Add(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        if (m_vFloatKeys.ContainsKey(key) == true)
            m_vFloatKeys[key] = value;
        else
            m_vFloatKeys.Add(key, value);
    }

    public static void SetString(string key, string value)
    {
        if (m_vStringKeys.ContainsKey(key) == true)
            m_vStringKeys[key] = value;
        else
            m_vStringKeys.Add(key, value);
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    /// <summary>
    /// Returns defaultValue when the key is absent from the int dictionary, even if it exists under
    /// float or string.
    /// </summary>
    public static int GetInt(string key, int defaultValue)
    {
        if (m_vIntKeys.ContainsKey(key) == true) return m_vIntKeys[key];
        else return defaultValue;
    }

    public static float GetFloat(string key)
    {
        return GetFloat(key, 0);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        if (m_vFloatKeys.ContainsKey(key) == true) return m_vFloatKeys[key];
        else return defaultValue;
    }

    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public static string GetString(string key, string defaultValue)
    {
        if (m_vStringKeys.ContainsKey(key) == true) return m_vStringKeys[key];
        else return defaultValue;
    }

    /// <summary>
    /// True if the key exists under any of the three types.
    /// </summary>
    public static bool HasKey(string key)
    {
        if (m_vIntKeys.ContainsKey(key) == true || m_vFloatKeys.ContainsKey(key) == true || m_vStringKeys.ContainsKey(key) == true) return true;
        return false;
    }

    /// <summary>
    /// Removes the key under every type, plus any per-key PlayerPrefs entry for the current
    /// account. The JSON list and file keep the old value until the next Save.
    /// </summary>
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);

        m_vIntKeys.Remove(key);
        m_vFloatKeys.Remove(key);
        m_vStringKeys.Remove(key);
    }

    /// <summary>
    /// Removes the PlayerPrefs copy for iAccountID but clears the in-memory dictionaries whatever
    /// account is passed. The encrypted file is left, so GetKeyList still reads it.
    /// </summary>
    public static void DeleteKeyList(int iAccountID)
    {
        PlayerPrefs.DeleteKey(iAccountID + "_KeyList");

        m_vIntKeys.Clear();
        m_vFloatKeys.Clear();
        m_vStringKeys.Clear();
    }

    public static void DeleteAll()
    {
        string LastCurrentPlayer = GetStringUnique("CurrentPlayer", string.Empty);
        string LastCurrentPlayerName = GetStringUnique("CurrentPlayerName", string.Empty);

        // Before wiping PlayerPrefs, it keeps the current character ID and name and the account
        // count. It then deletes files 0 to MaxAccountID-1; for example, with 3 it removes 0.txt,
        // 1.txt and 2.txt.
        int iMaxAccountID = GetIntUnique("MaxAccountID", 1);

        PlayerPrefs.DeleteAll();

        for (int account_id = 0; account_id < iMaxAccountID; account_id++)
        {
            string encryptedFile = DataPath + account_id.ToString() + ".txt";
            if (File.Exists(encryptedFile) == true)
                File.Delete(encryptedFile);
        }

        //重設帳號遞減數
        m_iCurAccountID = 0;

        m_vIntKeys.Clear();
        m_vFloatKeys.Clear();
        m_vStringKeys.Clear();

        // Only these two shared strings are put back explicitly. The other shared entries, such as
        // MaxAccountID and the ID mappings, were never cleared from memory and return to
        // PlayerPrefs on the next Save.
        SetStringUnique("CurrentPlayer", LastCurrentPlayer);
        SetStringUnique("CurrentPlayerName", LastCurrentPlayerName);
    }

    //Public
    public static void SaveToFile(int iAccountID, string keylist)
    {
        // Writes the plaintext to the cache file, encrypts it into "N.txt", then deletes the
        // cache. An empty keylist still produces an encrypted file containing just one padding
        // block.
        string cacheSourceFile = DataPath + "Cache" + iAccountID.ToString() + ".txt";
        string encryptedFile = DataPath + iAccountID.ToString() + ".txt";

        StreamWriter writer = new StreamWriter(cacheSourceFile);

        writer.Write(keylist);
        writer.Flush();
        writer.Close();

        //Encrypt File
        EncryptFile(cacheSourceFile, encryptedFile, GetKey());

        //Remove unused file
        File.Delete(cacheSourceFile);
    }

    public static void Save()
    {
        // Persists both sets. The account list goes to PlayerPrefs and the encrypted file under
        // m_iCurAccountID; the shared list goes to PlayerPrefs only. The same ArrayList is reused
        // for both, with the account dictionaries cleared out of it in between.
        ArrayList datas = new ArrayList();
        datas.Add(m_vIntKeys);
        datas.Add(m_vFloatKeys);
        datas.Add(m_vStringKeys);

        string json = Json.Serialize(datas);

        //寫入儲存位置
        PlayerPrefs.SetString(m_iCurAccountID + "_KeyList", json);

        //Save to file
        SaveToFile(m_iCurAccountID, json);

        datas.Clear();

        //儲存Unique的資料
        datas.Add(m_vIntUniqueKeys);
        datas.Add(m_vFloatUniqueKeys);
        datas.Add(m_vStringUniqueKeys);

        json = Json.Serialize(datas);

        PlayerPrefs.SetString("Unique_KeyList", json);

        // Flushes PlayerPrefs to storage so both lists survive a crash.
        PlayerPrefs.Save();

        datas.Clear();
        datas = null;
    }

    /// <summary>
    /// Shared-set setters work like SetInt and friends, in memory only until Save.
    /// </summary>
    public static void SetIntUnique(string key, int value)
    {
        if (m_vIntUniqueKeys.ContainsKey(key) == true)
            m_vIntUniqueKeys[key] = value;
        else
            m_vIntUniqueKeys.Add(key, value);
    }

    public static void SetFloatUnique(string key, float value)
    {
        if (m_vFloatUniqueKeys.ContainsKey(key) == true)
            m_vFloatUniqueKeys[key] = value;
        else
            m_vFloatUniqueKeys.Add(key, value);
    }

    public static void SetStringUnique(string key, string value)
    {
        if (m_vStringUniqueKeys.ContainsKey(key) == true)
            m_vStringUniqueKeys[key] = value;
        else
            m_vStringUniqueKeys.Add(key, value);
    }

    public static int GetIntUnique(string key)
    {
        return GetIntUnique(key, 0);
    }

    /// <summary>
    /// Returns the stored value, or defaultValue when the key is absent from the shared int
    /// dictionary.
    /// </summary>
    public static int GetIntUnique(string key, int defaultValue)
    {
        if (m_vIntUniqueKeys.ContainsKey(key) == true) return m_vIntUniqueKeys[key];
        return defaultValue;
    }

    public static float GetFloatUnique(string key)
    {
        return GetFloatUnique(key, 0);
    }

    public static float GetFloatUnique(string key, float defaultValue)
    {
        if (m_vFloatUniqueKeys.ContainsKey(key) == true) return m_vFloatUniqueKeys[key];
        return defaultValue;
    }

    public static string GetStringUnique(string key)
    {
        return GetStringUnique(key, string.Empty);
    }

    public static string GetStringUnique(string key, string defaultValue)
    {
        if (m_vStringUniqueKeys.ContainsKey(key) == true) return m_vStringUniqueKeys[key];
        return defaultValue;
    }

    //檢查是否存在
    public static bool HasKeyUnique(string key)
    {
        // True if the key exists in any shared dictionary. Init and RestartGame use it to test for
        // a character-ID mapping or an allocated MaxAccountID.
        if (m_vIntUniqueKeys.ContainsKey(key) == true ||
            m_vFloatUniqueKeys.ContainsKey(key) == true ||
            m_vStringUniqueKeys.ContainsKey(key) == true) return true;

        return false;
    }

    /// <summary>
    /// Gives account_id an empty list in memory, in the encrypted file and in PlayerPrefs,
    /// overwriting whatever was there.
    /// </summary>
    private static void _CreateNewKeyKist(int account_id)
    {
        m_vIntKeys.Clear();
        m_vFloatKeys.Clear();
        m_vStringKeys.Clear();

        SaveToFile(account_id, string.Empty);

        PlayerPrefs.SetString(account_id + "_KeyList", string.Empty);
    }

    //KeyList結構轉換
    private static void _ConvertKeyList()
    {
        // Reads the account count straight from PlayerPrefs, not from the shared dictionary,
        // defaulting to 1. For each account 0 to count-1, it rebuilds the dictionaries from
        // per-key entries named "accountID_key" and writes the result as that account's JSON list.
        // The dictionaries end up holding the last account's data until Init's LoadGame replaces
        // them.
        int iNumPlayer = 1;

        if (PlayerPrefs.HasKey("MaxAccountID") == true)
            iNumPlayer = PlayerPrefs.GetInt("MaxAccountID");


        //開始inport
        for (int account_id = 0; account_id != iNumPlayer; account_id++)
        {
            m_vIntKeys.Clear();
            m_vFloatKeys.Clear();
            m_vStringKeys.Clear();

            _AddKey(account_id, "PC_Name", ValueType.STRING);

            //把自己新增的項目全部建出來
            for (int i = 0; i != 17; ++i)
            {
                // Index 3 of CCharacterAttr.m_AttrString is skipped; the other names, up to index
                // 16, become "PC_" keys.
                if (i == 3)
                    continue;

                _AddKey(account_id, "PC_" + CCharacterAttr.m_AttrString[i], ValueType.INT);
            }

            _AddKey(account_id, "PC_Exp", ValueType.STRING);

            _AddKey(account_id, "PC_Equip0", ValueType.INT);
            _AddKey(account_id, "PC_Equip1", ValueType.INT);
            _AddKey(account_id, "PC_Equip2", ValueType.INT);
            _AddKey(account_id, "PC_Equip3", ValueType.INT);
            _AddKey(account_id, "PC_Equip4", ValueType.INT);
            _AddKey(account_id, "PC_Equip5", ValueType.INT);
            _AddKey(account_id, "PC_Equip6", ValueType.INT);
            _AddKey(account_id, "PC_Equip7", ValueType.INT);

            _AddKey(account_id, "PC_CurrentWeapon", ValueType.INT);
            _AddKey(account_id, "PC_EquipItem0", ValueType.INT);
            _AddKey(account_id, "PC_EquipItem1", ValueType.INT);
            _AddKey(account_id, "PC_EquipItem2", ValueType.INT);


            // One key per item and per achievement in the loaded tables, so the tables must be
            // loaded before Init runs.
            foreach (ItemTableEntry pEntry in CommonData.m_pItemTable.m_mapEntry.Values)
            {
                _AddKey(account_id, "Item_" + pEntry.m_iID, ValueType.INT);
            }

            foreach (AchievementTableEntry tEntry in CommonData.m_pAchievementTable.m_mapEntry.Values)
            {
                _AddKey(account_id, "Achievement" + tEntry.m_iID, ValueType.INT);
            }

            //紀錄是否過第一關
            _AddKey(account_id, "Level_1_Onslaught", ValueType.INT);
            //紀錄是否過第一關第一波
            _AddKey(account_id, "Level_1_Wav", ValueType.INT);

            _AddKey(account_id, "Selected_Level", ValueType.INT);
            _AddKey(account_id, "Selected_Onslaught", ValueType.INT);
            _AddKey(account_id, "Selected_Wave", ValueType.INT);

            _AddKey(account_id, "Selected_Continue", ValueType.INT);

            _AddKey(account_id, "Continue_Level", ValueType.INT);
            _AddKey(account_id, "Continue_Onslaught", ValueType.INT);
            _AddKey(account_id, "Continue_Wave", ValueType.INT);

            _AddKey(account_id, "Language", ValueType.STRING);

            _AddKey(account_id, "Sound_Enabled", ValueType.INT);
            _AddKey(account_id, "Music_Enabled", ValueType.INT);

            //存取新圖示是否可供玩家使用
            _AddKey(account_id, "NewIcon_0_v1_0_2", ValueType.INT);
            _AddKey(account_id, "NewIcon_1_v1_0_2", ValueType.INT);
            _AddKey(account_id, "NewIcon_2_v1_0_2", ValueType.INT);

            _AddKey(account_id, "GotRateReward", ValueType.INT);
            _AddKey(account_id, "GotUpdateVersionReward_" + ServerInterface.VersionForReward(), ValueType.INT);
            _AddKey(account_id, "GotSocialReward", ValueType.INT);

            //左一為難度 左二為關卡 右為波數 1~10, 1~10, 10~60
            for (int i = 1; i != 11; i++)
            {
                for (int j = 10; j <= 60; j += 10)
                {
                    string msg = "GotClearReward_1_" + i + "_" + j;
                    _AddKey(account_id, msg, ValueType.INT);
                }
            }

            _AddKey(account_id, "Friend_Count", ValueType.INT);

            // Friend keys are copied only when the account has a stored Friend_ID.
            if (PlayerPrefs.HasKey(account_id + "_" + "Friend_ID"))
            {
                _AddKey(account_id, "Friend_ID", ValueType.STRING);
                _AddKey(account_id, "Friend_Name", ValueType.STRING);
                _AddKey(account_id, "Friend_Level", ValueType.INT);
                _AddKey(account_id, "Friend_XP_Bonus", ValueType.FLOAT);
                _AddKey(account_id, "Friend_Riding_Bonus", ValueType.FLOAT);
                _AddKey(account_id, "Friend_Body", ValueType.INT);
                _AddKey(account_id, "Friend_Head", ValueType.INT);
                _AddKey(account_id, "Friend_Leg", ValueType.INT);
                _AddKey(account_id, "Friend_Shoulder", ValueType.INT);
                _AddKey(account_id, "Friend_Back", ValueType.INT);
                _AddKey(account_id, "Friend_WeaponA", ValueType.INT);
                _AddKey(account_id, "Friend_WeaponB", ValueType.INT);
                _AddKey(account_id, "Friend_Horse", ValueType.INT);
            }

            //完美防禦(Perfect_1_X_Y, X = 1 to 10 和 Y = 1 to 60)
            for (int i = 1; i != 11; i++)
            {
                for (int j = 1; j != 61; j++)
                {
                    string msg = "Perfect_1_" + i + "_" + j;
                    _AddKey(account_id, msg, ValueType.INT);
                }
            }

            //完美防禦(中獎次數)
            _AddKey(account_id, "_Perfect_Count", ValueType.INT);

            //*** 能力殺敵數 ***//
            _AddKey(account_id, "Record_Skean_kill", ValueType.INT);
            _AddKey(account_id, "Record_Hammer_kill", ValueType.INT);
            _AddKey(account_id, "Record_Bow_kill", ValueType.INT);
            _AddKey(account_id, "Record_Sword_kill", ValueType.INT);
            _AddKey(account_id, "Record_Knife_kill", ValueType.INT);
            _AddKey(account_id, "Record_Gun_kill", ValueType.INT);
            _AddKey(account_id, "Record_RushSkill_kill", ValueType.INT);
            _AddKey(account_id, "Record_Knight_kill", ValueType.INT);
            _AddKey(account_id, "Record_Pinch_Kill", ValueType.INT);
            _AddKey(account_id, "Record_Total_Kill", ValueType.INT);

    
            //取出的key值需要去掉重複的內容
            Dictionary<int, string> KeyForAddKev = new Dictionary<int, string>();
            foreach (CMonsterEntry entry in CommonData.m_pMonsterTable.m_mapEntry.Values)
            {
                if (KeyForAddKev.ContainsKey(entry.m_iID) == false)
                {
                    KeyForAddKev.Add(entry.m_iID, "Record_" + entry.m_iID + "_Kill");
                }
            }

            foreach (string str in KeyForAddKev.Values)
            {
                _AddKey(account_id, str, ValueType.INT);
            }
            
            KeyForAddKev.Clear();
            KeyForAddKev = null;

            //本地端存取
            ArrayList datas = new ArrayList();
            datas.Add(m_vIntKeys);
            datas.Add(m_vFloatKeys);
            datas.Add(m_vStringKeys);
            string json = Json.Serialize(datas);

            SaveToFile(account_id, json);

            PlayerPrefs.SetString(account_id + "_KeyList", json);

            datas.Clear();
            datas = null;
        }
    }

    /// <summary>
    /// Chooses which PlayerPrefs getter and which dictionary _AddKey uses.
    /// </summary>
    private enum ValueType
    {
        INT,
        FLOAT,
        STRING
    }

    /// <summary>
    /// Copies a value into the dictionaries only if an "accountID_key" entry exists in PlayerPrefs.
    /// Missing keys stay absent, and later getters return their defaults for them.
    /// </summary>
    private static void _AddKey(int account_id, string key, ValueType type)
    {
        //如果這一組帳號是有效的
        if (PlayerPrefs.HasKey(account_id + "_" + key))
        {
            switch (type)
            {
                case ValueType.INT:
                    {
                        if (m_vIntKeys.ContainsKey(key))
                            m_vIntKeys[key] = PlayerPrefs.GetInt(account_id + "_" + key);
                        else
                            m_vIntKeys.Add(key, PlayerPrefs.GetInt(account_id + "_" + key));
                    }
                    break;
                case ValueType.FLOAT:
                    {
                        if (m_vFloatKeys.ContainsKey(key))
                            m_vFloatKeys[key] = PlayerPrefs.GetFloat(account_id + "_" + key);
                        else
                            m_vFloatKeys.Add(key, PlayerPrefs.GetFloat(account_id + "_" + key));
                    }
                    break;
                case ValueType.STRING:
                    {
                        if (m_vStringKeys.ContainsKey(key))
                            m_vStringKeys[key] = PlayerPrefs.GetString(account_id + "_" + key);
                        else
                            m_vStringKeys.Add(key, PlayerPrefs.GetString(account_id + "_" + key));
                    }
                    break;
            }
        }
    }
}
