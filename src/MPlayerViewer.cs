/*
 * Shows a player model through this object's camera and lets the user turn it by dragging. In
 * render-texture mode, Start sizes an on-screen rect and a RenderTexture for the resolution and
 * Lite setting and points the camera at it; OnRenderImage copies each frame through an effect
 * material and OnGUI draws the result. Otherwise the camera renders normally. Once SetPlayer has
 * supplied a player, Update reads touches from MGameInput: a touch starting inside AreaRect begins
 * a drag that rotates the player, and after release the player turns back toward the band bounded
 * by minRotateDegree and maxRotateDegree.
 */
using UnityEngine;

public class MPlayerViewer : MonoBehaviour {

    /// <summary>
    /// Touch area, given in the coordinates passed to CUICommon.Scale. A touch must start inside it
    /// to begin a drag, and its width sets drag speed: dragging one full width turns the player 180
    /// degrees.
    /// </summary>
    public Rect AreaRect;
    public CMainPlayer m_PC;

    //-render tex--
    public bool m_bUseRenderTexture;//是否使用渲染纹理 

    //渲染目标
    public bool m_bSFX;
    public Material m_mRenderTexture;
    public Material m_mRTDefault;

    /// <summary>
    /// Created in Start only in render-texture mode and destroyed in OnDestroy; it stays null
    /// otherwise.
    /// </summary>
    private RenderTexture m_pRT = null;

    public int guiDepth = 1;
    public Rect m_rScreenRect = new Rect(0.0f, 0.0f, 800.0f, 600.0f);

    private Vector2 m_MousePos;
    private bool m_bDrag = false;
    /// <summary>
    /// minRotateDegree and maxRotateDegree bound a band of the player's Y facing angle. Drags are
    /// snapped out of its interior, and when idle outside it the player turns back until it reaches
    /// an edge.
    /// </summary>
    public int minRotateDegree = 20;
    public int maxRotateDegree = 205;
    /// <summary>
    /// Sign of the last non-zero drag, true for positive rotation; _RotateToDefault keeps turning
    /// the same way.
    /// </summary>
    private bool m_bDragDir = true;

    void OnDestroy()
    {
        // Frees the render texture before MRelease sets this component's public class-typed fields
        // to null.
        Destroy(m_pRT);
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        // Kept off until Start has assigned any target texture, so no frame is rendered before
        // then.
        camera.enabled = false;
    }

	// Use this for initialization
	void Start () {
        if (m_bUseRenderTexture)
        {
            // Fixed position for the viewer. On 960x640 screens the size becomes 816x544,
            // otherwise the 800x600 default stays, before CUICommon.NearScreen is applied.
            m_rScreenRect.x = 282;
            m_rScreenRect.y = 130;

            if (CUICommon.Is960x640)
            {
                m_rScreenRect.width = 816;
                m_rScreenRect.height = 544;
            }

            m_rScreenRect = CUICommon.NearScreen(m_rScreenRect);

            // The texture size depends on the Lite flag and the resolution: Lite uses 480x320 or
            // 640x480, the full build 768x512 or 800x600, each with a 16-bit depth buffer.
            if (CommonData.Lite)
            {
                if (CUICommon.Is960x640)
                {
                    m_pRT = new RenderTexture(480, 320, 16);
                }
                else
                {
                    m_pRT = new RenderTexture(640, 480, 16);
                }
            }
            else
            {
                if (CUICommon.Is960x640)
                {
                    m_pRT = new RenderTexture(768, 512, 16);
                }
                else
                {
                    m_pRT = new RenderTexture(800, 600, 16);
                }
            }
            
            camera.targetTexture = m_pRT;
        }        
        // Enabled in both modes; without render textures the camera draws straight to the screen.
        camera.enabled = true;
	}

    public void SetPlayer( CMainPlayer pc) {
        m_PC = pc;
        // Gives the newly set player an initial turn of 20 degrees.
        m_PC.Rotate(20.0f);
    }

    public void SetSFXMaterial(string name)
    {
        // Looks up a material by name under the shop page SFX folder in Resources; if none is
        // found, it falls back to m_mRTDefault.
        m_mRenderTexture = Resources.Load("ScenePageData/ShopPage/SFXMaterial/" + name, typeof(Material)) as Material;
        if ( !m_mRenderTexture ) {
            m_mRenderTexture = m_mRTDefault;
        }
    }

    void Update()
    {
        // Nothing happens until SetPlayer has supplied a player, and input is ignored while the
        // player's ReadyUse is false.
        if (m_PC == null) {
            return;
        }

        if (m_PC.ReadyUse) {
            if (MGameInput.IsTouch()) {
                _MouseLeftDown();
            } else if (MGameInput.IsTouchEnd()) {
                _MouseLeftUp();
            }
            // Each frame runs either the drag rotation or the return toward the band, decided by
            // the touch state updated just above.
            if (m_bDrag) {
                _DragPlayer();
            } else {
                _RotateToDefault();
            }
        }        
    }

