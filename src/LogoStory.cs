/*
 * Plays one story page as an animated set of GUI textures. SetTexture fills the Front, Grey and
 * subtitle children, Start rescales them on screens that are neither 1024 nor 960 wide, and Update
 * destroys the page once its animation stops, calling m_fnOnOver first. OnCreateSFX and
 * OnFadeOutSFX create and close the page's particle effect. For story ids 1 and 2 the fade-out
 * also spawns a short fire burst and a sound, then calls m_fnOnFadeOut. While m_bFadeOut is set,
 * child textures are held at or below m_fAlpha.
 */
using UnityEngine;

public class LogoStory : MonoBehaviour
{
    public bool m_bFadeOut;
    public float m_fAlpha = 0.5f;
    private int m_iStoryID;
    private GameObject m_pSFX;
    public System.Action m_fnOnFadeOut;
    public System.Action m_fnOnOver;    



    void OnDestroy()
    {
        m_fnOnFadeOut = null;
        m_fnOnOver = null;
    }

	void Start () 
    {
        // At 1024 or 960 wide the authored sizes are used unchanged.
        if (Screen.width != 1024 && Screen.width != 960)
        {
            _ScaleGUITexture(transform.FindChild("Front").guiTexture);
            _ScaleGUITexture(transform.FindChild("Grey").guiTexture);
            _ScaleSubtitles(transform.FindChild("subtitles1").guiTexture);
            _ScaleSubtitles(transform.FindChild("subtitles2").guiTexture);
        }
        
	}

    void _ScaleGUITexture(GUITexture guitex)
    {
        Vector3 size = guitex.transform.localScale;

        // The scale is the part of the screen beyond 1024x768 that the texture must fill. Example:
        // on a 2048x1536 screen this gives scale 0.5 by 0.5; on exactly 1024x768 it would be zero.
        size.x = (Screen.width - 1024) / (float)Screen.width;
        size.y = (Screen.height - 768) / (float)Screen.height;
        
        guitex.transform.localScale = size;
    }

    void _ScaleSubtitles(GUITexture guitex)
    {
        Rect r = guitex.pixelInset;

        // Inset position and size scale with the screen; on 2048x1536, an inset of 100, 50, 200,
        // 40 becomes 200, 100, 400, 80.
        r.x *= (Screen.width / 1024.0f);
        r.y *= (Screen.height / 768.0f);
        r.width *= (Screen.width / 1024.0f);
        r.height *= (Screen.height / 768.0f);
 
        guitex.pixelInset = r;
    }
	// Update is called once per frame
    void Update()
    {
        if (m_bFadeOut)
        {
            _UpdateFadeOut();
        }

        // The page lives only as long as its animation: the over callback runs, then the object is
        // destroyed in the same frame.
        if (!animation.isPlaying)
        {
            if (m_fnOnOver != null)
            {
                 m_fnOnOver();
            }
            Destroy(gameObject);
        }
    }

    void _UpdateFadeOut()
    {
        foreach (Transform child in transform)
        {
            GUITexture guitex = child.GetComponent<GUITexture>();
            if (guitex)
            {
                Color clr = guitex.color;
                // Alpha is only ever lowered. With a cap of 0.5, a child at 0.8 drops to 0.5 and
                // one at 0.3 stays as it is.
                if (clr.a >= m_fAlpha)
                {
                    clr = guitex.color;
                    clr.a = m_fAlpha;
                    guitex.color = clr;
                }
            }
        }
    }

    public void SetTexture(Texture front, Texture grey, Texture subtitle1, Texture subtitle2)
    {
        // Front and Grey keep their inset size, while the subtitle children take the texture's
        // pixel size. A missing child or a null texture is skipped.
        _SetTexture(transform.FindChild("Front"), front, false);
        _SetTexture(transform.FindChild("Grey"), grey, false);
        _SetTexture(transform.FindChild("subtitles1"), subtitle1, true);
        _SetTexture(transform.FindChild("subtitles2"), subtitle2, true);        
    }

