/*
 * Plays visual effects and sounds on a character in response to animation events. Each event
 * handler looks up frame data through AnimationManager.GetAnimationEvent, using the event's
 * string, time and int parameters, then passes a name to PlayMySFX or PlayMySound. InitSFX must
 * run before any effect or soul call, because it fetches the PlaySFX player and creates soulList.
 * InitSound must run before any sound plays. Soul effects are kept in soulList, and each
 * UpdateSoul call moves them toward the position from GetCurrentPos until they arrive and are
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System;

public class AnimationHandler : MonoBehaviour
{
	public GameObject sfxManager;
    /// <summary>
    /// Set only by InitSFX; until then CreateMyPoolSFX and CreateMySFX return null, so no effect
    /// can play.
    /// </summary>
    private PlaySFX sfxPlayer = null;
	/// <summary>
	/// Holds the live soul effects; PlaySoulSFX reuses a slot once UpdateSoul or ReleaseSoulSFX has
	/// set it to null.
	/// </summary>
	private ArrayList soulList;

	private CMainPlayer m_pMainPlayer = null;
    /// <summary>
    /// Caches the "APControl" transform once GetCurrentPos has found it.
    /// </summary>
    private Transform ttAP = null;

    // for sound
    // 新增給特效動畫使用的聲音播力器
	public AudioSource audioSource;
	private AudioSource objAudioSource;
	protected PlaySound m_PlaySound;
    // 新增 一個以上聲音的碰撞聲音
    protected AudioSource[] objListAudioSource;
    /// <summary>
    /// Set by InitSound when extra sources are created; OnEventHitSound then routes hit sounds to
    /// the first extra source.
    /// </summary>
    private bool bMoreAudioSource = false;
    protected PlaySound[] m_ListPlayerSound;
	/// <summary>
	/// Fetched lazily from the parent's CMainPlayer, so this object must have a parent when the
	/// property is first read.
	/// </summary>
	private CMainPlayer MainPlayer
	{
		get
		{
			if (m_pMainPlayer == null)
			{
				m_pMainPlayer = transform.parent.GetComponent<CMainPlayer>();
			}
			return m_pMainPlayer;
		}
	}
    /// <summary>
    /// Drops the references to the player and the audio sources when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        sfxPlayer = null;
        audioSource = null;
        objAudioSource = null;
        objListAudioSource = null;
    }

    protected void InitSFX()
	{
		if(sfxManager != null)
        {
			sfxPlayer = sfxManager.GetComponent<PlaySFX>();

			if(sfxPlayer != null )
			{
				sfxPlayer.InitData();
			}
		}
		// A new list is made on every call, so any souls already tracked are no longer updated or
		// released.
		soulList = new ArrayList();
	}

	// 特效
    protected void OnEventSFX(AnimationEvent evt)
    {
        // Frame data is looked up from the event's string, time and int, so the lookup only finds
        // data if the event carries the values the data was registered under.
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (null == data)
            return;
        string strName = data.SP1;
        // Events naming "s011" play no effect here.
        if (strName == "s011")
        {
            return;
        }
        // Effects from this event last 5 seconds if not pooled, and an IP1 of 0 makes them follow
        // the character.
        PlayMySFX(strName, 5.0f, (data.IP1 == 0));
	}
	// 打擊特效
    protected void OnEventHitSFX(AnimationEvent evt)
    {
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (null == data)
            return;
        string strName = data.SP1;
        // Hit events naming "s010_lite" play "hit_blade_s" instead; hit effects last 1.5 seconds
        // and are never parented.
        if (strName == "s010_lite")
            strName = "hit_blade_s";
        PlayMySFX(strName, 1.5f, false);
    }

    protected GameObject CreateMyPoolSFX(string name)
    {
        if(sfxManager != null && sfxPlayer != null )
        {
            return sfxPlayer.CreatePoolSFX(name);
        }
        return null;
    }
	protected GameObject CreateMySFX(string name)
	{
        if(sfxManager != null && sfxPlayer != null )
        {
            return sfxPlayer.CreateSFX(name);
        }
        return null;
	}

	// 播放特效的流程
	public bool PlayMySFX(string name, float time)
	{
        return PlayMySFX(name, time, true);
	}

    /// <summary>
    /// Tries the pool first and falls back to a freshly created effect, then places it on this
    /// character and returns whether either attempt produced one. If bParent is true the effect is
    /// attached so it follows the character, and the named bone transform is used when one is
    /// given.
    /// </summary>
    public bool PlayMySFX(string name, float time, bool bParent)
    {
        GameObject sfx = this.CreateMyPoolSFX(name);
        if (sfx != null)
        {
            // A time of -1 marks a pooled effect: it is not destroyed here, and each Bone gets -1
            // as its DestroyTime.
            time = -1.0f;
        }
        else
        {
            sfx = this.CreateMySFX(name);
        }
        if (sfx)
        {
            if (time != -1.0f)
            {
                Destroy(sfx, time);
            }
            // 特效有自己的Transform位置，因此這裡另外給
            Transform objDst = null;
            // GetComponentsInChildren includes the root itself, so a Bone on the root is placed
            // here too, but the root's position is set again further down.
            Bone[] objBoss = sfx.GetComponentsInChildren<Bone>();
            foreach (Bone bone in objBoss)
            {
                bone.GetComponent<Bone>().DestroyTime = time;

                //drama special effect bone management
                if (bone.BoneName != string.Empty)
                {
                    objDst = _FindSubTransform(transform, bone.BoneName);
                    if (objDst == null)
                        objDst = transform;

                    bone.transform.forward = transform.forward;
                    // The bone's current position is treated as an offset from the named
                    // transform. For example, a bone at (0,1,0) under a transform at (3,0,2) ends
                    // at (3,1,2).
                    bone.transform.position = objDst.position + bone.transform.position;
                    if (bParent)
                    {
                        bone.transform.parent = objDst;
                    }
                }
            }

            Bone objBone = sfx.GetComponent<Bone>();
            if (objBone && objBone.BoneName != string.Empty)
            {
                objDst = _FindSubTransform(transform, objBone.BoneName);
            }
            else
            {
                    objDst = null;
            }

            // A missing or unnamed root Bone, or a bone name not found under this transform, falls
            // back to this transform.
            if (objDst == null)
                    objDst = transform;

            sfx.transform.forward = transform.forward;
            sfx.transform.position = objDst.position;
            if (bParent)
            {
                sfx.transform.parent = objDst;
                // Resource statistics count
                CGameObjectUtil.CountResource(sfx);
            }
            return true;
		}
		return false;
	}
	
	private Transform _FindSubTransform(Transform transf,string name)
	{
		return CGameObjectUtil.FindTransformWithName(transf,name);
	}

    /// <summary>
    /// Returns the position of the "APControl" child if one exists, otherwise this object's own
    /// position. The search is repeated on each call until the child is found.
    /// </summary>
    protected virtual Vector3 GetCurrentPos()
    {
        Vector3 vPosNode = this.transform.position;
        if (ttAP == null)
                ttAP = CGameObjectUtil.FindTransformWithName(base.gameObject.transform, "APControl");

        if (ttAP)
        {
            vPosNode = ttAP.position;
        }
        return vPosNode;
    }

    // 特效播放區
	public void PlaySoulSFX(Vector3 pos)
	{
		// Soul effects are always freshly created, last 5 seconds and start at the given position.
		GameObject sfx = this.CreateMySFX("soul");
		if(sfx)
        {
			sfx.active = true;
			Destroy(sfx,5.0f);
			sfx.transform.position = pos;
			bool v = false;
			// The first null slot is reused so the list does not keep growing; the effect is
			// appended only if no slot is free.
			for (int j = 0; j < soulList.Count; j++)
            {
				if (soulList[j] == null)
                {
					soulList[j] = sfx;
					v = true;
					break;
				}
			}
			if (!v)
            {
				soulList.Add(sfx);
			}
		}
	}
	// 關閉指定物件中的所有特效
	public void DestroySFX(Transform mainTransform)
    {
		Transform[] all = mainTransform.GetComponentsInChildren<Transform>();
        foreach (var cha in all)
        {
            if (cha.particleSystem != null || cha.particleEmitter != null)
            {
                Destroy(cha.gameObject);
            }
        }
		if (mainTransform.particleSystem != null || mainTransform.particleEmitter != null)
        {
            Destroy(mainTransform.gameObject);
        }
	}
	
	protected void UpdateSoul()
	{
        // Computes the target before the null check, so the "APControl" lookup runs even when
        // InitSFX has not been called.
        Vector3 TargetPos = GetCurrentPos();
        if (soulList == null) return;

		for (int i = 0; i < soulList.Count; i++)
		{
			GameObject sfx = (GameObject)soulList[i];
			if (sfx)
            {
				Vector3 dir1 = sfx.transform.position - TargetPos;
				dir1.y = 0;
                // The distance is measured in the horizontal plane only; a squared length below
                // 0.01 means within 0.1 units, and the soul is then destroyed and its slot freed.
                if (dir1.sqrMagnitude < 0.01f)
				{
					Destroy(sfx,0.1f);
					soulList[i] = null;
					continue;
				}
				
				Vector3 dir = TargetPos - sfx.transform.position;
				dir.y = 0;
				
				// Facing the flattened direction keeps the movement horizontal, so a soul keeps
				// its starting height.
				sfx.transform.forward = dir;				
				
				// Moves at 2 units per second; at 60 frames per second this is about 0.033 units
				// per frame.
				float step = 2.0f*Time.deltaTime;
				sfx.transform.position+=sfx.transform.forward*step;
			}
		}
	}
	
	/// <summary>
	/// Destroys every live soul at once and clears each slot so the list can be refilled.
	/// </summary>
	public void ReleaseSoulSFX()
	{
		for (int i = 0; i < soulList.Count; i++)
		{
			GameObject sfx = (GameObject)soulList[i];
            if (sfx)
            {
				Destroy(sfx);
				soulList[i] = null;
			}
		}
	}

    // Play 聲音
    protected void InitSound()
    {
        this.InitSound(0);
   }
    /// <summary>
    /// Instantiates the audioSource prefab as the main sound player, plus count extra copies, each
    /// with its PlaySound initialised and placed at the "APControl" transform. Index 0 in
    /// PlayMySound and StopMySound means the main player, and indices 1 to count map to array slots
    /// 0 to count-1.
    /// </summary>
    protected void InitSound(int count)
    {
        objAudioSource = (AudioSource)Instantiate(audioSource);
        if (objAudioSource)
        {
            m_PlaySound = objAudioSource.GetComponent<PlaySound>();
            m_PlaySound.InitData();
            Transform ttParent = base.gameObject.transform;
            ttParent = CGameObjectUtil.FindTransformWithName(ttParent, "APControl");
            objAudioSource.transform.parent = ttParent;
            objAudioSource.transform.localPosition = Vector3.zero;
        }
        
        if (count > 0)
        {
            objListAudioSource = new AudioSource[count];
            this.m_ListPlayerSound = new PlaySound[count];
            for (int i = 0; i < count; ++i)
            {
                objListAudioSource[i] = (AudioSource)Instantiate(audioSource);
                if (objListAudioSource[i])
                {
                    this.m_ListPlayerSound[i] = objListAudioSource[i].GetComponent<PlaySound>();
                    this.m_ListPlayerSound[i].InitData();
                    Transform ttParent = base.gameObject.transform;
                    ttParent = CGameObjectUtil.FindTransformWithName(ttParent, "APControl");
                    objListAudioSource[i].transform.parent = ttParent;
                    objListAudioSource[i].transform.localPosition = Vector3.zero;
                }
            }
            bMoreAudioSource = true;
        }
    }
	/// <summary>
	/// Uses the first extra source (index 1) when InitSound created extras, so hit sounds do not
	/// cut off sounds on the main player; otherwise it uses the main player.
	/// </summary>
	protected void OnEventHitSound(AnimationEvent evt)
	{
        if(bMoreAudioSource)
        {
            OnEventHitSound(evt, 1);
        }
        else
        {
            // for 採用舊的聲音模式
            OnEventHitSound(evt, 0);
        }
	}
    protected void OnEventHitSound(AnimationEvent evt, int index)
    {
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (null == data)
            return;
        // The hit sound name comes from SP3, unlike the other handlers, which read SP1.
        string strName = data.SP3;
        PlayMySound(strName, index);
    }
    protected void OnEventSound(AnimationEvent evt)
    {
        BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        if (null == data)
            return;
        string name = data.SP1;
        //隨機設定自生變聲
        int v = UnityEngine.Random.Range(0, 3);
        if(data.SP3 == null)
            v = UnityEngine.Random.Range(0, 2);
        if (v == 1 && data.SP2 != null && data.SP2.Length > 0)
        {
            name = data.SP2;
        }
        else if (v == 2 && data.SP3 != null && data.SP3.Length > 0)
        {
            name = data.SP3;
        }
        // A positive IP1 selects an extra source by index, and anything else uses the main player.
        if (data.IP1 > 0)
        {
            PlayMySound(name, data.IP1);
        }
        else
        {
            PlayMySound(name);
        }
    }
    public void PlayMySound(string name)
    {
        PlayMySound(name, 0);
    }
    public void PlayMySound(string name, int iIndex)
    {
        PlayMySound(name, iIndex, false);
    }
    /// <summary>
    /// An empty name is ignored. A positive index beyond the number of extra sources, or any index
    /// before InitSound created extras, is ignored without an error.
    /// </summary>
    public virtual void PlayMySound(string name, int index, bool bLoop)
    {
        if (name == string.Empty)
            return;

        if(index > 0)
        {
            if(objListAudioSource != null && index <= objListAudioSource.Length)
            {
                if(m_ListPlayerSound[index - 1])
                {
                    m_ListPlayerSound[index - 1].Play(name, bLoop);
                }
            }
        }
        else
        {
            if (m_PlaySound)
            {
                m_PlaySound.Play(name, bLoop);
            }
        }
    }
    public void StopMySound()
    {
        this.StopMySound(0);
    }
    /// <summary>
    /// Uses the same index mapping as PlayMySound: 0 stops the main player and 1 to count stop the
    /// matching extra source.
    /// </summary>
    public void StopMySound(int index)
    {
        if (index > 0)
        {
            if (objListAudioSource != null && index <= objListAudioSource.Length)
            {
                if (m_ListPlayerSound[index - 1])
                {
                    m_ListPlayerSound[index - 1].Stop();
                }
            }
        }
        else
        {
            if (m_PlaySound)
            {
                m_PlaySound.Stop();
            }
        }
    }
    /// <summary>
    /// Configures one state of the legacy Animation component and does nothing if the pose has no
    /// state.
    /// </summary>
    protected void SetAnimationState(string pose, int layer, WrapMode mode, bool enable)
    {
        if (animation[pose] == null)
            return;
        AnimationState state = animation[pose];
        state.layer = layer;
        state.wrapMode = mode;
        state.enabled = enable;
    }
}
