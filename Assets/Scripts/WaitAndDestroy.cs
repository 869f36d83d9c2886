using UnityEngine;
using System.Collections;


// Ждёт waitTime секунд (например, пока догорят частицы) и удаляет свой объект.
public class WaitAndDestroy:MonoBehaviour 
{	
	public float waitTime = 1.0f;
	
	void Start () 
	{
		// Started by name, so renaming Do breaks this call.
		StartCoroutine("Do");
	}
	
	private IEnumerator Do()
	{
		yield return new WaitForSeconds(waitTime);
		Destroy(gameObject);
	}
}
