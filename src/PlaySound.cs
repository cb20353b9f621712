/*
 * Plays audio clips loaded from subfolders of Resources "Sound/", caching each clip by name and
 * recording which folder it came from so that folder's clips can later be unloaded. Instances play
 * through their own AudioSource. The static music and global-sound paths lazily find or create
 * persistent "MusicObj" and "GlobalSoundObj" objects that survive scene loads. Sound and music
 * on/off flags are stored through MPlayerPrefab and default to on, and each play path checks its
 * flag before starting a clip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlaySound : MonoBehaviour
{
	public AudioSource audioSource;
	
	private static PlaySound MusicPlayer = null;
	private static PlaySound GlobalPlayer = null;
	private static Dictionary<string, AudioClip> m_mapSounds = new Dictionary<string, AudioClip>();
	
	private static string m_sCurrentMusic;
	
	/// <summary>
	/// Search order for GetAudioClip; a name present in more than one folder resolves to the first
	/// folder listed.
	/// </summary>
	private static string[] m_sFolderNames = new string[]
	{
		 "effect", "impact","music","surface","swoosh","voice","ui","monster","shoot"
	};

	/// <summary>
	/// Maps a folder to the clip names loaded from it, so Clear(string) knows which cached clips to
	/// unload.
	/// </summary>
	private static Dictionary<string,List<string>> m_mapFolderSounds = new Dictionary<string, List<string>>();
	
	/// <summary>
	/// Incremented on every GetAudioClip call, including cache hits.
	/// </summary>
	private static int	m_iPlayCount = 0;
	
	public static int GetMapCount() { return m_mapSounds.Count; }
	public static int GetPlayCount() { return m_iPlayCount; }
	
	public static bool IsSoundEnabled
	{
		get {
			// A missing key reads as 1, so sound stays on until it is explicitly turned off.
			if(0 == MPlayerPrefab.GetInt("Sound_Enabled",1)) return false; 	
			return true;
		}
		private set {
			MPlayerPrefab.SetInt("Sound_Enabled", value==true?1:0);
		}
	}
	
	public static bool IsMusicEnabled
	{
		get {
			if(0 == MPlayerPrefab.GetInt("Music_Enabled",1)) return false; 	
			return true;
		}
		private set
		{
			MPlayerPrefab.SetInt("Music_Enabled",value==true?1:0);
		}
	}
	
	public static void EnableSound(bool bEnable)
	{
		IsSoundEnabled = bEnable;
		if(!IsSoundEnabled)
		{
			Clear();
		}
	}
	
	public static void EnableMusic(bool bEnable)
	{

		// The assignment stores the flag and bEnable picks the branch: true resumes the music
		// source's current clip. False stops it, detaches the clip and clears m_sCurrentMusic, so
		// a later PlayMusic with the same name is not skipped.
		if(IsMusicEnabled = bEnable)
			_GetMusicPlayer().audioSource.Play();
		else 
		{
			_GetMusicPlayer().audioSource.Stop();
			_GetMusicPlayer().audioSource.clip = null;
			m_sCurrentMusic = string.Empty;
			Clear();
		}
	}
	
	public static AudioClip GetAudioClip(string sName)
	{
		++m_iPlayCount;
		
		if(m_mapSounds.ContainsKey(sName))
		{
			return m_mapSounds[sName];
		}
		
		// no info about folder name 
		foreach( string name in m_sFolderNames)
		{
			// Example: for sName "x" the paths tried are Sound/effect/x, then Sound/impact/x, and
			// so on until one loads.
			AudioClip tclip = (AudioClip)Resources.Load("Sound/" + name +"/"+ sName, typeof(AudioClip));
			
			if (tclip != null) {
				m_mapSounds.Add(sName, tclip);
				
				// A static call may run before any instance's Awake has created the list, so it is
				// created here too.
				if(!m_mapFolderSounds.ContainsKey(name)) 
				{
					m_mapFolderSounds.Add(name,new List<string>());
				}
				
				m_mapFolderSounds[name].Add(sName);
				
				return tclip;
			}
		}
		
		return null;
	}
	
	public static void Clear(string sFolderName)
	{
		if(!m_mapFolderSounds.ContainsKey(sFolderName)) return;
		
		foreach(string elem in m_mapFolderSounds[sFolderName])
		{
			AudioClip tTempClip = null;
			// Names already dropped from the cache by Clear() are skipped, since only cached clips
			// are unloaded.
			if(m_mapSounds.TryGetValue(elem, out tTempClip))
			{
				Console.Write ("audio Released " + elem + "\n");
				Resources.UnloadAsset(tTempClip);
				m_mapSounds.Remove(elem);
			}
		}
		
		m_mapFolderSounds[sFolderName].Clear();
	}
	
	public static void Clear()
	{
		// Drops cached references only; assets stay loaded and the folder lists are left
		// untouched.
		m_mapSounds.Clear();
	}
	
	void Awake()
	{
		foreach(string name in m_sFolderNames)
		{
			if(!m_mapFolderSounds.ContainsKey(name))
			{
				m_mapFolderSounds.Add(name,new List<string>());
			}
		}
		
	}

    public void InitData() {        
    }

	public void Play(string name)
	{
		Play(name,false);
	}

	public void Play(string name, bool bLoop)
	{
		if(name==string.Empty) return;
		Play(GetAudioClip(name), bLoop);
	}
	
	void Play(AudioClip clip, bool bLoop)
	{
		if(!IsSoundEnabled) return;
		
		if (clip != null)
		{
			audioSource.clip = clip;
			audioSource.loop = bLoop;
			audioSource.Play();
		}
	}
	
	public void Stop()
	{
		audioSource.Stop ();
	}
	
	public static void PlayUIButtonSound()
	{
		PlayGlobalSound("ui_click_01");
	}
	
	public static void PlayUIReturnSound()
	{
		PlayGlobalSound("ui_retune_01");
	}
	
	public static void PlayMusic(string name)
	{
		// Skips an empty name and the track already recorded as playing, so repeated calls do not
		// restart it.
		if( name == string.Empty || m_sCurrentMusic == name) return;
		
		PlayMusic(GetAudioClip(name));
		
		// The name is recorded only while music is on, so a request made while it is off does not
		// block a later one for the same name.
		if(IsMusicEnabled) m_sCurrentMusic = name;
	}
	
	private static void PlayMusic(AudioClip clip)
	{
		if(!IsMusicEnabled) return;
		
		if (clip != null)
		{
			_GetMusicPlayer().audioSource.clip = clip;
			_GetMusicPlayer().audioSource.Play();
		}
	}
	
	public static void PlayTitleMusic()
	{
		PlayMusic("TitleMusic_01a");
	}
	
	private static PlaySound _GetMusicPlayer()
	{
		// The reference is resolved once; an existing MusicObj, such as one kept from an earlier
		// scene, is reused instead of creating another.
		if(MusicPlayer == null) {
			var tgo = GameObject.Find("MusicObj");
			if(tgo == null) {
				tgo = new GameObject("MusicObj");
				MusicPlayer = tgo.AddComponent<PlaySound>();
				MusicPlayer.audioSource = tgo.AddComponent<AudioSource>();
				MusicPlayer.audioSource.playOnAwake = false;
				MusicPlayer.audioSource.loop = true;
				// Music loops at reduced volume, unlike the global source, which plays once at
				// full volume.
				MusicPlayer.audioSource.volume = 0.6f;
				DontDestroyOnLoad(tgo);
			}
			MusicPlayer = tgo.GetComponent<PlaySound>();
		}
		
		return MusicPlayer;
	}
	
	
	public static void PlayGlobalSound(string name)
	{
		if(name==string.Empty) return;
		PlayGlobalSound(GetAudioClip(name));
	}
	
	private static void PlayGlobalSound(AudioClip clip)
	{
		if(!IsSoundEnabled) return;
		
		if (clip != null)
		{
			// A single shared source means each new global sound cuts off the one still playing.
			_GetGlobalSoundPlayer().audioSource.clip = clip;
			_GetGlobalSoundPlayer().audioSource.Play();
		}
	}
	
	private static PlaySound _GetGlobalSoundPlayer()
	{
		if(GlobalPlayer == null) {
			var tgo = GameObject.Find("GlobalSoundObj");
			if(tgo == null) {
				tgo = new GameObject("GlobalSoundObj");
				GlobalPlayer = tgo.AddComponent<PlaySound>();
				GlobalPlayer.audioSource = tgo.AddComponent<AudioSource>();
				GlobalPlayer.audioSource.playOnAwake = false;
				GlobalPlayer.audioSource.loop = false;
				GlobalPlayer.audioSource.volume = 1.0f;
				DontDestroyOnLoad(tgo);
			}
			GlobalPlayer = tgo.GetComponent<PlaySound>();
		}
		
		return GlobalPlayer;
	}
}
