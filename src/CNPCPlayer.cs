/*
 * Drives a companion character that the game controls rather than the player. LoadData fills its
 * identity, level and equipment from saved prefs, falling back to defaults from misc table entry
 * 11001, and then recalculates attributes. LoadFriendPartColor applies saved part colours.
 * DelayChange arms a timer that Update counts down; when it runs out, Update switches human or
 * robot mode and calls InitAI again, which attaches and starts the NPC AI components on Model.
 */
using UnityEngine;

public class CNPCPlayer : CPlayer
{
    public string m_sFriendID;
    public string m_sName;
    public float m_fXpBonus;
    public float m_fRidingBonus;
    /// <summary>
    /// Last AI table ID passed to InitAI(int); it stays 0 until that method first runs.
    /// </summary>
    private int m_iAIID = 0;

    private int m_iChangeMode;
    private bool m_bWaitChange = false;
    private float m_fDelayChangeTime;
    /// <summary>
    /// A call is ignored while HP is 0 or below. A later call replaces any pending mode and time.
    /// The mode is compared against PlayerMode.eHuman and eRobot in Update; any other value still
    /// re-runs InitAI when the timer ends.
    /// </summary>
    public void DelayChange(int iMode, float fTime)
    {
        if (HP <= 0) return;
        m_iChangeMode = iMode;
        m_bWaitChange = true;
        m_fDelayChangeTime = fTime;
    }

    protected override void OnDestroy()
    {
        // Runs this class's Release before the base teardown, then clears object references held
        // for this instance.
        base.Release();
        base.OnDestroy();

        MRelease.ClearAllObjectPoint(this);
    }

    #region Update
    void Update()
    {
        if (m_vInfluenceManager.Count > 0)
        {
            bool isDirty = false;
            // After a RemoveAt, i is stepped back so the element that shifted into slot i is still
            // updated this frame.
            for (int i = 0; i != m_vInfluenceManager.Count; i++)
            {
                m_vInfluenceManager[i].Update(Time.deltaTime);
                if (m_vInfluenceManager[i].IsCompleted())
                {
                    isDirty = true;
                    m_vInfluenceManager.RemoveAt(i);
                    i--;
                }
            }

            // Attributes are recalculated once per frame, after all completed influences are gone,
            // not once per removal.
            if (isDirty)
            {
                _CalculateAttr();
            }
        }

        if (HP > 0 && m_bWaitChange)
        {
            // Counting only runs while HP > 0, so the timer pauses while the companion is dead and
            // the change stays pending. Example: fTime 2 at 60 fps fires after about 120 frames.
            m_fDelayChangeTime -= Time.deltaTime;
            if (m_fDelayChangeTime <= 0)
            {
                if (m_iChangeMode == (int)PlayerMode.eHuman)
                {
                    SwitchHumanMode();
                }
                else if (m_iChangeMode == (int)PlayerMode.eRobot)
                {
                    SwitchRobotMode();

                    CharAnimation.PlayMySFX("buff_unique", 5.0f);
                }

                InitAI();
                m_bWaitChange = false;
            }
        }
    }
    #endregion

    public void LoadData()
    {
        m_sFriendID = MPlayerPrefab.GetString("Friend_ID", string.Empty);
        // A saved friend ID takes priority, then a stranger ID. If both are empty, _CreateNewData
        // supplies the defaults.
        if (m_sFriendID == string.Empty)
        {
            m_sFriendID = MPlayerPrefab.GetString("Stranger_ID", string.Empty);
        }

        if (m_sFriendID.Length == 0)
        {
            _CreateNewData();
        }
        else
        {
            m_sName = MPlayerPrefab.GetString("Friend_Name");
            m_fXpBonus = MPlayerPrefab.GetFloat("Friend_XP_Bonus", 0f);
            m_fRidingBonus = MPlayerPrefab.GetFloat("Friend_Riding_Bonus", 0f);

            SEX = MPlayerPrefab.GetInt("Friend_Sex");

            m_Attr[(int)CHAR_ATTR.eLv] = MPlayerPrefab.GetInt("Friend_Level", 1);

            // Each equipment key falls back to the same misc parameter that _CreateNewData uses.
            // Params 1 to 4 are the human weapon, head, body and leg. Params 5 to 10 are the robot
            // weapon, head, body, leg, hand and back.
            CMiscEntry pMisc = CommonData.m_pMiscTable.m_mapEntry[11001];
            m_iEquipID[(int)EQUIP.eHumanHead] = MPlayerPrefab.GetInt("Friend_Human_Head", pMisc.m_Params[2]);
            m_iEquipID[(int)EQUIP.eHumanBody] = MPlayerPrefab.GetInt("Friend_Human_Body", pMisc.m_Params[3]);
            m_iEquipID[(int)EQUIP.eHumanLeg] = MPlayerPrefab.GetInt("Friend_Human_Leg", pMisc.m_Params[4]);
            m_iEquipID[(int)EQUIP.eHumanWeaponStart] = MPlayerPrefab.GetInt("Friend_Human_Weapon", pMisc.m_Params[1]);
            m_iCurrentHumanWeapon = m_iEquipID[(int)EQUIP.eHumanWeaponStart];

            m_iEquipID[(int)EQUIP.eRobotHead] = MPlayerPrefab.GetInt("Friend_Robot_Head", pMisc.m_Params[6]);
            m_iEquipID[(int)EQUIP.eRobotBody] = MPlayerPrefab.GetInt("Friend_Robot_Body", pMisc.m_Params[7]);
            m_iEquipID[(int)EQUIP.eRobotHand] = MPlayerPrefab.GetInt("Friend_Robot_Hand", pMisc.m_Params[9]);
            m_iEquipID[(int)EQUIP.eRobotLeg] = MPlayerPrefab.GetInt("Friend_Robot_Leg", pMisc.m_Params[8]);
            m_iEquipID[(int)EQUIP.eRobotBack] = MPlayerPrefab.GetInt("Friend_Robot_Back", pMisc.m_Params[10]);
            m_iEquipID[(int)EQUIP.eRobotWeaponStart] = MPlayerPrefab.GetInt("Friend_Robot_Weapon", pMisc.m_Params[5]);
            m_iCurrentRobotWeapon = m_iEquipID[(int)EQUIP.eRobotWeaponStart];

            CheckEquipID();
        }

        _CalculateAttr();
    }

