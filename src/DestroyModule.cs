/*
 * Gives an object the "seobj" tag on start when it is still "Untagged"; any other tag is kept.
 */
using UnityEngine;

[RequireComponent(typeof(HealthController))]
[RequireComponent(typeof(CCharacterAttr))]
[RequireComponent(typeof(SObjAnimation))]
public class DestroyModule : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
		if(tag == "Untagged"){
			tag = "seobj";
		}
	}
}
