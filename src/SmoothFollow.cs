/*
 * Drives the camera in LateUpdate. Each frame it eases the orthographic size and places the camera
 * curDistance behind and height above the CameraTarget point, using damped lerps. It then looks at
 * that point, clamps X and Z to the stage bounds and adds any active shake offset. Start derives
 * the bounds from four wall cubes under Scene_Default; without them or a Camera component,
 * clamping stays off and camera stays null, so ortho easing and OrthoGraphicZoom do nothing. Zoom
 * and OrthoGraphicZoom only set values that later frames ease toward.
 */
using UnityEngine;
using System;

[AddComponentMenu("Camera-Control/Smooth Follow")]
class SmoothFollow : MonoBehaviour
{
    /// <summary>
    /// This is the followed transform. LateUpdate does nothing while it is null, and it may replace
    /// it with its APControl child.
    /// </summary>
    public Transform target;
    CameraTarget m_cameraTarget;

	/// <summary>
	/// The follow distance actually used; each frame eases it toward distance.
	/// </summary>
	float curDistance = 10.0f;

	public float distance = 10.0f;
    public float height = 5.0f;
    
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
	
	/// <summary>
	/// The orthographic size changes by this many world units per second.
	/// </summary>
	float cameraOrthoSizeAniSpeed = 0.3f;
	public float tagCameraOrthoSize = 0.8f;
	
	/// <summary>
	/// These multiply the half-extents of the clamp area, one per side. The Diff fields set how
	/// much each side grows per unit of ortho size above 0.8 in OrthoGraphicZoom.
	/// </summary>
	public float viewScaleTop = 1;
	public float viewScaleButtom = 1;
	public float viewScaleLeft = 1;
	public float viewScaleRight = 1;
	public float viewScaleTopDiff = 0.4f;
	public float viewScaleButtomDiff = 0.25f;
	public float viewScaleLeftDiff = 0.2f;
	public float viewScaleRightDiff = 0.2f;
	/// <summary>
	/// The clamp eases toward these side scales, which change only in Awake and OrthoGraphicZoom.
	/// </summary>
	float targetScaleTop = 1;
	float targetScaleButtom = 1;
	float targetScaleLeft = 1;
	float targetScaleRight = 1;
	float curScaleTop = 1;
	float curScaleButtom = 1;
	float curScaleLeft = 1;
	float curScaleRight = 1;
	
	bool isUseLimitPos = false;
	float limitLowPosX;
	float limitHighPosX;
	float limitLowPosZ;
	float limitHighPosZ;
	/// <summary>
	/// Assigned only inside SetUpLimitPos, after all the wall lookups succeed.
	/// </summary>
	Camera camera;
	float orgCameraOrthoSize;

    private enum ECameraShakeMode
    {
        SHAKE_X,
        SHAKE_Y,
        SHAKE_Z,
        SHAKE_XY,
        SHAKE_XZ,
        SHAKE_YZ,
        SHAKE_XYZ,
    }

