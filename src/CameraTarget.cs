/*
 * Provides a movable point that the follow camera looks at, and carries the AudioListener. Each
 * Update reattaches it to the camera controller's target. FocusOn starts a state machine that
 * moves the point to another transform and waits out that object's onstage animation. It then
 * moves back, unpauses game control and invokes the callback once. Update must be called every
 * frame for any of this to happen; SmoothFollow.LateUpdate calls it and then reads position.
 */
using System;
using UnityEngine;


class CameraTarget
{
    enum State
    {
        Normal,
        GoingTo,      //在去某個物體的路上
        Waiting,      //等某個物體的動畫播放完畢
        GoingBack     //從某個物體回來
    }

    /// <summary>
    /// The cutscene phase starts at Normal, so the first Update attaches the point to the
    /// controller's target.
    /// </summary>
    private State m_state;

    private GameObject m_instance = new GameObject("CameraTargetObj");

    private Transform m_transform;

    private Transform m_destTransform;

    /// <summary>
    /// When set, Update copies this transform's position every frame. It is cleared while moving so
    /// that it cannot override MoveTowards.
    /// </summary>
    private Transform m_parentTransform;

    private float m_fMaxSpeed = 10.0f;
    private float m_fWaitingTerm = 1.5f;
    /// <summary>
    /// This deadline is in realtimeSinceStartup, so Time.timeScale does not affect the wait.
    /// </summary>
    private float m_fWaitingEndTime;
    private bool m_bIsMoving;
    private Action m_fnOnFinish;

    private SmoothFollow m_cameraConroller;


    public CameraTarget(SmoothFollow cameraController)
    {
        m_cameraConroller = cameraController;

        m_transform = m_instance.transform;
        m_transform.Rotate(new Vector3(0, 180, 0));
        // The listener rides on this object, so sounds are heard from the followed point.
        m_instance.AddComponent<AudioListener>();
    }

    public Transform transform
    {
        get { return m_transform; }
    }

    public Vector3 position
    {
        get { return m_transform.position; }
    }

    public void Update()
    {
        if (m_parentTransform != null)
        {
            m_transform.position = m_parentTransform.position;
        }

        if (m_bIsMoving)
        {
            if (m_destTransform != null)
            {
                // At 10 units per second and a 0.02 s frame, the point advances 0.2 units and
                // never overshoots the destination.
                m_transform.position = Vector3.MoveTowards(m_transform.position, m_destTransform.position, m_fMaxSpeed * Time.deltaTime);
                // Arrival counts once the point is within 0.01 units; a null destination also ends
                // the move.
                m_bIsMoving = (m_transform.position - m_destTransform.position).magnitude > 0.01;
            }
            else
            {
                m_bIsMoving = false;
            }
        }

        switch (m_state)
        {
            case State.GoingTo:
                if (!m_bIsMoving)
                {
                    m_state = State.Waiting;
                    // The wait resets to the default on each arrival. If the destination has
                    // either animation component, that animation's length replaces it.
                    m_fWaitingTerm = 1.5f;

                    m_destTransform.SendMessage("CameraFocusYou", SendMessageOptions.DontRequireReceiver);

                    NPCAnimation npcAnim = m_destTransform.GetComponent<NPCAnimation>();
                    if (npcAnim)
                    {
                        m_fWaitingTerm = npcAnim.GetOnstageAnimeTime();
                    }
                    else
                    {
                        SObjAnimation objAnim = m_destTransform.GetComponent<SObjAnimation>();
                        if (objAnim)
                        {
                            m_fWaitingTerm = objAnim.GetOnstageAnimeTime();
                        }
                    }

                    m_fWaitingEndTime = Time.realtimeSinceStartup + m_fWaitingTerm;

                    // Riding the destination keeps the point on it if the destination moves during
                    // the wait.
                    _AttachTo(m_destTransform);
                }
                break;
            case State.Waiting:
                if (Time.realtimeSinceStartup > m_fWaitingEndTime)
                {
                    m_state = State.GoingBack;
                    // The return trip goes to the controller's current target and pauses game
                    // control again.
                    _MoveTo(m_cameraConroller.target);
                }

                break;

            case State.GoingBack:
                if (!m_bIsMoving)
                {
                    m_state = State.Normal;

                    _PauseGameControl(false);
                }
                break;

            case State.Normal:
                // The point is reattached on every Normal frame, so a changed controller target is
                // picked up. The callback fires once, on the first Normal frame after the return.
                _AttachTo(m_cameraConroller.target);
                if (m_fnOnFinish != null)
                {
                    m_fnOnFinish();
                    m_fnOnFinish = null;
                }
                break;
        }
    }

    public void FocusOn(Transform destTransform, Action fnCallback)
    {
        m_fnOnFinish = fnCallback;
        m_state = State.GoingTo;
        _MoveTo(destTransform);
    }

    private void _MoveTo(Transform destTransform)
    {
        m_destTransform = destTransform;
        m_bIsMoving = true;

        // Detaching first matters: otherwise Update would snap the point back to the old parent
        // before each MoveTowards.
        _AttachTo(null);

        _PauseGameControl(true);
    }

    private void _AttachTo(Transform parent)
    {
        m_parentTransform = parent;
    }

    private MainController pMainController;
    private MainController GetMainController
    {
        get
        {
            // The first controller found by tag is cached; while none is found, the lookup is
            // retried on each access.
            if (pMainController == null)
            {
                GameObject mainControlObj = GameObject.FindGameObjectWithTag("main_control");
                if (mainControlObj)
                {
                    pMainController = mainControlObj.GetComponent<MainController>();
                }
            }

            return pMainController;
        }
    }
    private void _PauseGameControl(bool bPause)
    {
        GameObject mainControlObj = GameObject.FindGameObjectWithTag("main_control");

        if (mainControlObj && GetMainController)
        {
            GetMainController.CutScenePause(bPause);
        }
    }
}
