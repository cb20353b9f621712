/*
 * Draws a blank skinned 200-by-200 button near the screen's top-right corner; pressing it loads
 * the MainPage scene.
 */
using UnityEngine;

public class ArenaMenuController : MonoBehaviour
{

	#region properties

	public GUISkin skin;
	Rect rect=new Rect();

	#endregion

	#region unity events

	void OnGUI ()
	{
		GUI.skin = skin;

		rect.width = 200;
		rect.height = 200;

		rect.x = Screen.width-rect.width-5;
		rect.y = 25;

		if (GUI.Button (rect, string.Empty))
			CommonData.LoadScene ("MainPage");
	}

	#endregion
}