    private float m_fShakeTime;
    private float m_fShakeTimeCountDown;
    private float m_fAmplitude;
    private float m_fAmpRatio;
    private int m_iShakeCountIdx;
    /// <summary>
    /// Thirty rows of x, y and z offset factors. The shake cycles through them with
    /// m_iShakeCountIdx and multiplies each by the current amplitude.
    /// </summary>
    private float[,] m_fShakeDisturbance = new float[,] {
        {1f,0f,0.5f},
        {-0.35f,0.105f,0.7f},
        {0.378f,0.908f,-0.7f},
        {0.951f,-0.309f,0.4f},
        {0.114f,-0.4f,0.3f},
        {-0.76f,0.5f,0f},
        {0.49f,-0.588f,-0.3f},
        {-0.73f,-0.89f,-0.4f},
        {0.669f,0.743f,0f},
        {0.08f,-0.809f,0.1f},
        {0.5f,0.866f,-0.9f},
        {-0.47f,-0.114f,0.4f},
        {0.309f,0.51f,0.7f},
        {-0.208f,0.28f,-0.3f},
        {-0.75f,0.095f,0.8f},
        {0f,0.4f,-0.2f},
        {-0.104f,-0.55f,-0.7f},
        {0.308f,0.278f,0.2f},
        {-0.309f,0.41f,-0.7f},
        {0.407f,0.214f,-0.3f},
        {0.5f,-0.466f,0f},
        {0.88f,-0.59f,0.6f},
        {0.369f,0.243f,-0.3f},
        {-0.743f,0.269f,0.57f},
        {-0.29f,-0.18f,0.32f},
        {0.86f,-0.5f,-0.42f},
        {0.24f,0.207f,0.7f},
        {-0.81f,-0.79f,-0.32f},
        {-0.21f,0.208f,-0.89f},
        {-0.9f,-0.55f,0.4f}
    };
    private bool m_bEnableShake = false;
    private Vector3 m_vOriginalPos;
    /// <summary>
    /// Holds an ECameraShakeMode value as an int; a value outside the enum adds no offset.
    /// </summary>
    private int m_eCameraShakeMode;
    private float m_fAmpRatioFadeIn;
    private float m_fAmpRatioFadeOut;
    private float m_fTempAmplitude;
    private float m_fTimePerShake;
    private float m_fShakeTimeCount;
    private float m_fShakeTimeFadeInCountDown;
    private float m_fShakeTimeFadeOutCountDown;

    void Awake()
    {
        m_cameraTarget = new CameraTarget(this);
        curDistance = distance;

        // Only at exactly 1136 pixels wide do both side scales shrink: by 0.1, or by 0.05 in the
        // two named levels. This narrows horizontal clamping.
        if (Screen.width == 1136)
        {
            if (Application.loadedLevelName == "Fighting_05" || Application.loadedLevelName == "Fighting_06")
            {
                viewScaleLeft -= 0.05f;
                viewScaleRight -= 0.05f;
            }
            else
            {
                viewScaleLeft -= 0.1f;
                viewScaleRight -= 0.1f;
            }
        }

        targetScaleTop = viewScaleTop;
        targetScaleButtom = viewScaleButtom;
        targetScaleLeft = viewScaleLeft;
        targetScaleRight = viewScaleRight;
    }

    public void DoShake()
    {
        // Defaults are mode 2 (SHAKE_Z), no fade-in and a 0.3 s hold. The fade-out of zero becomes
        // 0.03 s in Shake, the amplitude is 0.01, and the shake moves to a new table row every
        // 0.01 s.
        DoShake(2, 0, 0.3f, 0, 0.01f, 0.01f);
    }

    public void DoShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
    {
        Shake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
    }
    
