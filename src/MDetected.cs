/*
 * Turns profiling on at start and then reacts to function keys each frame. F5 sets a flag, F9 and
 * F10 step a page number down and up through 0 to 5 and reset Count, and F12 loads the LogoPage
 * scene.
 */
using UnityEngine;

public class MDetected : MonoBehaviour
{
    int page = 0;
    int Count = 0;
    bool next_count = false;

	void Start ()
    {
        MProfile.Active(true);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(Input.GetKeyUp(KeyCode.F5))
        {
            next_count = true;
        }
        if (Input.GetKeyUp(KeyCode.F9))
        {
            page--;
            // The page wraps at both ends: F9 at page 0 goes to 5, and F10 at page 5 goes back to
            // 0.
            if (page < 0) { page = 5; }
            Count = 0;
        }
        if (Input.GetKeyUp(KeyCode.F10))
        {
            page++;
            if (page > 5) { page = 0; }
            Count = 0;
        }
        if (Input.GetKeyUp(KeyCode.F12))
        {
            Application.LoadLevel("LogoPage");
        }
    }
}
