/*
 * Keeps each scene object's script files in two index-aligned copies: a saved copy that mirrors
 * the files under the scene's StreamingAssets folder, and a working copy that the editor changes.
 * Load fills both copies from disk. Edits touch only the working copy and raise the
 * preparing-to-update and updated events, while Save and SaveAll write changed entries and copy
 * them into the saved lists. Entries are keyed by GameObject name and addressed by index, so both
 * lists for an object must keep the same order. Load must run before any other member, because it
 * creates the dictionaries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScriptCache {

	private Dictionary<string, List<string>> savedComponentFileNames; // Maps from GameObject name to a list of file names for saved component scripts
	private Dictionary<string, List<string>> savedComponentCodes; // Maps from GameObject name to code for saved compnent scripts

	private Dictionary<string, List<string>> componentFileNames; // Maps from GameObject name to a list of file names for all unsaved component scripts
	private Dictionary<string, List<string>> componentCodes; // Maps from GameObject name to code for all unsaved compnent scripts

	/// <summary>
	/// Names of objects whose script folder has been checked or created this session, so the disk
	/// check runs once per name.
	/// </summary>
	private List<string> gameObjectFolders;

	/// <summary>
	/// Set by Load to the StreamingAssets folder named after the active scene; each object folder
	/// sits directly inside it.
	/// </summary>
	private string scenePath;

	public void Load(){
		savedComponentFileNames = new Dictionary<string,List<string>> ();
		savedComponentCodes = new Dictionary<string,List<string>> ();
		gameObjectFolders = new List<string> ();
		
		string sceneName = SceneManager.GetActiveScene ().name;
		scenePath = Path.Combine (Application.streamingAssetsPath, sceneName);
		if (Directory.Exists (scenePath)) {
			string[] allFilePaths = Directory.GetFiles (scenePath, "*", SearchOption.AllDirectories);
			foreach (string filePath in allFilePaths) {
				// Files must sit one folder deep, in a folder named after their GameObject; Unity
				// .meta files and macOS .DS_Store files are skipped.
				if (!filePath.EndsWith (".meta", StringComparison.CurrentCultureIgnoreCase) && !filePath.EndsWith (".DS_Store", StringComparison.CurrentCultureIgnoreCase)) {
					// The +1 drops the separator after the scene path, and both separator kinds
					// are split on; for example, Ball/Spin.cs under the scene folder gives the
					// object Ball and the file Spin.cs.
					string[] folderAndFileName = filePath.Substring (scenePath.Length + 1).Split ('/', '\\');
					string gameObjectName = folderAndFileName [0];
					string componentFileName = folderAndFileName [1];
					if (!savedComponentFileNames.ContainsKey (gameObjectName)) {
						savedComponentFileNames [gameObjectName] = new List<string> ();
						savedComponentCodes [gameObjectName] = new List<string> ();
					}
					// Files are appended in the order Directory.GetFiles returns them, and that
					// order sets each script's index.
					savedComponentFileNames [gameObjectName].Add (componentFileName);
					savedComponentCodes [gameObjectName].Add (File.ReadAllText (filePath));
				}
			}
		} else {
			Directory.CreateDirectory (scenePath);
		}

		// The working lists start as copies, so later edits leave the saved lists untouched for
		// change checks.
		componentFileNames = new Dictionary<string, List<string>> ();
		componentCodes = new Dictionary<string, List<string>> ();
		foreach (string gameObjectName in savedComponentFileNames.Keys) {
			componentFileNames [gameObjectName] = new List<string> (savedComponentFileNames [gameObjectName]);
			componentCodes [gameObjectName] = new List<string> (savedComponentCodes [gameObjectName]);
		}
	}

	/// <summary>
	/// Sends the working scripts of each object that has saved files to the updated listeners;
	/// ScriptManager calls this from Start, after the objects' Awake methods have subscribed.
	/// </summary>
	public void AnnounceScriptsLoaded(){
		// Announce all scripts loaded
		foreach (string gameObjectName in savedComponentFileNames.Keys)
			if (Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners.Invoke (gameObjectName, componentFileNames [gameObjectName].ToArray (), componentCodes [gameObjectName].ToArray ());
	}

	public void SaveAll(){
		foreach (string gameObjectName in componentFileNames.Keys) {
			if (Singleton<Delegates>.Instance.GameObjectScriptsPreparingToSaveListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsPreparingToSaveListeners (gameObjectName);
			bool scriptSaved = false;
			for (int i = 0; i < componentFileNames[gameObjectName].Count; i++) {
				// The |= operator always evaluates Save, so every index is saved, and the saved
				// event fires once per object only when at least one file was written.
				scriptSaved |= Save (gameObjectName, i, false);
			}
			if (scriptSaved && Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners (gameObjectName);
		}
	}

	public bool Save(GameObject selectedGameObject, int index){
		return Save (selectedGameObject.name, index);
	}
	/// <summary>
	/// Writes one entry when its name or code differs from the saved copy, then copies it into the
	/// saved lists; returns true only once the file on disk has been written.
	/// </summary>
	bool Save (string gameObjectName, int index, bool callDelegates = true)
	{
		VerifyGameObjectFolderExists (gameObjectName);

		// An entry beyond the saved list, or one held by a null placeholder, compares as changed
		// content, so a new script is written on its first save.
		bool nameChanged = FileNameChanged (gameObjectName, index);
		bool contentsChanged = FileContentsChanged (gameObjectName, index);
		string fileName = componentFileNames [gameObjectName] [index];
		// The path uses the working file name, so a renamed script is written under its new name.
		string path = Path.Combine (PathForGameObjectName (gameObjectName), fileName);

		if (!nameChanged && !contentsChanged) {
			Singleton<Delegates>.Instance.NewDebugTextListeners (fileName + " Already Saved", false, false);
			return false; // No change
		}

		if (Singleton<Delegates>.Instance.GameObjectScriptsPreparingToSaveListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsPreparingToSaveListeners (gameObjectName);

		// A new name that differs only in letter case may be the saved file itself on a case-insensitive
		// file system, so the saved file is moved to the new name first and not deleted after the write.
		string savedPath = nameChanged ? Path.Combine (PathForGameObjectName (gameObjectName), savedComponentFileNames [gameObjectName] [index]) : path;
		// For example, renaming Ball.cs to ball.cs gives paths that are equal when case is
		// ignored, so the file is moved instead of deleted.
		bool caseOnlyRename = nameChanged && string.Equals (savedPath, path, StringComparison.OrdinalIgnoreCase);
		try {
			if (caseOnlyRename && File.Exists (savedPath))
				File.Move (savedPath, path);
			File.WriteAllText (path, componentCodes [gameObjectName] [index]);
		} catch (Exception ex) {
			// On failure the saved lists are not touched, so the entry still reads as changed and
			// can be saved again.
			Singleton<Delegates>.Instance.NewErrorTextListeners ("Saving " + fileName + " Failed: Please wait a second and try again. Full error: (" + ex.Message + ")", true, true);
			return false;
		}

		// At this point the save is successful so change the old file name if it has changed
		if (nameChanged && !caseOnlyRename) {
			string oldFileName = savedComponentFileNames [gameObjectName] [index];
			try {
				// If the old file cannot be deleted, the method returns before the saved lists are
				// updated, even though the new file was already written.
				File.Delete (savedPath);
			} catch (Exception ex) {
				Singleton<Delegates>.Instance.NewErrorTextListeners ("Deleting " + oldFileName + " Failed: Please wait a second and try again. Full error: (" + ex.Message + ")", true, true);
				return false;
			}
		}

		// An object created through AddNewComponent has no saved lists until its first save.
		if (!savedComponentFileNames.ContainsKey (gameObjectName)) {
			savedComponentFileNames [gameObjectName] = new List<string> ();
			savedComponentCodes [gameObjectName] = new List<string> ();
		}

		// Update the old file information to save the new code and change the file name (if the name changed but the old file name was deleted above)
		int savedComponentNamesCount = savedComponentFileNames [gameObjectName].Count;
		// Indexes beyond the saved list are new scripts and get appended; unsaved scripts before
		// them hold their places with null, so both lists stay index-aligned.
		if (index < savedComponentNamesCount) {
			savedComponentFileNames [gameObjectName] [index] = componentFileNames [gameObjectName] [index];
			savedComponentCodes [gameObjectName] [index] = componentCodes [gameObjectName] [index];
		} else {
			// For example, with one saved entry, saving index 3 adds null at indexes 1 and 2 and
			// then appends the script at 3.
			while (savedComponentFileNames [gameObjectName].Count < index) {
				savedComponentFileNames [gameObjectName].Add (null);
				savedComponentCodes [gameObjectName].Add (null);
			}
			savedComponentFileNames [gameObjectName].Add (componentFileNames [gameObjectName] [index]);
			savedComponentCodes [gameObjectName].Add (componentCodes [gameObjectName] [index]);
		}

		// SaveAll passes false here and raises the saved event once per object itself.
		if (callDelegates && Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners (gameObjectName);
		Singleton<Delegates>.Instance.NewDebugTextListeners (fileName + " Saved", false, false);
		return true;
	}

	/// <summary>
	/// Adds an unsaved script with a starter MonoBehaviour class to the working lists only; nothing
	/// is written or announced until a save. The class is named after the file, so the name Spin
	/// Ball gives SpinBall.cs holding the class SpinBall.
	/// </summary>
	public void AddNewComponent(GameObject selectedGameObject, string newComponentName){
		if (!componentFileNames.ContainsKey(selectedGameObject.name)){
			componentFileNames [selectedGameObject.name] = new List<string> ();
			componentCodes [selectedGameObject.name] = new List<string> ();
		}
		string fileName = ConvertComponentNameToFileName(newComponentName);
		componentFileNames [selectedGameObject.name].Add(fileName);
		string scriptCode = "using System.Collections;\n" +
		                    "using System.Collections.Generic;\n" + 
		                    "using UnityEngine;\n\n";
		scriptCode += "// To debug use HotfixDebug.Log(\"Text\");, HotfixDebug.LogWarning(\"Text\");, or HotfixDebug.LogError(\"Text\");\n";
		scriptCode += "public class " + fileName.Replace (".cs", string.Empty) + " : MonoBehaviour\n"; 
		scriptCode += "{\n\n\t// Use this for initialization\n" +
		              "\tvoid Start()\n" +
		              "\t{\n\n\t}\n\n";
		scriptCode += "\t// Update is called once per frame\n" +
		              "\tvoid Update()\n" +
		              "\t{\n\n\t}\n}";
		componentCodes [selectedGameObject.name].Add (scriptCode);
	}

	// Delete component at index. Must save when component is already saved otherwise it will reload when entering and exiting play state
	public void Delete(GameObject selectedGameObject, int index){
		Delete (selectedGameObject.name, index);
	}
	void Delete (string gameObjectName, int index){
		string fileNameDeleted = string.Empty;
		// Working indexes below savedCount match saved entries at the same index, so removing at
		// index from both copies keeps them aligned.
		int savedCount = savedComponentFileNames.ContainsKey (gameObjectName) ? savedComponentFileNames [gameObjectName].Count : 0;
		// If this is a saved file then delete the file; an unsaved script's place holds null
		if (index < savedCount) {
			fileNameDeleted = savedComponentFileNames [gameObjectName] [index] ?? string.Empty;
			string path = Path.Combine (PathForGameObjectName (gameObjectName), fileNameDeleted);

			if (Singleton<Delegates>.Instance.GameObjectScriptsPreparingToSaveListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsPreparingToSaveListeners (gameObjectName);

			// The file is deleted before any list changes, so a failed delete leaves both copies
			// as they were.
			try {
				if (fileNameDeleted.Length > 0)
					File.Delete (path);
			} catch (Exception ex) {
				Singleton<Delegates>.Instance.NewErrorTextListeners ("Deleting " + fileNameDeleted + " Failed: Please wait a second and try again. Full error: (" + ex.Message + ")", true, true);
				return;
			}

			savedComponentFileNames [gameObjectName].RemoveAt(index);
			savedComponentCodes [gameObjectName].RemoveAt (index);
		}

		componentFileNames [gameObjectName].RemoveAt(index);
		componentCodes [gameObjectName].RemoveAt (index);

		// Listeners get the shortened working lists, so scripts after the removed one each move
		// down one index.
		if (Singleton<Delegates>.Instance.GameObjectScriptsPreparingToUpdateListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsPreparingToUpdateListeners (gameObjectName);
		if (Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners (gameObjectName, componentFileNames [gameObjectName].ToArray (), componentCodes [gameObjectName].ToArray ());

		// Saved listeners are told only when a file on disk was removed.
		if (fileNameDeleted.Length > 0) {
			if (Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners != null)
				Singleton<Delegates>.Instance.GameObjectScriptsSavedListeners (gameObjectName);
			Singleton<Delegates>.Instance.NewDebugTextListeners (fileNameDeleted + " Deleted", false, false);
		}
	}
	
	public string PathForCurrentScene(){
		return scenePath;
	}

	public string PathForGameObject(GameObject gameObject){
		return PathForGameObjectName (gameObject.name);
	}
	/// <summary>
	/// Object folders are named exactly after the GameObject, so two objects with the same name
	/// share one folder and one set of scripts.
	/// </summary>
	private string PathForGameObjectName(string gameObjectName){
		return Path.Combine (scenePath, gameObjectName);
	}

	// Information
	void VerifyGameObjectFolderExists (string gameObjectName){
		//Only need to check if the path exists once, after that we can just assume it will exist for the life of the play session
		if (gameObjectFolders.Contains (gameObjectName))
			return;
		
		try {
			string gameObjectPath = PathForGameObjectName (gameObjectName);
			if (!Directory.Exists (gameObjectPath)) {
				Directory.CreateDirectory (gameObjectPath);
			}
			// The name is recorded only after the folder exists, so a failed create is tried again
			// on the next save.
			gameObjectFolders.Add (gameObjectName);
		} catch (IOException ex) {
			Debug.LogError ("Cannot create game object path directory: " + ex);
		}
	}
	
	/// <summary>
	/// Creates empty working lists for an object seen for the first time, so the index-based
	/// accessors find its key.
	/// </summary>
	public void GameObjectSelected(GameObject selectedGameObject){
		if (!componentFileNames.ContainsKey(selectedGameObject.name)){
			componentFileNames [selectedGameObject.name] = new List<string> ();
			componentCodes [selectedGameObject.name] = new List<string> ();
		}
	}

	public int ComponentCount(GameObject selectedGameObject){
		if (!componentFileNames.ContainsKey(selectedGameObject.name)){
			return 0;
		}
		return componentFileNames [selectedGameObject.name].Count;
	}
	/// <summary>
	/// Names are compared as file names, so Spin Ball and SpinBall.cs clash; excludeIndex lets the
	/// entry being renamed keep its own name without a clash. Returns true, after a warning, on the
	/// first clash found, checking the saved lists before the working lists.
	/// </summary>
	public bool ComponentTitleExists(GameObject selectedGameObject, string title, int excludeIndex){
		string checkFileName = ConvertComponentNameToFileName (title);
		// Check if the checkFileName is contained in the saved file names and that it is not the same as the excludeIndex name
		int savedIndex = -1;
		if (savedComponentFileNames.ContainsKey (selectedGameObject.name)) {
			savedIndex = savedComponentFileNames [selectedGameObject.name].IndexOf (checkFileName);
		}
		if (savedIndex >= 0 && savedIndex != excludeIndex) {
			Singleton<Delegates>.Instance.NewWarningTextListeners ("A file has already been saved with that name.", false, false);
			return true;
		}
		// Check if the checkFileName is contained in the unsaved file names and that it is not the same as the excludeIndex name
		int unsavedIndex = -1;
		if (componentFileNames.ContainsKey (selectedGameObject.name)) {
			unsavedIndex = componentFileNames [selectedGameObject.name]. IndexOf (checkFileName);
		}
		if (unsavedIndex >= 0 && unsavedIndex != excludeIndex) {
			Singleton<Delegates>.Instance.NewWarningTextListeners ("An unsaved file already has that name.", false, false);
			return true;
		}
		return false;
	}
	
	public string ComponentFileName(GameObject selectedGameObject, int index){
		return componentFileNames [selectedGameObject.name] [index];
	}
	public string ComponentName(GameObject selectedGameObject, int index){
		return ConvertFileNameToComponentName (componentFileNames [selectedGameObject.name] [index]);
	}
	public string ComponentCode(GameObject selectedGameObject, int index){
		// An index past the end, including any index for an unknown object, gives an empty string
		// instead of throwing.
		if (index >= ComponentCount (selectedGameObject)) { return string.Empty; }
		return componentCodes [selectedGameObject.name] [index];
	}

	public bool ComponentHasChanged(GameObject selectedGameObject, int index){
		return ComponentHasChanged (selectedGameObject.name, index);
	}
	bool ComponentHasChanged(string gameObjectName, int index){
		return FileNameChanged (gameObjectName, index) || FileContentsChanged (gameObjectName, index);
	}

	bool FileNameChanged(string gameObjectName, int index) {
		// With no saved lists the count is -1, so no index passes the check and nothing counts as
		// renamed.
		int savedComponentNamesCount = savedComponentFileNames.ContainsKey(gameObjectName) ? savedComponentFileNames [gameObjectName].Count : -1;
		// A null saved name holds the place of a script not yet saved.
		return index < savedComponentNamesCount && savedComponentFileNames[gameObjectName][index] != null && (savedComponentFileNames[gameObjectName][index] != componentFileNames[gameObjectName][index]);
	}
	bool FileContentsChanged(string gameObjectName, int index) {
		int savedComponentNamesCount = savedComponentFileNames.ContainsKey(gameObjectName) ? savedComponentFileNames [gameObjectName].Count : -1;
		// The same -1 makes every index count as changed when the object has no saved lists, and
		// the short-circuit keeps the missing key from being read.
		return index >= savedComponentNamesCount || (savedComponentCodes[gameObjectName][index] != componentCodes[gameObjectName][index]);
	}
	
	public void SetComponentFileName(GameObject selectedGameObject, int index, string fileName){
		// An unchanged name returns early with no events; otherwise listeners are told both before
		// and after the working list changes.
		if (fileName == componentFileNames [selectedGameObject.name] [index]) { return; }
		
		if (Singleton<Delegates>.Instance.GameObjectScriptsPreparingToUpdateListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsPreparingToUpdateListeners (selectedGameObject.name);
		componentFileNames [selectedGameObject.name] [index] = fileName;
		if (Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners (selectedGameObject.name, 
			                                                                 componentFileNames [selectedGameObject.name].ToArray(), 
			                                                                 componentCodes [selectedGameObject.name].ToArray());
	}
	
	// Updates file name as well.
	public void SetComponentName(GameObject selectedGameObject, int index, string componentName){
		SetComponentFileName (selectedGameObject, index, ConvertComponentNameToFileName (componentName));
	}
	
	public void SetComponentCode(GameObject selectedGameObject, int index, string code){
		// Out-of-range indexes and unchanged code are ignored without raising events.
		if (index >= ComponentCount (selectedGameObject)) { return; }
		if (code == componentCodes [selectedGameObject.name] [index]) { return; }
		
		if (Singleton<Delegates>.Instance.GameObjectScriptsPreparingToUpdateListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsPreparingToUpdateListeners (selectedGameObject.name);
		componentCodes [selectedGameObject.name] [index] = code;
		if (Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners != null)
			Singleton<Delegates>.Instance.GameObjectScriptsUpdatedListeners (selectedGameObject.name, 
			                                                                 componentFileNames [selectedGameObject.name].ToArray(), 
			                                                                 componentCodes [selectedGameObject.name].ToArray());
	}
	
	string ConvertComponentNameToFileName (string componentName)
	{
		string fileName = componentName;
		// Spaces are removed and .cs is added unless the name already ends with it in any case, so
		// My Script gives MyScript.cs and Foo.CS stays as it is.
		fileName = fileName.Replace (" ", string.Empty);
		if (!fileName.EndsWith (".cs", StringComparison.CurrentCultureIgnoreCase))
			fileName = fileName + ".cs";
		return fileName;
	}
	
	string ConvertFileNameToComponentName(string fileName){
		// Reverses the conversion for display, so SpinBall.cs gives Spin Ball.
		return AddSpacesToText(fileName.Replace(".cs", string.Empty));
	}
	string AddSpacesToText (string text)
	{
		// Null or blank text gives an empty string, which also keeps text[0] from being read on
		// empty input.
		if (StringExtensions.IsNullOrWhiteSpace (text)) {
			return "";
		}
		List<char> newText = new List<char>(text.Length * 2);
		newText.Add(text[0]);
		// A space goes before a capital only when the previous character is neither a space nor a
		// capital, so runs of capitals stay together: MyHTTPThing gives My HTTPThing.
		for(int i = 1; i < text.Length; i++) {
			if(char.IsUpper(text[i]))
				if ((text[i-1] != ' ' && !char.IsUpper(text[i-1])))
					newText.Add(' ');
			newText.Add(text[i]);
		}
		return new string(newText.ToArray());
	}
}
