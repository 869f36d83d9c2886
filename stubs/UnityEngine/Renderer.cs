// Stand-in for UnityEngine.Renderer, MeshRenderer and LineRenderer: materials (instanced on first Renderer.material read, as Unity
// does), enabled flag, world bounds from the mesh (or line points) and the transform.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				var m = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1];
				m[0] = value;
				_materials = m;
			}
		}

		// Reading gives this renderer's own copy of its material (made once), so changing it changes this object only.
		public Material material
		{
			get
			{
				if (_materials.Length == 0 || _materials[0] == null) return null;
				if (_materials[0].instanceOwner != this) _materials = Instanced(_materials);
				return _materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				_materials = Instanced(_materials);
				return (Material[])_materials.Clone();
			}
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		Material[] Instanced(Material[] mats)
		{
			var copy = (Material[])mats.Clone();
			for (int i = 0; i < copy.Length; i++)
			{
				if (copy[i] != null && copy[i].instanceOwner != this)
				{
					copy[i] = new Material(copy[i]);
					copy[i].instanceOwner = this;
				}
			}
			return copy;
		}

		// Shown: enabled on an active scene object (no camera frustum test headless).
		public bool isVisible
		{
			get { return _enabled && gameObject.activeInScene; }
		}

		// World-space box around the mesh of the MeshFilter, through the transform (position, rotation, lossy scale).
		public virtual Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds b = mesh.bounds;
				Vector3 lo = b.min, hi = b.max;
				var corners = new Vector3[8];
				for (int i = 0; i < 8; i++)
					corners[i] = new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z);
				return WorldBox(corners, false);
			}
		}

		internal Bounds WorldBox(Vector3[] points, bool worldSpace)
		{
			if (points.Length == 0) return new Bounds(transform.position, Vector3.zero);
			Transform t = transform;
			Vector3 min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < points.Length; i++)
			{
				Vector3 p = worldSpace ? points[i] : t.position + t.rotation * Vector3.Scale(t.lossyScale, points[i]);
				if (i == 0) { min = p; max = p; continue; }
				if (p.x < min.x) min.x = p.x; if (p.x > max.x) max.x = p.x;
				if (p.y < min.y) min.y = p.y; if (p.y > max.y) max.y = p.y;
				if (p.z < min.z) min.z = p.z; if (p.z > max.z) max.z = p.z;
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// A line through its points (world space), with start/end colours and widths.
	public sealed class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		internal Color startColor = Color.white, endColor = Color.white;
		internal float startWidth = 1f, endWidth = 1f;

		public void SetVertexCount(int count)
		{
			var p = new Vector3[count < 0 ? 0 : count];
			System.Array.Copy(_positions, p, System.Math.Min(p.Length, _positions.Length));
			_positions = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= _positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			var p = (Vector3[])_positions.Clone();
			p[index] = position;
			_positions = p;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public override Bounds bounds
		{
			get { return WorldBox(_positions, true); }
		}
	}
}
