/*
 * Shows the combo count from K2HUD_Main and hides it after a delay by moving this GameObject
 * between a show and a hide position. Updates stay off until Init is called by the main HUD
 * instance. Each update then shows the count when it has changed and hides it once the show
 * deadline has passed. A language change swaps the sprite's atlas.
 */
using UnityEngine;

public class K2HUD_Comboer : NGUIControlBase
{
	// Singleton
	static K2HUD_Comboer m_Inst = null;
	
	public UILabel 	ComboLabel;
	public UISprite	ComboSprite;
	
	public Vector3	HidePosition = new Vector3( 0.0f, -2000.0f, 0.0f );
	public Vector3	ShowPosition = new Vector3( 0.0f, 0.0f, 0.0f );

    [HideInInspector]
	public float	ShowGap = 3.0f;
	
	private int		m_iComboValue = 0;
	private float 	m_fShowTime = 0.0f;
	
	string m_sAtlasFolder = "NGUI/UI Atlas/FightingHUD/";
    string[] m_sAtlasNames = new string[]{ "TW_ExtHUD", "CN_ExtHUD", "ENG_ExtHUD" };
	
	void Awake()
	{
		m_Inst = this;
		ControlUpdateEnabled = false;
	}
	
	void OnDestroy()
	{
		m_Inst = null;
		MRelease.ClearAllObjectPoint( this );
	}

    // 初始化
	public void Init( K2HUD_Main _ParentControl )
	{
		// When Init is called from any other control, updates stay off.
		if( _ParentControl != K2HUD_Main.Instance )
			return;
		
		ControlUpdateEnabled = true;
	}


    // 实时更新
	protected override void OnControlUpdate()
	{
		base.OnControlUpdate();
		
		if( K2HUD_Main.MainControl ) // CallFrom K2HUD_Main.Awake => this.Init() => this.OnControlUpdate()
		{
			// Any change, up or down, shows the new count: combo 5 at time 10 stays visible until
			// time 13 unless it changes again.
			if( K2HUD_Main.MainControl.comboValue != m_iComboValue )
			{
				_ShowCombo();
			}
			else if( m_fShowTime < Time.time )
			{
				_HideCombo();
			}
		}
	}
	
	// 显示连击
	void	_ShowCombo()
	{
		gameObject.transform.localPosition = ShowPosition;
		m_iComboValue = K2HUD_Main.MainControl.comboValue;
		
		// A combo of 0 hides at once, and the zeroed deadline keeps it hidden until the count
		// changes.
		if( m_iComboValue == 0 )
		{
			_HideCombo();
			m_fShowTime = 0.0f;
			return;
		}
		
		if( ComboLabel )
			ComboLabel.text = m_iComboValue.ToString();
		
		// 延长消失时间点
		m_fShowTime = Time.time + ShowGap;
	}
	
	// 隐藏连击
	void	_HideCombo()
	{
		gameObject.transform.localPosition = HidePosition;
	}

    // ！语系切换
	public override void OnLocalization( NGUIControlLocalization localization )
	{
		// Runs only when the language differs from this control's, and records the new language
		// before loading the atlas.
		if( localization.CurrentLanguage != ControlLanguage )
		{
			K2UIControlLocalization data = localization as K2UIControlLocalization;
			if( data == null )
				return;
			ControlLanguage = data.CurrentLanguage;
			
			// 载入语系图集资源
			string path;
			// Only TW and CN have their own atlas; a failed load or a missing ComboSprite keeps
			// the current atlas.
			if( ControlLanguage == "TW" ) {
                path = m_sAtlasFolder + m_sAtlasNames[0];}
			else if( ControlLanguage == "CN" ) { 
                path = m_sAtlasFolder + m_sAtlasNames[1]; }
			else { 
                path = m_sAtlasFolder + m_sAtlasNames[2]; } // default use English
			
			UIAtlas newAtlas = Resources.Load( path, typeof(UIAtlas) ) as UIAtlas;
			if( newAtlas != null && ComboSprite )
            {
				ComboSprite.atlas = newAtlas;
			}
			
			newAtlas = null;
		}
	}
}
