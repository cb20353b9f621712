/*
 * Keeps a character's hit points in CCharacterAttr, moves its HUD HP bar, and reports death. Awake
 * caches the attribute component, MainController and the main camera, found by tag. Start seeds
 * defaults for objects tagged "seobj", decides whether a bar is shown and creates it. Each frame,
 * Update moves the bar to the screen point of an anchor raised by the controller height.
 * OnApplyDamage and OnKillOneself come in as messages: they lower attribute 4, update the bar and,
 * at zero, send OnDead and tell MainController. OnDestroy removes the bar.
 */
using UnityEngine;

public class HealthController : MonoBehaviour
{
	public Texture	hpBarTexture;
	public Texture	hpBarBoardTexture;
	
	Rect	hpBarBoardRect;
	
	Rect    m_rHPBarRect;

	// stand hpbar Rect info
	public Vector2 hpBarSize	= new Vector2(50,5);
	public Vector2 hpBarOffset	= new Vector2(-20,-110);
	bool   hpBarVisible = true;
	
	GameObject objMain = null;
	Camera     cameraMain = null;
	
	CCharacterAttr charAttr;
	MainController controllerMain;
	SuperCharAnimation charAnimation;
	NPCAnimation npcAnimation;
	
	K2HUD_HPBar		HUD_HPBar;

	float m_fDeltaHeight;

	void Awake()
	{
		charAttr = GetComponent<CCharacterAttr>();
		objMain = GameObject.FindGameObjectWithTag( "main_control" );
		if( objMain )
		{
			controllerMain = objMain.GetComponent<MainController>();
		}
		
		// 单机打怪时，有多组相机，所以要用这种方式获得主相机
		GameObject cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
		if (cameraObject)
		{
			cameraMain = cameraObject.GetComponent<Camera>();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Attribute 2 is set to 3, and a level of 0 becomes 1 with HP 1.
		if(tag == "seobj" )
		{
			charAttr.SetAttr(2, 3);
			
			if(charAttr.GetAttr(5) == 0 ) // level
			{
				charAttr.SetAttr(5, 1);
				charAttr.SetAttr(4, 1); // cHP
			}
		}
		
		// The bar is hidden for players, friends and scene objects.
		if( charAttr.IsPC || charAttr.IsFriend || charAttr.IsSceneObj) // 包括玩家和友方队员不显示血量，只显示自己的
		{
			hpBarVisible = false;
		}
		
		// HP bar in UI
		if(!charAttr.IsPC)
		{
		    m_rHPBarRect.width = hpBarSize.x;
			m_rHPBarRect.height = hpBarSize.y;
			hpBarBoardRect = m_rHPBarRect;

           // HUD 
			if(K2HUD_Main.Instance != null)
			{
				// A bar is made only when visible, and then when a texture is set or the size is
				// non-zero.
				if(hpBarVisible && (hpBarTexture != null || hpBarSize != Vector2.zero))
				{
		           	HUD_HPBar = K2HUD_Main.Instance.CreateHUDHPBar();
	               	if (HUD_HPBar != null)
		                HUD_HPBar.BarSize = hpBarSize;
				}
			}
		}

		if( !charAttr.IsMonster )
		{
			charAnimation = GetComponent<SuperCharAnimation>();
		}
		else
		{
			npcAnimation = GetComponent<NPCAnimation>();
		}
		
		CharacterController cc = GetComponent<CharacterController>();
		if( cc != null )
		{
			// The bar sits this far above the anchor, for example controller height 2 times Y
			// scale 1.5 gives 3 units.
			m_fDeltaHeight = cc.height * transform.localScale.y;
		}

	}

	
	void Update()
	{
		if (HUD_HPBar)
		{
			Vector3 vPt;
			
			Vector3 point3d = Vector3.zero;
			// Monsters anchor to NPCAnimation.APControl when it is present; other characters use
			// SuperCharAnimation.APControl, and otherwise the transform.
			if( charAttr.IsMonster )
			{
				point3d = transform.position;
				if( npcAnimation )
					point3d = npcAnimation.APControl.position;
			}
			else if( charAnimation )
			{
				point3d = charAnimation.APControl.position;
			}
			else
			{
				point3d = transform.position;
			}
			point3d.y	 +=	m_fDeltaHeight;
			// Uses the HUD singleton's conversion when there is one, and otherwise the shared
			// helper.
			if(K2HUD_Main.Instance != null)
				vPt = K2HUD_Main.Instance.WorldToNGUIPoint(point3d, cameraMain);
			else
				vPt = CUICommon.WorldToNGUIPoint(point3d, cameraMain);
			HUD_HPBar.Position = vPt;
		}
	}
	
	void OnHitWithEvent(AnimationEvent evt)
	{
		OnHit();
	}
	
	void OnHit()
	{
		
	}
	
	void OnApplyDamage(int damage)
	{
		// A character already at zero HP ignores further damage, so its death is handled only
		// once.
		if (charAttr == null || charAttr.GetAttr(4) == 0) // cHP
			return;
		
		charAttr.AddAttr(4, -damage);
		
		if( charAttr.GetAttr(4) < 0 ) // cHP
			charAttr.SetAttr(4, 0);
		
		// A floor in the tutorial: level 200 gives 200 * 0.019 = 3.8, truncated to 3, which the
		// player's HP is raised back to. Below level 53 it comes to 0.
		int hp = (int)( charAttr.GetAttr(5)*0.019f );
		if( charAttr.GetAttr(4) < hp && charAttr && charAttr.IsPC && controllerMain &&  controllerMain.IsTutorial() ) //Level
		{
			charAttr.SetAttr(4, hp);
		}
		
		// For example, a size of 50 at 30 of 120 HP gives a width of 12.5.
		m_rHPBarRect.width = hpBarSize.x*charAttr.HP/charAttr.MaxHP;
		if( charAttr.IsPC && controllerMain )
		{
			controllerMain.MainPCApplyDamage();
		}

		if (HUD_HPBar)
			HUD_HPBar.HPPercentage = (float)charAttr.HP/charAttr.MaxHP;

		if( charAttr.HP == 0 )
		{
			SendMessage("OnDead");
			
			// The kind of character decides which MainController report is made: monster death,
			// scene-object breakage or player death.
			if( controllerMain )
			{
				if( charAttr.IsMonster )
				{
					controllerMain.MonsterDead(charAttr.MonsterID);
				}
				else if( charAttr.IsSceneObj )
				{
					controllerMain.SceneObjBroken(charAttr.MonsterID);
				}
				else if( charAttr.IsPC )
				{
					controllerMain.PlayerDead();
				}
			}
		}
	}
	
	/// <summary>
	/// Sets HP to zero at once. Only a player's death is reported to MainController, and the HUD
	/// bar is not updated.
	/// </summary>
	void OnKillOneself()
	{
		if (charAttr == null || charAttr.GetAttr(4) == 0) // cHP
			return;
		
		charAttr.SetAttr (4, 0);
		
		m_rHPBarRect.width = 0;
		if( charAttr.IsPC && controllerMain )
		{
			controllerMain.MainPCApplyDamage();
		}

		if( charAttr.HP == 0 )
		{
			SendMessage("OnDead");
			
			if( controllerMain && charAttr.IsPC ) 
			{
				controllerMain.PlayerDead();
			}
		}
	}
	
	void OnDestroy()
	{
		if (HUD_HPBar)
			Destroy (HUD_HPBar.gameObject);
	}
}
