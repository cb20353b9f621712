/*
 * On entering this trigger, any object whose CCharacterAttr has IsPC set is pushed back one unit
 * against its own facing; other colliders only produce the log line.
 */
using UnityEngine;

// 主角角色的碰撞管理

class CollisionManager : MonoBehaviour
{
	// 主程式
	private GameObject objMain;
	private MainController controlleMain;

	private void Start()
	{
		objMain = GameObject.FindGameObjectWithTag("main_control");
		if (objMain) controlleMain = objMain.GetComponent<MainController>();
	}

	private void OnTriggerEnter(Collider other)
	{
		Debug.Log("OnTriggerEnter!!!");
		CCharacterAttr corpse = other.gameObject.GetComponent<CCharacterAttr>();
		if (corpse && corpse.IsPC)
		{
			other.gameObject.transform.position -= other.gameObject.transform.forward * 1.0f;
		}
	}
}
