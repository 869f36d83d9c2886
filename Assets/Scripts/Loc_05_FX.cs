using UnityEngine;
using ObteRia;

/// <summary>
/// Start and Update are empty, so the component adds no behaviour of its own.
/// </summary>
public class Loc_05_FX : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
