/*
 * Counts a basket as made once every trigger child of this basket has been entered since the last
 * reset, then plays a sound and raises the goal-complete event. All baskets share one static
 * trigger delegate, so each one filters hits by the instance ids of its own children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BasketMadeScript : MonoBehaviour {
    public AudioSource basketMadeAudioSource;

    public static Delegates.GameObjectDelegate TriggerHitListeners;

    List<int> hitTriggerIds;
    List<int> allTriggerIds;

    void Start() {
        hitTriggerIds = new List<int>();
        allTriggerIds = new List<int>();
        BasketComponentScript[] basketComponentScripts = GetComponentsInChildren<BasketComponentScript>();
        foreach (BasketComponentScript basketComponentScript in basketComponentScripts) {
            allTriggerIds.Add(basketComponentScript.gameObject.GetInstanceID());
        }
        TriggerHitListeners += TriggerHit;
        Singleton<Delegates>.Instance.ResetListeners += Reset;
    }

    void OnDestroy() {
        TriggerHitListeners -= TriggerHit;
        if (Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.ResetListeners != null)
            Singleton<Delegates>.Instance.ResetListeners -= Reset;
    }

    void Reset() {
        hitTriggerIds.Clear();
    }
    
    void TriggerHit(GameObject hitGameObject) {
        // Triggers of other baskets are not counted.
        if (!allTriggerIds.Contains(hitGameObject.GetInstanceID()))
            return;
        // Repeat hits are ignored. With three triggers hit in the order A, A, B, C, the count
        // reaches three on C; later hits keep it at three and fire BasketMade again until Reset
        // clears the list.
        if (!hitTriggerIds.Contains(hitGameObject.GetInstanceID()))
            hitTriggerIds.Add(hitGameObject.GetInstanceID());
        if (hitTriggerIds.Count == allTriggerIds.Count)
            BasketMade();
    }

    void BasketMade() {
        basketMadeAudioSource.Play();
        Singleton<Delegates>.Instance.GoalCompleteListeners();
    }
}
