/*
 * Plays one of the child AudioSources on each collision, picking a higher index the more
 * squared-speed thresholds the body has passed.
 */
using UnityEngine;

public class BasketBallBounceScript : MonoBehaviour {

    new Rigidbody rigidbody;
    AudioSource[] bounceAudioSources;

    void Start () {
        rigidbody = GetComponent<Rigidbody>();
        bounceAudioSources = GetComponentsInChildren<AudioSource>();
    }

    void OnCollisionEnter (Collision collision){
        int index = 0;
        float sqrMagnitude = rigidbody.velocity.sqrMagnitude;
        // Each threshold passed adds one, so the index runs from 0 to 6 and at least seven child
        // AudioSources are needed; for example, a squared speed of 12 passes 10 and 5 and gives
        // index 2.
        if (sqrMagnitude >= 55f) { index++; }
        if (sqrMagnitude >= 50f) { index++; }
        if (sqrMagnitude >= 20f) { index++; }
        if (sqrMagnitude >= 15f) { index++; }
        if (sqrMagnitude >= 10f) { index++; }
        if (sqrMagnitude >= 5f) { index++; }
        bounceAudioSources[index].Play();
    }

}
