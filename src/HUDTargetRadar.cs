using UnityEngine;

public class HUDTargetRadar : MonoBehaviour {

	public Texture radarTexture;
	
	private bool bEnable = false;
	private Camera cameraMain;
	
	private Vector2 vCenterPos;
	private Vector2 vCrossPos;
	private Vector2 vP0;		// Upper left 
	private Vector2 vP1;		// bottom left
	private Vector2 vP2;		// bottom right
	private Vector2 vP3;		// Upper right
	
	private Rect rRadarPos;
	private int iRadarMaxX;
	private int iRadarMaxY;
	
	// 明暗
	private float fadeSpeed = 0.0f;
	private Color fadeColor = new Color(1f, 1f, 1f, 1f);
	private bool bFadeIn = true;

	// 大小
	public float fScale = 1.0f;

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}


	/// <summary>
	/// 明暗變換速度
	/// </summary>
	/// <param name="fSpeed"></param>
	public void FadeSpeed(float fSpeed)
	{
		fadeSpeed = fSpeed;
	}
	
	// Use this for initialization
	void Start () {
		
		//取得主相機位置.
		GameObject mainCameraObj = GameObject.FindGameObjectWithTag("MainCamera");

		if(mainCameraObj)
		{
			cameraMain = mainCameraObj.camera;
			// 若看不到
			Rect samplingRect = new Rect(0, 0, Screen.width, Screen.height);
			Vector3 vPosition = cameraMain.WorldToScreenPoint(transform.position);
			
			// The pointer starts enabled only if the target begins off screen or behind the
			// camera. After that, OnBecameVisible and OnBecameInvisible toggle it.
			if(vPosition.z < 0 || !samplingRect.Contains(vPosition))
			{
				bEnable = true;
			}
		}

		if(radarTexture)
		{
			// 寬度
			int iWidthRatio = 1;
			// Only at exactly 2048x1536 is the texture drawn at double size.
			if(Screen.width == 2048 && Screen.height == 1536)
				iWidthRatio = 2;
			
			rRadarPos.width = radarTexture.width * iWidthRatio * fScale;
			rRadarPos.height = radarTexture.height * iWidthRatio * fScale;
			
			// These maxima keep the whole texture on screen when the pointer is clamped.
			iRadarMaxX = Screen.width - (int)rRadarPos.width;
			iRadarMaxY = Screen.height - (int)rRadarPos.height;
		}
		
		vCenterPos.x = Screen.width / 2;
		vCenterPos.y = Screen.height / 2;

		// 左上
		vP0.x = 0;
		vP0.y = 0;
		// 左下
		vP1.x = 0;
		vP1.y = Screen.height;
		// 右下
		vP2.x = Screen.width;
		vP2.y = Screen.height;
		// 右上
		vP3.x = Screen.width;
		vP3.y = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
		
		if(!bEnable) return;
		
		
		if(fadeSpeed != 0.0f)
		{
			if(bFadeIn)
			{
				// The alpha pulses from 0.3 up to just past 1 and back. It reverses once it
				// crosses a bound.
				this.fadeColor.a += Time.deltaTime * fadeSpeed;
				if(this.fadeColor.a > 1.0f)
					bFadeIn = false;
			}
			else
			{
				this.fadeColor.a -= Time.deltaTime * fadeSpeed;
				if(this.fadeColor.a < 0.3f)
				{
					bFadeIn = true;
					this.fadeColor.a = 0.3f;
				}
			}
		}

		// 取得螢幕座標
		Vector3 vPosition = cameraMain.WorldToScreenPoint(transform.position);
		// Behind the camera the projection is mirrored through the centre, so reverse it
		// and push it past the screen edges.
		if(vPosition.z < 0)
		{
			Vector2 vDir = vCenterPos - (Vector2)vPosition;
			vPosition = vCenterPos + vDir.normalized * (Screen.width + Screen.height);
		}
				
		// 左下線
		this.vCrossPos = Intersection(vCenterPos, vPosition, vP0, vP1);
				
		if(this.vCrossPos != Vector2.zero)
		{
			//正常來說 原本的Y應該是height-Y的 我們箭頭是以左上 來表示 所以會與圓心顛倒
			//所以公式為 height-Y
			this.rRadarPos.x = Mathf.Clamp(this.vCrossPos.x, 0, this.iRadarMaxX);
			// WorldToScreenPoint puts y = 0 at the bottom while GUI puts it at the top, so y is
			// flipped.
			this.rRadarPos.y = Mathf.Clamp(Screen.height - this.vCrossPos.y, 0, this.iRadarMaxY);
			
			return;
		}
			
		// 右下線
		this.vCrossPos = Intersection(vCenterPos, vPosition, vP1, vP2);
				
		if(this.vCrossPos != Vector2.zero)
		{
			this.rRadarPos.x = Mathf.Clamp(this.vCrossPos.x, 0, this.iRadarMaxX);
			this.rRadarPos.y = Mathf.Clamp(Screen.height -this.vCrossPos.y, 0, this.iRadarMaxY);
			
			return;
		}
			
		// 右上線
		vCrossPos = Intersection(vCenterPos, vPosition, vP2, vP3);
				
		if(this.vCrossPos != Vector2.zero)
		{
			this.rRadarPos.x = Mathf.Clamp(this.vCrossPos.x, 0, this.iRadarMaxX);
			this.rRadarPos.y = Mathf.Clamp(Screen.height -this.vCrossPos.y, 0, this.iRadarMaxY);
			
			return;
		}
			
		// 左上線
		vCrossPos = Intersection(vCenterPos, vPosition, vP3, vP0);
		if(vCrossPos != Vector2.zero)
		{
			//載入位置.
			this.rRadarPos.x = Mathf.Clamp(this.vCrossPos.x, 0, this.iRadarMaxX);
			this.rRadarPos.y = Mathf.Clamp(Screen.height -this.vCrossPos.y, 0, this.iRadarMaxY);
			
			return;
		}
	}

	void OnGUI() {
		
		if (bEnable) {

			// 可視範圍外
			if(fadeSpeed != 0.0f)
			{
				// 透明度變化
				GUI.color = fadeColor;
			}
			//徑向.
			GUI.DrawTexture(this.rRadarPos, this.radarTexture);
				
			if(fadeSpeed != 0.0f)
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
		}
	}
	
	private void OnBecameVisible()
	{
		// 可視範圍內
		bEnable = false;
	}
	
	private void OnBecameInvisible()
	{
		// 可視範圍外
		if(cameraMain)
		{
			bEnable = true;
		}
	}
	
	
	/// <summary>
	/// 用這個來判斷二向量交錯
	/// </summary>
	/// <param name="v1"></param>
	/// <param name="v2"></param>
	/// <returns></returns>
	private float Cross(Vector2 v1, Vector2 v2)
	{
		return v1.x * v2.y - v1.y * v2.x;
	}

	/// <summary>
	/// This returns the crossing point, or Vector2.zero for parallel or non-crossing segments. A
	/// real crossing exactly at (0,0) is therefore also read as no hit.
	/// </summary>
	private Vector2 Intersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		// 刪除一些非相交二線段
		Vector2 D12 = p2 - p1;
		Vector2 D13 = p3 - p1;
		Vector2 D34 = p4 - p3;
		
		float D = Cross(D12, D34);
		float S1 = Cross(D13, D34);
		float S2 = Cross(D13, D12);
		
		// 讓兩線段方向一致
		if(D < 0)
		{
			// After flipping D to positive, S1/D and S2/D are the positions along each segment,
			// and both must lie in 0..1 for the segments to cross.
			D = -D;
			S1 = -S1;
			S2 = -S2;
		}
		
		// 正解為 P = P1 + P12 * (T / A)
		Vector2 ans = Vector2.zero;
		
		if( D != 0  &&  S1>=0  &&  S1<=D  &&  S2>=0  &&  S2<=D)
		{
			// For example, p1 (512,384), p2 (-100,384) and the edge from (0,0) to (0,768) give
			// S1/D = 512/612 and the point (0,384).
			ans = p1 + D12 * (S1 / D);
		}

		return ans;
	}
}
