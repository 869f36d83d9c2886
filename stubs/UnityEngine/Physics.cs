// Stand-in for Unity 4's Physics raycasts and the Collider, BoxCollider and MeshCollider components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		// Every enabled collider of an active scene object hit by the ray, the nearest last (Unity promises no order; the
		// game's callers take the last hit as the one under the cursor).
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				if (!go.activeInScene) continue;
				foreach (Component c in go.components)
					if (c is Collider col && !col.destroyed && col.enabled && col.Raycast(ray, out RaycastHit hit))
						hits.Add(hit);
			}
			hits.Sort((a, b) => b.hitDistance.CompareTo(a.hitDistance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
		{
			return RaycastAll(new Ray(origin, direction));
		}
	}

	public class Collider : Component
	{
		bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		// World-space axis-aligned bounds.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 mn = local.min, mx = local.max;
				Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z));
					lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
					hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
				}
				Bounds b = new Bounds();
				b.SetMinMax(lo, hi);
				return b;
			}
		}

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

		// Hit in local space, t along the local ray (same t as along the world ray).
		internal virtual bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector2 uv) { t = 0f; uv = Vector2.zero; return false; }

		internal bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
			if (!LocalRaycast(o, d, out float t, out Vector2 uv)) return false;
			hit.hitCollider = this;
			hit.hitDistance = t;
			hit.hitPoint = ray.GetPoint(t);
			hit.uv = uv;
			return true;
		}

		internal static Mesh MeshOf(GameObject go)
		{
			MeshFilter mf = go.GetComponent<MeshFilter>();
			return mf != null ? mf.sharedMesh : null;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _center = Vector3.zero, _size = Vector3.one;
		bool _sized;

		// By default sized to the object's mesh (when it has one at AddComponent, else when it gets one).
		public Vector3 center { get { FitToMesh(); return _center; } set { _center = value; _sized = true; } }
		public Vector3 size { get { FitToMesh(); return _size; } set { _size = value; _sized = true; } }

		internal override void OnAttach() { FitToMesh(); }

		void FitToMesh()
		{
			if (_sized || go == null) return;
			Mesh mesh = MeshOf(go);
			if (mesh == null) return;
			Bounds b = mesh.bounds;
			_center = b.center;
			_size = b.size;
			_sized = true;
		}

		internal override Bounds LocalBounds() { return new Bounds(center, size); }

		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector2 uv)
		{
			uv = Vector2.zero;
			Vector3 mn = center - size * 0.5f, mx = center + size * 0.5f;
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			t = 0f;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mns = { mn.x, mn.y, mn.z }, mxs = { mx.x, mx.y, mx.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-12)
				{
					if (os[i] < mns[i] - 1e-6f || os[i] > mxs[i] + 1e-6f) return false;
					continue;
				}
				double t1 = (mns[i] - os[i]) / ds[i], t2 = (mxs[i] - os[i]) / ds[i];
				if (t1 > t2) { double s = t1; t1 = t2; t2 = s; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax + 1e-9) return false;
			}
			// a ray starting inside the box does not hit it (as in Unity)
			if (tmin < 0) return false;
			t = (float)tmin;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh _mesh;
		bool _meshSet;

		// The object's mesh (MeshFilter.sharedMesh) unless one was set.
		internal Mesh mesh
		{
			get { return _meshSet ? _mesh : (go != null ? MeshOf(go) : null); }
		}

		internal override void OnAttach()
		{
			_mesh = MeshOf(go);
			_meshSet = _mesh != null;
		}

		internal override Bounds LocalBounds()
		{
			Mesh m = mesh;
			return m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.zero);
		}

		// Nearest triangle hit (both faces); uv interpolated from the mesh's uv.
		internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector2 uv)
		{
			t = float.MaxValue;
			uv = Vector2.zero;
			Mesh m = mesh;
			if (m == null) return false;
			Vector3[] v = m.vertices;
			int[] tri = m.triangles;
			Vector2[] uvs = m.uv;
			if (v == null || tri == null) return false;
			bool found = false;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
				Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				float inv = 1f / det;
				Vector3 s = o - a;
				float bu = Vector3.Dot(s, p) * inv;
				if (bu < -1e-6f || bu > 1f + 1e-6f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float bv = Vector3.Dot(d, q) * inv;
				if (bv < -1e-6f || bu + bv > 1f + 1e-6f) continue;
				float tt = Vector3.Dot(e2, q) * inv;
				if (tt < 0f || tt >= t) continue;
				t = tt;
				found = true;
				if (uvs != null && uvs.Length == v.Length)
				{
					Vector2 ua = uvs[tri[i]], ub = uvs[tri[i + 1]], uc = uvs[tri[i + 2]];
					uv = ua * (1f - bu - bv) + ub * bu + uc * bv;
				}
			}
			return found;
		}
	}
}
