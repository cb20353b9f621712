/*
 * Attaches a trail effect under a tagged dummy object, using the mixed dummy when the flag is set,
 * replacing any previous instance, and shows or hides it on request.
 */
using UnityEngine;

public class MWeaponSFX : MonoBehaviour {
	
	public GameObject dragAtkPrefab;
	public bool bMixed = false;
	public bool bActive = false;
	
	private GameObject objDragAtk;
	
	public void Start(){
		Attach (bMixed);
	}
	
	public void SetActive(bool active){
		bActive = active;
		if(objDragAtk)
			objDragAtk.active = active;
	}
	
	public void Attach(bool is_knight){
		
		if(objDragAtk)DestroyObject(objDragAtk);
		
		bMixed = is_knight;
		string dummy = "trail_dummy";
		
		if(bMixed){
			dummy = "mixed_trail_dummy";	
		}
		
		// If no object has the tag, no effect is created.
		GameObject obj = GameObject.FindGameObjectWithTag(dummy);
		if(obj){
			objDragAtk = (GameObject)Instantiate(dragAtkPrefab);
			if(objDragAtk){
				objDragAtk.transform.parent = obj.transform;
			}
		}
		
		
	}
}
