using UnityEngine;


public class FramesJumping : MonoBehaviour 
{
	private GameObject _target;
	public float stepTime				= 0.05f;
	public float jumpTime				= 0.05f;
	public float ordinaryJump			= 1.0f; //Смещение спрайта при обычном прыжке
	public float bigJump				= 5.0f; //Смещение при большом прыжке
	public int ordinaryJumpNumber		= 20;   //50% - рандом между обычными прыжками
	
	private float _tmJump;
	private float _tmBack;
	
	private Vector3 _oldPos;

	private int _ordinaryJumpCount;

	

	
	/// <summary>
	/// Returns to the rest position so a disable mid-jump does not leave the sprite raised.
	/// </summary>
	void OnDisable()
	{
		_target.transform.localPosition = _oldPos;
	}
	
	void Start()
	{
		_target = gameObject;
		_oldPos = _target.transform.localPosition; //Изначальная позиция спрайта нам нужна для того чтобы вставать в нее после Джампа
		// Random.Range on ints excludes the maximum, so 20 gives 10 to 19 ordinary jumps before a
		// big one.
		_ordinaryJumpCount = UnityEngine.Random.Range((int)(ordinaryJumpNumber*0.5f), ordinaryJumpNumber);
		_tmJump = Time.time + stepTime; //О-о время прыжка
		_tmBack = _tmJump + jumpTime; //О-о момент когда нужно встать на место
	}
	
	void Update()
	{
		// Each cycle is stepTime at rest, then jumpTime raised; the 0.05 defaults give 10 jumps
		// per second.
		if (Time.time >= _tmBack) /* момент когда нужно встать на место */
		{              /* Скидываем вычисленную позицию на исходную точку */
			_target.transform.localPosition = _oldPos;
			_tmJump = Time.time + stepTime; /* готовимся к следующему скоку */
			_tmBack = _tmJump + jumpTime; /* готовимся к следующей посадке */
		}else if (Time.time >= _tmJump) /* момет когда спрайт должен оторваться */
		{			                      /* Сдвигаем Y координату */
			float jumpy;
			if (_ordinaryJumpCount == 0)
			{
				//Большой скок
				jumpy = UnityEngine.Random.Range(bigJump*0.5f, bigJump);
				// After a big jump, which rises between half and full bigJump, the count of
				// ordinary jumps is drawn again.
				_ordinaryJumpCount = UnityEngine.Random.Range((int)(ordinaryJumpNumber*0.5f), ordinaryJumpNumber);
			}
			else
			{
				//Обычный скок
				jumpy = UnityEngine.Random.Range(ordinaryJump*0.5f, ordinaryJump);
				_ordinaryJumpCount--;
			}
			// The offset is always taken from the rest position, so jumps never add up.
			_target.transform.localPosition = _oldPos + new Vector3(0, jumpy, 0);
		}
		
	}
	
}