    void _SetTexture(Transform tf, Texture tex, bool reset_size)
    {
        if (tf && tex)
        {
            GUITexture guitex = tf.GetComponent<GUITexture>();
            if (guitex)
            {
                guitex.texture = tex;
                if (reset_size)
                {
                    Rect r = guitex.pixelInset;
                    r.width = tex.width;
                    r.height = tex.height;
                    guitex.pixelInset = r;
                }
            }
        }
    }

    public void SetStoryID(int story_id)
    {
        m_iStoryID = story_id;
    }

    void OnCreateSFX(int sfx_id)
    {
        // No effect is made while fading out or on Lite devices. Otherwise the earlier effect is
        // destroyed, so only one exists at a time.
        if (m_bFadeOut || CommonData.Lite)
        {
            return;
        }
        if (m_pSFX)
        {
            GameObject.Destroy(m_pSFX);
        }

        switch (sfx_id)
        {
            case 1:
                m_pSFX = (GameObject)GameObject.Instantiate(Resources.Load("SFX/story01_fire", typeof(GameObject)));
                break;
            case 2:
                GUITexture guitex = transform.FindChild("Front").GetComponent<GUITexture>();
                m_pSFX = (GameObject)GameObject.Instantiate(Resources.Load("SFX/story02_light", typeof(GameObject)));                
                // The light effect uses fixed positions per screen width. At 960 wide, and on
                // other widths, it scales to the inset's share of the screen. At 2048 wide it uses
                // a uniform scale, for example 2 for a 1024-wide inset.
                if (Screen.width == 960)
                {
                    m_pSFX.transform.localScale = new Vector3(guitex.pixelInset.width / Screen.width, guitex.pixelInset.height / Screen.height, 1.0f);
                    m_pSFX.transform.position = new Vector3(-0.68f, -3.35f, -8.3f);
                }
                else if (Screen.width == 2048)
                {
                    float f = (2.0f * guitex.pixelInset.width / 1024.0f);
                    m_pSFX.transform.localScale = new Vector3(f, f, 1.0f);
                    m_pSFX.transform.position = new Vector3(-0.2f, -5.8f, -8.3f);
                }
                else
                {
                    m_pSFX.transform.localScale = new Vector3(guitex.pixelInset.width / Screen.width, guitex.pixelInset.height / Screen.height, 1.0f);
                    m_pSFX.transform.position = new Vector3(-0.51f, -2.6f, -8.3f);
                }


                break;
            case 3:
                m_pSFX = (GameObject)GameObject.Instantiate(Resources.Load("SFX/story03_fire", typeof(GameObject)));
                break;
        }
    }


    void OnFadeOutSFX()
    {
        if (m_pSFX)
        {
            // Close lets the particles die out instead of removing the effect at once.
            m_pSFX.GetComponent<LogoSFXController>().Close();            
        }

        // Story ids 1 and 2 add a fire burst that stops emitting after 2 seconds and then removes
        // itself, together with a boom sound.
        if (m_iStoryID == 1 || m_iStoryID == 2)
        {
            GameObject pStorySFX = (GameObject)GameObject.Instantiate(Resources.Load("SFX/story_fire", typeof(GameObject)));
            LogoSFXController ctl = pStorySFX.GetComponent<LogoSFXController>();
            if(ctl)
            {
                ctl.SetLifeTime(2.0f);
            }

            _PlaySE("effect_boom_01");
        }

        // The fade-out callback runs after the effects are handled.
        if (m_fnOnFadeOut != null)
        {
            m_fnOnFadeOut();
        }
    }

    void _PlaySE(string name)
    {
        // Nothing plays when sound is off or no object is tagged MainCamera. Otherwise a new
        // object at the camera's position gets its own SoundSE and AudioSource.
        if (!PlaySound.IsSoundEnabled)
        {
            return;
        }
        GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
        if (obj)
        {
            GameObject pSE = new GameObject("SoundSEObj");
            pSE.transform.position = obj.transform.position;
            SoundSE se = pSE.AddComponent<SoundSE>();
            se.audioSource = pSE.AddComponent<AudioSource>();
            se.Play(name, 1.0f, false);
        }
    }
}
