// Part of the stand-in for the Unity engine: Camera. Nothing is rendered; the screen/world conversions are the
// plain perspective or orthographic maths from the camera's transform, its viewport rect and the screen size.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private const float kFieldOfView = 60f;		// Unity's default; the game never changes it

		public Camera()
		{
		}

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera pFirst = null;
				foreach (Object obj in FindObjectsOfType(typeof(Camera)))
				{
					Camera cam = (Camera)obj;
					if (!cam.enabled)
						continue;
					if (cam.tag == "MainCamera")
						return cam;
					if (pFirst == null)
						pFirst = cam;
				}
				return pFirst;
			}
		}

		// Only set while a camera renders; nothing renders here.
		public static Camera current
		{
			get { return null; }
		}

		public bool orthographic { get; set; }

		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		public float orthographicSize { get; set; } = 5f;

		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		public float far
		{
			get { return farClipPlane; }
			set { farClipPlane = value; }
		}

		// As in Unity, a copy: changing its elements does not change the camera.
		public float[] layerCullDistances
		{
			get { return new float[32]; }
		}

		public RenderTexture targetTexture { get; set; }

		// Normalized viewport rect (0..1 of the screen).
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect
		{
			get
			{
				float fW = targetTexture != null ? targetTexture.width : Screen.width;
				float fH = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * fW, r.y * fH, r.width * fW, r.height * fH);
			}
		}

		private float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		// Half the view's height and width at the given distance in front of the camera.
		private Vector2 HalfExtentsAt(float fDistance)
		{
			float fHalfHeight = orthographic ? orthographicSize : fDistance * (float)Math.Tan(kFieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(fHalfHeight * aspect, fHalfHeight);
		}

		// Viewport (0..1, z = distance in front of the camera) to world.
		private Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 vHalf = HalfExtentsAt(position.z);
			Vector3 vLocal = new Vector3((position.x * 2f - 1f) * vHalf.x, (position.y * 2f - 1f) * vHalf.y, position.z);
			return transform.position + transform.rotation * vLocal;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 vLocal = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 vHalf = HalfExtentsAt(vLocal.z);
			if (vHalf.x == 0f || vHalf.y == 0f)
				return new Vector3(0.5f, 0.5f, vLocal.z);
			return new Vector3((vLocal.x / vHalf.x + 1f) * 0.5f, (vLocal.y / vHalf.y + 1f) * 0.5f, vLocal.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		private Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		// Screen pixels (origin bottom left, z = distance in front of the camera) to world.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		// A ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 vViewport = ScreenToViewportPoint(position);
			vViewport.z = nearClipPlane;
			Vector3 vOrigin = ViewportToWorldPoint(vViewport);
			if (orthographic)
				return new Ray(vOrigin, transform.rotation * Vector3.forward);
			return new Ray(vOrigin, vOrigin - transform.position);
		}
	}
}
