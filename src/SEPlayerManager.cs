/*
 * Plays sound effects by creating a new tagged object with a SoundSE and an AudioSource at the
 * given position for each call. Every Play overload returns quietly when sound is disabled.
 * StopAll and FadeOut reach every such object through the SoundSE tag.
 */
using System;
using UnityEngine;

public class SEPlayerManager {
	static public void Play(string name, Vector3 pos){
		Play(name, 1.0f, false, pos); 
	}
	static public void Play(string name, float volume, bool loop, Vector3 pos){
		SoundSE player = _GetSEPlayer(pos);
		if( player ){
			player.Play(name, volume, loop);
		}
	}
	/// <summary>
	/// The delay is passed to AudioSource.Play(ulong), which counts it in samples.
	/// </summary>
	static public void Play(string name, float volume, bool loop, ulong delay, Vector3 pos){
		SoundSE player = _GetSEPlayer(pos);
		if( player ){
			player.Play(name, volume, loop, delay);
		}
	}

	static public void PlayOverScene(string name, float volume, bool loop, Vector3 pos){
		SoundSE player = _GetSEPlayer(pos);
		if( player ){
			player.Play(name, volume, loop);
			// Only this overload keeps the sound object alive across scene loads.
			UnityEngine.Object.DontDestroyOnLoad(player.gameObject);
		}
	}

	static public void StopAll(){
		GameObject[] objs = GameObject.FindGameObjectsWithTag("SoundSE");
		for( int i = 0 ; i!= objs.Length; ++i ){
			UnityEngine.Object.Destroy(objs[i]);
		}
	}
	static public void FadeOut(){
		GameObject[] objs = GameObject.FindGameObjectsWithTag("SoundSE");
		for( int i = 0 ; i!= objs.Length; ++i ){
			SoundSE se = objs[i].GetComponent<SoundSE>();
			if(se)
				se.FadeOut();
		}
	}
	
	static SoundSE _GetSEPlayer(Vector3 pos){
		// Returning null here makes every caller skip playback.
		if( !PlaySound.IsSoundEnabled )
			return null;
	
		SoundSE se;
		
		GameObject newObj = new GameObject("SoundSEObj");
		newObj.tag = "SoundSE";
		newObj.transform.position = pos;
		
		se = newObj.AddComponent<SoundSE>();
		se.audioSource = newObj.AddComponent<AudioSource>();	
		
		return se;
	}
}
