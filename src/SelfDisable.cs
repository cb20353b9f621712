/*
 * Runs a particle effect for a timed window. Enable restarts emission and the clock; Update stops
 * emission after timeToStopEmit seconds and clears the enabled flag after timeToDisable seconds;
 * Disable does both at once.
 */
using UnityEngine;

class SelfDisable : MonoBehaviour 
{
	public float timeToDisable = 0;
	public float timeToStopEmit = 0;
	float	startTime;
    bool bEnable;
    
    public bool IsEnable
    {
        get
        {
            return bEnable;
        }
    }
    
	// Use this for initialization
	void Start () 
    {
        bEnable = true;
        
		if(timeToStopEmit != 0 || timeToDisable != 0)
			startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (IsEnable == false) return;
        
		// With timeToStopEmit at 0, this check passes on the first frame and emission stops at
		// once; with 1.5 it stops once 1.5 s have passed since Start.
		if( Time.time - startTime > timeToStopEmit)
		{
			if(gameObject.particleEmitter)
				gameObject.particleEmitter.emit = false;
            if (this.transform.particleSystem)
                this.transform.particleSystem.Stop();
		}		
		if( Time.time - startTime > timeToDisable)
		{
            bEnable = false;
		}
	}
	
	public	void Enable()
	{
        if (gameObject.particleEmitter)
            gameObject.particleEmitter.emit = true;
        if (this.transform.particleSystem)
            this.transform.particleSystem.Play();
        // Reuses Start to set the flag again and restart the clock.
        Start();
	}
	public	void Disable()
	{
        bEnable = false;
        if (gameObject.particleEmitter)
            gameObject.particleEmitter.emit = false;
        if (this.transform.particleSystem)
            this.transform.particleSystem.Stop();
	}
}
