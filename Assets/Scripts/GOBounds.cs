using UnityEngine;


// Редактор (GameEditor): рамка tex вокруг экранных границ выбранного объекта target (с детьми) - для подсветки ГО в окне.
public class GOBounds : MonoBehaviour 
{
	public GameObject target;
	public Camera cam;
	public Texture tex;

	void OnGUI()
	{
		if (target == null || cam == null || tex == null) return;

		// Inactive children are searched too, but only renderers that are enabled count toward the
		// frame.
		Renderer[] renderers = target.GetComponentsInChildren<Renderer>(true);
		bool found = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (Renderer r in renderers)
		{
			if (!r.enabled) continue;

			Vector3 rMin = cam.WorldToScreenPoint(r.bounds.min);
			Vector3 rMax = cam.WorldToScreenPoint(r.bounds.max);
			if (!found)
			{
				min = rMin;
				max = rMax;
				found = true;
			}
			// Both projected corners go into min and max because projection can swap their order
			// on screen. Screen z is dropped.
			min = new Vector3(Mathf.Min(min.x, Mathf.Min(rMin.x, rMax.x)), Mathf.Min(min.y, Mathf.Min(rMin.y, rMax.y)), 0);
			max = new Vector3(System.Math.Max(max.x, System.Math.Max(rMin.x, rMax.x)), System.Math.Max(max.y, System.Math.Max(rMin.y, rMax.y)), 0);
		}
		if (!found) return;

		// экранные координаты снизу вверх, GUI - сверху вниз
		Rect frame = new Rect(min.x, Screen.height - max.y, max.x - min.x, max.y - min.y);
		GUI.DrawTexture(frame, tex);
	}
}
