/*
 * Clicking this object's collider sends the object to the selected-object listeners.
 */
using UnityEngine;

public class DynamicGameObjectSelect : MonoBehaviour {

	void OnMouseDown(){
        Singleton<Delegates>.Instance.GameObjectSelectedListeners(gameObject);
	}

}
