// Stand-in for UnityEngine.Mesh: vertex data held in memory (arrays copied in and out as Unity does), bounds from the vertices.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		int[] _triangles = new int[0];
		Bounds _bounds;
		internal MeshFilter instanceOwner; // the filter whose MeshFilter.mesh made this copy

		public Mesh()
		{
			name = string.Empty;
		}

		// The copy MeshFilter.mesh makes ("<name> Instance").
		internal Mesh(Mesh source)
		{
			name = source.name + " Instance";
			_vertices = source._vertices;
			_normals = source._normals;
			_uv = source._uv;
			_uv2 = source._uv2;
			_colors = source._colors;
			_triangles = source._triangles;
			_bounds = source._bounds;
		}

		static T[] Copy<T>(T[] a)
		{
			return a == null ? new T[0] : (T[])a.Clone();
		}

		public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
		public int vertexCount { get { return _vertices.Length; } }

		// Assigning triangles recalculates the bounds (as in Unity); assigning vertices does not.
		public int[] triangles
		{
			get { return Copy(_triangles); }
			set
			{
				_triangles = Copy(value);
				RecalculateBounds();
			}
		}

		public Bounds bounds { get { return _bounds; } }

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				if (v.x < min.x) min.x = v.x; if (v.x > max.x) max.x = v.x;
				if (v.y < min.y) min.y = v.y; if (v.y > max.y) max.y = v.y;
				if (v.z < min.z) min.z = v.z; if (v.z > max.z) max.z = v.z;
			}
			_bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Per-vertex normals: the normalized sum of the (area-weighted) normals of the triangles sharing the vertex.
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			for (int t = 0; t + 2 < _triangles.Length; t += 3)
			{
				int i0 = _triangles[t], i1 = _triangles[t + 1], i2 = _triangles[t + 2];
				if (i0 >= n.Length || i1 >= n.Length || i2 >= n.Length) continue;
				Vector3 a = _vertices[i1] - _vertices[i0], b = _vertices[i2] - _vertices[i0];
				var face = new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
				n[i0] = n[i0] + face; n[i1] = n[i1] + face; n[i2] = n[i2] + face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				float len = (float)System.Math.Sqrt(n[i].x * n[i].x + n[i].y * n[i].y + n[i].z * n[i].z);
				n[i] = len > 0f ? n[i] / len : Vector3.zero;
			}
			_normals = n;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh _mesh;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set { _mesh = value; }
		}

		// As in Unity: the first read makes this filter its own copy of the shared mesh; both properties then give that copy.
		public Mesh mesh
		{
			get
			{
				if (_mesh != null && _mesh.instanceOwner != this)
				{
					_mesh = new Mesh(_mesh);
					_mesh.instanceOwner = this;
				}
				return _mesh;
			}
			set { _mesh = value; }
		}
	}
}
