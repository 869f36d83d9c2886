/*
 * Makes a sprite's mesh wobble. Start keeps the original vertices, NextStep picks random targets
 * within swimRadius of them, Update lerps from the last targets to the new ones over stepTime and
 * then starts the next step, and OnDestroy puts the original vertices back.
 */
using UnityEngine;


// "Плавание" спрайта: каждые stepTime секунд вершины меша плавно уходят к новым случайным точкам в пределах swimRadius
// от исходных. При удалении компонента вершины возвращаются на место.
public class VertexSwiming : MonoBehaviour 
{
	public float stepTime				= 0.2f;
	public float swimRadius				= 5.0f;

	private Mesh _mesh;
	private Vector3[] _originalVertices;
	private Vector3[] _fromVertices;
	private Vector3[] _toVertices;
	private Vector3[] _currentVertices;
	private float _stepStart;

	void Start()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		// Without a mesh the component removes itself; _mesh stays null, so Update and OnDestroy
		// do nothing.
		if (meshFilter == null || meshFilter.mesh == null)
		{
			Destroy(this);
			return;
		}
		_mesh = meshFilter.mesh;
		// Mesh.vertices returns a new array on each read, so these three arrays are separate.
		_originalVertices = _mesh.vertices;
		_currentVertices = _mesh.vertices;
		_fromVertices = _mesh.vertices;
		NextStep();
	}

	void Update()
	{
		if (_mesh == null) return;

		float k = 1f;
		// With stepTime <= 0, k is 1, so every frame jumps to new targets.
		if (stepTime > 0f) k = (Time.time - _stepStart) / stepTime;
		if (k > 1f) k = 1f;

		for (int i = 0; i < _currentVertices.Length; i++)
		{
			_currentVertices[i] = _fromVertices[i] + (_toVertices[i] - _fromVertices[i]) * k;
		}
		_mesh.vertices = _currentVertices;
		_mesh.RecalculateBounds();

		if (k >= 1f)
		{
			_fromVertices = (Vector3[])_toVertices.Clone();
			NextStep();
		}
	}

	void OnDestroy()
	{
		if (_mesh == null) return;

		_mesh.vertices = _originalVertices;
		_mesh.RecalculateBounds();
	}

	private void NextStep()
	{
		_toVertices = new Vector3[_originalVertices.Length];
		for (int i = 0; i < _originalVertices.Length; i++)
		{
			// The offset is in X and Y only, and targets are always around the originals, so the
			// sprite never drifts away.
			_toVertices[i] = _originalVertices[i] + (Vector3)(Random.insideUnitCircle * swimRadius);
		}
		_stepStart = Time.time;
	}
}
