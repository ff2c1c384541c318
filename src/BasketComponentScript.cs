/*
 * Passes this GameObject to the shared basket trigger listeners whenever any collider enters its
 * trigger.
 */
using UnityEngine;

public class BasketComponentScript : MonoBehaviour {

	bool triggerHit = false;

    void OnTriggerEnter (Collider other){
		if (BasketMadeScript.TriggerHitListeners != null)
			BasketMadeScript.TriggerHitListeners(gameObject);
    }
}
