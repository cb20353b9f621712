/*
 * Holds the game's global settings and every data table as static fields, and loads those tables
 * on first use. Each read of ReadyToUse runs StartDownload. UIContent, ItemName, Item and the
 * other lookup helpers all read it before touching a table. StartDownload fills each table once
 * through TableUpdater and then sets m_bReady. ForceDownload clears that flag and loads again into
 * the same instances. Localized tables come as ENG, TW and CN copies, and selector properties
 * choose one by MutiLanguage.GetCurLanguage() on every read. Scene helpers build and parse
 * fighting-scene names and route scene loads, so loadedLevelName follows the last requested scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CommonData {

    static private Dictionary<string, int> m_mapReservedA;

    static private Dictionary<string, int> m_mapReservedB;

    static private Dictionary<string, int> m_mapReservedC;

    static private Dictionary<string, int> m_mapReservedD;

    static private Dictionary<string, int> m_mapReservedE;

    static private Dictionary<string, int> m_mapReservedF;

    #region Info
    public static bool Lite = false;
    public static bool DownloadBulletin = true;
    public static bool LastVersion = true;
    public static bool UseGoogleBilling = true;
    public static bool UseDynamicIAPDisplay = true;
    public static string GameCenterTitle = "m2i";
    public static string AppID = "YOUR_APP_ID";
    public static string sGameURL = "https://store.example/app/m2-game";
	public static string sGameName = "M2: War of Myth Mech(International)";
    public static string sFacebook = "http://www.facebook.com/ExampleStudioGame";
    public static string sWeibo = "http://e.weibo.com/examplestudio";
    public static string sMainPage = "https://www.studio.example/games/M2.html";
    public static string sReport = "http://m2.studio.example/service/";
    public static string sISMainPage = "https://www.facebook.com/ExampleStudio";
    public static string sMoreGame_K1 = "http://play.google.com/store/apps/details?id=com.examplestudio.ApocalypseKnights";
    public static string sMoreGame_WordPuzzle = "https://store.example/app/a-wordpuzzle";
    #endregion

    #region FightScene

    /// <summary>
    /// LoadScene sets this to the requested name before its asynchronous load finishes.
    /// LoadTestScene sets it to the name Unity reports. loadedLevelName returns it.
    /// </summary>
    static string m_sCurrentSceneName = string.Empty;

    public static int m_iUIcontentSceneStart = 1000200;

    public static int m_iUIcontentArenaDifficultStart = 1000100;

    #endregion

    #region Common Variable

    public static bool m_bLocalTestAsset = false;

    public static int m_iAnnouncementVersion = 0;

    /// <summary>
    /// Fifteen equipment names: eight human ones from Head to WeaponB, then seven robot ones. They
    /// are exposed through the JsonEquip wrapper below.
    /// </summary>
    static string[] m_jsonEquip = new string[]{"Head", "Body", "Leg", "dm1", "dm2", "dm3", "WeaponA", "WeaponB", 
                                                "RobotBody", "RobotHead", "RobotLeg", "RobotHand", "RobotBack", "RobotWeaponA" ,"RobotWeaponB"};
    /// <summary>
    /// ReadOnlyCollection wraps the array instead of copying it. Callers cannot change entries
    /// through JsonEquip, but a write to m_jsonEquip inside this class would show through.
    /// </summary>
    public static System.Collections.ObjectModel.ReadOnlyCollection<string> JsonEquip = new System.Collections.ObjectModel.ReadOnlyCollection<string>(m_jsonEquip);

    #endregion

    #region Player Constant

    // Slots of CPlayer.m_iEquipID (EQUIP). CheckEquipID fills them from misc entry 11001 in the
    // column order CNPCPlayer uses: params 2, 3, 4 give slots 0, 1, 2; 6, 7, 8, 9, 10 give
    // slots 9, 8, 10, 11, 12; 1 and 5 the two weapons.
    public const int PART_BODY = (int)EQUIP.eHumanEquipStart;
    public const int PART_LOWER_BODY = PART_BODY + 1;
    public const int PART_HEAD = PART_BODY + 2;
    public const int PART_HUMAN_WEAPON = (int)EQUIP.eHumanWeaponA;
    public const int DPC_ARMOR_BODY = (int)EQUIP.eRobotBody;
    public const int DPC_ARMOR_HELMET = (int)EQUIP.eRobotHead;
    public const int DPC_ARMOR_LOWER_BODY = (int)EQUIP.eRobotLeg;
    public const int DPC_ARMOR_HEAD = (int)EQUIP.eRobotHand;
    public const int DPC_ARMOR_BRACELET = (int)EQUIP.eRobotBack;
    public const int PART_DPC_WEAPON = (int)EQUIP.eRobotWeaponA;
    /// <summary>
    /// Taken from EQUIP.eCount, so it follows that enum if slots are added or removed.
    /// </summary>
    public const int PLAYER_PART_COUNT = (int)EQUIP.eCount;

    // Item table types of what goes into those slots.
    public const int ITEM_WEAPON = (int)ItemType.eHumanWeapon;
    public const int ITEM_ARMOR = (int)ItemType.eHumanEquip;
    public const int ITEM_PART = (int)ItemType.eRobotEquip;

    // Weapon types returned by GetPlayerWeaponType: 1 to 3 human, 4 to 6 robot.
    public const int WEAPON_KATANA = (int)PlayerWeaponType.skean;
    public const int WEAPON_DOUBLE_AXE = (int)PlayerWeaponType.hammer;
    public const int WEAPON_BOW = (int)PlayerWeaponType.bow;
    public const int WEAPON_SWORD = (int)PlayerWeaponType.sword;
    public const int WEAPON_KNIFE = (int)PlayerWeaponType.knife;
    public const int WEAPON_GUN = (int)PlayerWeaponType.gun;

    // Indices of CPlayer.m_FriendBonus, which CMainPlayer.ApplyFriendBonus fills by EFriendBonusType.
    public const int AI_TYPE_CUTTER = (int)EFriendBonusType.Atk;
    public const int AI_TYPE_NIFE = (int)EFriendBonusType.Def;
    public const int AI_TYPE_SHOOTER = (int)EFriendBonusType.Penetrate;
    public const int FRIEND_MOVE_SPEED = (int)EFriendBonusType.HP;
    public const int FRIEND_MORPH_SPEED = (int)EFriendBonusType.ChangeGauge;
    public const int FRIEND_MORPH_GUAGE = (int)EFriendBonusType.SkillGauge;
    /// <summary>
    /// A literal, not derived from the enum. It matches the six indices above, so a new
    /// EFriendBonusType value needs this raised by hand.
    /// </summary>
    public const int FRIEND_BONUS_COUNT = 6;

    // Misc table rows and columns (column 0 holds the row ID).
    public const int MISC_ID_CHANGECHARGE = 10004;
    public const int MISC_ID_SKILLCHARGE = 10005;
    public const int MISC_ID_INIT_EQUIP = 11001;
    public const int MISC_NEED_IDX = 1;
    public const int MISC_SPEED_IDX = 2;
    public const int MISC_2DECLINE_IDX = 3;

    public const int CPLAYER_STATE_UNKNOWN = (int)PlayerMode.eNone;
    public const int CPLAYER_STATE_HUMAN = (int)PlayerMode.eHuman;
    public const int CPLAYER_STATE_ROBOT = (int)PlayerMode.eRobot;

    public const int NULL_ID = 0;
    public const int NULL_SKILL = 0;
    public const int GENDER_FEMALE = (int)SEXType.eFemale;
    public const int DEFAULT_HUMAN_MAX_ATK_SEQ = 3;
    public const int DEFAULT_ROBOT_MAX_ATK_SEQ = 3;

    /// <summary>
    /// FightingRecord.iType: 0 the wave stages, 1 the arena; 2 is not set anywhere.
    /// </summary>
    public enum GAME_MODE
    {
        WAVE = 0,
        ARENA = 1,
        ARCADE = 2,
    }

    /// <summary>
    /// IDs of prompt.xml entries.
    /// </summary>
    public enum PROMPT_ID
    {
        LEVEL_SELECT = 1,
    }

    #endregion

    #region Table

    /// <summary>
    /// Passed to every TableUpdater.LoadTable call and appended to the version string. VersionInfo
    /// caches its text, so a change made after VersionInfo is first read does not show there.
    /// </summary>
    public static int iTableVersion = 0;

    #region UI Content
    /// <summary>
    /// One instance per language, each filled by StartDownload. The m_pUIContentTable property
    /// below chooses between them.
    /// </summary>
    public static CUIContentTable m_pUIContentTableENG = new CUIContentTable();
    public static CUIContentTable m_pUIContentTableTW = new CUIContentTable();
    public static CUIContentTable m_pUIContentTableCN = new CUIContentTable();



    /// <summary>
    /// The table is chosen on every read, so a language switch takes effect at the next lookup
    /// without reloading. Any code other than ENG, TW or CN falls back to the English table.
    /// </summary>
    public static CUIContentTable m_pUIContentTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pUIContentTableENG;
                case "TW":
                    return m_pUIContentTableTW;
                case "CN":
                    return m_pUIContentTableCN;
            }
            return m_pUIContentTableENG;
        }
    }




    #endregion
    #region Item
    /// <summary>
    /// Language-independent item rows. ItemName follows an entry's m_iNameID into the localized
    /// name table.
    /// </summary>
    public static CItemTable m_pItemTable = new CItemTable();

    public static CItemNameTable m_pItemNameTableENG = new CItemNameTable();
    public static CItemNameTable m_pItemNameTableTW = new CItemNameTable();
    public static CItemNameTable m_pItemNameTableCN = new CItemNameTable();



    /// <summary>
    /// Same per-read language choice as m_pUIContentTable, with English as the fallback.
    /// </summary>
    public static CItemNameTable m_pItemNameTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pItemNameTableENG;
                case "TW":
                    return m_pItemNameTableTW;
                case "CN":
                    return m_pItemNameTableCN;
            }
            return m_pItemNameTableENG;
        }
    }



    public static CItemSuitTable m_pItemSuitTable = new CItemSuitTable();

    public static CItemSuitNameTable m_pItemSuitNameTableENG = new CItemSuitNameTable();
    public static CItemSuitNameTable m_pItemSuitNameTableTW = new CItemSuitNameTable();
    public static CItemSuitNameTable m_pItemSuitNameTableCN = new CItemSuitNameTable();



    /// <summary>
    /// Chooses the suit-name table for the current language on each access. Unknown codes get
    /// English.
    /// </summary>
    public static CItemSuitNameTable m_pItemSuitNameTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                
                case "ENG":
                    return m_pItemSuitNameTableENG;
                case "TW":
                    return m_pItemSuitNameTableTW;
                case "CN":
                    return m_pItemSuitNameTableCN;
            }
            return m_pItemSuitNameTableENG;
        }
    }



    public static StoreTable m_pStoreTable = new StoreTable();
    public static CPlayerLevelTable m_pPlayerLevelTable = new CPlayerLevelTable();
    public static CPlayerAttrLevelTable m_pPlayerAttrLevelTable = new CPlayerAttrLevelTable();
    /// <summary>
    /// Private, so other code reads these only through ArenaConditionTable and ArenaRewardTable and
    /// cannot replace the instances StartDownload fills.
    /// </summary>
    private static CArenaConditionTable m_pArenaConditionTable = new CArenaConditionTable();
    private static CArenaRewardTable m_pArenaRewardTable = new CArenaRewardTable();
    public static CMonsterTable m_pMonsterTable = new CMonsterTable();
    public static CMiscTable m_pMiscTable = new CMiscTable();
    public static InfluenceTable m_pInfluenceTable = new InfluenceTable();
    #endregion
    #region Ptk
    public static CPoseRateTable m_pPoseRateTable = new CPoseRateTable();
    public static CPoseTable m_pBoyPoseTable = new CPoseTable();
    public static CPoseTable m_pGirlPoseTable = new CPoseTable();
    public static CPoseTable m_pRobotPoseTable = new CPoseTable();
    public static CPoseTable m_pMonsterPoseTable = new CPoseTable();
    /// <summary>
    /// Filled at the end of StartDownload from the TextAssets under the Resources folder bsc, not
    /// through TableUpdater.
    /// </summary>
    public static BscDataParser m_pBscData = new BscDataParser();
    public static SkillTable m_pSkillTable = new SkillTable();
    public static CFriendBonusTable m_pFriendBonusTable = new CFriendBonusTable();
    public static ColorTable m_pColorTable = new ColorTable();
    public static ColorTicketTable m_pColorTicketTable = new ColorTicketTable();
    public static CSceneMusicTable m_pSceneMusicTable = new CSceneMusicTable();
    public static CVoiceTable m_pVoiceTable = new CVoiceTable();
    #endregion
    #region Drop

    public static CSceneObjectDropTable m_pSceneObjectDropTable = new CSceneObjectDropTable();
    public static CObjectDropTable m_pObjectDropTable = new CObjectDropTable();
    public static CMonsterDropTable m_pMonsterDropTable = new CMonsterDropTable();
    public static CPotionDropTable m_pPotionDropTable = new CPotionDropTable();
    public static CDropTable m_pDropTable = new CDropTable();
    public static CDropContentTable m_pDropContentTable = new CDropContentTable();
    public static CPresentTable m_pPresentTable = new CPresentTable();
    public static CGearTable m_pGearTable = new CGearTable();
    public static CSuggestTable m_pSuggestTable = new CSuggestTable();

    #endregion

    #region Achievement
    /// <summary>
    /// Achievement rows per language. m_pAchievementTable picks one on each read and falls back to
    /// English.
    /// </summary>
    public static AchievementTable m_pAchievementTableENG = new AchievementTable();
    public static AchievementTable m_pAchievementTableTW = new AchievementTable();
    public static AchievementTable m_pAchievementTableCN = new AchievementTable();


    public static AchievementTable m_pAchievementTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pAchievementTableENG;
                case "TW":
                    return m_pAchievementTableTW;
                case "CN":
                    return m_pAchievementTableCN;
            }
            return m_pAchievementTableENG;
        }
    }
    #endregion

    #region Quest
    public static QuestTable m_pQuestTable = new QuestTable();
    /// <summary>
    /// Quest text, score NPC and level tip tables have language copies but no selector property in
    /// this class. The plain-named field holds the table loaded from the file without a language
    /// suffix.
    /// </summary>
    public static QuestTextTable m_pQuestTextTable = new QuestTextTable();
    public static QuestTextTable m_pQuestTextTableTW = new QuestTextTable();
    public static QuestTextTable m_pQuestTextTableCN = new QuestTextTable();
    public static QuestRewardTable m_pQuestRewardTable = new QuestRewardTable();
    public static ScoreNPCTable m_pScoreNPCTable = new ScoreNPCTable();
    public static ScoreNPCTable m_pScoreNPCTableTW = new ScoreNPCTable();
    
    #endregion

    #region

    public static LevelTipTable m_pLevelTipTable = new LevelTipTable();
    public static LevelTipTable m_pLevelTipTableTW = new LevelTipTable();
    public static LevelTipTable m_pLevelTipTableCN = new LevelTipTable();


    public static CLoadingTipTable m_pLoadingTipTableENG = new CLoadingTipTable();
    public static CLoadingTipTable m_pLoadingTipTableTW = new CLoadingTipTable();
    public static CLoadingTipTable m_pLoadingTipTableCN = new CLoadingTipTable();



    /// <summary>
    /// Same per-read language choice for loading tips, with English for any other code.
    /// </summary>
    public static CLoadingTipTable m_pLoadingTipTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pLoadingTipTableENG;
                case "TW":
                    return m_pLoadingTipTableTW;
                case "CN":
                    return m_pLoadingTipTableCN;
            }
            return m_pLoadingTipTableENG;
        }
    }




    #endregion

    

    #region 特定 : map - monsterCount;
 
  
   
    public static CDestroyObjectTable m_pDestroyObjectTable = new CDestroyObjectTable();

    #endregion

    #region Activity-LoginReword
    /// <summary>
    /// m_pLoginRewardTable holds the language-independent rows. The name tables beside it supply
    /// the title and content for each language.
    /// </summary>
    public static CLoginRewardTable m_pLoginRewardTable = new CLoginRewardTable();
    public static CLoginRewardNameTable m_pLoginRewardNameTableENG = new CLoginRewardNameTable();
    public static CLoginRewardNameTable m_pLoginRewardNameTableTW = new CLoginRewardNameTable();
    public static CLoginRewardNameTable m_pLoginRewardNameTableCN = new CLoginRewardNameTable();



    public static CLoginRewardNameTable m_pLoginRewardNameTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pLoginRewardNameTableENG;
                case "TW":
                    return m_pLoginRewardNameTableTW;
                case "CN":
                    return m_pLoginRewardNameTableCN;
            }
            return m_pLoginRewardNameTableENG;
        }
    }

    #endregion
    
    #region Monster
    public static AIBehaviorTable m_pAIBehaviorTable = new AIBehaviorTable();
    public static AIStateTable m_pAIStateTable = new AIStateTable();
    public static AISummonTable m_pAISummonTable = new AISummonTable();
    public static AITable m_pAITable = new AITable();
    public static MonsterArtTable m_pMonsterArtTable = new MonsterArtTable();
    /// <summary>
    /// Keyed by monster-enter table name: level_beginner, arena_1_01 to arena_1_05, and level_1_01
    /// to level_1_10. StartDownload adds each key once and later reloads into the instance already
    /// stored.
    /// </summary>
    public static Dictionary<string, MonsterEnterTable> m_mapMonsterEnter = new Dictionary<string, MonsterEnterTable>();

    #endregion



    #region XML
    /// <summary>
    /// Filled from the prompt file in StartDownload through TableUpdater.LoadXmlDocument.
    /// </summary>
    public static System.Xml.XmlDocument m_xmlDoc = new System.Xml.XmlDocument();
    #endregion

    /// <summary>
    /// Set only as the last step of StartDownload and cleared by ForceDownload. While it is false,
    /// every read of ReadyToUse starts a full load.
    /// </summary>
    public static bool m_bReady = false;

    #endregion

    #region Combo
    public static Dictionary<int, int> m_mapComboRewardTime = new Dictionary<int, int>();
    #endregion

    #region Load And Save Scenario

    static string m_sVersionInfo = string.Empty;

    #endregion

    #region Fighting Sence
    /// <summary>
    /// Returns the name recorded by LoadScene or LoadTestScene. During an asynchronous load this is
    /// the target scene, not the one Unity currently reports.
    /// </summary>
    public static String loadedLevelName
    {
        get
        {
            return m_sCurrentSceneName;
        }
    }

    public static CArenaConditionTable ArenaConditionTable
    {
        get
        {
            return m_pArenaConditionTable;
        }
    }

    public static CArenaRewardTable ArenaRewardTable
    {
        get
        {
            return m_pArenaRewardTable;
        }
    }



    #endregion

    /// <summary>
    /// Built once and cached, so later changes to iTableVersion, the language or the play time do
    /// not appear. An empty string marks the not-yet-built state.
    /// </summary>
    public static string VersionInfo
    {
        get
        {
            if (m_sVersionInfo == string.Empty)
            {
                string version = "0.0.33";
                string iphoneversion = ServerInterface.Version();
                string sLanguage = ServerInterface.GetLanguage();

                // The fallback 0.0.33 is kept only when ServerInterface.Version() returns an empty
                // string.
                if (iphoneversion != string.Empty)
                {
                    version = iphoneversion;
                }

                // With version 1.2 and iTableVersion 7 this line gives the game name, two
                // newlines, then Version 1.2.7.
                m_sVersionInfo = sGameName + "\n\nVersion " + version + "." + iTableVersion;
                m_sVersionInfo += "\n\n[" + sLanguage + "]";
                // The stored PR_PlayTime value is divided by 60f, so the result is a float: 90
                // becomes 1.5.
                m_sVersionInfo += "( " + MPlayerPrefab.GetInt("PR_PlayTime", 0) / 60f + " )";
            }
            return m_sVersionInfo;
        }
    }

    /// <summary>
    /// Returns the current-language text. A missing ID gives the ID wrapped in asterisks, so an
    /// absent 1000200 yields *1000200*.
    /// </summary>
    public static string UIContent(int iUIContentID)
    {

        // ReadyToUse comes first in the condition, so all tables are loaded before the key check
        // runs.
        if (ReadyToUse && m_pUIContentTable.m_mapEntry.ContainsKey(iUIContentID))
            return m_pUIContentTable.m_mapEntry[iUIContentID].m_Text;

        return ("*" + iUIContentID + "*");
    }

    #region login Reward

    /// <summary>
    /// Title and content both come from the same current-language entry. An unknown ID gives a
    /// placeholder tagged with the method name, such as *LoginRewardTitle5* or
    /// *LoginRewardContent5*.
    /// </summary>
    public static string LoginRewardTitle(int iID)
    { 
        if(ReadyToUse &&  m_pLoginRewardNameTable.m_mapEntry.ContainsKey(iID))
            return m_pLoginRewardNameTable.m_mapEntry[iID].m_sTitle;

        return ("*LoginRewardTitle" + iID + "*");
    }

    public static string LoginRewardContent(int iID)
    {
        if (ReadyToUse && m_pLoginRewardNameTable.m_mapEntry.ContainsKey(iID))
            return m_pLoginRewardNameTable.m_mapEntry[iID].m_sContent;
        return ("*LoginRewardContent" + iID + "*");
    }

    #endregion

    /// <summary>
    /// Two-step lookup: the item row gives m_iNameID, and that ID, not the item ID, is the key into
    /// the localized name table. If either lookup fails the result is *ITEM*, the item ID and an
    /// asterisk, for example *ITEM*42*.
    /// </summary>
    public static string ItemName(int iItemID)
    {
        if (ReadyToUse && m_pItemTable.m_mapEntry.ContainsKey(iItemID)
            && m_pItemNameTable.m_mapEntry.ContainsKey(m_pItemTable.m_mapEntry[iItemID].m_iNameID))
            return m_pItemNameTable.m_mapEntry[m_pItemTable.m_mapEntry[iItemID].m_iNameID].m_sName;

        return ("*ITEM*" + iItemID + "*");
    }

    /// <summary>
    /// Unlike ItemName, the suit ID is the key into the name table directly, with no
    /// language-independent row in between.
    /// </summary>
    public static string ItemSuitName(int iItemSuitID)
    {
        if (ReadyToUse && m_pItemSuitNameTable.m_mapEntry.ContainsKey(iItemSuitID))
            return m_pItemSuitNameTable.m_mapEntry[iItemSuitID].m_sName;

        return ("*ITEM_SUIT*" + iItemSuitID + "*");
    }

    /// <summary>
    /// Returns the shared table entry itself, or null when the ID is unknown, so callers must check
    /// for null.
    /// </summary>
    public static ItemTableEntry Item(int iItemID)
    {
        if (ReadyToUse && m_pItemTable.m_mapEntry.ContainsKey(iItemID))
            return m_pItemTable.m_mapEntry[iItemID];

        return null;
    }

    //isWeaponD : 1~100 : 主武器, 1001~1100 : 機甲武器
    public static int GetPlayerWeaponType(int iPartID)
    {
        if (iPartID >= 1 && iPartID <= 100)
            return WEAPON_KATANA;
        if (iPartID >= 2 && iPartID <= 200)
            return WEAPON_DOUBLE_AXE;
        if (iPartID >= 3 && iPartID <= 300)
            return WEAPON_BOW;
        if (iPartID >= 1001 && iPartID <= 1100)
            return WEAPON_SWORD;
        if (iPartID >= 1101 && iPartID <= 1200)
            return WEAPON_KNIFE;
        if (iPartID >= 1201 && iPartID <= 1300)
            return WEAPON_GUN;

        return 0; //invalid weapon 
    }
    #region 特定 : 回傳現在的地圖難度

    /// <summary>
    /// Reads the two characters at positions 9 and 10, so Fighting_04 parses 04 as 4. Indices 1 to
    /// 3 give level 1, 4 to 6 give level 2, and any other number falls back to 1. A name shorter
    /// than 11 characters throws ArgumentOutOfRangeException, and non-digits there throw
    /// FormatException.
    /// </summary>
    public static int FightingLevel(string sScene)
    {
        int iIndex = int.Parse(sScene.Substring(9, 2));

        if (iIndex >= 1 && iIndex <= 3)
            return 1;

        if (iIndex >= 4 && iIndex <= 6)
            return 2;

        return 1;
    }

    #endregion
    #region 特定 : 回傳現在地圖

    /// <summary>
    /// Maps a scene to its first wave, with three scenes of ten waves per level. Fighting_05 gives
    /// ((5-1)%3)*10+1 = 11, and Fighting_03 gives 21.
    /// </summary>
    public static int FightingWave(string sScene)
    {
        int iIndex = int.Parse(sScene.Substring(9, 2));
        return ((iIndex - 1) % 3) * 10 + 1;
    }

    /// <summary>
    /// The name is Fighting_0 followed by FightingIndex. Level 2, wave 11 gives index 5, so the
    /// result is Fighting_05.
    /// </summary>
    public static string FightingScene(int iLevel, int iWave)
    {
        string sNextScene = "Fighting_0";
        int iSceneIndex = FightingIndex(iLevel, iWave);
        sNextScene += iSceneIndex;

        return sNextScene;
    }

    /// <summary>
    /// Each level spans three scene indices and each scene covers ten waves. Waves 1 to 10 add 0,
    /// 11 to 20 add 1, and 21 to 30 add 2, so level 1 wave 21 gives 0 + 2 + 1 = 3.
    /// </summary>
    public static int FightingIndex(int iLevel, int iWave)
    {
        return (iLevel - 1) * 3 + (iWave - 1) / 10 + 1;
    }

    /// <summary>
    /// Moves forward within a level's group of three and wraps at the end. 1 goes to 2, 2 goes to
    /// 3, and 3 goes back to 1. In the same way 6 returns to 4.
    /// </summary>
    public static string NextScene(string sScene)
    {
        int iIndex = int.Parse(sScene.Substring(9, 2));

        if (iIndex == 3 || iIndex == 6)
            iIndex -= 2;
        else
            iIndex++;

        return "Fighting_0" + iIndex;
    }

    #endregion
    public static void LoadFightingScene(int iLevel, int iWave) { LoadScene(FightingScene(iLevel, iWave)); }

	/// <summary>
	/// Skips only a request for LoadingPage while LoadingPage is already Unity's loaded scene. Any
	/// other request records the name first, so loadedLevelName reports the target at once, then
	/// starts LoadLevelAsync without keeping the returned operation.
	/// </summary>
	public static void LoadScene(string scene) 
    {
        // 如果目前已經處於LoadingPage，就不要在此呼叫。據老闆說這樣會出問題
        if (scene == "LoadingPage" && Application.loadedLevelName == "LoadingPage")
        {
            return;
        }
        m_sCurrentSceneName = scene;
        Application.LoadLevelAsync(scene);
	}

    /// <summary>
    /// Loads the empty scene, unloads unused assets, then loads Test. Unlike LoadScene, it records
    /// whatever Application.loadedLevelName reports right after these calls, not the requested
    /// name.
    /// </summary>
    public static void LoadTestScene()
    {
        Application.LoadLevel("empty"); //會有拿到logout, 等值都為0的直播訊息
        Resources.UnloadUnusedAssets();
        Application.LoadLevel("Test");
        m_sCurrentSceneName = Application.loadedLevelName;
    }

    /// <summary>
    /// Every read calls StartDownload. The first access runs the whole load sequence before
    /// returning, and later reads only return m_bReady.
    /// </summary>
    public static bool ReadyToUse
    {
        get
        {
            StartDownload();
            return m_bReady;
        }
    }

    /// <summary>
    /// Runs only while m_bReady is false. It fills each table in place through TableUpdater using
    /// the current iTableVersion, then loads the prompt XML, then the bsc files. m_bReady is set
    /// last, so an exception part-way leaves the flag false and the next ReadyToUse starts over.
    /// </summary>
    public static void StartDownload()
    {
        if (!m_bReady)
        {
            // In each language group the English table loads first. TW and CN follow from files
            // with the _cht and _cn suffixes.
            TableUpdater.LoadTable(iTableVersion, m_pUIContentTableENG, "ui_content", true);
            TableUpdater.LoadTable(iTableVersion, m_pUIContentTableTW, "ui_content_cht");
            TableUpdater.LoadTable(iTableVersion, m_pUIContentTableCN, "ui_content_cn");


            TableUpdater.LoadTable(iTableVersion, m_pItemTable, "item_table");
            TableUpdater.LoadTable(iTableVersion, m_pItemNameTableENG, "item_name", true);
            TableUpdater.LoadTable(iTableVersion, m_pItemNameTableTW, "item_name_cht");
            TableUpdater.LoadTable(iTableVersion, m_pItemNameTableCN, "item_name_cn");


            TableUpdater.LoadTable(iTableVersion, m_pItemSuitTable, "ui_item_suit", true);
            TableUpdater.LoadTable(iTableVersion, m_pItemSuitNameTableENG, "ui_item_suit_name", true);
            TableUpdater.LoadTable(iTableVersion, m_pItemSuitNameTableTW, "ui_item_suit_name_cht");
            TableUpdater.LoadTable(iTableVersion, m_pItemSuitNameTableCN, "ui_item_suit_name_cn");

            TableUpdater.LoadTable(iTableVersion, m_pStoreTable, "store_table");
            TableUpdater.LoadTable(iTableVersion, m_pPlayerLevelTable, "player_level");
            TableUpdater.LoadTable(iTableVersion, m_pPlayerAttrLevelTable, "player_attr_level");
            TableUpdater.LoadTable(iTableVersion, m_pMonsterTable, "monster_table");
            TableUpdater.LoadTable(iTableVersion, m_pMiscTable, "misc_table");
            TableUpdater.LoadTable(iTableVersion, m_pInfluenceTable, "Influence");
            TableUpdater.LoadTable(iTableVersion, m_pPoseRateTable, "pose_rate");
            TableUpdater.LoadTable(iTableVersion, m_pBoyPoseTable, "boy_pose");
            TableUpdater.LoadTable(iTableVersion, m_pGirlPoseTable, "girl_pose");
            TableUpdater.LoadTable(iTableVersion, m_pRobotPoseTable, "ms_pose");
            TableUpdater.LoadTable(iTableVersion, m_pMonsterPoseTable, "monster_pose");
            TableUpdater.LoadTable(iTableVersion, m_pSkillTable, "skill");
            TableUpdater.LoadTable(iTableVersion, m_pFriendBonusTable, "friend_bonus");
            TableUpdater.LoadTable(iTableVersion, m_pColorTable, "robot_color");
            TableUpdater.LoadTable(iTableVersion, m_pColorTicketTable, "color_ticket");
            TableUpdater.LoadTable(iTableVersion, m_pSceneMusicTable, "scene_music");
            TableUpdater.LoadTable(iTableVersion, m_pVoiceTable, "gender_voice");
            TableUpdater.LoadTable(iTableVersion, m_pSceneObjectDropTable, "scene_object_drop_table");
            TableUpdater.LoadTable(iTableVersion, m_pObjectDropTable, "object_drop_table");
            TableUpdater.LoadTable(iTableVersion, m_pMonsterDropTable, "monster_drop_table");
            TableUpdater.LoadTable(iTableVersion, m_pPotionDropTable, "potion_drop_table");
            TableUpdater.LoadTable(iTableVersion, m_pDropTable, "drop_table");
            TableUpdater.LoadTable(iTableVersion, m_pDropContentTable, "drop_content_table");
            TableUpdater.LoadTable(iTableVersion, m_pPresentTable, "present_table");
            TableUpdater.LoadTable(iTableVersion, m_pGearTable, "gear_table");
            TableUpdater.LoadTable(iTableVersion, m_pSuggestTable, "Marketing_Push");
            
            TableUpdater.LoadTable(iTableVersion, m_pAchievementTableENG, "achievement_table", true);
            TableUpdater.LoadTable(iTableVersion, m_pAchievementTableTW, "achievement_table_cht");
            TableUpdater.LoadTable(iTableVersion, m_pAchievementTableCN, "achievement_table_cn");

            TableUpdater.LoadTable(iTableVersion, m_pQuestTable, "quest_table");
            TableUpdater.LoadTable(iTableVersion, m_pQuestTextTable, "quest_text_table");
            TableUpdater.LoadTable(iTableVersion, m_pQuestTextTableTW, "quest_text_table_cht");
            TableUpdater.LoadTable(iTableVersion, m_pQuestTextTableCN, "quest_text_table_cn");
            TableUpdater.LoadTable(iTableVersion, m_pQuestRewardTable, "quest_reward_table");
            TableUpdater.LoadTable(iTableVersion, m_pScoreNPCTable, "score_npc_table");
            TableUpdater.LoadTable(iTableVersion, m_pScoreNPCTableTW, "score_npc_table_cht");

            TableUpdater.LoadTable(iTableVersion, m_pLevelTipTable, "level_tip_table");
            TableUpdater.LoadTable(iTableVersion, m_pLevelTipTableTW, "level_tip_table_cht");
            TableUpdater.LoadTable(iTableVersion, m_pLevelTipTableCN, "level_tip_table_cn");

            TableUpdater.LoadTable(iTableVersion, m_pLoadingTipTableENG, "loading_tip_table", true);
            TableUpdater.LoadTable(iTableVersion, m_pLoadingTipTableTW, "loading_tip_table_cht");
            TableUpdater.LoadTable(iTableVersion, m_pLoadingTipTableCN, "loading_tip_table_cn");

            TableUpdater.LoadTable(iTableVersion, m_pArenaConditionTable, "Arena_Condition");
            TableUpdater.LoadTable(iTableVersion, m_pArenaRewardTable, "Arena_Reward");


            
            TableUpdater.LoadTable(iTableVersion, m_pDestroyObjectTable, "destroy_object", true);
            
            TableUpdater.LoadTable(iTableVersion, m_pLoginRewardTable, "login_reward");
            TableUpdater.LoadTable(iTableVersion, m_pLoginRewardNameTableENG, "login_reward_name");
            TableUpdater.LoadTable(iTableVersion, m_pLoginRewardNameTableTW, "login_reward_name_cht");
            TableUpdater.LoadTable(iTableVersion, m_pLoginRewardNameTableCN, "login_reward_name_cn");
            
            
            TableUpdater.LoadTable(iTableVersion, m_pAIBehaviorTable, "ai_behavior");
            TableUpdater.LoadTable(iTableVersion, m_pAIStateTable, "ai_state_change");
            TableUpdater.LoadTable(iTableVersion, m_pAISummonTable, "ai_summon");
            TableUpdater.LoadTable(iTableVersion, m_pAITable, "ai");
            TableUpdater.LoadTable(iTableVersion, m_pMonsterArtTable, "monster_art");
            // Keys are added only on the first load, so ForceDownload reloads into the same
            // MonsterEnterTable objects.
            if (m_mapMonsterEnter.ContainsKey("level_beginner") == false)
                m_mapMonsterEnter.Add("level_beginner", new MonsterEnterTable());
            TableUpdater.LoadTable(iTableVersion, m_mapMonsterEnter["level_beginner"], "level_beginner");
            // Builds arena_1_01 through arena_1_05. Every i here is below 10, so each gets a
            // padding zero.
            for (int i = 1; i <= 5; ++i)
            {
                string sArenaTableName = "arena_1_";
                if (i < 10)
                    sArenaTableName = sArenaTableName + "0" + i;
                else
                    sArenaTableName = sArenaTableName + i;

                if (m_mapMonsterEnter.ContainsKey(sArenaTableName) == false)
                    m_mapMonsterEnter.Add(sArenaTableName, new MonsterEnterTable());
                TableUpdater.LoadTable(iTableVersion, m_mapMonsterEnter[sArenaTableName], sArenaTableName);
            }
            // Builds level_1_01 to level_1_09 with a padding zero and level_1_10 without one.
            for (int i = 1; i <= 10; ++i)
            {
                string sTableName = "level_1_";
                if (i < 10)
                    sTableName = sTableName + "0" + i;
                else
                    sTableName = sTableName + i;

                if (m_mapMonsterEnter.ContainsKey(sTableName) == false)
                    m_mapMonsterEnter.Add(sTableName, new MonsterEnterTable());
                TableUpdater.LoadTable(iTableVersion, m_mapMonsterEnter[sTableName], sTableName);
            }
            TableUpdater.LoadXmlDocument(iTableVersion, m_xmlDoc, "prompt");

            // Loads each TextAsset under Resources/bsc and parses it by asset name. A failed file
            // is logged, the rest still load, and m_bReady is still set afterwards.
            UnityEngine.Object[] bscFile = Resources.LoadAll("bsc", typeof(TextAsset));
            for (int i = 0; i < bscFile.Length; ++i)
            {
                string sFileName = bscFile[i].name;
                if (m_pBscData.ParseFromFile(sFileName) == false)
                    Debug.Log("Load " + sFileName + ".txt Fail");
            }

            m_bReady = true;
        }
    }

    /// <summary>
    /// Clears the ready flag and reloads every table into the existing instances. VersionInfo keeps
    /// its cached text.
    /// </summary>
    public static void ForceDownload()
    {
        m_bReady = false;
        StartDownload();
    }

}
