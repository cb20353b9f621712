using UnityEngine;

public class SuggestPage : MonoBehaviour {

	void OnDestroy()
    {
		MRelease.ClearAllObjectPoint(this);
    }
	// Use this for initialization
	void Start () {
		// Reads both values when the page starts; GetInt is called with no default here.
		CUISuggest.PopUp(MPlayerPrefab.GetInt("SuggestItem"), MPlayerPrefab.GetString("NextLoadingPage"));
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