	void ProcessOrthoSize()
	{
		if(camera == null)
			return;
		// Easing stops once the size reaches the target. The final step below assigns the target
		// exactly, so this equality is met.
		if(tagCameraOrthoSize == camera.orthographicSize)
			return;
		
		// At 0.3 per second and 0.02 s frames, the size moves 0.006 per frame. Going from 0.8 to
		// 1.0 takes about 34 frames, and the last one snaps to the target.
		float speed = cameraOrthoSizeAniSpeed * Time.deltaTime;
		if(speed > Mathf.Abs(tagCameraOrthoSize - camera.orthographicSize))
		{
			camera.orthographicSize = tagCameraOrthoSize;
		}
		else if(tagCameraOrthoSize > camera.orthographicSize)
		{
			camera.orthographicSize += speed;
		}
		else
		{
			camera.orthographicSize -= speed;
		}
	}
    void LateUpdate()
    {
		if( ! target)
			return;
		
		ProcessOrthoSize();

        Vector3 dstPos = target.position;

        // Once found, APControl becomes the target, so later frames search beneath it.
        Transform kTrans_APControl = CGameObjectUtil.FindTransformWithName(target.transform, "APControl");
        if (kTrans_APControl)
        {
            dstPos = kTrans_APControl.position;
            target = kTrans_APControl;
        }
		
		// The camera follows the CameraTarget point rather than target itself, which lets cutscene
		// focus moves steer it.
		m_cameraTarget.Update();
		dstPos = m_cameraTarget.position;
		
		float wantedHeight = dstPos.y + height;
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // The lerp factor is heightDamping * deltaTime. With 2 and 0.02 s, the height closes 4% of
        // the remaining gap per frame.
        currentHeight	= Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

		transform.position = dstPos;

		curDistance	= Mathf.Lerp(curDistance, distance, heightDamping * Time.deltaTime);
        // The camera steps back from the point along the forward of its current yaw by
        // curDistance. The line below then replaces y with the damped height.
        transform.position -= currentRotation * Vector3.forward * curDistance;

        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
        
        transform.LookAt(dstPos);
		
		if(isUseLimitPos)
		{
			float lengthX = limitHighPosX - limitLowPosX;
			float lengthZ = limitHighPosZ - limitLowPosZ;
			float centerPosX = limitLowPosX + lengthX / 2;
			float centerPosZ = limitLowPosZ + lengthZ / 2;
			// The clamp area scales with zoom. With an original size of 0.8, size 1.2 gives 1 -
			// 0.4/1.6 = 0.75 and size 0.4 gives 1.25. Beyond three times the original size the
			// ratio would go negative, hence the floor at 0.
			float ratio = 1 + ((orgCameraOrthoSize - camera.orthographicSize) / (2 * orgCameraOrthoSize));
			if(ratio < 0)
				ratio = 0;
			
			curScaleTop = Mathf.Lerp(curScaleTop, targetScaleTop, heightDamping * Time.deltaTime);
			curScaleButtom = Mathf.Lerp(curScaleButtom, targetScaleButtom, heightDamping * Time.deltaTime);
			curScaleLeft = Mathf.Lerp(curScaleLeft, targetScaleLeft, heightDamping * Time.deltaTime);
			curScaleRight = Mathf.Lerp(curScaleRight, targetScaleRight, heightDamping * Time.deltaTime);
			
			// Low X pairs with the right scale and high X with the left. This matches
			// SetUpLimitPos, which derives the low bound from the right wall.
			float limitLowPosXTemp = centerPosX - (lengthX/2 * ratio*curScaleRight);
			float limitHighPosXTemp = centerPosX + (lengthX/2 * ratio*curScaleLeft);
			float limitLowPosZTemp = centerPosZ - (lengthZ/2 * ratio*curScaleTop);
			float limitHighPosZTemp = centerPosZ + (lengthZ/2 * ratio*curScaleButtom);
			
			if(transform.position.x < limitLowPosXTemp)
				transform.position = new Vector3(limitLowPosXTemp, transform.position.y, transform.position.z);
			else if(transform.position.x > limitHighPosXTemp)
				transform.position = new Vector3(limitHighPosXTemp, transform.position.y, transform.position.z);
		
			if(transform.position.z < limitLowPosZTemp)
				transform.position = new Vector3(transform.position.x, transform.position.y, limitLowPosZTemp);
			else if(transform.position.z > limitHighPosZTemp)
				transform.position = new Vector3(transform.position.x, transform.position.y, limitHighPosZTemp);
		}

        // Shake runs last, so its offset lands on top of the clamped position.
        if (m_bEnableShake)
        {
            _Shaking();
        }
    }

