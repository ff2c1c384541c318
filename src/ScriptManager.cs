/*
 * Scene-wide manager that owns the ScriptCache and every DynamicGameObjectScript found at Awake.
 * It forwards editor actions to the cache and switches the objects between editing and running.
 * Awake loads the cache so that Start can announce the scripts after every object has subscribed;
 * Start then leaves the scene stopped, with custom components off and selection on.
 */
using System;
using UnityEngine;
using CSharpCompiler;

[RequireComponent(typeof(SingleRunLoopManager))]
public class ScriptManager : Singleton<ScriptManager> {

	[NonSerialized, HideInInspector]
	public ScriptCache scriptCache;
	
	SingleRunLoopManager singleRunLoopManager;

	DynamicGameObjectScript[] allDynamicGameObjectScripts;




	void Awake(){
		singleRunLoopManager = GetComponent<SingleRunLoopManager> ();
		// Resources.FindObjectsOfTypeAll also returns inactive objects; the array is filled once,
		// so objects created later are not run, stopped or reset.
		allDynamicGameObjectScripts = Resources.FindObjectsOfTypeAll(typeof(DynamicGameObjectScript)) as DynamicGameObjectScript[];
		scriptCache = new ScriptCache ();
		scriptCache.Load ();
	}

	void Start(){
		scriptCache.AnnounceScriptsLoaded ();
		StopRunning ();
	}
	
	public void RunOnce(){
		singleRunLoopManager.RunOnce (allDynamicGameObjectScripts);
	}

	public void StartRunning(){
		foreach(DynamicGameObjectScript dynamicGameObjectScript in allDynamicGameObjectScripts) {
			dynamicGameObjectScript.EnableSelectScript(false);
			dynamicGameObjectScript.EnableCustomComponents(true);
		}
	}
	
	public void StopRunning(){
		foreach(DynamicGameObjectScript dynamicGameObjectScript in allDynamicGameObjectScripts) {
			dynamicGameObjectScript.EnableCustomComponents(false);
			dynamicGameObjectScript.EnableSelectScript(true);
		}
	}

	/// <summary>
	/// Objects are reset first, then the reset event lets listeners such as baskets clear their own
	/// state.
	/// </summary>
	public void Reset(){
		foreach(DynamicGameObjectScript dynamicGameObjectScript in allDynamicGameObjectScripts) {
			dynamicGameObjectScript.Reset();
		}
		if(Singleton<Delegates>.Instance != null && Singleton<Delegates>.Instance.ResetListeners != null)
			Singleton<Delegates>.Instance.ResetListeners();
	}



	public void GameObjectSelected(GameObject selectedGameObject){
		scriptCache.GameObjectSelected (selectedGameObject);
	}
	
	public void AddNewComponent(GameObject selectedGameObject, string newComponentName){
		scriptCache.AddNewComponent (selectedGameObject, newComponentName);
	}
	
	public void Save(GameObject selectedGameObject, int index){
		scriptCache.Save (selectedGameObject, index);
	}
	public void SaveAll(){
		scriptCache.SaveAll ();
	}
	public void Delete(GameObject selectedGameObject, int index){
		scriptCache.Delete (selectedGameObject, index);
	}

}
