using UnityEngine;
using System.Collections;

/// <summary>
/// Location that spawns a water-stream particle effect and removes particles that come near the
/// cupboard.
/// </summary>
public class Loc001Actions : MGActions
{
	
	
	public ParticleEmitter p; 
	public Particle[] particles;
	
	GameObject foam;

	public GameObject cupboard;
	
	
	private Hashtable _saved;


	// Вывод отладочного текста
	private bool myDebug = true;


	//////////////////////////////////////////////////////////////////////////

	protected override void DoOnEnable()
	{
	}

	protected override void DoOnDisable()
	{
	}


	protected override void DoAwake()
	{
		timeBeforeLocationSolved = 1f; // for test settings

		foam = (GameObject) Instantiate(Resources.Load("Particles/L001WaterStream"));
		foam.transform.parent = gameObject.transform;
		// Position in the parent's local units, which is the same space used for the distance
		// check in LateUpdate.
		foam.transform.localPosition = new Vector3(710f, 268f, 400f);
		p = foam.GetComponentInChildren<ParticleEmitter>();
		particles = p.particles;

		cupboard = windowControl.transform.FindChild("cupboard").gameObject;
	}

	void LateUpdate()
	{
		if(windowControl.iState == ObteRia.WindowState.Show)
		{
			// The particle array is read fresh each frame and written back at the end. Changes
			// take effect only through that assignment.
			particles = p.particles;
			for (int i = 0; i < particles.Length; ++i)
			{
				// Particle positions are offset by the emitter's local position and compared to
				// the cupboard in the XY plane only. Z is ignored.
				Vector2 stream = new Vector2(particles[i].position.x + foam.transform.localPosition.x,
				                             particles[i].position.y + foam.transform.localPosition.y);
				Vector2 cupb = new Vector2(cupboard.transform.localPosition.x,
				                           cupboard.transform.localPosition.y);
				
				if (System.Math.Abs(Vector2.Distance(stream, cupb)) < 40)
				{
					print("есть дист");
					// Zero energy makes the emitter drop the particle on its next update.
					particles[i].energy = 0; // захотелось мне такой результат
				}
			}

			p.particles = particles;
		}
	}



	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		// A null config leaves any earlier _saved table as it was.
		if (miniGameSaved != null)
		{
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{

		SetSavedPos();
		
		
		// всегда присваиваем даже если старый результат хуже
		
		miniGameSaved = _saved;
		
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	// получить текущее положение объекта для схеромности мини-игры
	private void GetSavedPos()
	{


	}
	
	// Вставляем текущие координаты перемещаемого объекта в параметры записи состояния схеромности
	private void SetSavedPos()
	{

	}


	//////////////////////////////////////////////////////////////////////////

	protected override bool DoCheckSolve()
	{
		bool isSolved = false; // Лампочка зажгется только если назание лампы не будет пустой строкой
		// Eсли рекорд побит, закрываем окошко
		
		// логируем результат
		if (isSolved)
		{
			if (ObteRia.Stat.isDebug == true && myDebug == true)
				Debug.Log("Решено!");
		}
		else
		{
			if (ObteRia.Stat.isDebug == true && myDebug == true)
				Debug.Log("НЕ Решено!");
		}
		return isSolved;
	}
}
