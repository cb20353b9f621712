using UnityEngine;

public class K2HUD_MainPadRapidFire : MonoBehaviour
{
    /// <summary>
    /// Object that should be notified of this event
    /// </summary>

    public GameObject target;
    public string functionName;
    public bool rapidFire = false;
    public float rapidFireGap = 0.5f; //time between rapid fire
    private bool longPressTrigger = false; //long press time reach trigger
    private float longPressTime;

    #region UNITY_METHODS
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    void Update()
    {
        // Repeats only while the button is held and rapid fire is on; the first repeat comes one
        // gap after the press.
        if (rapidFire && longPressTrigger)
        {
            if (longPressTime < Time.time)
            {
                longPressTime = Time.time + rapidFireGap;
                Send();
            }
        }
    }


    /// Start rapid fire while the button is held down, stop it on release.

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            if (rapidFire && isPressed)
            {
                longPressTime = Time.time + rapidFireGap;
                longPressTrigger = true;
            }
            else
            {
                // Any release, or any press while rapid fire is off, stops the repeat.
                longPressTrigger = false;
            }
        }
    }

    /// If the mousebutton is still over this collider (user did not move the mouse away)
    /// invoke the specified function on the target object.

    void OnClick()
    {
        if (enabled)
        {
            Send();
        }
    }
    #endregion
    #region PRIVATE METHODS
    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;

        // With no target set, the message goes to this button's own object.
        if (target == null) target = this.gameObject;
        target.SendMessage(functionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
    }
    #endregion
}
