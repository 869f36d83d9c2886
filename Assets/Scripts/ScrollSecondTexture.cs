/*
 * Scrolls the material's _SecondTex: Start applies the tiling and start offset, then each visible
 * frame Update lowers offsetX/offsetY by scrollSpeed per second and adds an optional sway that is
 * applied on top, not added into the offsets.
 */
using UnityEngine;


// Прокрутка второй текстуры (_SecondTex) материала фона окна: скорость, тайлинг, начальное смещение и синусоидальное
// покачивание по X/Y (как DoScrollTexture).
public class ScrollSecondTexture : MonoBehaviour 
{
	public float scrollSpeedX			= 0.02f;
	public float scrollSpeedY			= 0.02f;
	public float tileX					= 1;
	public float tileY					= 1;
	public float offsetX				= 0;
	public float offsetY				= 0;
	public float sinX					= 0;
	public float sinY					= 0;

	private float _sinRX;
	private float _sinRY;

	void Start()
	{
		renderer.material.SetTextureScale("_SecondTex", new Vector2(tileX, tileY));
		renderer.material.SetTextureOffset("_SecondTex", new Vector2(offsetX, offsetY));
	}

	void Update()
	{
		// Skips only when the renderer is enabled but off screen; a disabled renderer still
		// scrolls.
		if (renderer.enabled && !renderer.isVisible) return;

		if (sinX != 0)
		{
			// The factor runs from 0.5 to 1.5, so sinX = 1 sways the offset between 0.015 and
			// 0.045 UV.
			_sinRX = sinX * 0.03f * (Mathf.Cos(Time.time) * 0.5f + 1);
		}
		if (sinY != 0)
		{
			_sinRY = sinY * 0.03f * (Mathf.Sin(Time.time) * 0.5f + 1);
		}

		offsetX -= Time.deltaTime * scrollSpeedX;
		offsetY -= Time.deltaTime * scrollSpeedY;
		renderer.material.SetTextureOffset("_SecondTex", new Vector2(offsetX + _sinRX, offsetY + _sinRY));
	}
}
