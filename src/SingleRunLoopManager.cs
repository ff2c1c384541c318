using UnityEngine;

/// <summary>
/// Run Once enables custom components for one LateUpdate per request, then disables them again on
/// the next.
/// </summary>
public class SingleRunLoopManager : MonoBehaviour {

	DynamicGameObjectScript[] dynamicGameObjectScripts;
	int runCount;

	public void RunOnce(DynamicGameObjectScript[] aDynamicGameObjectScripts){
		dynamicGameObjectScripts = aDynamicGameObjectScripts;
		// Counts requests, so repeated clicks within one frame give that many enabled frames.
		runCount++;
	}

	void LateUpdate(){
		if (dynamicGameObjectScripts != null) {
			// Reaching zero turns components off and clears the array, so idle frames do nothing.
			if (runCount <= 0){
				foreach(DynamicGameObjectScript dynamicGameObjectScript in dynamicGameObjectScripts) {
					dynamicGameObjectScript.EnableCustomComponents (false); // It would be better if we could disable the start text too, but we would have to wait roughly 3 frames before that would take affect (at least using a coroutine). No point in wasting more time on this.
				}
				dynamicGameObjectScripts = null;
			}else{
				foreach(DynamicGameObjectScript dynamicGameObjectScript in dynamicGameObjectScripts) {
					dynamicGameObjectScript.EnableCustomComponents (true);
				}
				runCount--;
			}
		}
	}

}
