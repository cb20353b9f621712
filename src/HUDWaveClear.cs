/*
 * Draws banner textures on the IMGUI layer that slide in from the right, pause at the centre and
 * slide out to the left: "wave clear" with a two-digit wave number, "perfect", and "demons level
 * up". waveTextAnimeFlow is the state that drives this. The FadeIn and FadeOut methods set up the
 * rects and pick a state, and Update advances the slide by waveMoveSpeed units per second. When a
 * hold or exit ends, Update reports it to MainController. States are: 0 idle; 1 clear in; 2 hold
 * 1.5 s; 3 perfect in; 4 hold 4 s; 5 clear and perfect out; 6 demons in; 7 hold 3 s; 8 demons out.
 */
using UnityEngine;


public class HUDWaveClear : MonoBehaviour {

	Rect currentWaveNumRect;
	string currentWaveNum;
	
	/// <summary>
	/// Banners are drawn at 1.5 times their texture size, and digits at 1.72 times.
	/// </summary>
	public Texture	waveClearTexture;	
	public Texture	wavePerfectTexture;	
	public Texture  waveDemonsLvUpTexture;

	public Texture[]	waveNumberTexture;	
	public Rect[]		waveNumberRect;	
		
	public int waveMoveSpeed = 1250;
	
	Rect	waveClearRect;
	Rect	wavePerfectRect;
	Rect    waveDemonsRect;
	
	int    waveNumber;
	
	int    waveTextAnimeFlow;
	
	float  waveTextTimer;
	
	bool   bDrawWaveClear;
	bool   bDrawWavePerfect;
	bool   bDrawWaveDemons;
	
	/// <summary>
	/// Horizontal offset from the banner's left edge to the first digit, set per language in Start.
	/// </summary>
	float  waveHeadWidth = 110;
	
