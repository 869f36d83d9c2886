/*
 * Makes a mesh sway by moving its vertices every frame. OnInit keeps the mesh's original vertices,
 * Update eases a working copy toward offset targets and writes it back to the mesh, and OnKill
 * restores the originals. The mode picks which of the first four vertices move and how. Top,
 * Bottom, Left and Right swing two vertices along a sine of an internal timer. Any other mode
 * drifts all four toward random points renewed every stepTime seconds.
 */
using UnityEngine;
using System.Collections;

public class DoGrassSwiming : Do
{
	public float speed = 1;
	public float radius = 1;
	public float faza = 0;
	public string mode = string.Empty;
	public float stepTime = 0.7f;
	public float swimRadius = 5f;

	private GameObject _target;
	private Mesh _mesh;
	private Vector3[] _originalVertices;
	private Vector3[] _targetVertices;
	private float _endTime;
    private float locTimer;
    private float locTimerC;
    private Vector3[] currentVertices;

	protected override void OnParse(Hashtable hash)
	{
		if (hash.Contains("speed"))
		{
			speed = (float)hash["speed"];
		}
		if (hash.Contains("radius"))
		{
			radius = (float)hash["radius"];
		}
		if (hash.Contains("faza"))
		{
			faza = (float)hash["faza"];
		}
		if (hash.Contains("stepTime"))
		{
			stepTime = (float)hash["stepTime"];
		}
		if (hash.Contains("swimRadius"))
		{
			swimRadius = (float)hash["swimRadius"];
		}
		if (hash.Contains("mode"))
		{
			mode = (string)hash["mode"];
		}
	}

	protected override void OnInit()
	{
		// A second copy of this effect on the same object kills itself and skips the mesh setup.
		if (CheckDouble())
		{
			Kill();
			return;
		}

		_target = gameObject;
		MeshFilter meshfilter = _target.GetComponent<MeshFilter>();
		if (meshfilter == null)
		{
			Destroy(this);
			return;
		}
		// MeshFilter.mesh gives this object its own mesh instance, so the vertex edits do not
		// change the shared mesh asset.
		_mesh = meshfilter.mesh;
		if (_mesh == null)
		{
			Destroy(this);
			return;
		}
		_originalVertices = _mesh.vertices;

		_targetVertices = RandomVertices(_originalVertices);
		_endTime = Time.time + stepTime;
        currentVertices = _mesh.vertices;
	}

