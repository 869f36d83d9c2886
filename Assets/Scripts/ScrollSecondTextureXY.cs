using UnityEngine;


// Прокрутка второй текстуры (_SecondTex) материала со скоростью scrollSpeed (UV в секунду) - призраки FX-префабов.
public class ScrollSecondTextureXY : MonoBehaviour 
{
	public Vector2 scrollSpeed			= Vector2.zero;

	private Vector2 _offset;

	void Start()
	{
		// Starts from the material's own offset, so editor values are kept.
		_offset = renderer.material.GetTextureOffset("_SecondTex");
	}

	void Update()
	{
		_offset += scrollSpeed * Time.deltaTime;
		renderer.material.SetTextureOffset("_SecondTex", _offset);
	}
}
