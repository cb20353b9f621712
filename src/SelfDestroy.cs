/*
 * Can destroy its object after timeToDestroy seconds and stop the particle emitter after
 * timeToStopEmit seconds; a value of 0 turns that timer off.
 */
using UnityEngine;

class SelfDestroy : MonoBehaviour 
{
	public	float	timeToDestroy = 0;
	public	float	timeToStopEmit = 0;
	float	startTime;
	// Use this for initialization
	void Start () 
	{
		if(timeToDestroy != 0)
			Destroy(gameObject,timeToDestroy);
		if( timeToStopEmit != 0)
			startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once emission has stopped, or was never timed, the component removes itself so Update no
		// longer runs.
		if(timeToStopEmit == 0)
		{
			Destroy(this);
			return;
		}
		if( Time.time - startTime > timeToStopEmit)
		{
			if(gameObject.particleEmitter)
				gameObject.particleEmitter.emit = false;
			timeToStopEmit = 0;
		}		
	}
}
