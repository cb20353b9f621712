/*
 * Builds a display-only copy of the player. It loads attributes and equipment from saved prefs, or
 * defaults when no save exists, builds the human and robot models, strips gameplay components off
 * them, and attaches a CCharAnimationDisplayer to each. PreDisplay must run before ReleaseDisplay,
 * the reload methods and DisplayPlayIdle, since they use the two model references and Model. The
 * reload methods rebuild parts and weapon trails, then push the current weapon type into the
 * current model's animation displayer.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Actor/CMainPlayerDisplayer")]

public class CMainPlayerDisplayer : CMainPlayer
{
    GameObject m_HumanRef;
    GameObject m_RobotRef;
    
    public CMainPlayerDisplayer()
    {
       
    }

    /// <summary>
    /// CMainPlayerLoader sets this before PreDisplay, so the value is in place when the models and
    /// their displayers are built.
    /// </summary>
    public int DisplaySEX { get { return m_iSex; } set { m_iSex = value; } }
    public GameObject DisplayHumanModel { get { return m_HumanRef; } }
    public GameObject DisplayRobotModel { get { return m_RobotRef; } }
    public int[] EquipIDs { set { this.m_iEquipID = value; } }

    /// <summary>
    /// Destroys both models and clears the references; PreDisplay rebuilds them.
    /// </summary>
    public void ReleaseDisplay()
    {
        MonoBehaviour.Destroy(m_HumanRef);
        m_HumanRef = null;
        MonoBehaviour.Destroy(m_RobotRef);
        m_RobotRef = null;
    }

    /// <summary>
    /// Order matters: data is loaded first so the equipment IDs exist, then human mode is switched
    /// on before the models are taken and reparented.
    /// </summary>
    public void PreDisplay()
    {
        DisplayLoadData();

        SwitchHumanMode();
        while (this.Model == null) { } 

        m_HumanRef = m_pHuman;
        m_HumanRef.layer = gameObject.layer;
        m_HumanRef.transform.parent = this.transform;
        m_HumanRef.transform.localPosition = Vector3.zero;
        m_HumanRef.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

        {//! 应该只有自己可以有的行为。
            SuperCharAnimation pSA = m_HumanRef.GetComponent<SuperCharAnimation>();
            if (pSA)
            { pSA.enabled = false; MonoBehaviour.Destroy(pSA); }
            SuperCharController pSC = m_HumanRef.GetComponent<SuperCharController>();
            if (pSC)
            { pSC.enabled = false; MonoBehaviour.Destroy(pSC); }
            HealthController pHC = m_HumanRef.GetComponent<HealthController>();
            if (pHC)
            { pHC.enabled = false; MonoBehaviour.Destroy(pHC); }
            CharacterController pCC = m_HumanRef.GetComponent<CharacterController>();
            if (pCC)
            { pCC.enabled = false; MonoBehaviour.Destroy(pCC); }

            CCharAnimationDisplayer pCA = m_HumanRef.AddComponent<CCharAnimationDisplayer>();
            // Setting AttachedPC runs AttemptAwake and picks the weapon right away, so the
            // displayer works even when Awake was not called.
            pCA.AttachedPC = this;
        }

        m_RobotRef = m_pRobot;
        m_RobotRef.layer = gameObject.layer;
        m_RobotRef.transform.parent = this.transform;
        m_RobotRef.transform.localPosition = Vector3.zero;
        m_RobotRef.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

        {//! 应该只有自己可以有的行为。
            SuperCharAnimation pSA = m_RobotRef.GetComponent<SuperCharAnimation>();
            if (pSA)
            { pSA.enabled = false; MonoBehaviour.Destroy(pSA); }
            SuperCharController pSC = m_RobotRef.GetComponent<SuperCharController>();
            if (pSC)
            { pSC.enabled = false; MonoBehaviour.Destroy(pSC); }
            HealthController pHC = m_RobotRef.GetComponent<HealthController>();
            if (pHC)
            { pHC.enabled = false; MonoBehaviour.Destroy(pHC); }
            CharacterController pCC = m_RobotRef.GetComponent<CharacterController>();
            if (pCC)
            { pCC.enabled = false; MonoBehaviour.Destroy(pCC); }
            CCharAnimationDisplayer pCA = m_RobotRef.AddComponent<CCharAnimationDisplayer>();
            pCA.AttachedPC = this;
        }
    }

    /// <summary>
    /// With the "PC_Name" key, attributes from eLv up to, but not including, eAttrEnd are read as
    /// "PC_" plus the attribute name, and equipment as indexed keys. Without it, equipment IDs are
    /// checked, level 1 and 0 exp are set, and TestPCType can override. _CalculateAttr runs in both
    /// cases.
    /// </summary>
    public void DisplayLoadData()
    {
        if (MPlayerPrefab.HasKey("PC_Name"))
        {
            for (int idx = (int)CHAR_ATTR.eLv; idx != (int)CHAR_ATTR.eAttrEnd; idx++)
            {
                string key = "PC_" + CCharacterAttr.m_AttrString[idx];
                m_Attr[idx] = MPlayerPrefab.GetInt(key);
            }

            #region
            for (int idx = 0; idx != m_iEquipID.Length; idx++)
            {
                string key = "PC_Equip" + idx;
                m_iEquipID[idx] = MPlayerPrefab.GetInt(key);
            }

            m_iCurrentHumanWeapon = MPlayerPrefab.GetInt("PC_CurrentHumanWeapon");
            m_iCurrentRobotWeapon = MPlayerPrefab.GetInt("PC_CurrentRobotWeapon");

            for (int idx = 0; idx != m_iEquipItem.Length; idx++)
            {
                string key = "PC_EquipItem" + idx;
                m_iEquipItem[idx] = MPlayerPrefab.GetInt(key);
            }
            #endregion
        }
        else
        {
            CheckEquipID();
            m_iCurrentHumanWeapon = m_iEquipID[(int)EQUIP.eHumanWeaponA];
            m_iCurrentRobotWeapon = m_iEquipID[(int)EQUIP.eRobotWeaponA];

            m_Attr[(int)CHAR_ATTR.eLv] = 1;
            m_Attr[(int)CHAR_ATTR.eExp] = 0;

            // A missing key reads as 0, which matches neither override.
            int test_type = MPlayerPrefab.GetInt("TestPCType", 0);
            if (test_type == 1)
            {
                // One attack and one defence stand for both the human's and the robot's.
                m_Attr[(int)CHAR_ATTR.eAtk] = 100000000;
                m_Attr[(int)CHAR_ATTR.eDef] = 100000000;
                m_Attr[(int)CHAR_ATTR.eLv] = 80;
            }
            else if (test_type == 2)
            {
                m_Attr[(int)CHAR_ATTR.eAtk] = 100000;
                m_Attr[(int)CHAR_ATTR.eDef] = 0;
                m_Attr[(int)CHAR_ATTR.eLv] = 1;
            }
        }

        _CalculateAttr();
    }

    /// <summary>
    /// Reloads only the active mode's slots: human slots from eHumanHead below 8, robot slots from
    /// 8 below eCount. The robot branch also reloads part colors, and finally the current model's
    /// displayer gets the weapon type with a null skill.
    /// </summary>
    public void DisplayReLoadAvator()
    {
        if (IsHumanMode)
        {
            for (int iLP = (int)EQUIP.eHumanHead; iLP != 8; iLP++)
            {
                _LoadPart(iLP, m_iEquipID[iLP]);
            }

            m_iCurrentHumanWeapon = m_iEquipID[(int)EQUIP.eHumanWeaponA];
            _CombineHumanCharacterModel();
            _BindDragSFX(m_iCurrentHumanWeapon);
        }
        else if (IsRobotMode)
        {
            for (int iLP = 8; iLP != (int)EQUIP.eCount; iLP++)
            {
                _LoadPart(iLP, m_iEquipID[iLP]);
            }

            m_iCurrentRobotWeapon = m_iEquipID[(int)EQUIP.eRobotWeaponA];
            _CombineRobotCharacterModel();
            _BindDragSFX(m_iCurrentRobotWeapon);
            LoadPartColor();
        }
        
        CCharAnimationDisplayer pCA = Model.GetComponent<CCharAnimationDisplayer>();
        if (pCA)
                pCA.ChangeWeapon(GetCurrentWeaponType(), null);
    }

    /// <summary>
    /// Reloads every slot and both weapons. Each model is activated while it is combined and bound,
    /// then set back to its earlier active state, so visibility does not change.
    /// </summary>
    public void DisplayReLoadAvatorBoth()
    {
        for (int iLP = (int)EQUIP.eHumanHead; iLP != (int)EQUIP.eCount; iLP++)
        {
            _LoadPart( iLP, m_iEquipID[iLP] );
        }

        m_iCurrentHumanWeapon = m_iEquipID[(int)EQUIP.eHumanWeaponA];
        m_iCurrentRobotWeapon = m_iEquipID[(int)EQUIP.eRobotWeaponA];

		bool bPreStateOfDisplayHumanModel = DisplayHumanModel.active;
        DisplayHumanModel.SetActiveRecursively(true);
        _CombineHumanCharacterModel();
        _BindDragSFX(m_iCurrentHumanWeapon);
		DisplayHumanModel.SetActiveRecursively(bPreStateOfDisplayHumanModel);

		bool bPreStateOfDisplayRobotModel = DisplayRobotModel.active; 
        DisplayRobotModel.SetActiveRecursively(true);
        _CombineRobotCharacterModel();
        _BindDragSFX(m_iCurrentRobotWeapon);
        LoadPartColor();
        DisplayRobotModel.SetActiveRecursively(bPreStateOfDisplayRobotModel);
        
        CCharAnimationDisplayer pCA = Model.GetComponent<CCharAnimationDisplayer>();
        if (pCA)
            pCA.ChangeWeapon(GetCurrentWeaponType(), null);
    }

    /// <summary>
    /// Plays idle on whichever model is current; does nothing if that model has no displayer.
    /// </summary>
    public void DisplayPlayIdle()
    {
        CCharAnimationDisplayer pCA = Model.GetComponent<CCharAnimationDisplayer>();
        if (pCA)
        {
            pCA.PlayIdle();
        }
    }
}
