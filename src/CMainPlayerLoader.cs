/*
 * Loads and toggles a display player through flags checked each frame: setting ToLoad makes the
 * next Update call LoadPC, and ToSwitch flips between human and robot mode once loading is done.
 * PCisLoaded makes LoadPC run once until Reset clears it.
 */
using UnityEngine; 

[AddComponentMenu("Scripts/Actor/CMainPlayerLoader")]

public class CMainPlayerLoader : MonoBehaviour
{
	public enum DisplaySexType
	{
		eMale,
		eFemale,
	};
	
	public CMainPlayerDisplayer m_DPC;
	public CMainPlayerLoader.DisplaySexType m_DisplaySexType;
	
	//! state of data
	public bool	ToLoad = false; 
	public bool	ToSwitch = false; 

	bool PCisLoaded = false;

	void Update()
	{
		#region State of data
		if ( ToLoad )
		{
			ToLoad = false;
			LoadPC();
		}

		// A ToSwitch set before loading stays pending until the PC is loaded.
		if ( PCisLoaded && ToSwitch )
		{
			ToSwitch = false;
			Switch();
		}
		#endregion
	}
            

    /// <summary>
    /// Does nothing unless loaded. It releases both models and destroys the displayer component, so
    /// the next LoadPC adds a fresh one. Unity also calls a method named Reset in the editor when
    /// the component is reset.
    /// </summary>
    public void Reset()
    {
        if( !this.PCisLoaded )
            return;

        if( m_DPC )
        {
            m_DPC.ReleaseDisplay();
            MonoBehaviour.Destroy(m_DPC);
            m_DPC = null;
        }
        PCisLoaded = false;
    }
    public void LoadPC()
    {
        if( PCisLoaded )
            return;

        if (m_DPC == null)
        {
            m_DPC = gameObject.AddComponent<CMainPlayerDisplayer>();
        }
    
	   	// The sex comes from the enum's order, so eMale is 0 and eFemale is 1.
	   	m_DPC.DisplaySEX = (int)m_DisplaySexType;
	   	
	   	m_DPC.PreDisplay();
        PCisLoaded = true;

	}
    
    public void Switch()
    {
        if (PCisLoaded == false)
            return;

        if (m_DPC)
        {
            if( m_DPC.IsHumanMode )
            {
                m_DPC.SwitchRobotMode();
                m_DPC.DisplayPlayIdle();
            }
            else
            {
                m_DPC.SwitchHumanMode();
                m_DPC.DisplayPlayIdle();
            }
        }
    }

    public bool IsLoaded { get { return PCisLoaded; } }
    public CMainPlayerLoader.DisplaySexType SexType { get { return m_DisplaySexType; } set { m_DisplaySexType = value; } }
    public CMainPlayerDisplayer DisplayPC { get { return m_DPC; } }
}