	MainController controlleMain;
	/// <summary>
	/// Finds the object named "MainController" the first time it is needed and caches its
	/// component; it stays null if no such object exists.
	/// </summary>
	private MainController MainCtrl
	{
		get {
		if(controlleMain == null)
		{
			GameObject o = GameObject.Find("MainController");
			if(o)
			{
				controlleMain = o.GetComponent<MainController>();
			}		
		}
		return controlleMain;
		}
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start () 
	{
		// 替换材质中的贴图
		CUICommon.AutoReplaceAllTextures(this, "ScenePageData/FightingHUD/ENG/");

		// 根据语言替换变量的值
		if(MutiLanguage.GetCurLanguage() == "ENG")
		{
			waveHeadWidth = 110;
		}
		else if (MutiLanguage.GetCurLanguage() == "TW" || MutiLanguage.GetCurLanguage() == "CN")
		{
			waveHeadWidth = 45;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

		if(waveTextAnimeFlow == 1) // write word
		{
			// The centred x is (1024 - width) * 0.5. For a 300-wide texture the width is 450, so
			// the banner stops at 287, and at 1250 units per second it covers the 737 units from
			// 1024 in about 0.59 s.
			if(waveClearRect.x > (1024-waveClearRect.width)*0.5f)
			{
				bool bTmp = false;
				waveClearRect.x -= Time.deltaTime*waveMoveSpeed;
				if(waveClearRect.x < (1024-waveClearRect.width)*0.5f)
				{
					// Snaps to the exact centre in case the last step overshot it.
					waveClearRect.x  = (1024-waveClearRect.width)*0.5f;
					waveTextAnimeFlow = 2;
					waveTextTimer = 1.5f;
					bTmp = true;
				}
				
				// The digits follow the banner: the first sits 1.5 times waveHeadWidth in, and the
				// second 42 units to its right.
				waveNumberRect[0].x = waveClearRect.x + waveHeadWidth*1.5f;
				waveNumberRect[1].x = waveNumberRect[0].x+42;
				
				if(bTmp)
				{
					// Called only on the frame the banner arrives.
					MainCtrl.WaveClearTextWaiting();
				}
			}	
		}
		else if (waveTextAnimeFlow == 2) //stop
		{
		    waveTextTimer -= Time.deltaTime;
			if(waveTextTimer < 0.0f)
			{
				MainCtrl.WaveClearTextMoveStop();
				// A large value keeps the callback from firing again while this state remains.
				waveTextTimer = 100000.0f;
			}
		}
		else if(waveTextAnimeFlow == 3) //write perfect
		{
			if(wavePerfectRect.x > (1024-wavePerfectRect.width)*0.5f)
			{
				wavePerfectRect.x -= Time.deltaTime*waveMoveSpeed;
				if(wavePerfectRect.x <= (1024-wavePerfectRect.width)*0.5f)
				{
					wavePerfectRect.x  = (1024-wavePerfectRect.width)*0.5f;
					waveTextAnimeFlow = 4;
					waveTextTimer = 4.0f;
					MainCtrl.WavePerfectTextWating();
				}
			}
		}
		else if (waveTextAnimeFlow == 4) //stop
		{
		    waveTextTimer -= Time.deltaTime;
			if(waveTextTimer < 0.0f)
			{
				MainCtrl.WavePerfectTextMoveStop();
				waveTextTimer = 100000.0f;
			}
		}
		else if( waveTextAnimeFlow == 5 ) //light
		{
			if(bDrawWaveClear)
			{
				waveClearRect.x -= Time.deltaTime*waveMoveSpeed;
				// The banner is off-screen once its right edge passes x = 0.
				if(waveClearRect.x < -waveClearRect.width)
				{
				    bDrawWaveClear = false;
				}

				waveNumberRect[0].x = waveClearRect.x + waveHeadWidth*1.5f;
				waveNumberRect[1].x = waveNumberRect[0].x+42;
			}

			if(bDrawWavePerfect)
			{
				wavePerfectRect.x -= Time.deltaTime*waveMoveSpeed;
				if(wavePerfectRect.x < -wavePerfectRect.width)
				{
				    bDrawWavePerfect = false;
				}
			}
			
			
			// Only after both banners have left does the state return to idle and MainController
			// get told.
			if(!bDrawWaveClear && !bDrawWavePerfect)
			{
				waveTextAnimeFlow = 0;
				MainCtrl.WaveClearTextHide();
			}
		}

		else if(waveTextAnimeFlow == 6) // write Demons Lv Up
		{
			if(waveDemonsRect.x > (1024-waveDemonsRect.width)*0.5f)
			{
				waveDemonsRect.x -= Time.deltaTime*waveMoveSpeed;
				if(waveDemonsRect.x < (1024-waveDemonsRect.width)*0.5f)
				{
					waveDemonsRect.x  = (1024-waveDemonsRect.width)*0.5f;
					waveTextAnimeFlow = 7;
					waveTextTimer = 3.0f;
				}
			}
		}
		else if(waveTextAnimeFlow == 7)
		{
		    waveTextTimer -= Time.deltaTime;
			if(waveTextTimer < 0.0f)
			{
				FadeOutWaveDemonsLvUp();
				waveTextTimer = 100000.0f;
			}
		}
		else if(waveTextAnimeFlow == 8) // Demons Lv Up  Fade out
		{
			waveDemonsRect.x -= Time.deltaTime*waveMoveSpeed;
			// Slides until it is a full scaled texture width past the left edge.
			if(waveDemonsRect.x < -waveDemonsLvUpTexture.width*1.5f)
			{
			    bDrawWaveDemons = false;
				MainCtrl.WaveDemonsLvUpHide();
			}
		}
		
	}
	
	
	void OnGUI()
	{
		GUI.matrix = CUICommon.GUIMatrix;
		// A very low depth draws this GUI above OnGUI layers that use higher depths.
		GUI.depth = -2147483635;

			if(bDrawWaveClear)
			{
				GUI.DrawTexture ( waveClearRect, waveClearTexture );	
				// The tens and units digits index the digit textures; wave 7 shows "0" and "7".
				// The wave number must stay within 0..99 for the indices to remain in 0..9.
				GUI.DrawTexture ( waveNumberRect[0], waveNumberTexture[waveNumber/10] );
				GUI.DrawTexture ( waveNumberRect[1], waveNumberTexture[waveNumber%10] );
			}
			
			if(bDrawWavePerfect)
			{
				GUI.DrawTexture ( wavePerfectRect, wavePerfectTexture );	
			}

		    if(bDrawWaveDemons)
			{
				GUI.DrawTexture ( waveDemonsRect, waveDemonsLvUpTexture );	
			}
	}
	
	public void FadeInWaveClear(int wave_number)
	{
	    bDrawWaveClear		= true;
		waveNumber			= wave_number;
		waveTextAnimeFlow	= 1;
				
		// Positions use a 1024 by 768 layout with its centre at (512, 384).
		Vector2 screenCenter	= new Vector2(512,384); 
		
		// Starts at the right edge, so the slide is what brings it on screen.
		waveClearRect.x			= 1024;
		waveClearRect.y			= screenCenter.y - 180;
		waveClearRect.width		= waveClearTexture.width * 1.5f;
		waveClearRect.height	= waveClearTexture.height * 1.5f;
				
		waveNumberRect[0].x = waveClearRect.x + 120;
		// The digits sit lower on the English banner than on the Chinese ones.
		if(MutiLanguage.GetCurLanguage() == "ENG")
		{
			waveNumberRect[0].y = waveClearRect.y + 26;
		}
		else if(MutiLanguage.GetCurLanguage() == "TW" || MutiLanguage.GetCurLanguage() == "CN")
		{
			waveNumberRect[0].y = waveClearRect.y + 22;
		}
		waveNumberRect[0].width = waveNumberTexture[0].width*1.72f;
		waveNumberRect[0].height = waveNumberTexture[0].height*1.72f;
		
		waveNumberRect[1].x = waveClearRect.x + 165;
		if(MutiLanguage.GetCurLanguage() == "ENG")
		{
			waveNumberRect[1].y = waveClearRect.y + 26;
		}
		else if(MutiLanguage.GetCurLanguage() == "TW" || MutiLanguage.GetCurLanguage() == "CN")
		{
			waveNumberRect[1].y = waveClearRect.y + 22;
		}
		waveNumberRect[1].width = waveNumberTexture[0].width*1.72f;
		waveNumberRect[1].height = waveNumberTexture[1].height*1.72f;

	}
	
	public void FadeInWavePerfect()
	{
		bDrawWavePerfect = true;
		waveTextAnimeFlow = 3;
		
		Vector2 screenCenter	= new Vector2(512,384); 
		
		wavePerfectRect.x			= 1024;
		wavePerfectRect.y			= screenCenter.y - 100;
		wavePerfectRect.width		= wavePerfectTexture.width * 1.5f;
		wavePerfectRect.height		= wavePerfectTexture.height * 1.5f;
	}
	
	public void FadeOutWaveClear()
	{
		// State 5 slides out whichever of the clear and perfect banners is still drawn.
		waveTextAnimeFlow = 5;
	}

	public void FadeInWaveDemonsLvUp()
	{
		bDrawWaveDemons = true;
		waveTextAnimeFlow = 6;
		
		waveDemonsRect.x		= 1024;
		waveDemonsRect.y		= 282;
		waveDemonsRect.width	= waveDemonsLvUpTexture.width * 1.5f;
		waveDemonsRect.height	= waveDemonsLvUpTexture.height * 1.5f;
	}
	
	public void FadeOutWaveDemonsLvUp()
	{
		waveTextAnimeFlow = 8;
	}
	
	public void WaveAnimeCompleted()
	{
		// Stops all motion but leaves the draw flags as they are, so any visible banner stays
		// where it stopped.
		waveTextAnimeFlow = 0;
	}
	
}
