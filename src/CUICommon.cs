/*
 * Static UI helpers for Unity's immediate-mode GUI, built around a 1024x768 base layout that is
 * scaled and centred to fit the real screen. The scale (vScale) and the draw matrix (GUIMatrix)
 * are computed lazily and cached in static fields until the screen size differs from the stored
 * ScreenWidth/ScreenHeight. The first GUIMatrix read also creates a persistent object whose GUI
 * callback draws black side masks and records the current screen size. The remaining methods draw
 * textures, labels and icons from lazily loaded Resources caches, render text into textures
 * through ServerInterface, and swap fonts and textures on skins, styles and objects to match the
 * current language. Many helpers share the static temporary rect, vector and color, so a returned
 * Rect is a copy of state that the next call overwrites.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Reflection;
//包含基本的UI功能代码
public class CUICommon
{
    //////////////////////////////////////////////////////////////////////////
    //关于适配
    //////////////////////////////////////////////////////////////////////////
    
    private static Vector2 m_vBase = new Vector2( 1024.0f, 768.0f );           //基本分辨率
    /// <summary>
    /// Vector3.zero marks the scale as not yet computed; vScale recomputes it whenever it is zero
    /// or the resolution has changed.
    /// </summary>
    private static Vector3 m_vScale = Vector3.zero;                            //缩放系数
    /// <summary>
    /// Matrix4x4.zero means not yet built; GUIMatrix rebuilds it on first use or after a resolution
    /// change.
    /// </summary>
    private static Matrix4x4 m_GUIMatrix = Matrix4x4.zero;                     //绘制矩阵
    public static bool m_bMark = false;
    /// <summary>
    /// Shared scratch rect reused by the draw helpers; the Rect they return is a copy of it taken
    /// at return time.
    /// </summary>
    private static Rect m_rTempRect = new Rect( 0,0,0,0 );
    private static Vector2 m_vTempVector2 = new Vector2( 0,0 );
    private static Color m_tempColor = Color.black;
    
    //缓存已加载过的字体
    private static Dictionary< string,Font > m_mapFonts = new Dictionary< string,Font >();
    /// <summary>
    /// Rendered text textures, keyed by text, font, size, power-of-two dimensions and anchor or
    /// alignment joined with underscores.
    /// </summary>
    private static Dictionary<string, Texture> m_mapDynamicFontTextures = new Dictionary<string, Texture>();
	
	/// <summary>
	/// Compares against the size last stored by the letterbox callback, not against the values used
	/// to build the cached scale and matrix.
	/// </summary>
	public static bool IsResolutionChanged(){

		return ScreenWidth != Screen.width || ScreenHeight != Screen.height;
	}	
	private static int m_iWindowID = 0;
    /// <summary>
    /// Pre-increments on every read, so each read returns a new number (first read gives 1); past
    /// int.MaxValue it wraps to negative, since C# arithmetic is unchecked by default.
    /// </summary>
    public static int iWindowID
    {
        get{ return ++m_iWindowID;}
    }
	
	/// <summary>
	/// Seeded from the screen at class initialisation and afterwards written only by the letterbox
	/// callback inside GUIMatrix.
	/// </summary>
	private static float ScreenWidth = Screen.width;
	private static float ScreenHeight = Screen.height;	
    
    //获得基准分辨率
    public static float BaseX
    {
        get{ return m_vBase.x;}
    }
    public static float BaseY
    {
        get{ return m_vBase.y;}
    }
    //获得偏移量
    public static float OffsetX
    {
        // Reading the offset goes through the GUIMatrix getter, so it can trigger the matrix build
        // and letterbox creation.
        get{ return GUIMatrix.m03;}
    }
    public static float OffsetY
    {
        get{ return GUIMatrix.m13;}
    }
    //获得缩放系数
    public static float ScaleX
    {
        get{ return vScale.x;}
    }
    public static float ScaleY
    {
        get{ return vScale.y;}
    }
    //获得资源分辨率
    public static float width
    {
        get{ return BaseX;}
    }
    public static float height
    {
        get{ return BaseY;}
    }

    /// <summary>
    /// True for any screen shorter than 768 pixels, not only 960x640; a 1280x720 screen takes this
    /// branch too.
    /// </summary>
    public static bool Is960x640
    {
        get
        {
            return Screen.height < 768;
        }
    }
    //获得缩放系数
    public static Vector3 vScale
    {
        get
        {
            // Cached value is reused only while it is set and the size recorded by the letterbox
            // callback still matches the screen.
            if( m_vScale != Vector3.zero && !IsResolutionChanged() )
                return m_vScale;
            // Short screens fit a 960x640 frame and take the smaller axis ratio, so the whole
            // frame stays visible. Example 1280x720: 1280/960 = 1.333 and 720/640 = 1.125, so the
            // scale is 1.125 on both axes. At a height of exactly 640 the scale stays one.
            if( Is960x640 )
            {
                m_vScale = Vector3.one;
                if( Screen.height != 640 )
                {
                    if( Screen.width / 960.0f < Screen.height / 640.0f )
                        m_vScale = new Vector3( Screen.width / 960.0f, Screen.width / 960.0f, 1 );
                    else
                        m_vScale = new Vector3( Screen.height / 640.0f, Screen.height / 640.0f, 1 );
                }
            }
            else if( Screen.width / BaseX < Screen.height / BaseY )
                m_vScale = new Vector3( Screen.width / BaseX, Screen.width / BaseX, 1 );
            else
                m_vScale = new Vector3( Screen.height / BaseY, Screen.height / BaseY, 1 );
            return m_vScale;
        }
    }
    
    //获得绘制矩阵
    private static bool m_bEnbableLetterBox = true;
    private static float m_fLetterBoxAlpha = 1.0f;			
    /// <summary>
    /// Re-enabling or disabling the mask also resets its alpha to fully opaque.
    /// </summary>
    public static void EnableLetterBox( bool b ) 
	{
		m_bEnbableLetterBox = b;
		m_fLetterBoxAlpha = 1.0f;
	}	
	public static void SetLetterBoxAlphs( float alpha ) 
	{
		m_fLetterBoxAlpha = alpha;
	}	
    
	private static CUIFadeInOut m_letterBox;
	private static GameObject m_letterBoxObj;
    /// <summary>
    /// Builds a translate-and-scale matrix that centres the scaled base layout on screen. The first
    /// call also creates the letterbox object and its draw callback.
    /// </summary>
    public static Matrix4x4 GUIMatrix
    {
        get
        {
            Vector3 offset = Vector3.zero;
            if( m_GUIMatrix != Matrix4x4.zero && !IsResolutionChanged() )
                return m_GUIMatrix;
            // At exactly 640 pixels high there is no scaling, only centring. Example 1136x640:
            // offset = ((1136-1024)/2, (640-768)/2) = (56, -64), so the 768-high layout overflows
            // 64 units above and below.
            if( Is960x640 && Screen.height == 640 )
            {
                offset = new Vector3( (float)(Screen.width - BaseX) * 0.5f,
                                         (float)(Screen.height - BaseY) * 0.5f, 0 );
                m_GUIMatrix = Matrix4x4.TRS( offset, Quaternion.identity, Vector3.one );
            }
            else
            {
                // Centres base*scale inside the screen. Example 1920x1080 at scale 1.40625: width
                // 1440, so offset x = (1920-1440)/2 = 240 and offset y = (1080-1080)/2 = 0.
                offset = new Vector3( (float)(Screen.width - BaseX * ScaleX) * 0.5f,
                                         (float)(Screen.height - BaseY * ScaleY) * 0.5f, 0 );
                m_GUIMatrix = Matrix4x4.TRS( offset, Quaternion.identity, vScale );
            }
			// Letterbox setup runs once; the holder object survives scene loads, so later reads of
			// GUIMatrix skip this block while the component exists.
			if( m_letterBox == null )
			{
				if( m_letterBoxObj == null )
                                                {
				    m_letterBoxObj = new GameObject( "LetterBoxObj" );
				    GameObject.DontDestroyOnLoad( m_letterBoxObj );
				}
				m_letterBox = m_letterBoxObj.AddComponent<CUIFadeInOut>();
				m_letterBox.Show();
				// Callback draws black bars over the screen area outside the base layout, in
				// base-layout units, using GUIMatrix so the bars line up with the scaled content.
				m_letterBox.m_fnOnGUI = ( float fFadeFactor )=>
            	{
					// This early return also skips the ScreenWidth/ScreenHeight update at the end,
					// so while masks are disabled the stored size is not refreshed.
					if(!m_bEnbableLetterBox)
						return;
	                // A very negative GUI.depth places these bars above GUI drawn at higher
	                // depths.
	                GUI.depth = -2147483646;
	                GUI.matrix = GUIMatrix;
					bool bDraw = false;
					// No masks in scenes whose name starts with "Fighting" (IndexOf returns 0) or
					// equals "Tutorial" or "Test".
					bDraw = Application.loadedLevelName.IndexOf("Fighting") != 0;
					bDraw = bDraw && Application.loadedLevelName != "Tutorial";
					bDraw = bDraw && Application.loadedLevelName != "Test";
	                if( bDraw )
	                {
	                    // 1136x640 uses fixed bars in unscaled layout units: the left bar spans
	                    // -56 to 32 and the right bar 992 to 1080, so each one also covers 32
	                    // units of the layout edge.
	                    if( Screen.width == 1136 && Screen.height == 640 )
	                    {
	                        DrawMask( new Rect( -OffsetX, 0.0f, 88, height ), m_fLetterBoxAlpha );
	                        DrawMask( new Rect( 992, 0.0f, 88, height ), m_fLetterBoxAlpha );
	                    }
	                    else 
	                    {
	                        // Converts the screen-pixel offset into layout units. Example
	                        // 1920x1080: 240/1.40625 ≈ 170.7, so the bars span -170.7..0 and
	                        // 1024..1194.7.
	                        float fOffset = OffsetX / ScaleX;
	                        if( Is960x640 )
	                        {
		                            // On short screens each bar is widened by 32 units so it also
		                            // covers that strip at the layout's left and right edges.
		                            DrawMask( new Rect( -fOffset, 0.0f, fOffset + 32, height ), m_fLetterBoxAlpha );
		                            DrawMask( new Rect( width - 32, 0.0f, fOffset + 32, height ), m_fLetterBoxAlpha );
	                        }
	                        else 
	                        {
	                            DrawMask( new Rect( -fOffset, 0.0f, fOffset, height ), m_fLetterBoxAlpha );
	                            DrawMask( new Rect( width, 0.0f, fOffset, height ), m_fLetterBoxAlpha );
	                        }
	                    }
	                }
                    // Storing the current size here is what makes IsResolutionChanged return false
                    // again, so vScale and GUIMatrix go back to their cached values.
                    ScreenWidth = Screen.width;
                    ScreenHeight = Screen.height;  
					return;
				};
			}            
            return m_GUIMatrix;
        }
    }
    
    //缩放GUITexture
    public static void Scale( GUITexture guiTexture )
    {
        Scale( guiTexture, false );
    }
    /// <summary>
    /// Scales a GUITexture's pixel inset in place by the current scale. On a 1136x640 screen with
    /// bOffset, the inset is first moved 88 units right before scaling. A null texture is ignored.
    /// </summary>
    public static void Scale( GUITexture guiTexture,bool bOffset )
    {
        if( guiTexture != null )
        {
            Rect r = guiTexture.pixelInset;
            if( bOffset && Screen.width == 1136 && Screen.height == 640 )
                r.x += 88;
            r.x *= ScaleX; r.y *= ScaleY; r.width *= ScaleX; r.height *= ScaleY;
            guiTexture.pixelInset = r;
        }
    }
    
    //缩放Rect
    public static Rect Scale( Rect r )
    {
        r.x = r.x * ScaleX + OffsetX;
        r.y = r.y * ScaleY + OffsetY;
        r.width *= ScaleX;
        r.height *= ScaleY;
        return r;
    }
    
    //获得GUI的位置
    public static Vector2 WorldToGUIPoint( Vector3 pos, Camera camera )
    {
        pos = camera.WorldToScreenPoint( pos );
        m_vTempVector2.x = pos.x;
        m_vTempVector2.y = Screen.height - pos.y;
        return GUIUtility.ScreenToGUIPoint( m_vTempVector2 );
    }
    
    //获得NGUI的位置(基于中心)
    public static Vector2 WorldToNGUIPoint( Vector3 pos, Camera camera )
    {
        pos = camera.WorldToViewportPoint( pos );
        Vector2 v = new Vector2( pos.x,pos.y );
        if( Is960x640 )
        {
            Vector2 v2 = new Vector2( Screen.width, Screen.height );
            v = Vector2.Scale(v, v2);
            v -= v2 * 0.5f;
        }
        else
        {
            Vector2 v2 = new Vector2( 1024, 768 );
            v = Vector2.Scale(v, v2);
            v -= v2 * 0.5f;               
        }
        
        return v;
    }
    
    //全屏
    public static Rect FullScreen()
    {
        // Full layout rect in base units; under GUIMatrix it covers the scaled layout, not the
        // letterbox bars.
        return new Rect( 0,0,BaseX,BaseY );
    }
    
    //全屏内
    public static Rect NearScreen( Rect r )
    {
        if( Is960x640 )
        {
            // The left side uses r.x, but the right side measures from r.xMax, so a rect's width
            // affects how far it is pulled back.
            if( r.x < BaseX * 0.5f )
                 r.x += 32 * ( 1.0f - r.x / ( BaseX * 0.5f ) );
            else if( r.x > BaseX * 0.5f )
                r.x -= 32 * ( r.xMax - BaseX * 0.5f ) / ( BaseX * 0.5f );
            if( r.y < BaseY * 0.5f )
                r.y += 64 * ( 1.0f - r.y / ( BaseY * 0.5f ) );
            else if( r.y > BaseY * 0.5f )
                r.y -= 64 * ( r.yMax - BaseY * 0.5f ) / ( BaseY * 0.5f );
        }
        return r;
    }
    
    //资源句柄
    private static Texture m_whiteTexture;
    private static Texture m_blackTexture;
    private static Texture m_translucentTexture;
    private static Texture2D m_transparentTexture;
    private static Material m_textMaterial;
    /// <summary>
    /// Loaded from Resources on first use and then cached; the getter checks the field again on
    /// each call, so a failed load is retried next time.
    /// </summary>
    public static Texture whiteTexture
    {
        get
        {
            if( m_whiteTexture == null )
                m_whiteTexture = (Texture)Resources.Load( "Common/white", typeof( Texture ) );
            return m_whiteTexture;
        }
    }
    public static Texture blackTexture
    {
        get
        {
            if( m_blackTexture == null )
                m_blackTexture = (Texture)Resources.Load( "Common/black", typeof( Texture ) );
            return m_blackTexture;
        }
    }
    public static Texture translucentTexture
    {
        get
        {
            if( m_translucentTexture == null )
                m_translucentTexture = (Texture)Resources.Load( "Common/alpha_50", typeof( Texture ) );
            return m_translucentTexture;
        }
    }
    public static Texture2D transparentTexture
    {
        get
        {
            if( m_transparentTexture == null )
                m_transparentTexture = Resources.Load( "Common/alpha_0" ) as Texture2D;
            return m_transparentTexture;
        }
    }
    /// <summary>
    /// Same lazy caching as the textures; it relies on UnityEngine.Object's boolean conversion,
    /// which is false for null or destroyed materials.
    /// </summary>
    public static Material textMaterial
    {
        get
        {
            if( m_textMaterial )
                return m_textMaterial;
            else
            {
                Material tmp= Resources.Load( "Common/TextMaterial" ) as Material;
                m_textMaterial =tmp;        
                return tmp;
            }
        }
    }

    /// <summary>
    /// Renders text into a new RGBA32 texture through ServerInterface and caches successful
    /// results. Dimensions are first rounded up to a power of two, for example 300x40 becomes
    /// 512x64. When rendering fails, the texture is destroyed and null is returned, so the next
    /// call with the same key tries again.
    /// </summary>
    public static Texture GetDynamicFontTexture(string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAnchor anchor)
    {
        iWidth = Mathf.NextPowerOfTwo(iWidth);
        iHeight = Mathf.NextPowerOfTwo(iHeight);

        string sKey = string.Join("_",
                                  new string[] {
                                      sText,
                                      sFont,
                                      iFontSize.ToString(),
                                      iWidth.ToString(),
                                      iHeight.ToString(),
                                      anchor.ToString()
                                  });

        if (!m_mapDynamicFontTextures.ContainsKey(sKey))
        {
            // The native texture ID is handed to the renderer, which fills this texture's pixels
            // directly.
            Texture2D t = new Texture2D(iWidth, iHeight, TextureFormat.RGBA32, false);

            if (ServerInterface.RenderDynamicFontTexture(
                                                   t.GetNativeTextureID(),
                                                   sText,
                                                   sFont,
                                                   iFontSize,
                                                   iWidth,
                                                   iHeight,
                                                   anchor))
            {
                m_mapDynamicFontTextures.Add(sKey, t);
            }
            else
            {
                GameObject.Destroy(t);
            }
        }

        if (m_mapDynamicFontTextures.ContainsKey(sKey))
        {
            return m_mapDynamicFontTextures[sKey];
        }
        return null;
    }

    /// <summary>
    /// Same as the TextAnchor overload, but keyed and rendered by TextAlignment, so an anchor and
    /// an alignment never share a cache entry.
    /// </summary>
    public static Texture GetDynamicFontTexture(string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAlignment align)
    {
        iWidth = Mathf.NextPowerOfTwo(iWidth);
        iHeight = Mathf.NextPowerOfTwo(iHeight);

        string sKey = string.Join("_",
                                  new string[] {
                                      sText,
                                      sFont,
                                      iFontSize.ToString(),
                                      iWidth.ToString(),
                                      iHeight.ToString(),
                                      align.ToString()
                                  });

        if (!m_mapDynamicFontTextures.ContainsKey(sKey))
        {
            Texture2D t = new Texture2D(iWidth, iHeight, TextureFormat.RGBA32, false);

            if (ServerInterface.RenderDynamicFontTexture(
                                                   t.GetNativeTextureID(),
                                                   sText,
                                                   sFont,
                                                   iFontSize,
                                                   iWidth,
                                                   iHeight,
                                                   align))
            {
                m_mapDynamicFontTextures.Add(sKey, t);
            }
            else
            {
                GameObject.Destroy(t);
            }
        }

        if (m_mapDynamicFontTextures.ContainsKey(sKey))
        {
            return m_mapDynamicFontTextures[sKey];
        }
        return null;
    }

    /// <summary>
    /// Defaults to left alignment.
    /// </summary>
    public static Texture GetDynamicFontTexture(string sText, string sFont, int iFontSize, int iWidth, int iHeight)
    {
        return GetDynamicFontTexture(sText, sFont, iFontSize, iWidth, iHeight, TextAlignment.Left);
    }

    //根据传入的名字获得对应字体
    public static Font GetFont( string sFont )
    {
        //如果字体名字第二部分是语言类型，需要过滤掉该语言类型，转换为 0_ << 当前使用的语言 >>
        string[] strs = sFont.Split('_');
		if( strs.Length > 1 && strs[1] != "ENG" )
        {
			string fontStyle = string.Empty; int iSize = 0;
			if(strs.Length > 2)
			{
				fontStyle = strs[2];
				if(fontStyle.Length > 0)
				{
					// The third part must be a number, optionally with leading or trailing 'i' or
					// 'b' characters, such as "20b". Any other text makes Convert.ToInt32 throw a
					// FormatException.
					iSize = Convert.ToInt32(strs[2].Trim('_','i','b'));
				}
			}
			// A size of zero or less discards the third part, so "0_X_0" resolves as "0_" +
			// current language.
			if(iSize <= 0 )
				fontStyle = string.Empty;
			if(fontStyle.Length > 0)
	            sFont = strs[0] + "_" + MutiLanguage.GetCurLanguage() + "_" + fontStyle;
			else
				sFont = strs[0] + "_" + MutiLanguage.GetCurLanguage();
        }

        if( m_mapFonts.ContainsKey( sFont ) )
            return m_mapFonts[sFont];
        Font f = (Font)Resources.Load( "Font/" + sFont, typeof( Font ) );
        // A missing font is not cached, so later calls with the same name try Resources.Load
        // again.
        if( f != null )
            m_mapFonts.Add( sFont, f );
        return f;
    }

    /// <summary>
    /// Empties both the font and rendered-text caches, so the next lookups load and render again.
    /// </summary>
    public static void ClearFonts()
    {
        m_mapFonts.Clear();
        m_mapDynamicFontTextures.Clear();
    }
    
    //绘制2D贴图(字体,带阴影)
    public static Rect DrawFontTexture( Texture t,Vector2 v,Color color, params KeyValuePair<string, object>[] options )
    {
        if( Event.current.type.Equals( EventType.Repaint ) && t )
        {
            //选项
            bool enableShadow = true;
            int shadowOffsetX = 2;
            int shadowOffsetY = 2;

            if (options != null)
            {
                // Values are unboxed by direct cast, so "enable_shadow" must carry a bool and the
                // offsets must carry int; any other boxed type throws InvalidCastException.
                // Unknown keys are ignored.
                foreach (KeyValuePair<string, object> option in options)
                {
                    switch (option.Key)
                    {
                    case "enable_shadow":
                        enableShadow = (bool)option.Value;
                        break;
                    case "shadow_offset_x":
                        shadowOffsetX = (int)option.Value;
                        break;
                    case "shadow_offset_y":
                        shadowOffsetY = (int)option.Value;
                        break;
                    default:
                        break;
                    }
                }
            }

            MProfile.Begin("CUICommon:DrawFontTexture");

            m_rTempRect.width = t.width;
            m_rTempRect.height = t.height;

            // Save color
            Color curColor = GUI.color;

            //阴影
            if (enableShadow)
            {
                m_rTempRect.x = v.x + shadowOffsetX;
                m_rTempRect.y = v.y + shadowOffsetY;
                m_tempColor = Color.black;
                m_tempColor.a = curColor.a * 0.8f;
                GUI.color = m_tempColor;
                GUI.DrawTexture(m_rTempRect, t);
            }

            m_rTempRect.x = v.x;
            m_rTempRect.y = v.y;
            // The tint replaces GUI.color only for this draw; the caller's color is restored
            // afterwards.
            GUI.color = color;
            GUI.DrawTexture(m_rTempRect, t);

            // Restore color
            GUI.color = curColor;
            MProfile.End("CUICommon:DrawFontTexture");
        }
        return m_rTempRect;
    }
    public static Rect DrawFontTexture( Texture t,Vector2 v, params KeyValuePair<string, object>[] options )
    {
        return DrawFontTexture( t,v,Color.white, options );
    }
    public static Rect DrawFontTexture( Texture t,float x,float y,Color color, params KeyValuePair<string, object>[] options )
    {
        m_vTempVector2.x = x; m_vTempVector2.y = y;
        return DrawFontTexture( t,m_vTempVector2,color, options );
    }
    public static Rect DrawFontTexture( Texture t,float x,float y, params KeyValuePair<string, object>[] options )
    {
        return DrawFontTexture( t,x,y,Color.white, options );
    }
    
    //绘制2D贴图
    public static Rect DrawTexture( Texture t,Vector2 v )
    {
        if( t )
        {
            m_rTempRect.x = v.x; m_rTempRect.y = v.y;
            m_rTempRect.width = t.width; m_rTempRect.height = t.height;
            GUI.DrawTexture( m_rTempRect, t );
        }
        return m_rTempRect;
    }
    public static Rect DrawTexture( Texture t,Vector2 v,float scale )
    {
        return DrawTexture( t,v,scale,true );
    }
    /// <summary>
    /// Scales the texture's size; with bCenter the scaled image is centred in the unscaled
    /// footprint. Example: a 100x50 texture at scale 0.5 becomes 50x25 and shifts by (25, 12.5).
    /// </summary>
    public static Rect DrawTexture( Texture t,Vector2 v,float scale, bool bCenter )
    {
        if( t )
        {
            m_rTempRect.width = t.width * scale;m_rTempRect.height = t.height * scale;
            m_rTempRect.x = v.x; m_rTempRect.y = v.y;
            if( bCenter )
            {
                m_rTempRect.x += (float)( t.width - m_rTempRect.width ) / 2;
                m_rTempRect.y += (float)( t.height - m_rTempRect.height ) / 2;
            }
            GUI.DrawTexture( m_rTempRect, t );
        }
        return m_rTempRect;
    }
    public static Rect DrawTexture( Texture t,float x,float y )
    {
        m_vTempVector2.x = x; m_vTempVector2.y = y;
        return DrawTexture( t,m_vTempVector2 );
    }
    public static Rect DrawTexture( Texture t )
    {
        return DrawTexture( t,Vector2.zero );
    }
    
    //绘制成就贴图
    public static Rect DrawAchievementIcon( Rect r, Texture t )
    {
        return DrawAchievementIcon(r, r, t);
    }

    /// <summary>
    /// Draws the icon in r and the frame texture in r2, loading the frame through Resources on
    /// every call rather than caching it in a field.
    /// </summary>
    public static Rect DrawAchievementIcon( Rect r, Rect r2, Texture t )
    {
        Texture mask = (Texture)Resources.Load( "Common/k2_07_p10", typeof( Texture ) );
        
        GUI.DrawTexture( r, t );
        GUI.DrawTexture( r2, mask );
        
        return r;
    }
    
    //绘制物品贴图
    public static Rect DrawIcon( Rect r, Texture t )
    {
        // The frame is drawn after the icon so it sits on top.
        GUI.DrawTexture( r, t );
        Texture frame = (Texture)Resources.Load( "Common/k2_10_p9", typeof( Texture ) );
        GUI.DrawTexture( r, frame );
        return r;
    }

    /// <summary>
    /// Cached icons keyed by money type; types 1 and 11 share key 1.
    /// </summary>
    private static Dictionary<int, Texture> m_MoneyIcon = new Dictionary<int, Texture>();

    public static Rect DrawMoneyIcon(Rect r, int iMoneyType)
    {
        Texture t = MoneyIcon(iMoneyType);
        if (t)
        {
            // The texture is looked up a second time, which is served from the cache filled by the
            // first lookup.
            GUI.DrawTexture(r, MoneyIcon(iMoneyType));
        }
        return r;
    }

    /// <summary>
    /// Returns the icon for money types 1, 3, 4 and 11 and null for any other type. A null load
    /// result is still added to the cache, so a missing resource is not loaded again.
    /// </summary>
    public static Texture MoneyIcon(int iMoneyType)
    {
        Texture t = null;
        switch (iMoneyType)
        {
            case 1:
                //货币绘制
                if (m_MoneyIcon.ContainsKey(1))
                {
                    t = m_MoneyIcon[1];
                }
                else
                {
                    t = (Texture)Resources.Load("A0008", typeof(Texture));
                    m_MoneyIcon.Add(1, t);
                }

                break;
            case 4:
                //货币绘制
                if (m_MoneyIcon.ContainsKey(4))
                {
                    t = m_MoneyIcon[4];
                }
                else
                {
                    t =  (Texture)Resources.Load("A0015", typeof(Texture));
                    m_MoneyIcon.Add(4, t);
                }
                break;
            case 3: 
                //货币绘制
                if (m_MoneyIcon.ContainsKey(3))
                {
                    t = m_MoneyIcon[3];
                }
                else
                {
                    t = (Texture)Resources.Load("A0004", typeof(Texture));
                    m_MoneyIcon.Add(3, t);
                }
                break;
            // Type 11 reads and fills the cache entry for type 1, so it always shows the same
            // texture as type 1.
            case 11:
                //货币绘制
                if (m_MoneyIcon.ContainsKey(1))
                {
                    t = m_MoneyIcon[1];
                }
                else
                {
                    t = (Texture)Resources.Load("A0008", typeof(Texture));
                    m_MoneyIcon.Add(1, t);
                }
                break;
        }
        return t;
    }
    
    //遮罩
    public static Rect DrawMask( Rect r, float fAlpha )
    {
        Color oldColor = GUI.color;
        m_tempColor = Color.white;
        m_tempColor.a = Mathf.Clamp01( fAlpha );
        GUI.color = m_tempColor;
        
        GUI.DrawTexture( r, blackTexture );
        
        GUI.color = oldColor;
        return r;
    }
    public static Rect DrawMask( float fAlpha )
    {
        // Covers the full base layout; it writes into the shared temp rect, which is also what it
        // returns.
        m_rTempRect.x = m_rTempRect.y = 0;
        m_rTempRect.width = BaseX;
        m_rTempRect.height = BaseY;
        return DrawMask( m_rTempRect,fAlpha );
    }
    
    //动态文字

    public static void DrawLabelWithDynamicFont(Rect rect, string sText, string sFont, int iFontSize, TextAnchor textAnchor, Color color, params KeyValuePair<string, object>[] options)
    {
        if (string.IsNullOrEmpty(sText)) return;

        // match text style
        string strLanguge = iFontSize > 30 ? "0_lang_2" : iFontSize > 20 ? "0_lang_1" : "0_lang";
        
        Font font = GetFont(strLanguge);
        
        // text style
        GUIStyle style = new GUIStyle()
        {
            font = font,
            fontSize = iFontSize,
            alignment = textAnchor
        };
        
        // only draw at Repaint phase event
        if (!Event.current.type.Equals(EventType.Repaint))
        {
            return;
        }

        // Rounding here and again inside GetDynamicFontTexture gives the same result, because a
        // power of two rounds to itself.
        int iWidth = Mathf.NextPowerOfTwo((int)rect.width);
        int iHeight = Mathf.NextPowerOfTwo((int)rect.height);

        Texture tex = CUICommon.GetDynamicFontTexture(sText, sFont, iFontSize, iWidth, iHeight, textAnchor);
        if (tex != null)
        {
            DrawFontTexture(tex, rect.x, rect.y, color, options);
        }
    }

    public static void DrawLabelWithDynamicFont(Rect rect, string sText, int iFontSize, params KeyValuePair<string, object>[] options)
    {
        DrawLabelWithDynamicFont(rect, sText, "Arial", iFontSize, TextAnchor.UpperLeft, Color.white, options);
    }

    /// <summary>
    /// A null style falls back to GUIStyle.none. A font size of 0 is written back as 20 on that
    /// style object itself, so the change persists for later callers.
    /// </summary>
    public static void DrawLabelWithDynamicFont(Rect rect, string sText, GUIStyle style, params KeyValuePair<string, object>[] options)
    {
        style = style != null ? style : GUIStyle.none;
        
		if(style.fontSize == 0)
		{
			style.fontSize = 20;
		}

        // contentOffset is applied to the position only. The text always renders in Arial, using
        // the style's size, alignment and normal text color.
        rect.x += style.contentOffset.x;
        rect.y += style.contentOffset.y;

        DrawLabelWithDynamicFont(rect, sText, "Arial", style.fontSize, style.alignment, style.normal.textColor, options);
    }

    public static void DrawLabelWithDynamicFont(Rect rect, string sText, string sCustomStyle, params KeyValuePair<string, object>[] options)
    {
        DrawLabelWithDynamicFont(rect, sText, GUI.skin.GetStyle(sCustomStyle), options);
    }
    
	
	/// <summary>
	/// Sizes rect to fit the text with the style's CalcSize and writes the size back through ref.
	/// With a null style, the rect keeps its incoming size.
	/// </summary>
	public static void DrawFlexibleLabel( ref Rect rect, string text, GUIStyle style, params KeyValuePair<string, object>[] options )
	{
        if (style != null)
        {
            Vector2 vLab = style.CalcSize(new GUIContent(text));
            rect.width = vLab.x;
            rect.height = vLab.y;
        }
        CUICommon.DrawLabel(rect, text, style, options);
	}
    
    public static void DrawFlexibleLabel( ref Rect rect, string text, string sCustomStyle, params KeyValuePair<string, object>[] options )
    {
        DrawFlexibleLabel( ref rect,text,GUI.skin.GetStyle( sCustomStyle ), options );
    }
    
    /// <summary>
    /// Copies only the position into the shared temp rect; the ref overload then sets its size
    /// before drawing.
    /// </summary>
    public static void DrawFlexibleLabel( Rect rect, string text, GUIStyle style, params KeyValuePair<string, object>[] options )
    {
        m_rTempRect.x = rect.x; m_rTempRect.y = rect.y;
        DrawFlexibleLabel( ref m_rTempRect,text,style, options );
    }
    
    public static void DrawFlexibleLabel( Rect rect, string text, string sCustomStyle, params KeyValuePair<string, object>[] options )
    {
        DrawFlexibleLabel( rect,text,GUI.skin.GetStyle( sCustomStyle ), options );
    }
    
    /// <summary>
    /// Draws a label with an optional drop shadow. It uses the same option keys and casting rules
    /// as DrawFontTexture, but draws on every event, not just Repaint.
    /// </summary>
    public static void DrawLabel( Rect rect, string text, GUIStyle style, params KeyValuePair<string, object>[] options )
    {
        // options deal
        bool enableShadow = true;
        int shadowOffsetX = 2;
        int shadowOffsetY = 2;
            
        if (options != null)
        {
            foreach (KeyValuePair<string, object> option in options)
            {
                switch (option.Key)
                {
                case "enable_shadow":
                    enableShadow = (bool)option.Value;
                    break;
                case "shadow_offset_x":
                    shadowOffsetX = (int)option.Value;
                    break;
                case "shadow_offset_y":
                    shadowOffsetY = (int)option.Value;
                    break;
                default:
                    break;
                }
            }
        }
        if (enableShadow)
        {
            // The shadow is tinted through GUI.color, which multiplies the style's text color, so
            // the shadow text comes out black at 80% of the current alpha.
            Color curColor = GUI.color;
            m_tempColor = Color.black;
            m_tempColor.a = curColor.a * 0.8f;
            GUI.color = m_tempColor;

            m_rTempRect.x = rect.x + shadowOffsetX;
            m_rTempRect.y = rect.y + shadowOffsetY;
            m_rTempRect.width = rect.width;
            m_rTempRect.height = rect.height;
            if (style != null)
            {
                GUI.Label(m_rTempRect, text, style);
            }
            else
            {
                GUI.Label(m_rTempRect, text);
            }

            GUI.color = curColor;
        }

        if (style != null)
        {
            GUI.Label(rect, text, style);
        }
        else
        {
            GUI.Label(rect, text);
        }
    }
    
    public static void DrawLabel( Rect rect, string text, string sCustomStyle, params KeyValuePair<string, object>[] options )
    {
        DrawLabel( rect,text,GUI.skin.GetStyle( sCustomStyle ), options );
    }
    
    public static void DrawLabel( Rect rect, string text, params KeyValuePair<string, object>[] options )
    {
        DrawLabel( rect,text, GUI.skin.label, options );
    }	
    
    //替换字体（sTargetFont用于指定要替换的目标，sDefaultFont是默认值）
    public static void ReplaceFont( ref Font font, string sTargetFont, string sDefaultFont )
    {
        if( font != null )
        {
            string[] strs = font.name.Split( '_' );
            string sDestName;
            if( strs.Length > 2 )
				sDestName = strs[0] + "_" + sTargetFont + "_" + strs[2];
			else if( strs.Length > 1)
                sDestName = strs[0] + "_" + sTargetFont;
			else			
				sDestName = "0_" + sTargetFont;
            Font destFont = GetFont( sDestName );
            if( destFont == null )
                destFont = GetFont( "0_" + sDefaultFont );
            if( destFont != null )
                font = destFont;
        }
    }
    public static void ReplaceFont( ref Font font, string sTargetFont )
    {
        ReplaceFont( ref font,sTargetFont,"ENG" );
    }
    public static void ReplaceGUIStyleFont( ref GUIStyle style, string sTargetFont, string sDefaultFont )
    {
        Font font = style.font;
        ReplaceFont( ref font,sTargetFont,sDefaultFont );
        style.font = font;
    }
    public static void ReplaceGUIStyleFont( ref GUIStyle style, string sTargetFont )
    {
        ReplaceGUIStyleFont( ref style,sTargetFont,"ENG" );
    }
    public static void ReplaceGUISkinFonts( ref GUISkin skin, string sTargetFont, string sDefaultFont )
    {
        // Only the skin's default font and its custom styles are changed; built-in styles such as
        // label and button keep their fonts.
        Font oldFont = skin.font;
        ReplaceFont( ref oldFont,sTargetFont,sDefaultFont );
        skin.font = oldFont;
        for( int i = 0; i < skin.customStyles.Length; i++ )
            ReplaceGUIStyleFont( ref skin.customStyles[i],sTargetFont,sDefaultFont );
    }
    public static void ReplaceGUISkinFonts( ref GUISkin skin, string sTargetFont )
    {
        ReplaceGUISkinFonts( ref skin, sTargetFont, "ENG" );
    }
    
    //替换图片
    public static void ReplaceTexture( ref Texture tTexture, string sTargetPath, string sDefaultPath )
    {
        if( tTexture != null )
        {
            Texture destTexture = (Texture)Resources.Load( _NormalPath( sTargetPath ) + tTexture.name,typeof( Texture ) );
            if( destTexture == null )
                destTexture = (Texture)Resources.Load( _NormalPath( sDefaultPath ) + tTexture.name,typeof( Texture ) );
            if( destTexture != null )
                tTexture = destTexture;
        }
    }
    public static void ReplaceTextureArray( ref Texture[] aTextures, string sTargetPath, string sDefaultPath )
    {
        for( int i = 0; i < aTextures.Length; i++ )
            ReplaceTexture( ref aTextures[i],sTargetPath,sDefaultPath );
    }
    /// <summary>
    /// Replaces the normal, active and onNormal backgrounds; hover receives active's result. The
    /// casts to Texture2D throw if a loaded texture is another Texture type.
    /// </summary>
    public static void ReplaceGUIStyleTextures( ref GUIStyle style, string sTargetPath, string sDefaultPath )
    {
        Texture normal = style.normal.background;
        Texture active = style.active.background;
        Texture alarm = style.onNormal.background;
        ReplaceTexture( ref normal,sTargetPath,sDefaultPath );
        ReplaceTexture( ref active,sTargetPath,sDefaultPath );
        ReplaceTexture( ref alarm,sTargetPath,sDefaultPath );
        style.normal.background = (Texture2D)normal;
        style.active.background = (Texture2D)active;
        style.hover.background = (Texture2D)active;
        style.onNormal.background = (Texture2D)alarm;
    }
    public static void ReplaceGUISkinTextures( ref GUISkin skin, string sTargetPath, string sDefaultPath )
    {
        // GUIStyle is a reference type, so editing the local copy of skin.button changes the
        // skin's button style in place.
        GUIStyle s = skin.button;
        ReplaceGUIStyleTextures( ref s,sTargetPath,sDefaultPath );
        for( int i = 0; i < skin.customStyles.Length; i++ )
            ReplaceGUIStyleTextures( ref skin.customStyles[i],sTargetPath,sDefaultPath );
    }
    
    //递归替换
    public static void ReplaceAllFontsInObject( object obj, string sTargetFont, string sDefaultFont )
    {
        FieldInfo[] aFieldInfo = obj.GetType().GetFields();
        foreach( FieldInfo fieldInfo in aFieldInfo )
            _ReplaceFontField( obj,fieldInfo,sTargetFont,sDefaultFont );
    }
    public static void ReplaceAllTexturesInObject( object obj, string sTargetPath, string sDefaultPath )
    {
        FieldInfo[] aFieldInfo = obj.GetType().GetFields();
        foreach( FieldInfo fieldInfo in aFieldInfo )
            _ReplaceTextureField( obj,fieldInfo,sTargetPath,sDefaultPath );
    }
    /// <summary>
    /// _ReplaceFontField returns true only for Font fields. GUISkin and GUIStyle fields therefore
    /// get both font and texture replacement, while Font fields get only fonts.
    /// </summary>
    public static void ReplaceAllFontsAndTextures( object obj, string sTargetFont, string sDefaultFont, string sTargetPath, string sDefaultPath )
    {
        FieldInfo[] aFieldInfo = obj.GetType().GetFields();
        foreach( FieldInfo fieldInfo in aFieldInfo )
        {
            if( !_ReplaceFontField( obj,fieldInfo,sTargetFont,sDefaultFont ) )
                _ReplaceTextureField( obj,fieldInfo,sTargetPath,sDefaultPath );
        }
    }
    
    //自动替换
    public static void AutoReplaceAllTextures( object obj, string sDefaultPath )
    {
        string sLanguage = MutiLanguage.GetCurLanguage();
        string sFolderName = _GetFolderName( sDefaultPath );
        string sTargetPath = _GetParentDir( sDefaultPath ) + sLanguage;
        ReplaceAllTexturesInObject( obj,sTargetPath,sDefaultPath );
    }
    public static void AutoReplaceAllFontsAndTextures( object obj, string sDefaultPath )
    {
        string sLanguage = MutiLanguage.GetCurLanguage();
        string sFolderName = _GetFolderName( sDefaultPath );
        string sTargetPath = _GetParentDir( sDefaultPath ) + sLanguage;
        // The default folder's name doubles as the fallback font language, so a default path
        // "UI/ENG" makes fonts fall back to "0_ENG".
        ReplaceAllFontsAndTextures( obj,sLanguage,sFolderName,sTargetPath,sDefaultPath );
    }
    
    //具体替换的函数
    private static bool _ReplaceFontField( object obj, FieldInfo fieldInfo, string sTargetFont, string sDefaultFont )
    {
        if( fieldInfo.FieldType == typeof( GUISkin ) )
        {
            GUISkin tmp = (GUISkin)fieldInfo.GetValue( obj );
            ReplaceGUISkinFonts( ref tmp,sTargetFont,sDefaultFont );
            fieldInfo.SetValue( obj,tmp );
            return false;
        }
        else if( fieldInfo.FieldType == typeof( GUIStyle ) )
        {
            GUIStyle tmp = (GUIStyle)fieldInfo.GetValue( obj );
            ReplaceGUIStyleFont( ref tmp,sTargetFont,sDefaultFont );
            fieldInfo.SetValue( obj,tmp );
            return false;
        }
        else if( fieldInfo.FieldType == typeof( Font ) )
        {
            Font tmp = (Font)fieldInfo.GetValue( obj );
            ReplaceFont( ref tmp,sTargetFont,sDefaultFont );
            fieldInfo.SetValue( obj,tmp );
        }
        else
            return false;
        return true;
    }
    /// <summary>
    /// Returns false in every branch, so in ReplaceAllFontsAndTextures the result never stops the
    /// loop. Texture arrays are edited element by element inside the same array object, so no
    /// SetValue is needed.
    /// </summary>
    private static bool _ReplaceTextureField( object obj, FieldInfo fieldInfo, string sTargetPath, string sDefaultPath )
    {
        if( fieldInfo.FieldType == typeof( GUISkin ) )
        {
            GUISkin tmp = (GUISkin)fieldInfo.GetValue( obj );
            ReplaceGUISkinTextures( ref tmp,sTargetPath,sDefaultPath );
            fieldInfo.SetValue( obj,tmp );
        }
        else if( fieldInfo.FieldType == typeof( GUIStyle ) )
        {
            GUIStyle tmp = (GUIStyle)fieldInfo.GetValue( obj );
            ReplaceGUIStyleTextures( ref tmp,sTargetPath,sDefaultPath );
            fieldInfo.SetValue( obj,tmp );
        }
        else if( fieldInfo.FieldType == typeof( Texture ) )
        {
            Texture tmp = (Texture)fieldInfo.GetValue( obj );
            ReplaceTexture( ref tmp,sTargetPath,sDefaultPath );
            fieldInfo.SetValue( obj,tmp );
        }
        else if( fieldInfo.FieldType == typeof( Texture[] ) )
        {
            Texture[] tmp = (Texture[])fieldInfo.GetValue( obj );
            ReplaceTextureArray( ref tmp,sTargetPath,sDefaultPath );
        }
        else
            return false;
        return false;
    }
    
    //路径分析
    private static string _GetFolderName( string sPath )
    {
        // Trailing slashes are dropped before splitting, so "UI/Default/" yields "Default".
        string[] strls = sPath.TrimEnd( '/' ).Split( '/' );
        return strls[strls.Length - 1];
    }
    private static string _GetParentDir( string sPath )
    {
        // Joins all segments except the last, each with a trailing slash. Example: "a/b/c/" gives
        // "a/b/"; a path with a single segment gives an empty string.
        string[] strls = sPath.TrimEnd( '/' ).Split( '/' );
        string res = string.Empty;
        for( int i = 0; i < strls.Length - 1; i++ )
            res += strls[i] + '/';
        return res;
    }
    private static string _NormalPath( string sPath )
    {
        // Ensures exactly one trailing slash. Example: "UI/CHN//" and "UI/CHN" both become
        // "UI/CHN/".
        return sPath.TrimEnd( '/' ) + '/';
    }

    /// <summary>
    /// Maps an anchor to its column: left anchors to Left, right anchors to Right, and the centre
    /// column to Center.
    /// </summary>
    private static TextAlignment _TextAnchorToAlignment(TextAnchor textAnchor)
    {
        if(textAnchor == TextAnchor.UpperLeft 
           || textAnchor == TextAnchor.MiddleLeft 
           || textAnchor == TextAnchor.LowerLeft)
        {
            return TextAlignment.Left;
        }
        else if(textAnchor == TextAnchor.UpperRight
           || textAnchor == TextAnchor.MiddleRight
           || textAnchor == TextAnchor.LowerRight)
        {
            return TextAlignment.Right;
        }
        else
        {
            return TextAlignment.Center;
        }
    }
    
    public static bool EnableSleepTimeOut
    {
        // true restores the system's sleep timeout; false keeps the screen from ever sleeping.
        set{ Screen.sleepTimeout = value ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep; }
    }
}
