/*
 * Keeps one player character with two switchable bodies, a human and a robot, and builds each
 * body's look from equipment. Each slot's item prefab is loaded once and its mesh pieces,
 * materials and bone names are cached in m_vParts; the combine methods then merge the cached slots
 * onto a base model's SkinnedMeshRenderer. m_iMode picks the active body: SwitchHumanMode and
 * SwitchRobotMode load parts on the first switch, create the models if needed, carry position and
 * facing across, and recompute the shared stat array m_Attr. _CalculateAttr builds stats from
 * level tables, upgrade levels, equipment, friend bonuses and influence units, with rates in units
 * of 0.0001. Robot armor colours are queued in m_ColorMap and m_DeleteColorList until
 * SavePartColor writes or deletes them in player prefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayer : MonoBehaviour
{
    /// <summary>
    /// The two body GameObjects are created together by _CreateCharacterModel, except that InitDPC
    /// creates only the human. A switch leaves one of them active, and OnDestroy releases both.
    /// </summary>
    protected GameObject m_pHuman; // 如果需要，pHuman和pRobot有机会合二为一，进一步降低复杂程度，不过那需要对任务系统做大规模修改
    protected GameObject m_pRobot;
    /// <summary>
    /// Holds CPLAYER_STATE_UNKNOWN, _HUMAN or _ROBOT. It stays UNKNOWN until the first switch or
    /// InitDPC. The switch methods treat UNKNOWN as "nothing loaded yet" and load every slot.
    /// </summary>
    protected int m_iMode;
    /// <summary>
    /// _LoadPart compares this value with the sex cached in each slot, so changing SEX makes the
    /// next _LoadPart of a body slot reload it even if the item is the same.
    /// </summary>
    protected int m_iSex;

    public bool m_bFighting;
    public long m_lExp;
    /// <summary>
    /// These are the weapons in use, which can differ from the weapon slots in m_iEquipID.
    /// ChangeWeapon and the reload methods copy the slot values in, and IsMainWeaponByCurrentWeapon
    /// compares the two.
    /// </summary>
    public int m_iCurrentHumanWeapon;
    public int m_iCurrentRobotWeapon;

    /// <summary>
    /// These float accumulators back the integer gauge attributes. The Add* methods write the
    /// truncated value into m_Attr, the Set* methods change only the float, and _CalculateAttr
    /// reloads the floats from m_Attr.
    /// </summary>
    protected float m_fChangeGauge;
    protected float m_fSkillGauge;
    protected float m_fRobotSkillGauge;
    /// <summary>
    /// Holds the change gauge while the human body is active. SwitchHumanMode and InitDPC move the
    /// attribute value here and zero it, and SwitchRobotMode copies it back.
    /// </summary>
    protected int m_iRobotSuperGauge;

    // 变身CD时间（根据装备提供增益计算）
    private float m_fRobotCDTime = 120;
    /// <summary>
    /// The bonus is stored on its own so that _CalculateAttr can rebuild m_fRobotCDTime as the
    /// misc-table base plus this bonus. The initial 120 lasts only until one of them runs.
    /// </summary>
    private float m_fRobotTimeAdd = 0;
    /// <summary>
    /// Counts down the robot's remaining time. SwitchRobotMode fills it to m_fRobotCDTime,
    /// AddRobotTime moves it within [0, CD], and IsRevert reports true once it is at or below 0.
    /// </summary>
    protected float m_fRobotTimer;

    // 闪避时间
    protected float m_fDodgeTimer;
    /// <summary>
    /// Full length of the human dodge timer. DodgeCD divides by it and RevertDodge refills to it,
    /// and nothing in this class changes it, so the division never meets zero.
    /// </summary>
    private float m_fDodgeTime = 2;

    protected float m_fRobotDodgeTimer;
    /// <summary>
    /// Full length of the robot dodge timer, used the same way as the human one by RobotDodgeCD and
    /// RevertDodge.
    /// </summary>
    private float m_fRobotDodgeTime = 8;

    /// <summary>
    /// Replaces the bonus rather than adding to it. If the table base were 100, a call with 30
    /// gives a CD of 130, and a later call with 10 gives 110, not 140.
    /// </summary>
    public void AddRobotCDTime(int iTime) { m_fRobotTimeAdd = iTime; m_fRobotCDTime = CommonData.m_pMiscTable.m_mapEntry[10015].m_Params[1] + m_fRobotTimeAdd; }
    /// <summary>
    /// A negative iTime drains the timer. With timer 5 and iTime -8 the clamp gives 0, and IsRevert
    /// then returns true.
    /// </summary>
    public void AddRobotTime(int iTime) { m_fRobotTimer = Mathf.Clamp(m_fRobotTimer + iTime, 0, m_fRobotCDTime); }
    /// <summary>
    /// Fraction of robot time left: a timer of 60 with a CD of 120 gives 0.5, and a full timer
    /// gives 1.
    /// </summary>
    public float RobotCDRate { get { return m_fRobotTimer / m_fRobotCDTime; } }

    /// <summary>
    /// Fraction of the human dodge timer; 1 means full.
    /// </summary>
    public float DodgeCD { get { return m_fDodgeTimer / m_fDodgeTime; } }
    public float RobotDodgeCD { get { return m_fRobotDodgeTimer / m_fRobotDodgeTime; } }

    /// <summary>
    /// Refills only the timer of the active body. In UNKNOWN mode it does nothing.
    /// </summary>
    public void RevertDodge() { if (IsHumanMode) m_fDodgeTimer = m_fDodgeTime; else if (IsRobotMode) m_fRobotDodgeTimer = m_fRobotDodgeTime; }

    /// <summary>
    /// One entry per equipment slot, indexed by the PART_* and DPC_ARMOR_* constants. An entry
    /// caches the loaded item id and sex plus combine instances, materials and bone names, but
    /// holds no GameObjects.
    /// </summary>
    SPart[] m_vParts = new SPart[CommonData.PLAYER_PART_COUNT];
    public int SEX { get { return m_iSex; } set { m_iSex = value; } }
    /// <summary>
    /// Indexed by CHAR_ATTR. The switch methods and InitDPC give this same array to the active
    /// body's CCharacterAttr.Attr, so later writes here are seen there without copying.
    /// </summary>
    public int[] m_Attr = new int[(int)CHAR_ATTR.eAttrEnd];

    /// <summary>
    /// Item id per slot. It drives part loading, stat totals, weapon changes and the keys under
    /// which colours are saved.
    /// </summary>
    public int[] m_iEquipID = new int[CommonData.PLAYER_PART_COUNT];

    /// <summary>
    /// An item id reaches at most one of these two collections: ChangePartColor puts it in the map
    /// and takes it off the delete list, and RevertPartColor does the reverse.
    /// </summary>
    protected Dictionary<int, Color> m_ColorMap = new Dictionary<int, Color>();
    protected List<int> m_DeleteColorList = new List<int>();

    /// <summary>
    /// The charge and decline speeds start at 1 and are rebuilt by every _CalculateAttr call from
    /// the misc table and the charge attributes.
    /// </summary>
    protected float m_fChangeGaugeChargeSpeed = 1.0f;
    protected float m_fSkillGaugeChargeSpeed = 1.0f;
    protected float m_fSkillGaugeDeclineSpeed = 1.0f;
    protected float m_fRobotSkillGaugeChargeSpeed = 1.0f;

    /// <summary>
    /// Each unit's DoEffect runs during every _CalculateAttr, after equipment and friend bonuses
    /// are summed. The list is exposed through vInfluenceManager.
    /// </summary>
    protected List<InfluenceUnit> m_vInfluenceManager = new List<InfluenceUnit>();

    /// <summary>
    /// Indexed by the AI_TYPE_* and FRIEND_* constants; _CalculateAttr adds each slot into one
    /// attribute.
    /// </summary>
    protected int[] m_FriendBonus = new int[CommonData.FRIEND_BONUS_COUNT];

    /// <summary>
    /// UpdateAtkSeqMax overwrites this from the mode and level.
    /// </summary>
    public int atkSeqMax = CommonData.DEFAULT_HUMAN_MAX_ATK_SEQ; // 当前最大公击段数

    /// <summary>
    /// These components are taken from each body right after it is instantiated, and OnDestroy
    /// clears them.
    /// </summary>
    private SuperCharController m_pHumanController;
    private SuperCharController m_pRobotController;
    private SuperCharAnimation m_pHumanAnimation;
    private SuperCharAnimation m_pRobotAnimation;
    private CCharacterAttr m_pHumanAttr;
    private CCharacterAttr m_pRobotAttr;

    public bool ReadyUse
    {
        get
        {
            // The mode must be known and the active body must exist. Unity's bool test is also
            // false for an object that has been destroyed.
            if (m_iMode == CommonData.CPLAYER_STATE_UNKNOWN)
                return false;
            if (IsHumanMode && m_pHuman)
                return true;
            else if (IsRobotMode && m_pRobot)
                return true;
            return false;
        }
    }

    #region Unity Callbacks
    void Awake()
    {
    }

    /// <summary>
    /// Order: drop the component references, release both models through CGameObjectUtil, clear the
    /// per-part caches, then let MRelease clear this object's references.
    /// </summary>
    protected virtual void OnDestroy()
    {
        m_pHumanController = null;
        m_pRobotController = null;
        m_pHumanAnimation = null;
        m_pRobotAnimation = null;
        m_pHumanAttr = null;
        m_pRobotAttr = null;
        // The Unity null test skips a model that is already destroyed or was never created.
        if(m_pHuman)
            CGameObjectUtil.ReleaseObj(m_pHuman);
        if (m_pRobot)
            CGameObjectUtil.ReleaseObj(m_pRobot);
        m_pHuman = null;
        m_pRobot = null;
        Release();
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
    #region Protected Methods
    /// <summary>
    /// Clears influence units and the per-slot lists. Each slot keeps its item id and sex, so
    /// _LoadPart's early-return check still counts those slots as loaded.
    /// </summary>
    protected void Release()
    {
        m_vInfluenceManager.Clear();
        for (int i = 0; i != m_vParts.Length; ++i)
        {
            // A slot that was never loaded still has null lists, so it is skipped.
            if (m_vParts[i].m_vCombineInstances == null) continue;
            m_vParts[i].m_vCombineInstances.Clear();
            m_vParts[i].m_vMaterials.Clear();
            m_vParts[i].m_vBones.Clear();
        }
    }

    /// <summary>
    /// Works out prefab and material resource paths for one slot from the item table, then loads
    /// through the private overload. It returns at once when the slot already holds this item for
    /// the current sex, so the reload methods can call it for every slot and only changed slots do
    /// any work.
    /// </summary>
    protected void _LoadPart(int index, int item_id)
    {
        if (m_vParts[index].m_iSex == m_iSex && m_vParts[index].m_iItemID == item_id)
            return;

        string part_path = string.Empty;
        string material_path = string.Empty;

        string part_name = string.Empty;
        string material_name = string.Empty;

        // NULL_ID, or an id missing from the table, leaves both names empty.
        if (item_id != CommonData.NULL_ID)
        {
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
            {
                part_name = CommonData.m_pItemTable.m_mapEntry[item_id].m_sModelName;
                material_name = CommonData.m_pItemTable.m_mapEntry[item_id].m_sMaterial;
            }
        }

        switch (index)
        {
            case CommonData.PART_BODY:
            case CommonData.PART_LOWER_BODY:
            case CommonData.PART_HEAD:
                // Female body parts switch to the item's female model and material. This lookup
                // needs item_id to be in the table; a missing id throws here.
                if (m_iSex == CommonData.GENDER_FEMALE)
                {
                    part_name = CommonData.m_pItemTable.m_mapEntry[item_id].m_sFemaleModelName;
                    material_name = CommonData.m_pItemTable.m_mapEntry[item_id].m_sFemaleMaterial;
                }
                // The folder is the first seven characters of the model name. For example, a model
                // "ABCDEFGxyz" gives "PC/ABCDEFG/ABCDEFGxyz" and "PC/ABCDEFG/Materials/" plus the
                // material name. A name shorter than seven characters makes Substring throw.
                part_path = "PC/" + part_name.Substring(0, 7) + "/" + part_name;
                material_path = "PC/" + part_name.Substring(0, 7) + "/Materials/" + material_name;
                break;
            case CommonData.DPC_ARMOR_BODY:
            case CommonData.DPC_ARMOR_LOWER_BODY:
            case CommonData.DPC_ARMOR_HEAD:
            case CommonData.DPC_ARMOR_HELMET:
            case CommonData.DPC_ARMOR_BRACELET:
                // The robot armor slots use the first four characters of the model name as the
                // folder. The same rule applies: a shorter name throws.
                part_path = "PC/" + part_name.Substring(0, 4) + "/" + part_name;
                material_path = "PC/" + part_name.Substring(0, 4) + "/Materials/" + material_name;
                break;
            // The weapon type picks the folder: katana uses skean, double axe uses hammer, bow
            // uses bow, and any other type falls back to skean.
            case CommonData.PART_HUMAN_WEAPON:
                {
                    if (CommonData.GetPlayerWeaponType(CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID) == CommonData.WEAPON_KATANA)
                    {
                        part_path = "PC/weapon/skean/";
                    }
                    else if (CommonData.GetPlayerWeaponType(CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID) == CommonData.WEAPON_DOUBLE_AXE)
                    {
                        part_path = "PC/weapon/hammer/";
                    }
                    else if (CommonData.GetPlayerWeaponType(CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID) == CommonData.WEAPON_BOW)
                    {
                        part_path = "PC/weapon/bow/";
                    }
                    else
                        part_path = "PC/weapon/skean/";

                    // The material path is built from the bare folder before the next line appends
                    // the model name, so this order must stay.
                    material_path = part_path + "Materials/" + material_name;
                    part_path = part_path + part_name;
                    break;
                }
            case CommonData.PART_DPC_WEAPON:
                {
                    // Robot weapons use the same pattern: sword, knife or gun folders, and sword
                    // for any other type.
                    if (CommonData.GetPlayerWeaponType(CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID) == CommonData.WEAPON_SWORD)
                    {
                        part_path = "PC/weapon/sword/";
                    }
                    else if (CommonData.GetPlayerWeaponType(CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID) == CommonData.WEAPON_KNIFE)
                    {
                        part_path = "PC/weapon/knife/";
                    }
                    else if (CommonData.GetPlayerWeaponType(CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID) == CommonData.WEAPON_GUN)
                    {
                        part_path = "PC/weapon/gun/";
                    }
                    else
                        part_path = "PC/weapon/sword/";

                    material_path = part_path + "Materials/" + material_name;
                    part_path = part_path + part_name;
                    break;
                }
            // Any other slot index leaves that slot's cache untouched.
            default:
                return;
        }

        _LoadPart(index, item_id, part_path, material_path);
    }

    /// <summary>
    /// Loads the prefab and instantiates a temporary copy, including inactive children, only to
    /// read its skinned renderers. It caches their mesh pieces, materials and bone names in the
    /// slot, then destroys the copy. If the prefab is missing it logs the path and returns before
    /// touching the slot, so the old item id stays and a later call will try again.
    /// </summary>
    private void _LoadPart(int index, int item_id, string part_path, string material_path)
    {
        GameObject prefab = (GameObject)Resources.Load(part_path);
        if (prefab == null)
        {
            Debug.Log("Model Error!!" + part_path);
            return;
        }

        GameObject pPartObj = (GameObject)Instantiate(prefab);

        // The item id and sex are recorded before any renderer is read, so the slot counts as
        // loaded even if no renderer below yields a material.
        m_vParts[index].m_iItemID = item_id;
        m_vParts[index].m_iSex = m_iSex;
        // Existing lists are cleared and reused. The combine methods read these lists directly.
        if (m_vParts[index].m_vCombineInstances == null)
            m_vParts[index].m_vCombineInstances = new List<CombineInstance>();
        else
            m_vParts[index].m_vCombineInstances.Clear();

        if (m_vParts[index].m_vMaterials == null)
            m_vParts[index].m_vMaterials = new List<Material>();
        else
            m_vParts[index].m_vMaterials.Clear();

        if (m_vParts[index].m_vBones == null)
            m_vParts[index].m_vBones = new List<string>();
        else
            m_vParts[index].m_vBones.Clear();

        foreach (SkinnedMeshRenderer pSkinnedMeshRenderer in pPartObj.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            // Each renderer gets its own instance of the material, so recolouring one part does
            // not change the shared asset. A renderer whose material path does not load is skipped
            // completely and adds no mesh and no bones.
            Material materialAsset = (Material)Resources.Load(material_path, typeof(Material));
            Material material = materialAsset == null ? null : (Material)Instantiate(materialAsset);

            if (material == null)
            {
                continue;
            }

            pSkinnedMeshRenderer.material = material;
            // The renderer's material list, read after the assignment, is what the combine step
            // attaches and ChangePartColor later recolours.
            m_vParts[index].m_vMaterials.AddRange(pSkinnedMeshRenderer.materials);

            // Adds one CombineInstance per submesh, all pointing at the same shared mesh. A mesh
            // with 3 submeshes adds 3 entries, which stay separate when combined.
            for (int i = 0; i < pSkinnedMeshRenderer.sharedMesh.subMeshCount; i++)
            {
                CombineInstance pCombineInstance;
                pCombineInstance = new CombineInstance();
                pCombineInstance.mesh = pSkinnedMeshRenderer.sharedMesh;
                pCombineInstance.subMeshIndex = i;

                m_vParts[index].m_vCombineInstances.Add(pCombineInstance);
            }

            // 接骨部位名称
            foreach (Transform t in pSkinnedMeshRenderer.bones)
            {
                // Only bone names are stored, because the temporary object is destroyed.
                // _Combine*CharacterModel matches these names against the transforms of the base
                // model.
                m_vParts[index].m_vBones.Add(t.name);
            }
        }

        // The mesh references and bone names were taken above, before the temporary copy is
        // destroyed.
        Destroy(pPartObj);
    }

    /// <summary>
    /// Creates both bodies in one call. In a fight it picks each base prefab by the current
    /// weapon's type; outside a fight it uses the shop bases. Each body gets its components cached
    /// and a SkinnedMeshRenderer added as the combine target, then its cached slots are merged on.
    /// The switch methods call this only when their target body is null, and parts must be loaded
    /// first.
    /// </summary>
    private void _CreateCharacterModel()
    {
        if (m_bFighting)
        {
            // A weapon id missing from the table leaves part id 0 to go through
            // GetPlayerWeaponType.
            int humanWeaponType = 0;

            // 获取当前武器类型，根据类型加载不同的Base模型
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentHumanWeapon))
                humanWeaponType = CommonData.m_pItemTable.m_mapEntry[m_iCurrentHumanWeapon].m_iPartID;
            switch (CommonData.GetPlayerWeaponType(humanWeaponType))
            {
                case CommonData.WEAPON_KATANA: // cutter
                    m_pHuman = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/human_base_skean"));
                    break;
                case CommonData.WEAPON_DOUBLE_AXE:
                    m_pHuman = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/human_base_hammer"));
                    break;
                case CommonData.WEAPON_BOW:
                    m_pHuman = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/human_base_bow"));
                    break;
                default:
                    m_pHuman = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/human_base"));
                    break;
            }
        }
        else
        {
            m_pHuman = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/human_base_shop"));
        }

        m_pHumanController = m_pHuman.GetComponent<SuperCharController>();
        m_pHumanAnimation = m_pHuman.GetComponent<SuperCharAnimation>();
        m_pHumanAttr = m_pHuman.GetComponent<CCharacterAttr>();
        // Outside a fight, each body's controller gets zero gravity.
        if (!m_bFighting && m_pHumanController)
            m_pHumanController.gravity = 0.0f;
        // _CombineHumanCharacterModel fetches this renderer with GetComponent and writes the
        // merged mesh, bones and materials into it.
        m_pHuman.AddComponent<SkinnedMeshRenderer>();
        _CombineHumanCharacterModel();

        if (m_bFighting)
        {
            int robotWeaponType = 0;

            // 获取当前武器类型，根据类型加载不同的Base模型
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentRobotWeapon))
            {
                robotWeaponType = CommonData.m_pItemTable.m_mapEntry[m_iCurrentRobotWeapon].m_iPartID;
            }
            switch (CommonData.GetPlayerWeaponType(robotWeaponType))
            {
                case CommonData.WEAPON_SWORD: // Blue Sword
                    m_pRobot = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/robot_base_sword"));
                    break;
                case CommonData.WEAPON_KNIFE:
                    m_pRobot = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/robot_base_knife"));
                    break;
                case CommonData.WEAPON_GUN:
                    m_pRobot = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/robot_base_gun"));
                    break;
                default:
                    m_pRobot = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/robot_base"));
                    break;
            }
        }
        else
        {
            m_pRobot = (GameObject)Instantiate((GameObject)Resources.Load("PC/Base/robot_base_shop"));
        }

        m_pRobotController = m_pRobot.GetComponent<SuperCharController>();
        m_pRobotAnimation = m_pRobot.GetComponent<SuperCharAnimation>();
        m_pRobotAttr = m_pRobot.GetComponent<CCharacterAttr>();
        if (!m_bFighting && m_pRobotController)
            m_pRobotController.gravity = 0.0f;
        m_pRobot.AddComponent<SkinnedMeshRenderer>();
        _CombineRobotCharacterModel();

        // Both new instances are reported to CGameObjectUtil.CountResource once they are fully
        // built.
        CGameObjectUtil.CountResource(m_pHuman);
        CGameObjectUtil.CountResource(m_pRobot);
    }
    /// <summary>
    /// Merges the human slots PART_BODY through PART_HEAD plus PART_HUMAN_WEAPON into the human
    /// renderer. Materials, combine instances and bone names are added in slot order. Each name
    /// maps to the first transform of that name under the base model, and a name with no match adds
    /// no bone, so every cached bone name needs a same-named transform in the base.
    /// </summary>
    protected void _CombineHumanCharacterModel()
    {
        List<CombineInstance> vCombineInstance = new List<CombineInstance>();
        List<Material> vMaterials = new List<Material>();
        List<Transform> vBones = new List<Transform>();

        SkinnedMeshRenderer pSkinnedMeshRenderer = m_pHuman.GetComponent<SkinnedMeshRenderer>();
        // The parameterless GetComponentsInChildren includes the root but skips inactive objects,
        // so the model must be active for its bones to be found. ReLoadAvatarBoth activates each
        // model around its combine call.
        Transform[] vOriginalBones = m_pHuman.GetComponentsInChildren<Transform>();

        // Assumes PART_BODY through PART_HEAD are consecutive slot indices.
        for (int i = CommonData.PART_BODY; i != CommonData.PART_HEAD + 1; ++i)
        {
            vMaterials.AddRange(m_vParts[i].m_vMaterials);
            vCombineInstance.AddRange(m_vParts[i].m_vCombineInstances);
            // Linear search: each cached name is checked against the transform list until the
            // first match.
            foreach (string b in m_vParts[i].m_vBones)
            {
                foreach (Transform tf in vOriginalBones)
                {
                    if (tf.name != b)
                    {
                        continue;
                    }

                    vBones.Add(tf);
                    break;
                }
            }
        }

        // This loop runs exactly once, for the human weapon slot.
        for (int i = CommonData.PART_HUMAN_WEAPON; i != CommonData.PART_HUMAN_WEAPON + 1; ++i)
        {
            vMaterials.AddRange(m_vParts[i].m_vMaterials);
            vCombineInstance.AddRange(m_vParts[i].m_vCombineInstances);
            foreach (string b in m_vParts[i].m_vBones)
            {
                foreach (Transform tf in vOriginalBones)
                {
                    if (tf.name != b)
                    {
                        continue;
                    }

                    vBones.Add(tf);
                    break;
                }
            }
        }

        // An existing mesh is reused and overwritten. CombineMeshes is called with mergeSubMeshes
        // false, so each piece stays its own submesh and material i goes with submesh i, and with
        // useMatrices false, so no transforms are applied.
        if (pSkinnedMeshRenderer.sharedMesh == null)
            pSkinnedMeshRenderer.sharedMesh = new Mesh();
        pSkinnedMeshRenderer.sharedMesh.CombineMeshes(vCombineInstance.ToArray(), false, false);
        // The bone array follows the order in which names were added across slots, which is the
        // order the combined pieces were appended.
        pSkinnedMeshRenderer.bones = vBones.ToArray();
        pSkinnedMeshRenderer.materials = vMaterials.ToArray();
    }
    /// <summary>
    /// Same steps as the human combine, for robot slots DPC_ARMOR_BODY through DPC_ARMOR_BRACELET
    /// plus PART_DPC_WEAPON on the robot renderer.
    /// </summary>
    protected void _CombineRobotCharacterModel()
    {
        List<CombineInstance> vCombineInstance = new List<CombineInstance>();
        List<Material> vMaterials = new List<Material>();
        List<Transform> vBones = new List<Transform>();

        SkinnedMeshRenderer pSkinnedMeshRenderer = m_pRobot.GetComponent<SkinnedMeshRenderer>();

        Transform[] vOriginalBones = m_pRobot.GetComponentsInChildren<Transform>();

        for (int i = CommonData.DPC_ARMOR_BODY; i != CommonData.DPC_ARMOR_BRACELET + 1; ++i)
        {
            vMaterials.AddRange(m_vParts[i].m_vMaterials);
            vCombineInstance.AddRange(m_vParts[i].m_vCombineInstances);
            foreach (string b in m_vParts[i].m_vBones)
            {
                foreach (Transform tf in vOriginalBones)
                {
                    if (tf.name != b)
                    {
                        continue;
                    }

                    vBones.Add(tf);
                    break;
                }
            }
        }

        for (int i = CommonData.PART_DPC_WEAPON; i != CommonData.PART_DPC_WEAPON + 1; ++i)
        {
            vMaterials.AddRange(m_vParts[i].m_vMaterials);
            vCombineInstance.AddRange(m_vParts[i].m_vCombineInstances);
            foreach (string b in m_vParts[i].m_vBones)
            {
                foreach (Transform tf in vOriginalBones)
                {
                    if (tf.name != b)
                    {
                        continue;
                    }

                    vBones.Add(tf);
                    break;
                }
            }
        }

        if (pSkinnedMeshRenderer.sharedMesh == null)
            pSkinnedMeshRenderer.sharedMesh = new Mesh();
        pSkinnedMeshRenderer.sharedMesh.CombineMeshes(vCombineInstance.ToArray(), false, false);
        pSkinnedMeshRenderer.bones = vBones.ToArray();
        pSkinnedMeshRenderer.materials = vMaterials.ToArray();
    }

    /// <summary>
    /// Adds nine stat columns of an item into m_Attr. Ids missing from the table, such as empty
    /// slots, add nothing.
    /// </summary>
    private void _AddItemAttr(int iItemID)
    {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(iItemID))
        {
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[iItemID];
            m_Attr[(int)CHAR_ATTR.eMaxHP] += pItemEntry.m_iMaxHP;
            m_Attr[(int)CHAR_ATTR.eAtk] += pItemEntry.m_iAtk;
            m_Attr[(int)CHAR_ATTR.eDef] += pItemEntry.m_iDef;
            m_Attr[(int)CHAR_ATTR.ePenetrate] += pItemEntry.m_iPenetrate;
            m_Attr[(int)CHAR_ATTR.eArmor] += pItemEntry.m_iArmor;
            m_Attr[(int)CHAR_ATTR.eMoveSpeed] += pItemEntry.m_iMoveSpeed;
            m_Attr[(int)CHAR_ATTR.eAttackSpeed] += pItemEntry.m_iAtkSpeed;
            m_Attr[(int)CHAR_ATTR.eChangeCharge] += pItemEntry.m_iChangeCharge;
            m_Attr[(int)CHAR_ATTR.eSkillCharge] += pItemEntry.m_iSkillCharge;
        }
    }
    /// <summary>
    /// Adds only the item's max HP. _CalculateAttr uses it for the first three slots while the
    /// robot body is active.
    /// </summary>
    private void _AddHumanItemAttr(int iItemID)
    {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(iItemID))
        {
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[iItemID];
            m_Attr[(int)CHAR_ATTR.eMaxHP] += pItemEntry.m_iMaxHP;
        }
    }
    /// <summary>
    /// Sums the items' max-HP percents in 0.0001 units, using the same slots _CalculateAttr applies
    /// for the active mode. Two items with 500 and 300 give 800, which is +8%. In UNKNOWN mode the
    /// result is 0.
    /// </summary>
    private int _GetItemHPPercent()
    {
        int hpPercent = 0;
        if (IsHumanMode)
        {
            for (int i = 0; i != 3; ++i)
                if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[i]))
                    hpPercent += CommonData.m_pItemTable.m_mapEntry[m_iEquipID[i]].m_iMaxHPPercent;
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentHumanWeapon))
                hpPercent += CommonData.m_pItemTable.m_mapEntry[m_iCurrentHumanWeapon].m_iMaxHPPercent;
        }
        else if (IsRobotMode)
        {
            for (int i = 0; i != 3; ++i)
                if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[i]))
                    hpPercent += CommonData.m_pItemTable.m_mapEntry[m_iEquipID[i]].m_iMaxHPPercent;
            for (int i = CommonData.DPC_ARMOR_BODY; i != CommonData.DPC_ARMOR_BRACELET + 1; ++i)
                if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[i]))
                    hpPercent += CommonData.m_pItemTable.m_mapEntry[m_iEquipID[i]].m_iMaxHPPercent;
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentRobotWeapon))
                hpPercent += CommonData.m_pItemTable.m_mapEntry[m_iCurrentRobotWeapon].m_iMaxHPPercent;
        }
        return hpPercent;
    }

    /// <summary>
    /// Rebuilds every derived stat in a fixed order: remember the old max HP, clear and reload
    /// level base stats, add upgrade levels, equipment, friend bonuses and influence effects, then
    /// apply rates, gauge speeds and the item HP percent. The level must be in the player level
    /// table, or the lookup throws.
    /// </summary>
    protected void _CalculateAttr()
    {
        // Used at the end to heal by however much max HP grew.
        int oldHPMax = m_Attr[(int)CHAR_ATTR.eMaxHP];
        
        int level = m_Attr[(int)CHAR_ATTR.eLv];
        CPlayerLevelEntry pPlayerLevelEntry = CommonData.m_pPlayerLevelTable.m_mapEntry[level];
        // Only attributes from eAtk to eRobotSkillCharge are zeroed, so attributes outside that
        // enum range keep their values through the recalculation.
        for (int i = (int)CHAR_ATTR.eAtk; i != (int)CHAR_ATTR.eRobotSkillCharge + 1; ++i)
        {
            m_Attr[i] = 0;
        }
        m_Attr[(int)CHAR_ATTR.eMaxHP] = pPlayerLevelEntry.m_iMaxHP;
        m_Attr[(int)CHAR_ATTR.eAtk] = pPlayerLevelEntry.m_iAtk;

        // 计算属性强化的等级增益
        int atkLevel = m_Attr[(int)CHAR_ATTR.eAtkLv];
        // Upgrade level 0 adds nothing. Any positive level must exist in the attribute level
        // table.
        if (atkLevel > 0)
        {
            int value = CommonData.m_pPlayerAttrLevelTable.m_mapEntry[atkLevel].m_iAtk;
            m_Attr[(int)CHAR_ATTR.eAtk] += value;
        }

        int hpLevel = m_Attr[(int)CHAR_ATTR.eMaxHPLv];
        if (hpLevel > 0)
        {
            int value = CommonData.m_pPlayerAttrLevelTable.m_mapEntry[hpLevel].m_iMaxHP;
            m_Attr[(int)CHAR_ATTR.eMaxHP] += value;
        }

        // The penetrate upgrade level adds the table's penetrate value, and the next block does
        // the same for armor.
        int armor = m_Attr[(int)CHAR_ATTR.ePenetrateLv];
        if (armor > 0)
        {
            int value = CommonData.m_pPlayerAttrLevelTable.m_mapEntry[armor].m_iPenetrate;
            m_Attr[(int)CHAR_ATTR.ePenetrate] += value;
        }

        int avoid = m_Attr[(int)CHAR_ATTR.eArmorLv];
        if (avoid > 0)
        {
            int value = CommonData.m_pPlayerAttrLevelTable.m_mapEntry[avoid].m_iArmor;
            m_Attr[(int)CHAR_ATTR.eArmor] += value;
        }

        // In human mode the first three slots and the human weapon add all stats. In robot mode
        // those three slots add only max HP, while the robot armor slots and robot weapon add all
        // stats. In UNKNOWN mode equipment adds nothing.
        if (IsHumanMode)
        {
            for (int i = 0; i != 3; ++i)
            {
                _AddItemAttr(m_iEquipID[i]);
            }
            _AddItemAttr(m_iCurrentHumanWeapon);
        }
        else if (IsRobotMode)
        {
            for (int i = 0; i != 3; ++i)
            {
                _AddHumanItemAttr(m_iEquipID[i]);
            }
            for (int i = CommonData.DPC_ARMOR_BODY; i != CommonData.DPC_ARMOR_BRACELET + 1; ++i)
            {
                _AddItemAttr(m_iEquipID[i]);
            }
            _AddItemAttr(m_iCurrentRobotWeapon);
        }

        // 好友加成
        m_Attr[(int)CHAR_ATTR.eAtkRate] += m_FriendBonus[CommonData.AI_TYPE_CUTTER];
        // Together with the line above, six friend bonus slots each add into one fixed attribute.
        // The rate attributes among them use 0.0001 units, which are applied below.
        m_Attr[(int)CHAR_ATTR.eDef] += m_FriendBonus[CommonData.AI_TYPE_NIFE];
        m_Attr[(int)CHAR_ATTR.ePenetrateRate] += m_FriendBonus[CommonData.AI_TYPE_SHOOTER];
        m_Attr[(int)CHAR_ATTR.eMaxHPRate] += m_FriendBonus[CommonData.FRIEND_MOVE_SPEED];
        m_Attr[(int)CHAR_ATTR.eChangeCharge] += m_FriendBonus[CommonData.FRIEND_MORPH_SPEED];
        m_Attr[(int)CHAR_ATTR.eSkillCharge] += m_FriendBonus[CommonData.FRIEND_MORPH_GUAGE];

        // 先计算加成，后计算影响器
        foreach (InfluenceUnit pInfluenceUnit in m_vInfluenceManager)
        {
            // The rates below are applied after this loop, so an influence that raises eMaxHPRate
            // or a charge attribute still changes the final values.
            pInfluenceUnit.DoEffect();
        }

        // A rate of 1500 gives a factor of 1.15, so a max HP of 1000 becomes 1150.
        float maxHPPercent = 1 + m_Attr[(int)CHAR_ATTR.eMaxHPRate] * 0.0001f;
        m_Attr[(int)CHAR_ATTR.eMaxHP] = Mathf.RoundToInt(maxHPPercent * m_Attr[(int)CHAR_ATTR.eMaxHP]);

        float percentage_changeCharge = 1 + m_Attr[(int)CHAR_ATTR.eChangeCharge] * 0.0001f;
        // A change charge of 2000 gives 1.2 times the misc-table base speed.
        m_fChangeGaugeChargeSpeed = percentage_changeCharge * CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_CHANGECHARGE].m_Params[CommonData.MISC_SPEED_IDX];
        // The float gauges are reloaded from their integer attributes, so any fraction built up
        // before this call is lost.
        m_fChangeGauge = m_Attr[(int)CHAR_ATTR.eChangeGauge];

        float percentage_skillCharge = 1 + m_Attr[(int)CHAR_ATTR.eSkillCharge] * 0.0001f;
        m_fSkillGaugeChargeSpeed = percentage_skillCharge * CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_SKILLCHARGE].m_Params[CommonData.MISC_SPEED_IDX];
        // The decline speed comes straight from the table and no attribute scales it.
        m_fSkillGaugeDeclineSpeed = CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_SKILLCHARGE].m_Params[CommonData.MISC_2DECLINE_IDX];
        m_fSkillGauge = m_Attr[(int)CHAR_ATTR.eSkillGauge];

        float percentage_robotSkillCharge = 1 + m_Attr[(int)CHAR_ATTR.eRobotSkillCharge] * 0.0001f;
        // The robot skill speed uses the same base speed parameter as the human skill gauge,
        // scaled by its own attribute.
        m_fRobotSkillGaugeChargeSpeed = percentage_robotSkillCharge * CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_SKILLCHARGE].m_Params[CommonData.MISC_SPEED_IDX];

        // 刷新时间
        m_fRobotCDTime = CommonData.m_pMiscTable.m_mapEntry[10015].m_Params[1] + m_fRobotTimeAdd;

        // Runs only while HP is above 0. The item percent is added to max HP, truncated, and any
        // gain over the old max heals the character. For example, 1150 at 800 percent units adds
        // 92 to reach 1242; with an old max of 1000, AddHP(242) follows. HP is then clamped into
        // the new range.
        if (m_Attr[(int)CHAR_ATTR.eHP] > 0)
        {
            m_Attr[(int)CHAR_ATTR.eMaxHP] += (int)(m_Attr[(int)CHAR_ATTR.eMaxHP] * (_GetItemHPPercent() * 0.0001));
            if (m_Attr[(int)CHAR_ATTR.eMaxHP] > oldHPMax)
                AddHP(m_Attr[(int)CHAR_ATTR.eMaxHP] - oldHPMax);

            m_Attr[(int)CHAR_ATTR.eHP] = Mathf.Clamp(m_Attr[(int)CHAR_ATTR.eHP], 0, m_Attr[(int)CHAR_ATTR.eMaxHP]);
        }
    }
    #endregion
    /// <summary>
    /// True only in robot mode once the robot timer is used up. Human and UNKNOWN modes return
    /// false.
    /// </summary>
    public bool IsRevert()
    {
        if (IsRobotMode)
            return m_fRobotTimer <= 0;
        return false;
    }

    #region Properties

    /// <summary>
    /// Fills HP to the current max and empties the change and skill gauges. m_bFighting decides
    /// which base prefabs _CreateCharacterModel uses, so models that already exist keep their shop
    /// bases.
    /// </summary>
    public void SetEnterFightState()
    {
        m_bFighting = true;
        m_Attr[(int)CHAR_ATTR.eHP] = m_Attr[(int)CHAR_ATTR.eMaxHP];
        m_Attr[(int)CHAR_ATTR.eChangeGauge] = 0;
        m_Attr[(int)CHAR_ATTR.eSkillGauge] = 0;
    }

    /// <summary>
    /// Does something only in robot mode. It puts the slot's cached materials back on the built-in
    /// "Diffuse" shader and queues the colour keys of the item in that slot for deletion on the
    /// next SavePartColor.
    /// </summary>
    public void RevertPartColor(int iPartIndex)
    {
        if (!IsRobotMode)
        {
            return;
        }
        Shader defaultShader = Shader.Find("Diffuse");
        foreach (Material m in m_vParts[iPartIndex].m_vMaterials)
        {
            m.shader = defaultShader;
        }
        if (m_ColorMap.ContainsKey(m_iEquipID[iPartIndex]))
            m_ColorMap.Remove(m_iEquipID[iPartIndex]);
        if (!m_DeleteColorList.Contains(m_iEquipID[iPartIndex]))
            m_DeleteColorList.Add(m_iEquipID[iPartIndex]);
    }

    /// <summary>
    /// Same as RevertPartColor for every robot armor slot from DPC_ARMOR_BODY to
    /// DPC_ARMOR_BRACELET.
    /// </summary>
    public void RevertAllPartColor()
    {
        if (!IsRobotMode)
        {
            return;
        }
        for (int i = CommonData.DPC_ARMOR_BODY; i < CommonData.DPC_ARMOR_BRACELET + 1; ++i)
        {
            Shader defaultShader = Shader.Find("Diffuse");
            foreach (Material m in m_vParts[i].m_vMaterials)
            {
                m.shader = defaultShader;
            }
            if (m_ColorMap.ContainsKey(m_iEquipID[i]))
                m_ColorMap.Remove(m_iEquipID[i]);
            if (!m_DeleteColorList.Contains(m_iEquipID[i]))
                m_DeleteColorList.Add(m_iEquipID[i]);
        }
    }

    public void ChangePartColor(int iPartIndex, Color selectColor)
    {
        // Keys the colour by the item currently in that slot.
        ChangePartColor(iPartIndex, m_iEquipID[iPartIndex], selectColor);
    }
    public void ChangePartColor(int iPartIndex, int iItemID, Color selectColor)
    {
        // Items missing from the colour table are left untouched and nothing is recorded for them.
        if (CommonData.m_pColorTable.m_mapEntry.ContainsKey(iItemID)) // 需要改色
        {
            ColorEntry color_source = CommonData.m_pColorTable.m_mapEntry[iItemID];
            Color ori_color = new Color(
                color_source.m_iColorR / 255.0f,
                color_source.m_iColorG / 255.0f,
                color_source.m_iColorB / 255.0f);
            
            // Scales the table colour so its channels add up to about 1, and the 0.001 keeps a
            // black entry from dividing by zero. All three channels are computed from the values
            // before this assignment. Table values 255,0,0 give about (0.999, 0, 0).
            ori_color = new Color(
                ori_color.r / (ori_color.r + ori_color.g + ori_color.b + 0.001f),
                ori_color.g / (ori_color.r + ori_color.g + ori_color.b + 0.001f),
                ori_color.b / (ori_color.r + ori_color.g + ori_color.b + 0.001f)
                );

            // Every cached material of the slot is moved to the MixColored shader and given the
            // base colour, the chosen colour and the colour entry's texture.
            Shader colorShader = (Shader)Resources.Load("Shader/MixColored", typeof(Shader));
            foreach (Material m in m_vParts[iPartIndex].m_vMaterials)
            {
                m.shader = colorShader;
                m.SetColor("_OriColor", ori_color);
                m.SetColor("_SelectColor", selectColor);
                m.SetTexture("_SubTex", (Texture)Resources.Load(color_source.m_sPath));
            }

            // Records the colour for SavePartColor and cancels any pending delete for the same
            // item.
            if (m_ColorMap.ContainsKey(iItemID))
                m_ColorMap[iItemID] = selectColor;
            else
                m_ColorMap.Add(iItemID, selectColor);

            if(m_DeleteColorList.Contains(iItemID))
                m_DeleteColorList.Remove(iItemID);
        }
    }

    /// <summary>
    /// Only items of type ITEM_PART are handled. The item's part id is used as the slot index.
    /// </summary>
    public void LoadPartColor(int iItemID)
    {
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(iItemID))
            return;
        if (CommonData.m_pItemTable.m_mapEntry[iItemID].m_iType != CommonData.ITEM_PART)
            return;
        int iPartID = CommonData.m_pItemTable.m_mapEntry[iItemID].m_iPartID;
        LoadPartColor(iPartID, iItemID);
    }

    public void LoadPartColor(int iPartID, int iItemID)
    {
        // Reads m_pRobot.active, so the robot must exist. An inactive robot is skipped.
        if (!m_pRobot.active)
            return;
        
        // -1 means the key is absent. All three channels must be stored for the colour to apply;
        // stored 255,128,0 gives Color(1, 0.502, 0). If any channel is missing, the slot is
        // reverted.
        int color_r = MPlayerPrefab.GetInt("EquipColorR" + iItemID.ToString(), -1);
        int color_g = MPlayerPrefab.GetInt("EquipColorG" + iItemID.ToString(), -1);
        int color_b = MPlayerPrefab.GetInt("EquipColorB" + iItemID.ToString(), -1);
        if (color_r != -1 && color_g != -1 && color_b != -1)
        {
            ChangePartColor(iPartID, iItemID, new Color(color_r / 255.0f, color_g / 255.0f, color_b / 255.0f));
        }
        else
        {
            RevertPartColor(iPartID);
        }
    }

    // 根据card的颜色数组
    public void LoadPartColor(int[] equipIDs, int[,] equipColors)
    {
        if (!m_pRobot.active)
            return;
        
        // Row i of equipColors goes to slot DPC_ARMOR_BODY + i, and equipIDs is indexed by that
        // slot number. The array needs at least five rows of three channels, and a -1 in any
        // channel reverts that slot.
        for (int i = 0; i < 5; ++i)
        {
            int r = equipColors[i, 0];
            int g = equipColors[i, 1];
            int b = equipColors[i, 2];
            if (r != -1 && g != -1 && b != -1)
            {
                ChangePartColor(i + CommonData.DPC_ARMOR_BODY, equipIDs[i + CommonData.DPC_ARMOR_BODY], new Color(r / 255.0f, g/ 255.0f, b / 255.0f));
            }
            else
            {
                RevertPartColor(i + CommonData.DPC_ARMOR_BODY);
            }
        }
    }

    /// <summary>
    /// Applies the saved colour, or a revert, for each robot armor slot.
    /// </summary>
    public void LoadPartColor()
    {
        if (!m_pRobot.active)
            return;

        for (int i = CommonData.DPC_ARMOR_BODY; i < CommonData.DPC_ARMOR_BRACELET + 1; ++i)
             LoadPartColor(i, m_iEquipID[i]);
    }

    // 本地保存PC的当前颜色
    public void SavePartColor()
    {
        // Writes each pending colour as three integer keys per item id, truncating the channel
        // times 255, so 0.5 becomes 127. It then deletes keys for reverted items, clears both
        // queues and flushes with Save. The same id cannot be in both queues, so the order never
        // deletes a colour that was just written.
        foreach (KeyValuePair<int, Color> kv in m_ColorMap)
        {
            MPlayerPrefab.SetInt("EquipColorR" + kv.Key.ToString(), (int)(kv.Value.r * 255));
            MPlayerPrefab.SetInt("EquipColorG" + kv.Key.ToString(), (int)(kv.Value.g * 255));
            MPlayerPrefab.SetInt("EquipColorB" + kv.Key.ToString(), (int)(kv.Value.b * 255));
        }
        m_ColorMap.Clear();
        foreach(int iItemID in m_DeleteColorList)
        {
            MPlayerPrefab.DeleteKey("EquipColorR" + iItemID.ToString());
            MPlayerPrefab.DeleteKey("EquipColorG" + iItemID.ToString());
            MPlayerPrefab.DeleteKey("EquipColorB" + iItemID.ToString());
        }
        m_DeleteColorList.Clear();
        MPlayerPrefab.Save();
    }

    /// <summary>
    /// A separate setup path that makes only a human body from a fixed base prefab, without loading
    /// any slots or creating a robot. It stores the change gauge and sets human mode, then binds
    /// trails from the human weapon, recalculates stats and shares m_Attr. The prefab needs a
    /// CCharacterAttr for the last line.
    /// </summary>
    public void InitDPC()
    {
        m_iRobotSuperGauge = m_Attr[(int)CHAR_ATTR.eChangeGauge];
        m_Attr[(int)CHAR_ATTR.eChangeGauge] = 0;

        m_pHuman = (GameObject)Instantiate((GameObject)Resources.Load("PC/121_male/121_base"));
        if (m_pHuman)
        {
            m_pHumanController = m_pHuman.GetComponent<SuperCharController>();
            m_pHumanAnimation = m_pHuman.GetComponent<SuperCharAnimation>();
            m_pHumanAttr = m_pHuman.GetComponent<CCharacterAttr>();
        }
        m_iMode = CommonData.CPLAYER_STATE_HUMAN;

        _BindDPCDragSFX(m_iCurrentHumanWeapon);
        _CalculateAttr();
        UpdateAtkSeqMax();

        m_pHumanAttr.Attr = m_Attr;
    }

    public void SwitchHumanMode()
    {
        // 已经切换过了就不在处理
        if (IsHumanMode)
        {
            return;
        }

        // The first switch from UNKNOWN loads every slot, which _CreateCharacterModel needs before
        // it combines.
        if (m_iMode == CommonData.CPLAYER_STATE_UNKNOWN)
        {
            for (int i = 0; i != CommonData.PLAYER_PART_COUNT; ++i)
            {
                _LoadPart(i, m_iEquipID[i]);
            }
        }

        Vector3 vPosition = new Vector3();
        Vector3 vFaceDegree = new Vector3();
        Vector3 vMoveDirection = new Vector3();
        // The robot's position and facing carry over. Movement direction carries over only in a
        // fight, and coming from UNKNOWN everything starts at the origin.
        if (IsRobotMode)
        {
            vPosition = m_pRobot.transform.position;
            vFaceDegree = m_pRobot.transform.eulerAngles;
            if (m_bFighting)
                vMoveDirection = m_pRobot.transform.forward;
        }
        else
        {
            vPosition = Vector3.zero;
            vFaceDegree = Vector3.zero;
            vMoveDirection = Vector3.zero;
        }

        m_iMode = CommonData.CPLAYER_STATE_HUMAN;
        // Stores the change gauge for the next robot switch and zeroes the visible attribute.
        m_iRobotSuperGauge = m_Attr[(int)CHAR_ATTR.eChangeGauge];
        m_Attr[(int)CHAR_ATTR.eChangeGauge] = 0;

        // _CreateCharacterModel creates both bodies, so the robot used on the next line exists
        // after this.
        if (m_pHuman == null)
        {
            _CreateCharacterModel();
        }

        m_pRobot.SetActiveRecursively(false);
        m_pHuman.SetActiveRecursively(true);

        // The trail binding comes after the mode change, because _BindDragSFX picks the body's
        // animation by mode.
        _BindDragSFX(m_iCurrentHumanWeapon);

        m_pHuman.transform.position = vPosition;
        m_pHuman.transform.eulerAngles = vFaceDegree;

        if (m_pHumanController)
            m_pHumanController.MoveDirection = vMoveDirection;
        // Stats are recalculated after the mode changes, because equipment counts differently in
        // each mode.
        _CalculateAttr();
        UpdateAtkSeqMax();

        m_pHumanAttr.Attr = m_Attr;
    }

    /// <summary>
    /// Mirrors SwitchHumanMode. It also brings back the stored change gauge, fills the robot skill
    /// float to its max and sets the robot timer to the CD length, all before the models are
    /// created.
    /// </summary>
    public void SwitchRobotMode()
    {
        if (IsRobotMode)
        {
            return;
        }

        if (m_iMode == CommonData.CPLAYER_STATE_UNKNOWN)
        {
            for (int i = 0; i != CommonData.PLAYER_PART_COUNT; ++i)
            {
                _LoadPart(i, m_iEquipID[i]);
            }
        }

        Vector3 vPosition = new Vector3();
        Vector3 vFaceDegree = new Vector3();
        Vector3 vMoveDirection = new Vector3();
        if (IsHumanMode)
        {
            vPosition = m_pHuman.transform.position;
            vFaceDegree = m_pHuman.transform.eulerAngles;
            if (m_bFighting)
                vMoveDirection = m_pHuman.transform.forward;
        }
        else
        {
            vPosition = Vector3.zero;
            vFaceDegree = Vector3.zero;
            vMoveDirection = Vector3.zero;
        }

        m_iMode = CommonData.CPLAYER_STATE_ROBOT;
        m_Attr[(int)CHAR_ATTR.eChangeGauge] = m_iRobotSuperGauge;

        m_fRobotSkillGauge = RobotSkillGaugeMax;
        // This uses the CD value from before the _CalculateAttr call below refreshes it.
        m_fRobotTimer = m_fRobotCDTime;

        if (m_pRobot == null)
        {
            _CreateCharacterModel();
        }

        // Sent to the human body before it is deactivated. DontRequireReceiver means nothing fails
        // if no component handles these messages.
        m_pHuman.SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
        m_pHuman.SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
        m_pHuman.SetActiveRecursively(false);
        m_pRobot.SetActiveRecursively(true);

        _BindDragSFX(m_iCurrentRobotWeapon);

        m_pRobot.transform.position = vPosition;
        m_pRobot.transform.eulerAngles = vFaceDegree;

        if (m_pRobotController)
            m_pRobotController.MoveDirection = vMoveDirection;
        _CalculateAttr();
        _CombineRobotCharacterModel(); // 为改变颜色影响器提供基础颜色（原本颜色都在Shader的属性里）
        UpdateAtkSeqMax();

        if (m_pRobotAttr)
            m_pRobotAttr.Attr = m_Attr;
        // Saved colours are loaded only onto a body whose CCharacterAttr is marked IsPC.
        if ((IsRobotMode && m_pRobotAttr.IsPC) || (IsHumanMode && m_pHumanAttr.IsPC))
            LoadPartColor();
    }

    /// <summary>
    /// In UNKNOWN mode both are false. Most body-selecting members below then fall back to the
    /// human body.
    /// </summary>
    public bool IsHumanMode { get { return m_iMode == CommonData.CPLAYER_STATE_HUMAN; } }
    public bool IsRobotMode { get { return m_iMode == CommonData.CPLAYER_STATE_ROBOT; } }

    // PC用
    public void ReLoadAvatar()
    {
        // Reloads only the active body. Slots 0 to 7 are taken as human and slots from 8 onward as
        // robot, and _LoadPart skips any slot whose item is unchanged. It then recombines the
        // body, rebinds trails and updates the animation's weapon, and in robot mode also reloads
        // the colours. UNKNOWN mode does nothing.
        if(IsHumanMode)
        {
            for (int i = 0; i != 8; ++i)
            {
                _LoadPart(i, m_iEquipID[i]);
            }

            m_iCurrentHumanWeapon = m_iEquipID[CommonData.PART_HUMAN_WEAPON]; // 只要吧当前武器记录一会就行了，战斗前会重载，消除改过的属性
            _CombineHumanCharacterModel();
            _BindDragSFX(m_iCurrentHumanWeapon);
            m_pHumanAnimation.ChangeWeapon(GetCurrentWeaponType(), null);
        }
        else if(IsRobotMode)
        {
            for (int i = 8; i != CommonData.PLAYER_PART_COUNT; ++i)
            {
                _LoadPart(i, m_iEquipID[i]);
            }

            m_iCurrentRobotWeapon = m_iEquipID[CommonData.PART_DPC_WEAPON]; // 只要吧当前武器记录一会就行了，战斗前会重载，消除改过的属性
            _CombineRobotCharacterModel();
            _BindDragSFX(m_iCurrentRobotWeapon);
            m_pRobotAnimation.ChangeWeapon(GetCurrentWeaponType(), null);
            LoadPartColor();
        }
    }

    // PC、NPC用，一起重载
    public void ReLoadAvatarBoth()
    {
        // Reloads every slot and syncs both current weapons to the equipped ones. Each body is
        // switched on for its combine, because inactive bones are not found, and then put back to
        // its earlier active state. Colours are loaded while the robot is active, because
        // LoadPartColor returns early for an inactive robot.
        for (int i = 0; i != CommonData.PLAYER_PART_COUNT; ++i)
        {
            _LoadPart(i, m_iEquipID[i]);
        }
        m_iCurrentHumanWeapon = m_iEquipID[CommonData.PART_HUMAN_WEAPON];
        m_iCurrentRobotWeapon = m_iEquipID[CommonData.PART_DPC_WEAPON];

        bool isHumanActive = m_pHuman.active;
        m_pHuman.SetActiveRecursively(true);
        _CombineHumanCharacterModel();
        _BindDragSFX(m_iCurrentHumanWeapon);
        m_pHuman.SetActiveRecursively(isHumanActive);

        bool isRobotActive = m_pRobot.active;
        m_pRobot.SetActiveRecursively(true);
        _CombineRobotCharacterModel();
        _BindDragSFX(m_iCurrentRobotWeapon);
        LoadPartColor();
        m_pRobot.SetActiveRecursively(isRobotActive);

        // Only the active body's animation changes weapon. UNKNOWN mode goes to the human branch.
        if (IsRobotMode)
        {
            m_pRobotAnimation.ChangeWeapon(GetCurrentWeaponType(), null);
        }
        else
        {
            m_pHumanAnimation.ChangeWeapon(GetCurrentWeaponType(), null);
        }
    }

    public void CheckPose()
    {
        // Uses the human animation unless robot mode is set, and changes weapon only if the
        // animation's iWeaponType differs from GetCurrentWeaponType.
        SuperCharAnimation pAnimationComp = m_pHumanAnimation;
        if (IsRobotMode)
            pAnimationComp = m_pRobotAnimation;
        if (pAnimationComp)
        {
            int weaponType = GetCurrentWeaponType();
            if (pAnimationComp.iWeaponType != weaponType)
            {
                pAnimationComp.ChangeWeapon(weaponType, null);
            }
        }
    }

    /// <summary>
    /// Puts the default item in the slot when its id is missing from the table or its item type
    /// differs from iType. For ITEM_ARMOR and ITEM_PART it also does so when the item's part id is
    /// not this slot index. For example, a weapon item in the body slot fails the type check and is
    /// replaced.
    /// </summary>
    protected void _CheckPartID(int iPartID, int iType, int iDefaultItemID)
    {
        bool changed = false;
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[iPartID]))
            changed = true;
        else
        {
            if (CommonData.m_pItemTable.m_mapEntry[m_iEquipID[iPartID]].m_iType != iType)
                changed = true;
            if (iType == CommonData.ITEM_ARMOR || iType == CommonData.ITEM_PART)
            {
                if (CommonData.m_pItemTable.m_mapEntry[m_iEquipID[iPartID]].m_iPartID != iPartID)
                    changed = true;
            }
        }
        if(changed)
            m_iEquipID[iPartID] = iDefaultItemID;
    }
    public void CheckEquipID()
    {
        // Checks ten slots, taking each default from the init-equip misc entry, params 1 to 10 in
        // the order written.
        _CheckPartID(CommonData.PART_HUMAN_WEAPON, CommonData.ITEM_WEAPON, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[1]);
        _CheckPartID(CommonData.PART_BODY, CommonData.ITEM_ARMOR, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[2]);
        _CheckPartID(CommonData.PART_LOWER_BODY, CommonData.ITEM_ARMOR, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[3]);
        _CheckPartID(CommonData.PART_HEAD, CommonData.ITEM_ARMOR, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[4]);
        _CheckPartID(CommonData.PART_DPC_WEAPON, 3, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[5]);
        _CheckPartID(CommonData.DPC_ARMOR_HELMET, CommonData.ITEM_PART, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[6]);
        _CheckPartID(CommonData.DPC_ARMOR_BODY, CommonData.ITEM_PART, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[7]);
        _CheckPartID(CommonData.DPC_ARMOR_LOWER_BODY, CommonData.ITEM_PART, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[8]);
        _CheckPartID(CommonData.DPC_ARMOR_HEAD, CommonData.ITEM_PART, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[9]);
        _CheckPartID(CommonData.DPC_ARMOR_BRACELET, CommonData.ITEM_PART, CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_INIT_EQUIP].m_Params[10]);
    }
    public int GetEquipCurrentWeapon()
    {
        // Returns the weapon in use for the active mode, or a fixed item id in UNKNOWN mode.
        if (IsHumanMode)
        {
            return m_iCurrentHumanWeapon;
        }
        else if (IsRobotMode)
        {
            return m_iCurrentRobotWeapon;
        }

        return 30009;
    }

    public int GetNextWeapon()
    {
        // Returns the equipped weapon slot, which is the value ChangeWeapon copies into the
        // current weapon. In UNKNOWN mode it returns 0.
        if (IsHumanMode)
        {
            return m_iEquipID[CommonData.PART_HUMAN_WEAPON];
        }
        else if (IsRobotMode)
        {
            return m_iEquipID[CommonData.PART_DPC_WEAPON];
        }
        return 0;
    }

    public int GetEquipArmor(int part_id)
    {
        // Returns the slot's item id for indices from PART_BODY to PART_HEAD + 1 and from
        // DPC_ARMOR_BODY to PART_DPC_WEAPON, and 0 for any other index.
        if (part_id >= CommonData.PART_BODY && part_id <= CommonData.PART_HEAD + 1)
        {
            return m_iEquipID[part_id];
        }
        else if (part_id >= CommonData.DPC_ARMOR_BODY && part_id <= CommonData.PART_DPC_WEAPON)
        {
            return m_iEquipID[part_id];
        }

        return 0;
    }

    public bool IsEquiped(int item_id)
    {
        // Scans every slot of both bodies, whatever the active mode.
        foreach (int id in m_iEquipID)
        {
            if (item_id == id)
            {
                return true;
            }
        }
        return false;
    }

    public void ChangeWeapon()
    {
        // Copies the equipped weapon into the current one for the active body, plays the swap
        // sound, reloads and equips the weapon, and then recalculates stats, since the weapon
        // changes stats. In UNKNOWN mode only the recalculation runs.
        if (IsHumanMode)
        {
            m_iCurrentHumanWeapon = m_iEquipID[CommonData.PART_HUMAN_WEAPON];
            if (m_pHumanAnimation)
                m_pHumanAnimation.PlayMySound("effect_changeW_01");
            _EquipWeapon(m_iCurrentHumanWeapon, true);
        }
        else if (IsRobotMode)
        {
            m_iCurrentRobotWeapon = m_iEquipID[CommonData.PART_DPC_WEAPON];
            if (m_pRobotAnimation)
                m_pRobotAnimation.PlayMySound("effect_changeW_01");
            _EquipWeapon(m_iCurrentRobotWeapon, true);
        }
        _CalculateAttr();
    }

    protected void _EquipWeapon(int weapon_id, bool check_model)
    {
        // The check compares the slot cache with the current weapon field, not with weapon_id, and
        // reloads the weapon part only when they differ.
        if (check_model)
        {
            if (IsHumanMode)
            {
                if (m_vParts[CommonData.PART_HUMAN_WEAPON].m_iItemID != m_iCurrentHumanWeapon)
                {
                    _LoadPart(CommonData.PART_HUMAN_WEAPON, m_iCurrentHumanWeapon);
                }
            }
            else if (IsRobotMode)
            {
                if (m_vParts[CommonData.PART_DPC_WEAPON].m_iItemID != m_iCurrentRobotWeapon)
                {
                    _LoadPart(CommonData.PART_DPC_WEAPON, m_iCurrentRobotWeapon);
                }
            }
        }
        _EquipWeapon(weapon_id);
    }

    /// <summary>
    /// Recombines the active body so the new weapon mesh appears, then binds trails and hands the
    /// weapon's part id and skill to the animation. weapon_id must be in the item table, or the
    /// lookup throws.
    /// </summary>
    private void _EquipWeapon(int weapon_id)
    {
        if (IsHumanMode)
        {
            _CombineHumanCharacterModel();
        }
        else if (IsRobotMode)
        {
            _CombineRobotCharacterModel();
        }

        _BindDragSFX(weapon_id);

        ItemTableEntry weaponItem = CommonData.m_pItemTable.m_mapEntry[weapon_id];
        if (IsRobotMode){
            m_pRobotAnimation.ChangeWeapon(weaponItem.m_iPartID, GetWeaponSkill(weapon_id));
        }
        else if (IsHumanMode){
            m_pHumanAnimation.ChangeWeapon(weaponItem.m_iPartID, GetWeaponSkill(weapon_id));
        }
    }

    /// <summary>
    /// Binds the odd trail effects (1, 3, 5) on the human animation with a fixed type argument
    /// rather than one taken from the item. Ids missing from the table do nothing.
    /// </summary>
    protected void _BindDPCDragSFX(int weapon_id)
    {
        ItemTableEntry weaponItem = null;
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(weapon_id))
        {
            weaponItem = CommonData.m_pItemTable.m_mapEntry[weapon_id];
        }
        else
            return;

        if (m_pHumanAnimation)
            m_pHumanAnimation.BindDragSFX(weaponItem.m_sSFX1, weaponItem.m_sSFX3, weaponItem.m_sSFX5, 8);
    }

    /// <summary>
    /// The robot body gets the even trail effects (2, 4, 6) and the human the odd ones (1, 3, 5),
    /// with the type from GetPlayerWeaponType. An unknown id or UNKNOWN mode binds nothing.
    /// </summary>
    protected void _BindDragSFX(int weapon_id)
    {
        ItemTableEntry weaponItem = null;
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(weapon_id))
        {
            weaponItem = CommonData.m_pItemTable.m_mapEntry[weapon_id];
        }
        else
            return;

        int weaponType = CommonData.GetPlayerWeaponType(weaponItem.m_iPartID);
        if (IsRobotMode)
        {
            if (m_pRobotAnimation)
                m_pRobotAnimation.BindDragSFX(weaponItem.m_sSFX2, weaponItem.m_sSFX4, weaponItem.m_sSFX6, weaponType);
        }
        else if (IsHumanMode)
        {
            if (m_pHumanAnimation)
                m_pHumanAnimation.BindDragSFX(weaponItem.m_sSFX1, weaponItem.m_sSFX3, weaponItem.m_sSFX5, weaponType);
        }
    }

    /// <summary>
    /// The human body always gets the default. The robot's combo length grows with level: below 9
    /// the default, 9 to 17 gives 4, 18 to 29 gives 5, and 30 or more gives 6, so LV 20 gives 5.
    /// UNKNOWN mode leaves the value as it was.
    /// </summary>
    public void UpdateAtkSeqMax()
    {
        if (IsHumanMode)
        {
            atkSeqMax = CommonData.DEFAULT_HUMAN_MAX_ATK_SEQ;
        }
        else if (IsRobotMode)
        {
            if (LV < 9)
                atkSeqMax = CommonData.DEFAULT_ROBOT_MAX_ATK_SEQ;
            else if (LV < 18)
                atkSeqMax = 4;
            else if (LV < 30)
                atkSeqMax = 5;
            else // 30,60
                atkSeqMax = 6;
        }
    }

    public bool IsMainWeaponByCurrentWeapon()
    {
        // True when the active body's current weapon equals its equipped weapon slot. Always false
        // in UNKNOWN mode.
        if (IsHumanMode && m_iCurrentHumanWeapon == m_iEquipID[CommonData.PART_HUMAN_WEAPON])
            return true;
        else if (IsRobotMode && m_iCurrentRobotWeapon == m_iEquipID[CommonData.PART_DPC_WEAPON])
            return true;

        return false;
    }

    /// <summary>
    /// Returns the current weapon item's part id itself, without passing it through
    /// GetPlayerWeaponType. CheckPose and the reload methods hand this value to the animation.
    /// Missing items fall back to WEAPON_KATANA for the human or UNKNOWN mode, and to a fixed value
    /// for the robot.
    /// </summary>
    public int GetCurrentWeaponType()
    {
        if (IsHumanMode)
        {
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentHumanWeapon))
            {
                ItemTableEntry pITE = CommonData.m_pItemTable.m_mapEntry[m_iCurrentHumanWeapon];
                return pITE.m_iPartID;
            }
            return CommonData.WEAPON_KATANA;
        }
        else if (IsRobotMode)
        {
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentRobotWeapon))
            {
                ItemTableEntry pITE = CommonData.m_pItemTable.m_mapEntry[m_iCurrentRobotWeapon];
                return pITE.m_iPartID;
            }
            return 1001;
        }
        return CommonData.WEAPON_KATANA;
    }

    public string GetRobotHeadIcon()
    {
        // Returns the helmet item's icon name, or an empty string when the helmet id is not in the
        // table.
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[CommonData.DPC_ARMOR_HELMET]))
        {
            return CommonData.m_pItemTable.m_mapEntry[m_iEquipID[CommonData.DPC_ARMOR_HELMET]].m_sIcon;
        }

        return string.Empty;
    }

    /// <summary>
    /// In robot mode it tries the robot weapon's skill first. If that weapon or its skill is
    /// missing, it falls through to the human weapon's skill, even in robot mode. If neither has
    /// one, it returns the NULL_SKILL entry, which must exist in the skill table.
    /// </summary>
    public SkillEntry GetCurrentWeaponSkill(int iMode)
    {
        if (iMode == CommonData.CPLAYER_STATE_ROBOT && CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentRobotWeapon))
        {
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[m_iCurrentRobotWeapon];
            if (CommonData.m_pSkillTable.m_mapEntry.ContainsKey(pItemEntry.m_iMusoSkillID))
            {
                return CommonData.m_pSkillTable.m_mapEntry[pItemEntry.m_iMusoSkillID];
            }
        }
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iCurrentHumanWeapon))
        {
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[m_iCurrentHumanWeapon];
            if (CommonData.m_pSkillTable.m_mapEntry.ContainsKey(pItemEntry.m_iMusoSkillID))
            {
                return CommonData.m_pSkillTable.m_mapEntry[pItemEntry.m_iMusoSkillID];
            }
        }
        return CommonData.m_pSkillTable.m_mapEntry[CommonData.NULL_SKILL];
    }

    public SkillEntry GetCurrentWeaponSkill()
    {
        return GetCurrentWeaponSkill(m_iMode);
    }

    public SkillEntry GetWeaponSkill(int weapon_id)
    {
        // Same lookup for any weapon id, ending with the NULL_SKILL entry.
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(weapon_id))
        {
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[weapon_id];
            if (CommonData.m_pSkillTable.m_mapEntry.ContainsKey(pItemEntry.m_iMusoSkillID))
            {
                return CommonData.m_pSkillTable.m_mapEntry[pItemEntry.m_iMusoSkillID];
            }
        }
        return CommonData.m_pSkillTable.m_mapEntry[CommonData.NULL_SKILL];
    }

    public SkillEntry GetRobotSkill()
    {
        // The robot skill comes from the item in the robot body armor slot, not from a weapon.
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[CommonData.DPC_ARMOR_BODY]))
        {
            ItemTableEntry pItemEntry = CommonData.m_pItemTable.m_mapEntry[m_iEquipID[CommonData.DPC_ARMOR_BODY]];
            if (CommonData.m_pSkillTable.m_mapEntry.ContainsKey(pItemEntry.m_iMusoSkillID))
            {
                return CommonData.m_pSkillTable.m_mapEntry[pItemEntry.m_iMusoSkillID];
            }
        }
        return CommonData.m_pSkillTable.m_mapEntry[CommonData.NULL_SKILL];
    }

    /// <summary>
    /// These read m_Attr directly, so they show the last _CalculateAttr and the latest gauge
    /// writes.
    /// </summary>
    public int LV { get { return m_Attr[(int)CHAR_ATTR.eLv]; } }
    public int HP { get { return m_Attr[(int)CHAR_ATTR.eHP]; } }
    public int MaxHP { get { return m_Attr[(int)CHAR_ATTR.eMaxHP]; } }
    public long lExp { get { return m_lExp; } }
    public int ChangeGauge { get { return m_Attr[(int)CHAR_ATTR.eChangeGauge]; } }
    /// <summary>
    /// Read from the misc table on every access.
    /// </summary>
    public int ChangeGaugeMax { get { return CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_CHANGECHARGE].m_Params[CommonData.MISC_NEED_IDX]; } }
    public float ChangeGaugeChargeSpeed { get { return m_fChangeGaugeChargeSpeed; } }
    public int SkillCost { get { return SkillGaugeMax; } }
    public int SkillGauge { get { return m_Attr[(int)CHAR_ATTR.eSkillGauge]; } }
    public int SkillGaugeMax { get { return CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_SKILLCHARGE].m_Params[CommonData.MISC_NEED_IDX]; } }
    public float SkillGaugeChargeSpeed { get { return m_fSkillGaugeChargeSpeed; } }
    public float SkillGaugeDeclineSpeed { get { return m_fSkillGaugeDeclineSpeed; } }
    public int RobotSkillCost { get { return RobotSkillGaugeMax; } }
    public int RobotSkillGauge { get { return m_Attr[(int)CHAR_ATTR.eRobotSkillGauge]; } }
    /// <summary>
    /// Reads the same misc entry and index as SkillGaugeMax, so the two maxima are always equal,
    /// and both costs equal their maxima.
    /// </summary>
    public int RobotSkillGaugeMax { get { return CommonData.m_pMiscTable.m_mapEntry[CommonData.MISC_ID_SKILLCHARGE].m_Params[CommonData.MISC_NEED_IDX]; } }
    public float RobotSkillGaugeChargeSpeed { get { return m_fRobotSkillGaugeChargeSpeed; } }

    /// <summary>
    /// Returns the experience value stored for the current level. It returns -1 at level 200 or
    /// above, or for a level missing from the table.
    /// </summary>
    public long GetLvUpExp()
    {
        int iLevel = m_Attr[(int)CHAR_ATTR.eLv];
        if (iLevel < 200 && CommonData.m_pPlayerLevelTable.m_mapEntry.ContainsKey(iLevel))
        {
            CPlayerLevelEntry pCurrLevel = CommonData.m_pPlayerLevelTable.m_mapEntry[iLevel];
            return pCurrLevel.m_lExp;
        }
        return -1;
    }

    public virtual void SetHP(int values)
    {
        // Clamps into [0, MaxHP], so this can set HP to 0 where AddHP cannot.
        m_Attr[(int)CHAR_ATTR.eHP] = Mathf.Clamp(values, 0, MaxHP);
    }
    public virtual void AddHP(int values)
    {
        // The clamp's floor is 1, so adding never kills: 10 plus -50 leaves 1, and a character at
        // 0 rises to 1 on any call. _CalculateAttr calls this only when HP is already above 0.
        int iHP = m_Attr[(int)CHAR_ATTR.eHP];
        iHP = iHP + values;
        iHP = Mathf.Clamp(iHP, 1, MaxHP);
        m_Attr[(int)CHAR_ATTR.eHP] = iHP;
    }
    public virtual bool AddExp(int values)
    {
        // The base class always returns false.
        return false;
    }

    public void SetChangeGauge(float values)
    {
        // Changes only the float. m_Attr is updated on the next AddChangeGauge.
        m_fChangeGauge = Mathf.Clamp(values, 0, ChangeGaugeMax);
    }
    public void AddChangeGauge(float values)
    {
        // The float keeps fractions, and the attribute gets the truncated value: 50.9 shows as 50.
        // With a max of 100, 99.6 plus 0.7 clamps to 100.
        m_fChangeGauge += values;
        m_fChangeGauge = Mathf.Clamp(m_fChangeGauge, 0, ChangeGaugeMax);
        m_Attr[(int)CHAR_ATTR.eChangeGauge] = (int)m_fChangeGauge;
    }

    public void SetSkillGauge(float values)
    {
        // Changes only the float, like SetChangeGauge.
        m_fSkillGauge = Mathf.Clamp(values, 0, SkillGaugeMax);
    }
    public void AddSkillGauge(float values)
    {
        // Same clamping and truncation as AddChangeGauge, up to SkillGaugeMax.
        m_fSkillGauge += values;
        m_fSkillGauge = Mathf.Clamp(m_fSkillGauge, 0, SkillGaugeMax);
        m_Attr[(int)CHAR_ATTR.eSkillGauge] = (int)m_fSkillGauge;
    }

    public void SetRobotSkillGauge(float values)
    {
        // Changes only the float. SwitchRobotMode sets it to full the same way.
        m_fRobotSkillGauge = Mathf.Clamp(values, 0, RobotSkillGaugeMax);
    }
    public void AddRobotSkillGauge(float values)
    {
        // Same pattern as the other gauges, writing eRobotSkillGauge.
        m_fRobotSkillGauge += values;
        m_fRobotSkillGauge = Mathf.Clamp(m_fRobotSkillGauge, 0, RobotSkillGaugeMax);
        m_Attr[(int)CHAR_ATTR.eRobotSkillGauge] = (int)m_fRobotSkillGauge;
    }

    public void SetInvincible(float time)
    {
        // Forwards to the active body's controller, which must exist. UNKNOWN mode does nothing.
        if (IsRobotMode)
        {
            m_pRobotController.SetInvincibleTime(time);
        }
        else if (IsHumanMode)
        {
            m_pHumanController.SetInvincibleTime(time);
        }
    }

    public void SetArmorBreak(float time)
    {
        // Same forwarding as SetInvincible.
        if (IsRobotMode)
        {
            m_pRobotController.SetArmorBreak(time);
        }
        else if (IsHumanMode)
        {
            m_pHumanController.SetArmorBreak(time);
        }
    }

    public void SetSuperArmor(float time)
    {
        // Same forwarding as SetInvincible.
        if (IsRobotMode)
        {
            m_pRobotController.SetSuperArmor(time);
        }
        else if (IsHumanMode)
        {
            m_pHumanController.SetSuperArmor(time);
        }
    }

    public List<InfluenceUnit> vInfluenceManager { get { return m_vInfluenceManager; } }

    public void SetCharacterType(int type)
    {
        // Accepts only values from AI_TYPE_CUTTER to 3 inclusive. Anything else is ignored.
        if (type >= CommonData.AI_TYPE_CUTTER && type <= 3)
            m_Attr[(int)CHAR_ATTR.eCharType] = type;
    }

    public void SetParent(Transform tParent)
    {
        // Re-parents both bodies, so they stay together whichever one is active.
        if (m_pHuman)
            m_pHuman.transform.parent = tParent;
        if (m_pRobot)
            m_pRobot.transform.parent = tParent;
    }

    #region transform
    public Vector3 Position
    {
        get
        {
            // In every mode other than robot this reads the human body, so a human model must
            // exist.
            if (IsRobotMode)
                return m_pRobot.transform.position;
            else
                return m_pHuman.transform.position;
        }
    }

    // AP is origion position of animation, drop height need to calculate this position
    public Vector3 APPosition
    {
        // Reads the APControl transform from the active body's animation component. In non-robot
        // modes this is the human's.
        get
        {
            if (IsRobotMode)
                return m_pRobotAnimation.APControl.position;
            else
                return m_pHumanAnimation.APControl.position;
        }
    }

    public Vector3 Forward
    {
        get
        {
            // Same body choice as Position.
            if (IsRobotMode)
                return m_pRobot.transform.forward;
            else
                return m_pHuman.transform.forward;
        }
    }

    public Vector3 FaceDegree
    {
        get
        {
            // Euler angles in degrees, as Unity's transform reports them.
            if (IsRobotMode)
                return m_pRobot.transform.eulerAngles;
            else
                return m_pHuman.transform.eulerAngles;
        }
    }

    public void SetPosition(Vector3 position)
    {
        // Moves only the active body. The other one is moved to match on the next switch.
        if (IsRobotMode)
            m_pRobot.transform.position = position;
        else
            m_pHuman.transform.position = position;
    }

    // angle应该是个正数，传入的参数为-1即为右旋转
    public void Rotate(float angle)
    {
        // Transform.Rotate with an axis uses local space by default, so the body turns by angle
        // degrees about its own up axis.
        if (IsRobotMode)
            m_pRobot.transform.Rotate(Vector3.up, angle);
        else
            m_pHuman.transform.Rotate(Vector3.up, angle);
    }
    #endregion

    public GameObject Model
    {
        get
        {
            // The robot body in robot mode, and otherwise the human, which may be null before any
            // model is created.
            if (IsRobotMode)
                return m_pRobot;
            else
                return m_pHuman;
        }
    }

    public SuperCharController CharController
    { 
        get 
        {
            // Same choice as Model, giving the cached controller.
            if (IsRobotMode)
                return m_pRobotController;
            else
                return m_pHumanController;
        } 
    }

    public SuperCharAnimation CharAnimation
    {
        get
        {
            // Same choice as Model, giving the cached animation component.
            if (IsRobotMode)
                return m_pRobotAnimation;
            else
                return m_pHumanAnimation;
        }
    }
#endregion
}