    private void _Shaking()
    {
        float deltaTime = Time.deltaTime;

        if (m_bEnableShake)
        {
            // The base position is re-read each frame from that frame's follow result, and the
            // offset is applied to it.
            m_vOriginalPos = transform.position;

            // With an interval at or above -1, the row advances once the accumulated time reaches
            // the interval, at most once per frame; a 0.01 s interval at 0.016 s frames advances
            // every frame. Below -1, the row advances every frame outright.
            if (m_fTimePerShake >= -1f)
            {
                m_fShakeTimeCount += deltaTime;
                if (m_fShakeTimeCount >= m_fTimePerShake)
                {
                    m_iShakeCountIdx++;
                    m_fShakeTimeCount = 0;
                }
            }
            else
            {
                m_iShakeCountIdx++;
            }

            // The index wraps so it stays within the 30 table rows.
            if (m_iShakeCountIdx >= 30)
            {
                m_iShakeCountIdx -= 30;
            }

            // The phases run in order. Fade-in raises the amplitude by m_fAmpRatioFadeIn per
            // second, then the hold counts down, then fade-out lowers the amplitude.
            if (m_fShakeTimeFadeInCountDown > 0)
            {
                m_fShakeTimeFadeInCountDown -= deltaTime;
                m_fAmplitude += m_fAmpRatioFadeIn * deltaTime;
            }
            else if (m_fShakeTimeFadeInCountDown <= 0 && m_fShakeTimeCountDown > 0)
            {
                m_fShakeTimeCountDown -= deltaTime;
            }
            else if (m_fShakeTimeCountDown <= 0)
            {
                m_fShakeTimeFadeOutCountDown -= deltaTime;
                m_fAmplitude -= m_fAmpRatioFadeOut * deltaTime;
            }

            Vector3 vPos = new Vector3();

            switch (m_eCameraShakeMode)
            {
                case (int)ECameraShakeMode.SHAKE_X:
                    vPos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_Y:
                    vPos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_Z:
                    vPos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XY:
                    vPos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    vPos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XZ:
                    vPos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    vPos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_YZ:
                    vPos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    vPos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XYZ:
                    vPos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    vPos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    vPos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
            }

            // The offset stays applied while any phase time is left. After fade-out, the shake
            // ends with amplitude 0 and the camera at the base position.
            if (m_fShakeTimeFadeInCountDown > 0)
            {
                vPos += m_vOriginalPos;
            }
            else if (m_fShakeTimeCountDown > 0)
            {
                vPos += m_vOriginalPos;
            }
            else if (m_fShakeTimeFadeOutCountDown > 0)
            {
                vPos += m_vOriginalPos;
            }
            else
            {
                m_fAmplitude = 0;
                m_bEnableShake = false;
                vPos = m_vOriginalPos;
            }

            transform.position = vPos;
        }
    }

    private void Shake(int eCameraShakeMode, float fTimeInSecFadeIn, float fTimeInSec, float fTimeInSecFadeOut, float fAmplitude, float fTimePerShake)
    {
        // A shake request made while another shake is running is ignored.
        if (m_bEnableShake == false)
        {
            m_bEnableShake = true;
            m_vOriginalPos = transform.position;
            m_eCameraShakeMode = eCameraShakeMode;
            m_fTempAmplitude = fAmplitude;
            m_fTimePerShake = fTimePerShake;
            // With no fade-in, full amplitude starts at once. Otherwise the amplitude grows from
            // its current value, which the end of the previous shake resets to 0.
            if (fTimeInSecFadeIn <= 0)
                m_fAmplitude = m_fTempAmplitude;
            m_fAmpRatioFadeIn = fTimeInSecFadeIn <= 0 ? 0 : m_fTempAmplitude / fTimeInSecFadeIn;
            m_fAmpRatioFadeOut = fTimeInSecFadeOut <= 0 ? 0 : m_fTempAmplitude / fTimeInSecFadeOut;
            m_fShakeTimeFadeInCountDown = fTimeInSecFadeIn;
            m_fShakeTimeCountDown = fTimeInSec;
            // A zero fade-out still gets 0.03 s of countdown. Its ratio is 0, though, so the
            // amplitude holds until the shake ends.
            if (fTimeInSecFadeOut != 0)
            {
                m_fShakeTimeFadeOutCountDown = fTimeInSecFadeOut;
            }
            else
            {
                m_fShakeTimeFadeOutCountDown = 0.03f;
            }
        }
    }
	
	/// <summary>
	/// Reports zooming only while clamping is active and the ortho size has not yet reached its
	/// target.
	/// </summary>
	public bool IsZooming(){
		if(!isUseLimitPos)
			return false;
		
		if(tagCameraOrthoSize == camera.orthographicSize)
			return false;
		return true;
	}
	