    /// <summary>
    /// This is Unity's own Update, not OnUpdate, so it runs every frame the component is enabled.
    /// It indexes vertices 0 to 3, so the mesh needs at least four.
    /// </summary>
    void Update()
    {

        // locTimer gains 0.05 per tick, with at most one tick per frame and only after more than
        // 0.05 s has passed. At high frame rates it gains a little under 1.0 per second; at 10
        // fps, one tick per 0.1 s frame, it gains only 0.5.
        if (Time.time - locTimerC > 0.05f)
        {
            locTimerC = Time.time;
            locTimer += 0.05f;
        }

        float kof;
        // kof is the easing speed given to iTween.Vector3Update; stepTime 0.7 gives about 1.43. A
        // zero stepTime would divide by zero, so 99 is used and the vertices snap almost at once.
        if (stepTime != 0)
        {
            kof = 1f / stepTime;
        }
        else
        {
            kof = 99f;
        }

        switch (mode)
        {
            case "Top":
                // Targets are rebuilt every frame from the current locTimer, so the two vertices
                // chase a moving sine rather than fixed points.
                _targetVertices = RandomVertices(_originalVertices);
                
                currentVertices[3] = iTween.Vector3Update(currentVertices[3], _targetVertices[3], kof);
                currentVertices[2] = iTween.Vector3Update(currentVertices[2], _targetVertices[2], kof);

                break;
            case "Bottom":
                _targetVertices = RandomVertices(_originalVertices);

                currentVertices[0] = iTween.Vector3Update(currentVertices[0], _targetVertices[0], kof);
                currentVertices[1] = iTween.Vector3Update(currentVertices[1], _targetVertices[1], kof);

                break;
            case "Left":
                _targetVertices = RandomVerticesVert(_originalVertices);

                currentVertices[2] = iTween.Vector3Update(currentVertices[2], _targetVertices[2], kof);
                currentVertices[0] = iTween.Vector3Update(currentVertices[0], _targetVertices[0], kof);

                break;
            case "Right":
                _targetVertices = RandomVerticesVert(_originalVertices);

                currentVertices[3] = iTween.Vector3Update(currentVertices[3], _targetVertices[3], kof);
                currentVertices[1] = iTween.Vector3Update(currentVertices[1], _targetVertices[1], kof);

                break;

            default:
                // Here new random targets are picked only after stepTime has passed, and the
                // vertices ease toward them in between.
                if (Time.time >= _endTime)
                {
                    _targetVertices = RandomVerticesWeb(_originalVertices);
                    _endTime = Time.time + stepTime;
                }

                currentVertices[0] = iTween.Vector3Update(currentVertices[0], _targetVertices[0], kof);
                currentVertices[1] = iTween.Vector3Update(currentVertices[1], _targetVertices[1], kof);
                currentVertices[3] = iTween.Vector3Update(currentVertices[3], _targetVertices[3], kof);
                currentVertices[2] = iTween.Vector3Update(currentVertices[2], _targetVertices[2], kof);
                break;
        }

        SetVertices(_mesh, ref currentVertices);
    }

	Vector3[] RandomVertices(Vector3[] original)
	{
		Vector3[] temp = new Vector3[original.Length];
		for (int i = 0; i < original.Length; i++)
		{
			temp[i] = RandomOneVertice(original[i]);
		}
		return temp;
	}
	
	Vector3 RandomOneVertice(Vector3 original)
	{
		Vector3 temp = original;
		// The offset is radius * 8 * sin(locTimer * speed + faza), so radius 1 swings x between -8
		// and +8. Every vertex gets the same offset for a given locTimer.
		temp.x += radius*16 * Mathf.Sin(locTimer * speed + faza) * 0.5f;
		return temp;
	}

	Vector3[] RandomVerticesVert(Vector3[] original)
	{
		Vector3[] temp = new Vector3[original.Length];
		for (int i = 0; i < original.Length; i++)
		{
			temp[i] = RandomOneVerticeVert(original[i]);
		}
		return temp;
	}
	
	Vector3 RandomOneVerticeVert(Vector3 original)
	{
		Vector3 temp = original;
		// The same swing as RandomOneVertice but along y; the Left and Right modes use it.
		temp.y += radius*16 * Mathf.Sin(locTimer * speed + faza) * 0.5f;
		return temp;
	}

	Vector3[] RandomVerticesWeb(Vector3[] original)
	{
		Vector3[] temp = new Vector3[original.Length];
		for (int i = 0; i < original.Length; i++)
		{
			temp[i] = RandomOneVerticeWeb(original[i]);
		}
		return temp;
	}
	
	Vector3 RandomOneVerticeWeb(Vector3 original)
	{
		// Adds a random point within a circle of radius swimRadius in the x/y plane; z is
		// unchanged.
		Vector3 temp = original + (Vector3)(Random.insideUnitCircle * swimRadius);
		return temp;
	}
	
	static void SetVertices(Mesh m, ref Vector3[] vrtcs)
	{
		if (vrtcs == null) return;

		m.vertices = vrtcs;
		// Normals and bounds are rebuilt after every write, so lighting and culling match the
		// moved vertices.
		m.RecalculateNormals();
		m.RecalculateBounds();
	}

	protected override void OnKill()
	{
		// Puts back the vertices captured in OnInit.
		SetVertices(_mesh, ref _originalVertices);
		CallbackAction();
	}
}
