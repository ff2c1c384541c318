/*
 * Records the object's world position, rotation and local scale at Awake and restores them on
 * Reset, also stopping an attached Rigidbody and turning its gravity off.
 */
using UnityEngine;

public class DynamicGameObjectReset : MonoBehaviour {

	Vector3 originalPosition;
	Quaternion originalRotation;
	Vector3 originalLocalScale;

	new Rigidbody rigidbody;

	void Awake(){
		originalPosition = transform.position;
		originalRotation = transform.rotation;
		originalLocalScale = transform.localScale;
		rigidbody = GetComponent<Rigidbody>();
	}

	public void Reset(){
		if (rigidbody != null) {
			rigidbody.useGravity = false;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		transform.position = originalPosition;
		transform.rotation = originalRotation;
		transform.localScale = originalLocalScale;
	}

}
