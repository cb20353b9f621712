/*
 * Draws the main player's level, health, experience and energy onto NGUI widgets. Each call to
 * _UpdateStats reads values from K2HUD_Main.MainPlayer through the MainPC_ getters and pushes them
 * into the write-only UI_ setters, which clamp the ratios to 0..1 and fill the sprites. The energy
 * setter switches a blinker on or off, and OnControlUpdate advances that blinker on a timer by
 * swapping between two sprite names. Nothing is drawn until Init is called with
 * K2HUD_Main.Instance, and the kill count is only set from outside.
 */
using UnityEngine;


public class K2HUD_PlayerStats : NGUIControlBase
{
	public UILabel LvLabel;

	//--------------
	// health
	public UIFilledSprite HPSprite;
	
	//---------------
	// exp
	public UIFilledSprite ExpSprite;

	//---------------
	// energy
	public UIFilledSprite EnergySpirte;
	// 能量測警告
	public UISprite BlinkerSprite;
	
	//----------------------
	// 擊殺數量
	public UILabel KillCountLabel;
	public UILabel HPPercentLabel;
	public UILabel HPPercentBackground;

	//---------
	// Eney blinker
	public float BlinkerGap = 0.75f;
	/// <summary>
	/// Blinker state: the enable flag, which of the two icon names is showing, and the Time.time at
	/// which the next swap is due.
	/// </summary>
	private bool m_bEneryBlinkEnable = false;
	private int m_iEneryBlinkState = 0;
	private float m_fEneryBlinkTime = 0.0f;
	private string[] m_sEneryBlinkIconID = {"k2_hud_p24", "k2_hud_p25"};


	//--------------
	// EVENTS

	private void Awake()
	{
		// Control updates start turned off here, so the per-frame refresh in OnControlUpdate does
		// not run just because the object is awake.
		ControlUpdateEnabled = false;
	}
	
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	public void Init(K2HUD_Main _ParentControll)
	{
		// Only the current K2HUD_Main singleton may initialise this panel; any other caller
		// returns with nothing drawn.
		if(K2HUD_Main.Instance != _ParentControll) return;
		
		this._UpdateStats();
		// Turning the blinker off also clears BlinkerSprite, so the panel starts with the energy
		// warning icon hidden.
		this.EneryBlinkEnable = false;
	}
	
	protected override void OnControlUpdate()
	{
		base.OnControlUpdate();
		
		// 能量測警告
		if(m_bEneryBlinkEnable && m_fEneryBlinkTime < Time.time)
		{
			if(m_iEneryBlinkState == 0)
			{
				m_iEneryBlinkState = 1;
			}
			else
			{
				m_iEneryBlinkState = 0;
			}
			
			this.EneryBlinkerIconID = m_sEneryBlinkIconID[m_iEneryBlinkState];
			
			m_fEneryBlinkTime = Time.time + BlinkerGap;
		}
		
		// The stats are refreshed on every update, after the blinker step, so the energy setter
		// can switch blinking on or off within the same frame.
		this._UpdateStats();
	}

	//--------------------
	// PRIVATE FUNCTIONS
	
	private void _UpdateStats()
	{		
		UI_Lv = this.MainPC_Lv;
		UI_HP = this.MainPC_HP;
		UI_Exp = this.MainPC_Exp;
		UI_Energy = this.MainPC_Energy;
	}
	
	//------------------
	// PROPERTIES
	
	//---------------
	// properties for setting UI Value

	// Lv
	private int UI_Lv {
		set{
			int _value = value;			
			// MainPC_Lv returns 0 when there is no main player, so the label shows 1 in that case.
			if(_value < 1) _value = 1;
			
			if(LvLabel)
			{
				LvLabel.text = _value.ToString();	
			}
		}
	}
	
