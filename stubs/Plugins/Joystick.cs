// Stand-in for the on-screen touch joystick script (Joystick), written from its callers (SuperCharController,
// SuperFatController, SuperKnightController, MainController). No touch pad is drawn or read here: the host
// moves the stick by setting position (each axis -1 to 1) and tapCount; a finger is down while the stick is
// off centre, and a switched-off stick is let go.
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public Vector2 position = Vector2.zero;
	public int tapCount = 0;

	public bool IsFingerDown()
	{
		return position != Vector2.zero;
	}

	// A switched-off stick lets go.
	void OnDisable()
	{
		position = Vector2.zero;
		tapCount = 0;
	}
}
