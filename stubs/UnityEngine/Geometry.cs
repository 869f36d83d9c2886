// Stand-in for Unity 4's Rect, Bounds, Ray and RaycastHit structs.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		float _x, _y, _width, _height;

		public Rect(float left, float top, float width, float height) { _x = left; _y = top; _width = width; _height = height; }

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }
		public float xMin { get { return _x; } }
		public float yMin { get { return _y; } }
		public float xMax { get { return _x + _width; } }
		public float yMax { get { return _y + _height; } }

		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height); }
	}

	public struct Bounds
	{
		Vector3 _center, _extents;

		public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 min { get { return _center - _extents; } }
		public Vector3 max { get { return _center + _extents; } }

		/// <summary>
		/// Internal here, so game code cannot call it; Unity's Bounds.SetMinMax is public.
		/// </summary>
		internal void SetMinMax(Vector3 min, Vector3 max)
		{
			_extents = (max - min) * 0.5f;
			_center = min + _extents;
		}

		public override string ToString() { return "Center: " + _center + ", Extents: " + _extents; }
	}

	public struct Ray
	{
		Vector3 _origin, _direction;

		public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }

		internal Vector3 GetPoint(float distance) { return _origin + _direction * distance; }

		public override string ToString() { return "Origin: " + _origin + ", Dir: " + _direction; }
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal Vector3 hitPoint;
		internal float hitDistance;
		internal Vector2 uv;

		/// <summary>
		/// Always the collider's own transform here; Unity gives the transform of the collider's
		/// attached Rigidbody when there is one.
		/// </summary>
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }

		// The UV of the hit on a MeshCollider's mesh; zero for other colliders (as in Unity).
		public Vector2 textureCoord { get { return uv; } }
	}
}