	// UI_HP
	private float UI_HP {
		set{
			float _value = value;
			
			if(_value < 0.0f) _value = 0.0f;
			if(_value > 1.0f) _value = 1.0f;
			
			if(HPSprite)
			{
				// fill
				HPSprite.fillAmount = _value;
				
				// Blinking starts at a quarter of max HP or below; leaving that range resets alpha
				// to 1 so a stopped tween does not leave the bar faded.
				bool Blink = _value <= 0.25f;
				if(!Blink)
				{
					HPSprite.alpha = 1.0f;
				}
				
				// 警告閃爍
				TweenAlpha blinker = HPSprite.GetComponent<TweenAlpha>();
				if(blinker)
				{
					blinker.enabled = Blink;
				}
			}

			// 更新血條數值
			int percentHp = (int)(_value * 100.0f);
			if (HPPercentLabel)
			{
				HPPercentLabel.text = percentHp + "%";
			}
			if (HPPercentBackground)
			{
				HPPercentBackground.text = percentHp + "%";
			}
		}
	}
	
	// UI_Exp
	private float UI_Exp {
		set{
			float _value = value;
			
			if(_value < 0.0f) _value = 0.0f;
			if(_value > 1.0f) _value = 1.0f;
			
			
			if(ExpSprite)
			{
				ExpSprite.fillAmount = _value;
			}
		}
	}
	
	// UI_Energy
	private float UI_Energy {
		set{
			float _value = value;
			
			if(_value < 0.0f) _value = 0.0f;
			if(_value > 1.0f) _value = 1.0f;
			
			// 100%
			if(_value == 1.0f)
			{
				this.EneryBlinkerIconID = m_sEneryBlinkIconID[1];
			}
			// 能量低於 5%
			if(_value < 0.05f && _value > 0.0f && !m_bEneryBlinkEnable)
			{
				EneryBlinkEnable = true;
			}
			// 能量等於 0%
			else if(_value == 0.0f && m_bEneryBlinkEnable)
			{
				EneryBlinkEnable = false;
			}
	
			if(EnergySpirte)
			{
				EnergySpirte.fillAmount = _value;
			}
		}
	}

	//-------------------
	// private
	
	// property of Main Pc
	// Lv
	private int MainPC_Lv
	{
		get
		{
			if(K2HUD_Main.MainPlayer)
			{
				return K2HUD_Main.MainPlayer.LV;
			}
			return 0;
		}
	}
	
	// Health
	private float MainPC_HP
	{
		get
		{
			if(K2HUD_Main.MainPlayer)
			{
				return (float)K2HUD_Main.MainPlayer.HP/K2HUD_Main.MainPlayer.MaxHP;
			}
			return 0.0f;
		}
	}
	
	// exp
	private float MainPC_Exp
	{
		get
		{
			if(K2HUD_Main.MainPlayer)
			{
				if(K2HUD_Main.MainPlayer.GetLvUpExp() > 0)
				{
					return (float)K2HUD_Main.MainPlayer.lExp/K2HUD_Main.MainPlayer.GetLvUpExp();
				}
				return 0.0f;
			}

			return 0.0f;
		}
	}
	
	//---------
	// 組合型能量
	private float MainPC_Energy
	{
		get
		{
			if(K2HUD_Main.MainPlayer)
			{
				return K2HUD_Main.MainPlayer.RobotCDRate;
			}
			
			return 0.0f;
		}
	}
	
	//-----------
	// 能量警告
	public bool EneryBlinkEnable
	{
		set{
			m_bEneryBlinkEnable = value;
			
			if(!value)
			{
				m_fEneryBlinkTime = 0.0f;
				m_iEneryBlinkState = 0;
				// An empty name hides BlinkerSprite through the EneryBlinkerIconID setter.
				EneryBlinkerIconID = string.Empty;
			}
		}
	}
	
	//-----------
	// 能量填滿
	public string EneryBlinkerIconID
	{
		set{
			if(BlinkerSprite == null) return;
			
			if(string.IsNullOrEmpty(value))
			{
				BlinkerSprite.spriteName = string.Empty;
				BlinkerSprite.enabled = false;
			}
			else
			{
				BlinkerSprite.spriteName = value;
				BlinkerSprite.enabled = true;
			}
		}
	}
	
	//--------------
	public int KillCount
	{
		set{
			if(KillCountLabel == null) return;
			
			// Negative counts display as 0.
			int killCount = 0;
			if(value > 0)
			{
				killCount = value;
			}
			
			KillCountLabel.text = killCount.ToString();
		}
	}
}
