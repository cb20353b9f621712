/*
 * Maps clicks on a fixed, inspector-assigned array of item objects to their array index and passes
 * that index to the NGUIMenuControl on the same object.
 */
using UnityEngine;

public class NGUIMenuBase : MonoBehaviour
{
	public NGUIMenuControl MenuController;

	public GameObject[] Items;
	
	void Awake()
	{		
		MenuController = GetComponent<NGUIMenuControl>();
	}

	public void OnClick(GameObject sender)
	{
		if(sender == null)
			return;
		
		if(MenuController == null)
			return;
		
		for(int i = 0; i < Items.Length; ++i)
		{
			// Matching is by object identity; each matching index is reported.
			if(sender == Items[i])
			{
				MenuController.OnMenuItemClick(i);	//just call that.
			}
		}
	}
}
