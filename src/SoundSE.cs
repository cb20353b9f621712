/*
 * Owns one sound and destroys its own object once playback stops, including when no clip was found
 * and nothing started. FadeOut lowers the volume by 1 per second, so a sound at full volume ends
 * after about one second.
 */
using UnityEngine;

public class SoundSE : MonoBehaviour {
	public AudioSource audioSource;

	bool m_bFadeOut;

	void Update () {
		if( m_bFadeOut ){
			audioSource.volume -= Time.deltaTime;
			if( audioSource.volume <= 0 ){
				Destroy(gameObject);
				return;
			}
		}
	
		if( !audioSource.isPlaying ){
			Destroy(gameObject);
		}
	}
	
	
	public void Play(string name, float volume, bool loop){
		Play(name, volume, loop, 0);
	}
	public void Play(string name, float volume, bool loop, ulong delay){
		
		AudioClip clip = PlaySound.GetAudioClip(name);
		_Play(clip, volume, loop, delay);
	}

	void _Play( AudioClip clip, float volume, bool loop, ulong delay ){
		if( clip ){
			audioSource.clip = clip;
			audioSource.volume = volume;
			audioSource.loop = loop;

			audioSource.Play(delay);
		}
	}
	
	public void FadeOut(){
		m_bFadeOut = true;
	}
}
