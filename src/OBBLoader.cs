/*
 * Startup scene that makes sure the main expansion file exists before moving on. If the marker
 * asset named by CheckObjectInResource loads from Resources, NextScene loads at once. Otherwise,
 * with DownloadWithoutAsk set, _DownlaodOBB starts the fetch straight away; without it, OnGUI
 * shows a prompt and a download button. Both routes start _LoadLevel, which polls for the main OBB
 * file, loads it through WWW and then switches scene. mIsLoaded keeps that load from running twice
 * when more than one coroutine has been started.
 */
using UnityEngine;
using System.Collections;


public class OBBLoader : MonoBehaviour
{	
	public Texture2D Background;
	public GUISkin OBBSkin;
	public string NextScene = "LogoPage";
	public bool DownloadWithoutAsk = true;

	public string CheckObjectInResource = "WebService";
	string mExpPath;
	bool mAlreadyLogged = false;
	bool mIsLoaded = false;
	
	void Awake () {
	}
	
	void Start ()
	{
		object obj = Resources.Load(CheckObjectInResource);
		if(obj != null)
		{
			Application.LoadLevel(NextScene);
		}
		else
		{
			if(DownloadWithoutAsk)
			{
				_DownlaodOBB();
			}
		}
	}	
	
	void OnGUI()
	{
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.DrawTexture(new Rect(0, 0, Background.width, Background.height), Background);
		// With automatic download only the background is drawn; the platform check, the prompt and
		// the button below appear only when the player is asked first.
		if(DownloadWithoutAsk)
			return;

		GUI.skin = OBBSkin;
		
		if(!GooglePlayDownloader.IsRunningOnAndroid()) {
			GUI.Label(new Rect(10, 10, Screen.width-10, 20), "Use GooglePlayDownloader only on Android device!");
			return;
		}
		
		mExpPath = GooglePlayDownloader.GetExpansionFilePath();
		if (mExpPath == null) {
			GUI.Label(new Rect(10, 10, Screen.width-10, 20), "External storage is not available!");
			return;
		}
		
		string mainPath = GooglePlayDownloader.GetMainOBBPath(mExpPath);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath(mExpPath);
		// OnGUI runs on every GUI event, so this flag makes the log and the _LoadLevel start for
		// an existing file happen only once.
		if (!mAlreadyLogged) {
			mAlreadyLogged = true; // do not spam the log
			Debug.Log(string.Format("mExpPath = {0}", mExpPath));
			if (mainPath != null)
			{
				Debug.Log(string.Format("Main OBB: [{0}] exist!", mainPath));
				StartCoroutine(_LoadLevel());
			}
		}
		
		if ( mainPath == null) {
			GUI.Label(new Rect(Screen.width-600, Screen.height-230, 430, 60), "The game needs to download 200MB of game content. It's recommanded to use WIFI connexion.");
			if (GUI.Button(new Rect(Screen.width-500, Screen.height-170, 250, 60), "Start Download !")) {
				Debug.Log("Start OBB Downloading..");
				GooglePlayDownloader.FetchOBB();
				StartCoroutine(_LoadLevel());
			}
		}
	}
	
	
	void _DownlaodOBB()
	{
		Debug.Log("Check Expansion is exist... (check SD Card)");
		mExpPath = GooglePlayDownloader.GetExpansionFilePath();
		if (mExpPath == null) {
			Debug.LogWarning("ExpansionFilePath is null. (Maybe SD Card don't exist)");
			mIsLoaded = false;
			return;
		}
		Debug.Log(string.Format("Expansion Path: {0}", mExpPath));
		
		
		Debug.Log("Check OBB File...");
		string mainPath = GooglePlayDownloader.GetMainOBBPath(mExpPath);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath(mExpPath);
		if (!mAlreadyLogged) {
			mAlreadyLogged = true; // do not spam the log
			Debug.Log(string.Format("ExpansionFilePath = {0}", mExpPath));
			if (mainPath != null)
			{
				Debug.Log(string.Format("Main OBB: [{0}] exist!", mainPath));
				StartCoroutine(_LoadLevel());
			}
		}
		if ( mainPath == null) {
			Debug.Log("Main OBB don't exist. Start Main OBB Downloading...");
			GooglePlayDownloader.FetchOBB();
			StartCoroutine(_LoadLevel());
		}
	}
	
	
	protected IEnumerator _LoadLevel()
	{
		string mainPath;
		do {
			// Checks every half second and loops until GetMainOBBPath returns a path, so with no
			// file it keeps polling.
			yield return new WaitForSeconds(0.5f);
			Debug.Log(string.Format("Expansion Path: {0}", mExpPath));
			mainPath = GooglePlayDownloader.GetMainOBBPath(mExpPath);
			Debug.Log(string.Format("Waiting Main OBB Path: {0}", mainPath));
		} while (mainPath == null);

		if(!mIsLoaded)
		{
			mIsLoaded = true;
			string uri = "file://" + mainPath;
			Debug.Log(string.Format("Loading Main OBB: {0}", uri));
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			yield return www;
	
			if (www.error != null) {
				Debug.LogError(string.Format("www error: {0}", www.error));
			} else {
				Application.LoadLevel(NextScene);
			}
		}
	}

}
