/*
 * Runs the login main menu: Awake finds its labels and dialog node, init supplies the parent and
 * this menu's root, and Start triggers localization. Choosing login or fast create adds a 1136×640
 * collider to this menu and instantiates the chosen dialog under the dialog node. The new dialog
 * gets this object as its parent and OnCloseModelCollider as its close handler, so closing it
 * removes the collider. OnCancel destroys the menu and sends OnLoginMainDialogClose to this menu's
 * own parent; the fast-create dialog triggers OnCancel after a successful registration.
 */
using UnityEngine;

//--------------------------------------------------------------
public class CLoginMainUIController : NGUIControlBase 
{
    //--------------------------------------------------------------
    private GameObject           m_parent = null;
    /// <summary>
    /// Menu root destroyed by OnCancel; it is null afterwards, so a second cancel does nothing.
    /// </summary>
    private GameObject           m_instance = null;
    /// <summary>
    /// Node under which the login and fast-create dialogs are instantiated.
    /// </summary>
    private Transform            m_tfDialogNode = null;
    /// <summary>
    /// Collider on this menu while a child dialog is open; cleared by the child's close handler.
    /// </summary>
    private BoxCollider          m_modelCollider = null;
    private NGUIControlLocalizer m_localizer = null;
    private NGUIControlLabel     m_lblTitle = null;
    private NGUIControlLabel     m_lblDesc = null;
    private NGUIControlLabel     m_lblLogin = null;
    private NGUIControlLabel     m_lblFastCreate = null;
    //--------------------------------------------------------------
    public CLoginMainUIController()
    {
    }
    //--------------------------------------------------------------
    void Awake()
    {
        m_lblTitle = transform.Find("1TitleText").GetComponent<NGUIControlLabel>();
        m_lblDesc = transform.Find("2DescText").GetComponent<NGUIControlLabel>();
        m_lblLogin = transform.Find("3Login").GetComponent<NGUIControlLabel>();
        m_lblFastCreate = transform.Find("4FastCreate").GetComponent<NGUIControlLabel>();
        m_tfDialogNode = gameObject.transform.Find("6DialogNode");
        m_modelCollider = null;
    }
    //--------------------------------------------------------------
    public void init(GameObject parent, GameObject instance)
    {
        m_parent = parent;
        m_instance = instance;
    }
    //--------------------------------------------------------------
    void Start()
    {
        m_localizer =  GameObject.Find("UILocalizer").GetComponent<NGUIControlLocalizer>() ;
        m_localizer.Localize();
    }
    //--------------------------------------------------------------
    public override void OnLocalization(NGUIControlLocalization  localization)
    {
        // The title is tinted amber and set to size 40; the other labels keep their default look.
        K2UIControlLocalization uiLocalization = localization as K2UIControlLocalization;
        
        m_lblTitle.text = uiLocalization.GetUICaption(16007);
        m_lblTitle.color = new Color(255.0f / 255.0f, 204.0f / 255, 0.0f / 255.0f);
        m_lblTitle.FontSize = new Vector2(40.0f, 40.0f);

        m_lblDesc.text = uiLocalization.GetUICaption(16008);

        m_lblLogin.text = uiLocalization.GetUICaption(16009);

        m_lblFastCreate.text = uiLocalization.GetUICaption(16011);
    }
    //--------------------------------------------------------------
    public void OnCancel()
    {
        if (m_instance != null)
        {
            Destroy(m_instance);
            m_instance = null;
            // The parent may not implement this message, which DontRequireReceiver allows.
            m_parent.SendMessage("OnLoginMainDialogClose", SendMessageOptions.DontRequireReceiver);
        }
    }
    //--------------------------------------------------------------
    void OnLogin()
    {
        if (m_parent != null)
        {
            // Each open adds a new collider and keeps a reference only to the latest; the collider
            // sits at the menu's z minus 10 and the dialog at z minus 12.
            m_modelCollider = gameObject.AddComponent<BoxCollider>();
            m_modelCollider.size = new Vector3(1136.0f, 640.0f, 0.0f);
            m_modelCollider.center = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 10.0f);

            Transform tf = UnityEngine.Object.Instantiate(Resources.Load("NGUI/Prefabs/Login", typeof(Transform))) as Transform;
            tf.parent = m_tfDialogNode;
            tf.localPosition = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 12.0f);
            tf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            
            // The prefab must carry a CLoginUIController; init gets this menu as parent and the
            // new dialog's own object as instance.
            CLoginUIController loginCtrl = tf.GetComponent<CLoginUIController>();
            loginCtrl.init(gameObject, tf.transform.gameObject);
            loginCtrl.OnCloseHandler = OnCloseModelCollider;
        }
    }
    //--------------------------------------------------------------
    void OnFastCreate()
    {
        if (m_parent != null)
        {
            // Same flow as OnLogin with the fast-create prefab; after a successful registration
            // that dialog sends OnCancel back here, which closes this menu too.
            m_modelCollider = gameObject.AddComponent<BoxCollider>();
            m_modelCollider.size = new Vector3(1136.0f, 640.0f, 0.0f);
            m_modelCollider.center = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 10.0f);

            Transform tf = UnityEngine.Object.Instantiate(Resources.Load("NGUI/Prefabs/FastCreateAccount", typeof(Transform))) as Transform;
            tf.parent = m_tfDialogNode;
            tf.localPosition = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 12.0f);
            tf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            
            CFastCreateAccountUIController loginCtrl = tf.GetComponent<CFastCreateAccountUIController>();
            loginCtrl.init(gameObject, tf.transform.gameObject);
            loginCtrl.OnCloseHandler = OnCloseModelCollider;
        }
    }
    //--------------------------------------------------------------
    private void OnCloseModelCollider()
    {
        // Runs from the child's close path just before the child is destroyed.
        if (m_modelCollider != null)
        {
            Destroy(m_modelCollider);
            m_modelCollider = null;
        }
    }
    //--------------------------------------------------------------
}
