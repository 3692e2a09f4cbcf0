/*
 * Toggles the attached light from Start onward, counting frame time down so that each state lasts
 * at least time seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour {

    public float time = 0.05f;

    private float timer;

	void Start () {
        timer = time;
        StartCoroutine("Flicker");
	}	 

    IEnumerator Flicker()
    {
        while (true)
        {
            GetComponent<Light>().enabled = !GetComponent<Light>().enabled;

            do
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            while (timer > 0);

            // The timer is reset rather than carried over, so any overshoot from the last frame is
            // dropped.
            timer = time;             
        }
    }
}
