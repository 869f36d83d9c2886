// Stand-in for Unity 4's Camera and Screen (headless: a 1024x768 screen; projections as in Unity).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float FieldOfView = 60f;
		bool _ortho;
		float _orthoSize = 5f, _near = 0.3f, _far = 1000f;
		Matrix4x4? _customProjection;

		// The first enabled camera of an active scene object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.LiveObjects())
				{
					if (!go.activeInScene) continue;
					foreach (Component c in go.components)
						if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
				}
				return null;
			}
		}

		// Unity 4 alias of main.
		public static Camera mainCamera { get { return main; } }

		public bool orthographic { get { return _ortho; } set { _ortho = value; } }

		// Half the view height in world units.
		public float orthographicSize { get { return _orthoSize; } set { _orthoSize = value; } }

		public float nearClipPlane { get { return _near; } set { _near = value; } }
		public float farClipPlane { get { return _far; } set { _far = value; } }

		// Width / height of the screen.
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Computed from the settings unless set.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_customProjection.HasValue) return _customProjection.Value;
				if (_ortho) return Matrix4x4.Ortho(-_orthoSize * aspect, _orthoSize * aspect, -_orthoSize, _orthoSize, _near, _far);
				return Matrix4x4.Perspective(FieldOfView, aspect, _near, _far);
			}
			set { _customProjection = value; }
		}

		// World to camera space (OpenGL convention: the camera looks down -z).
		internal Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Transform t = transform;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
			}
		}

		// A ray from the near plane through the screen point (pixels, origin bottom left).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			float nx = 2f * position.x / Screen.width - 1f, ny = 2f * position.y / Screen.height - 1f;
			Vector3 near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			return new Ray(near, far - near);
		}

		// position.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Ray ray = ScreenPointToRay(position);
			Vector3 fwd = transform.rotation * Vector3.forward;
			float depth0 = Vector3.Dot(ray.origin - transform.position, fwd);
			float along = Vector3.Dot(ray.direction, fwd);
			if (Math.Abs(along) < 1E-06f) return ray.origin;
			return ray.GetPoint((position.z - depth0) / along);
		}

		// Pixels (origin bottom left); z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Matrix4x4 view = worldToCameraMatrix;
			Vector3 cam = view.MultiplyPoint3x4(position);
			Matrix4x4 p = projectionMatrix;
			float cx = p.m00 * cam.x + p.m01 * cam.y + p.m02 * cam.z + p.m03;
			float cy = p.m10 * cam.x + p.m11 * cam.y + p.m12 * cam.z + p.m13;
			float w = p.m30 * cam.x + p.m31 * cam.y + p.m32 * cam.z + p.m33;
			if (w == 0f) w = 1f;
			return new Vector3((cx / w + 1f) * 0.5f * Screen.width, (cy / w + 1f) * 0.5f * Screen.height, -cam.z);
		}
	}

	public static class Screen
	{
		internal const int DefaultWidth = 1024, DefaultHeight = 768;
		static int _width = DefaultWidth, _height = DefaultHeight;
		static bool _fullScreen;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }

		public static bool fullScreen { get { return _fullScreen; } set { _fullScreen = value; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0) return;
			_width = width;
			_height = height;
			_fullScreen = fullscreen;
		}

		// The display's resolution: full screen the screen's, in a window the desktop's (headless: the default screen's).
		public static Resolution currentResolution
		{
			get { return new Resolution { width = _fullScreen ? _width : DefaultWidth, height = _fullScreen ? _height : DefaultHeight, refreshRate = 60 }; }
		}

		internal static void ResetState()
		{
			_width = DefaultWidth;
			_height = DefaultHeight;
			_fullScreen = false;
		}
	}
}
