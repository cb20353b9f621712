/*
 * When a collider whose CCharacterAttr reports IsPC enters this trigger, passes scene_name to
 * OnEnterTeleport on the main controller. Start finds that controller by tag.
 */
using UnityEngine;

class TeleportManager : MonoBehaviour
{
    GameObject objMain;
    public string scene_name=string.Empty;
    private MainController controlleMain;
    // Use this for initialization
    void Start()
    {
        objMain = GameObject.FindGameObjectWithTag("main_control");
        if (objMain)
        {
            controlleMain = objMain.GetComponent<MainController>();
        }
    }
    void OnTriggerEnter(Collider other)
    {
        CCharacterAttr attr = other.gameObject.GetComponent<CCharacterAttr>();
        if (attr && attr.IsPC)
        {
            controlleMain.OnEnterTeleport(scene_name);
            
        }
    }
}