    public void Zoom(float fLength){
		
		distance = fLength;
		height = fLength;
		
		
		// The side scales change linearly per 1.5 units of length away from 6: Zoom(7.5) gives top
		// 0.45, bottom 1.35 and left/right 0.92. They reach the clamp only through a later
		// OrthoGraphicZoom.
		viewScaleTop = 1 - (fLength-6)*0.55f/1.5f;
		viewScaleButtom = 1 + (fLength-6)*0.35f/1.5f;
		viewScaleLeft = 1 - (fLength-6)*0.08f/1.5f;
		viewScaleRight = 1 - (fLength-6)*0.08f/1.5f;
	}
	public void OrthoGraphicZoom(float fLength){
		if (camera == null || !camera.isOrthoGraphic) {
			return;
		}
		
		tagCameraOrthoSize = fLength;
		
		// Each target grows by its Diff per unit of size above 0.8. For example, size 1.3 adds 0.5
		// * 0.4 = 0.2 to the top.
		targetScaleTop = viewScaleTop +((tagCameraOrthoSize - 0.8f)*viewScaleTopDiff);
		targetScaleButtom = viewScaleButtom +((tagCameraOrthoSize - 0.8f)*viewScaleButtomDiff);
		targetScaleLeft = viewScaleLeft +((tagCameraOrthoSize - 0.8f)*viewScaleLeftDiff);
		targetScaleRight = viewScaleRight +((tagCameraOrthoSize - 0.8f)*viewScaleRightDiff);
	}
	
    void Start(){
		SetUpLimitPos();
	}
	
	
	void SetUpLimitPos(){
		// A missing stage object, collider root, wall or Camera returns early and leaves clamping
		// off.
		GameObject objStage = GameObject.Find("Scene_Default");
		if(objStage == null)
			return;
		Transform objCollider = objStage.transform.Find("Collider");
		if(objCollider == null)
			return;
	
		Transform objLeft = objCollider.Find("Cube Left");
		if(objLeft == null)
			return;
		Transform objTop = objCollider.Find("Cube Top");
		if(objTop == null)
			return;
		Transform objRight = objCollider.Find("Cube Right");
		if(objRight == null)
			return;
		Transform objBottom = objCollider.Find("Cube Bottom");
		if(objBottom == null)
			return;
	
		camera = GetComponent<Camera>();
		if(camera == null)
			return;
		camera.nearClipPlane = 1;
		orgCameraOrthoSize = camera.orthographicSize;
		float screenWidth = Screen.width;
		
		Vector2 tagSceenPos = Vector2.zero;
		Vector3 tagTop = Vector3.zero;
		Vector3 tagCenter = Vector3.zero;
		Vector3 tagBottom = Vector3.zero;
		
		// These are the world points for the screen's left edge, centre and right edge, at screen
		// y 0 and depth 0. Their X distance is half the view width in world units.
		tagTop = camera.ScreenToWorldPoint(tagSceenPos);
		tagSceenPos.x = screenWidth / 2;
		tagCenter = camera.ScreenToWorldPoint(tagSceenPos);
		tagSceenPos.x = screenWidth;
		tagBottom = camera.ScreenToWorldPoint(tagSceenPos);
		
		// Each X bound is offset from its wall by half the wall's width plus the half-view
		// distance measured above.
		limitLowPosX = objRight.position.x + ((objRight.localScale.x / 2) + (tagCenter.x-tagBottom.x));
		limitHighPosX = objLeft.position.x - ((objLeft.localScale.x / 2) + (tagTop.x-tagCenter.x));

        // 避开天花板和地板
		limitLowPosZ = objTop.position.z + (objTop.localScale.z / 2 + 0.5f) + curDistance;
		// The Z bounds use margins of 0.5 and 1 past the walls' half depths. They are shifted by
		// curDistance, the follow distance set in Awake.
		limitHighPosZ = objBottom.position.z - (objBottom.localScale.z / 2 + 1) + curDistance;
		
		isUseLimitPos = true;
		
		camera.nearClipPlane = 1;
		camera.farClipPlane = 100;
	}

    #region Cutscenes

    public void FocusOn(Transform destTransform)
    {
        FocusOn(destTransform, null);
    }
    /// <summary>
    /// Forwards to the owned CameraTarget, which pauses game control until the return trip ends.
    /// </summary>
    public void FocusOn(Transform destTransform, Action fnCallback)
    {
        m_cameraTarget.FocusOn(destTransform, fnCallback);
    }
    #endregion
}
