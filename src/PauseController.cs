/*
 * Pauses the game by setting Time.timeScale to 0 and turning off each enabled Animation component,
 * keeping a list of them. Resuming waits a frame, then turns those back on and empties the list.
 * The input pause is only a flag, read through IsPauseInput.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PauseController : MonoBehaviour {
	
	bool bPauseGame = false;
	bool bPauseInput = false;
	public bool IsPauseGame { get {return bPauseGame;} }
	public bool IsPauseInput { get {return bPauseInput;} }
	
	List<Animation> vPauseAnimetionComponents = new List<Animation>();
	// Use this for initialization
	void Start () {
	    if( bPauseGame && Time.timeScale != 0.0f )
			StartCoroutine(PauseProcess(true));
	}
	
	public void PauseInput(bool pause)
	{
		bPauseInput = pause;
	}
	
	public void PauseGame(bool pause)
	{
		StartCoroutine(PauseProcess(pause));
	}
	
	IEnumerator PauseProcess (bool pause)
	{
		Time.timeScale = pause ? 0 : 1;
		
		bPauseGame = pause;
		
		if(pause)
		{
			Object[] objects = FindObjectsOfType(typeof(Animation));
			foreach(Object obj in objects)
			{
				Animation anim = (Animation)obj;
				if(anim != null)
				{
					if(anim.enabled == true)
					{
						// Only the components this pause turned off are listed, so animations
						// already off stay off on resume.
						vPauseAnimetionComponents.Add(anim);
						anim.enabled = false;
					}
				}
			}
		}
		else
		{
			yield return 0; // 等一帧，防止被其他Pause影响
			foreach(Animation anim in vPauseAnimetionComponents)
			{
				if(anim)
				{
					anim.enabled = true;
				}
			}
			vPauseAnimetionComponents.Clear();
		}
	}
}
