// Stand-in for Unity 4's Transform: hierarchy and local/world position, rotation and scale by real matrix maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		// ---- hierarchy ----

		// Setting keeps the world position, rotation and (as far as possible) scale.
		public Transform parent
		{
			get { return parentInternal; }
			set
			{
				if (value == parentInternal) return;
				if ((object)value != null && value.destroyed) value = null;
				for (Transform t = value; t != null; t = t.parentInternal)
					if (t == this)
					{
						Debug.LogError("Can't set parent: '" + name + "' would become its own ancestor.");
						return;
					}
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				EngineHost.ChangeActivation(gameObject, () => AttachTo(value));
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		// Links to a new parent without touching the local values.
		internal void AttachTo(Transform p)
		{
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null) p.children.Add(this);
			EngineHost.hierarchyVersion++;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}

		// A child by name, or a descendant by "a/b" path (inactive ones too).
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.children)
					if (!c.destroyed && c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		// Enumerates the children by index, as Unity does.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}

		// ---- matrices ----

		internal Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return parentInternal == null ? m : parentInternal.localToWorldMatrix * m;
			}
		}

		internal Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }

		// ---- position ----

		public Vector3 localPosition { get { return lp; } set { lp = value; } }

		public Vector3 position
		{
			get
			{
				// the same as the parent's localToWorldMatrix applied to lp, one ancestor at a time
				Vector3 v = lp;
				for (Transform t = parentInternal; t != null; t = t.parentInternal)
					v = t.lr * Vector3.Scale(t.ls, v) + t.lp;
				return v;
			}
			set { lp = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		// ---- rotation ----

		public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); } }

		public Quaternion rotation
		{
			get
			{
				Quaternion q = lr;
				for (Transform t = parentInternal; t != null; t = t.parentInternal) q = t.lr * q;
				return q.Normalized();
			}
			set { lr = (parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value).Normalized(); }
		}

		public Vector3 localEulerAngles
		{
			get { return lr.eulerAngles; }
			set { lr = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// Rotates by Euler angles (degrees) in local space.
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = lr * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));
		}

		// Rotates about axis through point (world space) by angle degrees: position and rotation change.
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// Points the forward axis at worldPosition, the up axis towards worldUp.
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 f = worldPosition - position;
			if (f.magnitude < 1E-05f) return;
			rotation = LookRotation(f, worldUp);
		}

		internal static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(up, f);
			if (r.magnitude < 1E-05f) return Quaternion.FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			// rotation matrix with columns r, u, f -> quaternion
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0f)
			{
				float s = (float)Math.Sqrt(tr + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return q.Normalized();
		}

		// ---- scale ----

		public Vector3 localScale { get { return ls; } set { ls = value; } }

		// World scale: the diagonal of the world rotation-scale matrix with the rotation taken out (lossy when skewed).
		public Vector3 lossyScale
		{
			get
			{
				if (parentInternal == null) return ls;
				Matrix4x4 m = Matrix4x4.Rotate(Quaternion.Inverse(rotation)) * localToWorldMatrix;
				return new Vector3(m.m00, m.m11, m.m22);
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
