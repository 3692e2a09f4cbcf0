/*
 * Polls every half second after being enabled until the particle system and its child systems have
 * all finished, then stops polling and removes the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {

    public bool OnlyDeactivate;

	void OnEnable() {
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive ()
	{
		while (true) {
			yield return new WaitForSeconds (0.5f);
            if (!GetComponent<ParticleSystem> ().IsAlive (true)) {
                // Deactivating instead of destroying lets the object be enabled again, and
                // OnEnable then restarts the check.
                if (OnlyDeactivate) {
                    gameObject.SetActive (false);                    
                } else {
                    Destroy (this.gameObject);
                }
                break;
            } 
		}
	}

}
