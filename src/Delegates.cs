/*
 * A shared hub of multicast delegate fields that game systems subscribe to with += and raise
 * directly. Each field stays null until something subscribes, so callers check for null before
 * invoking, as HotfixDebug does.
 */
using UnityEngine;

public class Delegates : Singleton<Delegates>
{
	public GenericDelegate ResetListeners;

	public GameObjectDelegate GameObjectSelectedListeners;

	public StringDelegate GameObjectScriptsPreparingToSaveListeners;
	public StringDelegate GameObjectScriptsPreparingToUpdateListeners;	
	public GameObjectScriptsUpdated GameObjectScriptsUpdatedListeners;
	public StringDelegate GameObjectScriptsSavedListeners;

	/// <summary>
	/// The compiler log writers and HotfixDebug send text here with two flags. The error and
	/// warning writers pass true for both, while the debug writer and HotfixDebug pass false.
	/// </summary>
	public StringBoolBoolDelegate NewDebugTextListeners;
	public StringBoolBoolDelegate NewWarningTextListeners;
	public StringBoolBoolDelegate NewErrorTextListeners;
	public StringBoolBoolDelegate NewSuccessTextListeners;

	public GenericDelegate GoalCompleteListeners;

	public delegate void GenericDelegate();

	public delegate void StringDelegate(string stringValue);

	public delegate void StringBoolBoolDelegate(string stringValue, bool boolValue, bool secondBoolValue);

	public delegate void GameObjectDelegate(GameObject gameObjectValue);

	public delegate void GameObjectScriptsUpdated(string gameObjectName, string[] componentNames, string[] componentCodes);
}
