/*
 * Shows a lock icon on a button and can block its clicks. Lock toggles only the icon and keeps the
 * collider enabled, while FullLock also disables the collider while locked. The collider is
 * fetched in Start, so a setter used before Start only updates the icon, and Start then re-applies
 * whichever mode was chosen last.
 */
using UnityEngine;

public class NGUIButtonLock : MonoBehaviour
{
    public UISprite LockImage;
    private BoxCollider m_Collider;

    private bool m_bIsLock = true;
    private bool m_bIsFullLock = false;


	// Use this for initialization
	void Start ()
    {	
        m_Collider = GetComponent<BoxCollider>();
        if (m_bIsFullLock)
        {
            SetFullLock();
        }
        else
        {
            SetLock();
        }
	}

    public bool Lock
    {
        get
        {
            return m_bIsLock;
        }
        set
        {
            m_bIsLock = value;
            m_bIsFullLock = false;
            SetLock();
        }
    }

    public bool FullLock
    {
        get
        {
            return m_bIsLock;
        }
        set
        {
            m_bIsLock = value;
            m_bIsFullLock = true;
            SetFullLock();
        }
    }

    void OnDestroy()
    {
        LockImage = null;
    }


    void SetLock()
    {
        if (LockImage)
        {
            LockImage.enabled = m_bIsLock;
        }

        if(m_Collider)
        {
            // A plain lock keeps the button clickable.
            m_Collider.enabled = true;
        }
    }

    void SetFullLock()
    {
        if (LockImage)
        {
            LockImage.enabled = m_bIsLock;
        }

        if (m_Collider)
        {
            // Example: FullLock = true shows the icon and turns the collider off; FullLock = false
            // hides the icon and turns it back on.
            m_Collider.enabled = !m_bIsLock;
        }
    }

}
