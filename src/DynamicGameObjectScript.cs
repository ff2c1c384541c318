/*
 * Hosts the scripts written for this object, compiled through a script bundle whose component
 * types are added to this GameObject. In UI mode the bundle starts empty and is refilled from code
 * sent by the updated-scripts event; otherwise it reads the object's scene folder and reloads on
 * the saved-scripts event. Both events carry an object name, so each object checks that name
 * against its own. Update calls ProcessQueue every frame on the invoker handed to the bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CSharpCompiler;

[RequireComponent(typeof(DynamicGameObjectReset))]
[RequireComponent(typeof(DynamicGameObjectSelect))]
public class DynamicGameObjectScript : MonoBehaviour {
	DeferredSynchronizeInvoke synchronizedInvoke;
	ScriptBundle scriptBundle;
	List<Component> customComponents = new List<Component>();

	DynamicGameObjectReset dynamicGameObjectReset;
	DynamicGameObjectSelect dynamicGameObjectSelect;


	void Awake() {
		dynamicGameObjectReset = GetComponent<DynamicGameObjectReset>();
		dynamicGameObjectSelect = GetComponent<DynamicGameObjectSelect>();
		if (Singleton<GameManager>.Instance.loadFromUI) {
			SetUpSourceScriptBundle ();
			Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners += ConditionalUpdateComponents;
		} else {
			SetUpFileScriptBundle (Singleton<ScriptManager>.Instance.scriptCache.PathForGameObject(gameObject));
			Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners += ConditionalReloadComponents;
		}
	}

	// We have to remove listeners here in 2018 because the following conditions will cause a null exception when exiting
	// 1) Singleton<Delegates>.Instance is null and this destroy function gets called because it is being destroyed at the end of a scene's lifetime
	// 2) Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners is null because there are no listeners added
	// 3) Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners is null because there are no listeners added
	void OnDestroy(){
		if (Singleton<Delegates>.Instance != null) {
			if (Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners -= ConditionalUpdateComponents;
			if (Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners -= ConditionalReloadComponents;
		}
	}
	
	void Update() {
		synchronizedInvoke.ProcessQueue();
	}
	
	void SetUpSourceScriptBundle () {
		synchronizedInvoke = new DeferredSynchronizeInvoke();
		scriptBundle = new SourceScriptBundle(synchronizedInvoke, new string[0], new string[0]);
		SetUpScriptBundle ();
	}
	
	void SetUpFileScriptBundle (string folderPath) {
		synchronizedInvoke = new DeferredSynchronizeInvoke ();
		scriptBundle = new FileScriptBundle (synchronizedInvoke, folderPath);
		SetUpScriptBundle ();
	}
	
	void SetUpScriptBundle () {
		scriptBundle.debugLogWriter = new UnityLogTextWriter ();
		scriptBundle.warningLogWriter = new DelegateWarningTextWriter ();
		scriptBundle.errorLogWriter = new DelegateErrorTextWriter ();

		// Component types become components on this GameObject and are tracked in customComponents
		// so they can be enabled, disabled or removed together; any other type is built with its
		// parameterless constructor.
		scriptBundle.createInstance = (Type t) => {
			if (typeof(Component).IsAssignableFrom (t)) {
				Component component = gameObject.AddComponent (t);
				customComponents.Add (component);
				return component;
			}
			return Activator.CreateInstance (t);
		};
		// Only components are destroyed here, immediately and after being dropped from the tracked
		// list; other instances are left alone.
		scriptBundle.destroyInstance = (object instance) => {
			if (instance is Component) {
				customComponents.Remove(instance as Component);
				DestroyImmediate (instance as Component);
			}
		};
	}

	/// <summary>
	/// The cast holds because this listener is added only in UI mode, where the bundle is a
	/// SourceScriptBundle.
	/// </summary>
	void ConditionalUpdateComponents(string gameObjectName, string[] componentNames, string[] componentCodes){
		if (gameObjectName == gameObject.name) {
			((SourceScriptBundle)scriptBundle).Update (componentNames, componentCodes);
		}
	}
	void ConditionalReloadComponents(string gameObjectName){
		if (gameObjectName == gameObject.name) {
			ReloadComponents ();
		}
	}
	void ReloadComponents (){
		scriptBundle.Reload ();
	}

	/// <summary>
	/// Reloads the scripts first, then restores the transform and Rigidbody state.
	/// </summary>
	public void Reset(){
		ReloadComponents();
		dynamicGameObjectReset.Reset();
	}

	public void EnableSelectScript(bool enable){
		dynamicGameObjectSelect.enabled = enable;
	}

	public void EnableCustomComponents(bool enable){
		foreach (Component component in customComponents) {
			// Only Behaviour components have an enabled flag; other tracked components stay as
			// they are.
			if(component is Behaviour)
				(component as Behaviour).enabled = enable;
				
		}
	}
}
