/*
 * Replays the object's animation at random intervals, with a crow sound. While the animation
 * plays, the object has scale 1; otherwise it is scaled to 0 and so hidden. After each play ends,
 * Update waits a random whole number of seconds from 10 to 29, then replays the animation and one
 * of two sounds.
 */
using UnityEngine;

public class crow1 : MonoBehaviour {
    float beh = 0;
    float time1 = 0;
    float timeBeh = 0;
    bool animStop = false;

    Transform goTr;

    void Update()
    {
        if (animation.isPlaying)
        {
            goTr.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            goTr.localScale = new Vector3(0, 0, 0);
        }

	    if (!animation.isPlaying && !animStop) //если закончился
	    {
	         animStop = true;
	         // The integer Random.Range(10, 30) excludes 30, so the wait is 10 to 29 s.
	         timeBeh = Random.Range(10, 30);
	        time1 = Time.time;
	    }

        if (Time.time - time1 > timeBeh && animStop) //если пришло время анимировать
        {
            animStop = false;
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            gameObject.animation.Play();
            
            // Gives 0 or 1, choosing between the two sounds.
            int rnd = Random.Range(0, 2);

            switch (rnd)
            {
                case 0: SoundMgr.PlaySound(null, "Crow1", false, false, 999.0f, false); break;
                default: SoundMgr.PlaySound(null, "Crow2", false, false, 999.0f, false); break;
            }
        }
	}

	void Start () 
    {
        animStop = false;
        gameObject.animation["idle"].speed = 0.5f;
        // WrapMode.Once lets isPlaying turn false when the animation ends.
        gameObject.animation.wrapMode = WrapMode.Once;
        goTr = gameObject.transform;
        // The object stays hidden until its first play.
        goTr.localScale = new Vector3(0, 0, 0);
	}
}
