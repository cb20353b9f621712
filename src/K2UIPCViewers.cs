/*
 * Holds the lobby slots for the chosen character's human and robot models; ShowPC and HidePC move
 * both slots to or from their configured poses, robot first. CameraMode stores its flag and tweens
 * this object's scale to 1.3 over half a second when on, and back to 1 when off.
 */
using System.Xml.Serialization;
using System.Reflection.Emit;
using UnityEngine;

public class K2UIPCViewers : NGUITweenPositionControl
{
    public K2UIPCTransformControl HumanModel;
    public K2UIPCTransformControl RobotModel;

    public void ShowPC()
    {
        RobotModel.Show();
        HumanModel.Show();
    }

    public void HidePC()
    {
        RobotModel.Hide();
        HumanModel.Hide();
    }

    private bool m_bCameraMode = false;
    public bool CameraMode
    {
        get
        {
            return m_bCameraMode;
        }
        set
        {
            m_bCameraMode = value;
            if (value == true)
            {
                TweenScale.Begin(gameObject, 0.5f, new Vector3(1.3f, 1.3f, 1.3f));
            }
            else
            {
                TweenScale.Begin(gameObject, 0.5f, new Vector3(1.0f, 1.0f, 1.0f));
            }
        }
    }
}