    void OnGUI()
    {
        // The GUI matrix is set on every call, even when nothing is drawn here.
        GUI.matrix = CUICommon.GUIMatrix;
        if (m_bUseRenderTexture) {
            GUI.depth = guiDepth;
            // Draws the texture the camera rendered into, at the rect worked out in Start.
            GUI.DrawTexture(m_rScreenRect, camera.targetTexture);
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture dest)
    {
        if (m_bUseRenderTexture) {
            // Copies the rendered frame into the destination through m_mRenderTexture as one quad
            // covering the unit square from GL.LoadOrtho, with texture coordinates matching its
            // corners. m_mRenderTexture must be set in the inspector or by SetSFXMaterial first.
            RenderTexture.active = dest;
            GL.PushMatrix();
            GL.LoadOrtho();
            m_mRenderTexture.SetTexture("_MainTex", source);
            m_mRenderTexture.SetPass(0);
            //绘制前后翻转
            GL.Begin(GL.QUADS);
            {
                GL.TexCoord2(0.0f, 0.0f); GL.Vertex3(0.0f, 0.0f, 0.1f);
                GL.TexCoord2(1.0f, 0.0f); GL.Vertex3(1.0f, 0.0f, 0.1f);
                GL.TexCoord2(1.0f, 1.0f); GL.Vertex3(1.0f, 1.0f, 0.1f);
                GL.TexCoord2(0.0f, 1.0f); GL.Vertex3(0.0f, 1.0f, 0.1f);
            }
            GL.End();
            GL.PopMatrix();
        }                    
    }

    private void _MouseLeftDown()
    {
        m_MousePos = MGameInput.Position;

        // Only a touch that begins inside the scaled AreaRect starts a drag; a touch elsewhere
        // leaves m_bDrag as it was.
        if( CUICommon.Scale( AreaRect ).Contains( m_MousePos ) == true )
        {
            m_bDrag = true;
        }
    }

    private void _MouseLeftUp()
    {
        m_bDrag = false;
    }

    private void _DragPlayer()
    {
        Vector2 vDrag = MGameInput.DeltaPosition;
        
        // Horizontal movement maps to rotation, and dragging left gives a positive turn. With
        // AreaRect.width 300, a move of -50 pixels gives 50*180/300 = 30 degrees. The result is
        // clamped to plus or minus 360.
        float fRotate = Mathf.Clamp(-vDrag.x * 180.0f / AreaRect.width, -360.0f, 360.0f);

        if( fRotate != 0 )
        {
            m_PC.Rotate( fRotate ); 
            // If the turn leaves the Y angle strictly inside the band, it is pushed to the edge it
            // crossed. With the defaults, turning +30 from 10 reaches 40, and Rotate(20 - 40)
            // brings it back to 20. Turning -30 from 210 reaches 180, and Rotate(205 - 180) brings
            // it to 205.
            if (m_PC.FaceDegree.y > minRotateDegree) {
                if (m_PC.FaceDegree.y < maxRotateDegree) {
                    if (fRotate > 0.0f) {
                        m_PC.Rotate(minRotateDegree - m_PC.FaceDegree.y);
                    } else if (fRotate < 0.0f) {
                        m_PC.Rotate(maxRotateDegree - m_PC.FaceDegree.y);
                    }
                }
            }
            // A zero delta skips this whole block, so m_bDragDir keeps its last value.
            if (fRotate > 0.0f) {                
                m_bDragDir = true;
            } else {
                m_bDragDir = false;
            }            
        }        

        m_MousePos = MGameInput.Position;
    }

    private void _RotateToDefault()
    {
        // An angle inside the band, edges included, is already at rest.
        if (m_PC.FaceDegree.y >= minRotateDegree ) {
            if (m_PC.FaceDegree.y <= maxRotateDegree) {
                return;
            }
        }
        float fRotate = 0.0f;
        // Turns at 100 degrees per second in the direction of the last drag, about 1.7 degrees per
        // frame at 60 frames per second.
        if (m_bDragDir) {
            fRotate = Time.deltaTime * 100.0f;
            m_PC.Rotate(fRotate);
        } else {            
            fRotate = Time.deltaTime * -100.0f;
            m_PC.Rotate(fRotate);
        }
        
        // Same snap as in _DragPlayer: on entering the band, the angle is set to the edge it came
        // through, so the early return above stops the motion on the next frame.
        if (m_PC.FaceDegree.y > minRotateDegree) {
            if (m_PC.FaceDegree.y < maxRotateDegree) {
                if (fRotate > 0.0f) {
                    m_PC.Rotate(minRotateDegree - m_PC.FaceDegree.y);
                } else if (fRotate < 0.0f) {
                    m_PC.Rotate(maxRotateDegree - m_PC.FaceDegree.y);
                }
            }
        }
    }
}