    public void LoadFriendPartColor()
    {
        string[] colorProperty = new string[3] { "ColorR", "ColorG", "ColorB" };
        // Loops from eHumanWeaponEnd up to, but not including, eRobotWeaponStart. Each key is the
        // JsonEquip name of the part plus a channel suffix.
        for (EQUIP loop = EQUIP.eHumanWeaponEnd; loop < EQUIP.eRobotWeaponStart; loop++)
        {
            int r = MPlayerPrefab.GetInt(CommonData.JsonEquip[(int)loop] + colorProperty[0], -1);
            int g = MPlayerPrefab.GetInt(CommonData.JsonEquip[(int)loop] + colorProperty[1], -1);
            int b = MPlayerPrefab.GetInt(CommonData.JsonEquip[(int)loop] + colorProperty[2], -1);

            // A missing channel reads as -1 and reverts the part to its default colour. Otherwise
            // the 0–255 values are scaled to 0–1; for example 255, 128, 0 becomes (1, about 0.502,
            // 0).
            if (r != -1 && g != -1 && b != -1)
            {
                ChangePartColor((int)loop, m_iEquipID[(int)loop], new Color(r / 255f, g / 255f, b / 255f));
            }
            else
            {
                RevertPartColor((int)loop);
            }
        }
    }

    void _CreateNewData()
    {
        // Current human and robot weapons are copied from the weapon start slots, the same as in
        // LoadData.
        m_sFriendID = "mercenary";
        m_sName = "mercenary";
        m_fXpBonus = 0f;
        m_fRidingBonus = 0f;

        m_Attr[(int)CHAR_ATTR.eLv] = 1;

        CMiscEntry pMisc = CommonData.m_pMiscTable.m_mapEntry[11001];
        m_iEquipID[(int)EQUIP.eHumanHead] = pMisc.m_Params[2];
        m_iEquipID[(int)EQUIP.eHumanBody] = pMisc.m_Params[3];
        m_iEquipID[(int)EQUIP.eHumanLeg] = pMisc.m_Params[4];
        m_iEquipID[(int)EQUIP.eHumanWeaponStart] = pMisc.m_Params[1];
        m_iCurrentHumanWeapon = m_iEquipID[(int)EQUIP.eHumanWeaponStart];

        m_iEquipID[(int)EQUIP.eRobotHead] = pMisc.m_Params[6];
        m_iEquipID[(int)EQUIP.eRobotBody] = pMisc.m_Params[7];
        m_iEquipID[(int)EQUIP.eRobotHand] = pMisc.m_Params[9];
        m_iEquipID[(int)EQUIP.eRobotLeg] = pMisc.m_Params[8];
        m_iEquipID[(int)EQUIP.eRobotBack] = pMisc.m_Params[10];
        m_iEquipID[(int)EQUIP.eRobotWeaponStart] = pMisc.m_Params[5];
        m_iCurrentRobotWeapon = m_iEquipID[(int)EQUIP.eRobotWeaponStart];
    }

    /// <summary>
    /// IDs of the companion's rows in the AI table (CommonData.m_pAITable).
    /// </summary>
    public enum AI_LABEL
    {
        NPCDEFAULT = 1,
        NPCDEFAULT_ROBOT = 2,
    }

    public void InitAI()
    {
        if (IsRobotMode)
        {
            InitAI((int)AI_LABEL.NPCDEFAULT_ROBOT);
        }
        InitAI((int)AI_LABEL.NPCDEFAULT);
    }

    public void InitAI(int ai_id)
    {
        m_iAIID = ai_id;
        // Turns off the SuperCharController on Model. WalkAround and NPCAI are added only once,
        // but NPCAI.Init runs on every call with the new ID.
        Model.GetComponent<SuperCharController>().enabled = false;

        if (Model.GetComponent<WalkAround>() == null)
            Model.AddComponent<WalkAround>();

        if (Model.GetComponent<NPCAI>() == null)
        {
            Model.AddComponent<NPCAI>();
        }

        Model.GetComponent<NPCAI>().Init(m_iAIID);

        // The radar texture is loaded only when the radar component is first added. Later calls
        // keep the component and texture that already exist.
        if (Model.GetComponent<HUDTargetRadar>() == null)
        {
            Model.AddComponent<HUDTargetRadar>();
            Model.GetComponent<HUDTargetRadar>().radarTexture = (Texture)Resources.Load("ScenePageData/FightingHUD/ENG/K1_120110_29_8");
        }
    }//InitAI()
}//class CNPCPlayer
