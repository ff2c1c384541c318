/*
 * Drives an in-game code editor panel. On wake it sizes the goal, code and debug windows to the
 * screen, and it keeps a column of script title buttons in step with the scripts that
 * ScriptManager's cache holds for the selected game object. Editor text is written back into the
 * cache before the user switches script, selects another object, saves, runs or submits, so the
 * cache holds the latest code. Titles are edited through one shared input field, which Update
 * polls for Return or a click outside it. Debug, warning, error and success lines arrive through
 * Delegates events, get colour tags and are appended to one running log; some lines are preserved
 * so that clearing can replay them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ProgrammingUI : MonoBehaviour {
    [SerializeField]
    public GameObject selectedGameObject = null;

    /// <summary>
    /// Vertical gap between stacked title buttons, and between the last button and the plus button.
    /// </summary>
    private const float MIN_BUTTON_SPACING = 5.0f;
    private const float BETWEEN_WINDOW_SPACING = 10.0f;
    /// <summary>
    /// Horizontal margin; Awake subtracts three of these plus the plus button's width from the
    /// screen width to get the window width.
    /// </summary>
    private const float MIN_WINDOW_SPACING = 15.0f;
    /// <summary>
    /// Code window height Awake assumes while deciding how tall the debug window can be; the final
    /// code height is whatever space remains.
    /// </summary>
    private const float PREFERRED_TEXT_WINDOW_HEIGHT = 325.0f;
    /// <summary>
    /// Together with MAX_DEBUG_WINDOW_HEIGHT this bounds the debug height Awake picks: 70 when
    /// space is short, 85 as a middle step, 100 when there is room.
    /// </summary>
    private const float MIN_DEBUG_WINDOW_HEIGHT = 70.0f;
    private const float MAX_DEBUG_WINDOW_HEIGHT = 100.0f;
    private const float LINE_HEIGHT = 15.0f;

    [SerializeField]
    public Camera[] cameras = null;
    [SerializeField]
    public Text goalText = null;
    [SerializeField]
    public Text runButtonText = null;
    [SerializeField]
    public TMP_InputField codeWindowText = null;
    [SerializeField]
    public ScrollRect debugWindowScrollRect = null;
    [SerializeField]
    public Text debugWindowText = null;
    [SerializeField]
    public InputField inputField = null;
    [SerializeField]
    public GameObject interfaceObject = null;
    [SerializeField]
    public Button showButton = null;
    [SerializeField]
    public RectTransform plusButton = null;
    [SerializeField]
    public RectTransform codeWindow = null;
    [SerializeField]
    public RectTransform debugWindow = null;
    [SerializeField]
    public RectTransform bottomButton = null;
    /// <summary>
    /// Tracks whether continuous running was started from this panel; StartRunning and StopRunning
    /// keep it and the Run/Stop label in step.
    /// </summary>
    private bool running = false;
    private int cameraIndex = 0;
    /// <summary>
    /// Index, within the selected object's scripts, of the script whose code is in the editor.
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// Title being edited in the input field, or -1 when none; a value equal to the script count
    /// means a new script is being named.
    /// </summary>
    private int editingTitleIndex = -1;
    /// <summary>
    /// Input field's rectangle in screen space with y measured from the top, captured when editing
    /// starts and used to detect clicks outside it.
    /// </summary>
    private Rect inputFieldScreenRect;
    /// <summary>
    /// Plus button position before any title buttons pushed it down; restored when the object has
    /// no scripts.
    /// </summary>
    private Vector2 originalPlusButtonAnchoredPosition;

    // Debug Window
    private string allDebugText = string.Empty;
    /// <summary>
    /// Preserved lines not tied to an object, each ending in a newline, replayed by ClearDebugText.
    /// </summary>
    private string nonGameObjectSpecificText = string.Empty;
    /// <summary>
    /// Preserved lines keyed by the name of the object that was selected when they were logged.
    /// </summary>
    private Dictionary<string, string> gameObjectSpecificText = new Dictionary<string, string>();

    /// <summary>
    /// Title buttons cloned from the plus button; the list only grows, and buttons past the current
    /// script count are hidden rather than destroyed.
    /// </summary>
    private List<RectTransform> scriptButtons = new List<RectTransform>();

    void Awake() {
        // Height available to both windows: screen height plus the code window's anchored y, minus
        // the top edge of the bottom button.
        float fullHeight = Screen.height + codeWindow.anchoredPosition.y - (bottomButton.anchoredPosition.y + bottomButton.rect.height);
        float debugHeight = MIN_DEBUG_WINDOW_HEIGHT;
        float codeHeight = PREFERRED_TEXT_WINDOW_HEIGHT;
        float width = Screen.width - (MIN_WINDOW_SPACING * 3) - plusButton.rect.width;
        // With fullHeight 600: 600-325-20-70 = 185 > 0, so debug becomes 85; then 600-325-20-85 =
        // 170 > 0, so it becomes 100 and code gets 600-20-100 = 480. With fullHeight 400:
        // 400-325-20-70 = -15, so debug stays 70 and code gets 310.
        if (fullHeight - codeHeight - BETWEEN_WINDOW_SPACING * 2 - debugHeight > 0) {
            debugHeight += MIN_WINDOW_SPACING;
            if (fullHeight - codeHeight - BETWEEN_WINDOW_SPACING * 2 - debugHeight > 0) {
                debugHeight = MAX_DEBUG_WINDOW_HEIGHT;
            }
        }
        codeHeight = fullHeight - BETWEEN_WINDOW_SPACING * 2 - debugHeight;

        goalText.GetComponent<RectTransform>().sizeDelta = new Vector2(width, goalText.GetComponent<RectTransform>().sizeDelta.y);
        codeWindow.sizeDelta = new Vector2(width, codeHeight);
        debugWindow.sizeDelta = new Vector2(width, debugHeight);


        plusButton.GetComponent<Button>().onClick.AddListener(AddNewScript);

        // The debug window sits just above the bottom button, one window gap away.
        float debugWindowYPosition = bottomButton.anchoredPosition.y + bottomButton.rect.height + BETWEEN_WINDOW_SPACING;
        debugWindow.anchoredPosition = new Vector2(debugWindow.anchoredPosition.x, debugWindowYPosition);
        // Captured before any title buttons shift the plus button downward.
        originalPlusButtonAnchoredPosition = plusButton.anchoredPosition;

        AddDebugLine("It's usually helpful to reset before running or running once.", preserve: true);

        // ClearPreservedText is attached to a different event depending on GameManager.loadFromUI;
        // OnDestroy detaches using the same flag, so the two must stay in step.
        if (GameManager.Instance.loadFromUI) {
            Delegates.Instance.GameObjectScriptsPreparingToUpdateListeners += ClearPreservedText;
        } else {
            Delegates.Instance.GameObjectScriptsPreparingToSaveListeners += ClearPreservedText;
        }
        Delegates.Instance.GameObjectSelectedListeners += GameObjectSelected;
        Delegates.Instance.GoalCompleteListeners += GoalComplete;
        Delegates.Instance.NewDebugTextListeners += AddDebugLine;
        Delegates.Instance.NewWarningTextListeners += AddWarningLine;
        Delegates.Instance.NewErrorTextListeners += AddErrorLine;
    }

    void Start() {
        LoadScriptSelect();
        if (ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject) > 0) {
            codeWindowText.text = ScriptManager.Instance.scriptCache.ComponentCode(selectedGameObject, currentIndex);
        } else {
            codeWindowText.text = string.Empty;
        }

        StartCoroutine(OnceASecondUpdate());
    }

    void OnDestroy() {
        // When Delegates.Instance is null, nothing is detached.
        if (Delegates.Instance != null) {
            if (GameManager.Instance.loadFromUI && Delegates.Instance.GameObjectScriptsPreparingToUpdateListeners != null) {
                Delegates.Instance.GameObjectScriptsPreparingToUpdateListeners -= ClearPreservedText;
            }
            if (!GameManager.Instance.loadFromUI && Delegates.Instance.GameObjectScriptsPreparingToSaveListeners != null) {
                Delegates.Instance.GameObjectScriptsPreparingToSaveListeners -= ClearPreservedText;
            }
            if (Delegates.Instance.GameObjectSelectedListeners != null) {
                Delegates.Instance.GameObjectSelectedListeners -= GameObjectSelected;
            }
            if (Delegates.Instance.GoalCompleteListeners != null) {
                Delegates.Instance.GoalCompleteListeners -= GoalComplete;
            }
            if (Delegates.Instance.NewDebugTextListeners != null) {
                Delegates.Instance.NewDebugTextListeners -= AddDebugLine;
            }
            if (Delegates.Instance.NewWarningTextListeners != null) {
                Delegates.Instance.NewWarningTextListeners -= AddWarningLine;
            }
            if (Delegates.Instance.NewErrorTextListeners != null) {
                Delegates.Instance.NewErrorTextListeners -= AddErrorLine;
            }
        }
    }

    private void Update() {
        // Title submission is polled every frame, but only while a title is being edited.
        if (editingTitleIndex != -1) {
            CheckForScriptNameSubmit();
        }
    }

    /// <summary>
    /// Refreshes the titles and asterisk markers on visible buttons every second, in a loop with no
    /// exit condition.
    /// </summary>
    private IEnumerator OnceASecondUpdate() {
        while (true) {
            int numScripts = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);
            for (int i = 0; i < scriptButtons.Count; i++) {
                // Buttons beyond the script count are hidden and skipped.
                if (i < numScripts) {
                    UpdateTitleAtIndex(i);
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public void GameObjectSelected(GameObject aSelectedGameObject) {
        // Reselecting the same object is ignored, so the editor text is neither stored nor
        // reloaded.
        if (selectedGameObject == aSelectedGameObject) {
            return;
        }

        // Stores the editor text under the old object and index before the selection changes, so
        // edits are not lost when the new object's code is loaded.
        ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, codeWindowText.text);
        if (!running) {
            StopRunning();
        }

        ScriptManager.Instance.GameObjectSelected(aSelectedGameObject);
        selectedGameObject = aSelectedGameObject;
        // Each newly selected object opens on its first script.
        SetCurrentIndex(0);
        LoadScriptSelect();
    }

    public void ScriptButtonPressed() {
        // The clicked title button is identified through the EventSystem's currently selected
        // object.
        ScriptButtonAtIndexPressed(ScriptButtonIndex(EventSystem.current.currentSelectedGameObject));
    }

    private void ScriptButtonAtIndexPressed(int newIndex) {
        int oldIndex = currentIndex;
        // Clicking the title of the script already open starts renaming it; clicking another title
        // stores the current code and switches.
        if (newIndex == oldIndex) {
            EditTitleAtIndex(currentIndex);
        } else {
            ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, oldIndex, codeWindowText.text);
            if (!running) {
                StopRunning();
            }

            SetCurrentIndex(newIndex);
        }
    }

    public void ShowInterface(bool show) {
        interfaceObject.SetActive(show);
        showButton.gameObject.SetActive(!show);
    }

    public void AddNewScript() {
        // The interface stays hidden while a name is typed, and CheckForScriptNameSubmit shows it
        // again once a name is accepted; passing the script count as the index marks this as a new
        // script.
        interfaceObject.SetActive(false);
        EditTitleAtIndex(ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject));
    }

    public void DeleteScript() {
        ScriptManager.Instance.Delete(selectedGameObject, currentIndex);

        int numScripts = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);
        // Moves to the previous script; if the first was deleted it moves to the new last script,
        // and if none remain it empties the editor. Example: deleting index 0 of three leaves a
        // count of 2, so index 1 is selected.
        if (currentIndex - 1 < 0) {
            if (numScripts - 1 >= 0) {
                SetCurrentIndex(numScripts - 1);
            } else {
                codeWindowText.text = string.Empty;
            }
        } else {
            SetCurrentIndex(currentIndex - 1);
        }

        LoadScriptSelect();
        if (numScripts <= 0) {
            EditTitleAtIndex(0);
        }

        StopRunning();
    }

    public void SaveScript() {
        // The cache is updated first so that Save writes the editor's current text.
        ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, codeWindowText.text);
        ScriptManager.Instance.Save(selectedGameObject, currentIndex);

        if (!running) {
            StopRunning();
        }
    }

    public void SaveAllScripts() {
        ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, codeWindowText.text);
        ScriptManager.Instance.SaveAll();

        if (!running) {
            StopRunning();
        }
    }

    public void Clear() {
        ClearDebugText();
    }

    public void Reset() {
        ScriptManager.Instance.Reset();
        StopRunning();
    }

    public void RunOnce() {
        ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, codeWindowText.text);

        // A continuous run is stopped before the single step.
        if (running) {
            StopRunning();
        }
        ScriptManager.Instance.RunOnce();
    }

    public void ToggleRunning() {
        // The flag is flipped to choose a branch; StartRunning and StopRunning then set it again
        // along with the label.
        running = !running;
        if (running) {
            StartRunning();
        } else {
            StopRunning();
        }
    }

    private void StartRunning() {
        ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, codeWindowText.text);

        running = true;
        runButtonText.text = "Stop";
        ScriptManager.Instance.StartRunning();
    }

    private void StopRunning() {
        running = false;
        runButtonText.text = "Run";
        ScriptManager.Instance.StopRunning();
    }

    public void Submit() {
        ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, codeWindowText.text);
        AddSuccessLine("This is a single level demo. Follow @example_studio or subscribe at studio.example for updates.", preserve: true);
    }

    public void SwitchCameras() {
        cameraIndex++;
        // Cycles through the cameras, wrapping to 0, and activates only the camera at cameraIndex.
        if (cameraIndex >= cameras.Length) {
            cameraIndex = 0;
        }

        for (int i = 0; i < cameras.Length; i++) {
            cameras[i].gameObject.SetActive(i == cameraIndex);
        }
    }

    public void GoalComplete() {
        AddSuccessLine("Basket Made!");
    }

    public void AddSuccessLine(string text, bool preserve = false, bool gameObjectSpecific = false) {
        AddDebugInfo("Success", text, "green", preserve, gameObjectSpecific);
    }

    /// <summary>
    /// AddDebugLine, AddWarningLine and AddErrorLine are attached to Delegates text events in
    /// Awake; each wrapper supplies only a label and a colour.
    /// </summary>
    public void AddDebugLine(string text, bool preserve = false, bool gameObjectSpecific = false) {
        AddDebugInfo("Debug", text, "white", preserve, gameObjectSpecific);
    }

    public void AddWarningLine(string text, bool preserve = false, bool gameObjectSpecific = false) {
        AddDebugInfo("Warning", text, "yellow", preserve, gameObjectSpecific);
    }

    public void AddErrorLine(string text, bool preserve = false, bool gameObjectSpecific = false) {
        AddDebugInfo("Error", text, "red", preserve, gameObjectSpecific);
    }

    /// <summary>
    /// A null object clears the preserved lines not tied to any object; otherwise only that
    /// object's preserved block is dropped.
    /// </summary>
    public void ClearPreservedText(GameObject relevantGameObject) {
        if (relevantGameObject != null) {
            ClearPreservedText(relevantGameObject.name);
        } else {
            nonGameObjectSpecificText = string.Empty;
        }
    }

    public void ClearPreservedText(string relevantGameObjectName) {
        // Removing a name that has no entry leaves the dictionary unchanged.
        gameObjectSpecificText.Remove(relevantGameObjectName);
    }

    private void AddDebugInfo(string type, string text, string color, bool preserve, bool gameObjectSpecific) {
        // A separator is added before every entry after the first, so the live log never ends in a
        // newline.
        if (allDebugText.Length > 0) {
            allDebugText += "\n";
        }
        // Strips the current scene's script path prefix so messages show paths relative to it.
        text = text.Replace(ScriptManager.Instance.scriptCache.PathForCurrentScene() + "/", string.Empty);
        // Wraps the entry in colour tags; for example, type Error with text x becomes
        // <color=red>Error: x</color>.
        text = "<color=" + color + ">" + type + ": " + text + "</color>";
        allDebugText += text;
        debugWindowText.text = allDebugText;

        if (preserve) {
            if (gameObjectSpecific) {
                // Object-specific preserved lines are filed under the selected object's name, each
                // ending in a newline.
                if (!gameObjectSpecificText.ContainsKey(selectedGameObject.name)) {
                    gameObjectSpecificText[selectedGameObject.name] = string.Empty;
                }
                gameObjectSpecificText[selectedGameObject.name] += text + "\n";
            } else {
                nonGameObjectSpecificText += text + "\n";
            }
        }

        // Canvases are rebuilt so the scroll rect sees the new content height before it scrolls to
        // the bottom (normalized position 0).
        Canvas.ForceUpdateCanvases();
        debugWindowScrollRect.verticalNormalizedPosition = 0.0f;
        Canvas.ForceUpdateCanvases();
    }

    private void ClearDebugText() {
        Canvas.ForceUpdateCanvases();
        // Rebuilds the log from preserved lines only: the lines tied to no object first, then each
        // object's block in dictionary order.
        allDebugText = string.Empty;

        allDebugText += nonGameObjectSpecificText;
        foreach (string key in gameObjectSpecificText.Keys) {
            allDebugText += gameObjectSpecificText[key];
        }

        // Drops the trailing newline that preserved blocks end with, matching the separator style
        // AddDebugInfo uses.
        if (allDebugText.Length > 0) {
            allDebugText = allDebugText.Remove(allDebugText.Length - 1);
        }
        debugWindowText.text = allDebugText;

        Canvas.ForceUpdateCanvases();
    }

    // Quick Data Editing Section

    private int ScriptButtonIndex(GameObject scriptButtonObject) {
        // Matches by instance ID and returns -1 when the object is not one of the title buttons.
        for (int i = 0; i < scriptButtons.Count; i++) {
            if (scriptButtons[i].gameObject.GetInstanceID() == scriptButtonObject.GetInstanceID()) {
                return i;
            }
        }

        return -1;
    }

    private void LoadScriptSelect() {
        int numScripts = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);

        // Clones buttons until there is one per script; extra buttons are kept for later reuse.
        while (numScripts > scriptButtons.Count) {
            AddNewScriptButton();
        }

        for (int i = 0; i < scriptButtons.Count; i++) {
            bool shouldActivate = i < numScripts;
            scriptButtons[i].gameObject.SetActive(shouldActivate);
            if (shouldActivate) {
                UpdateTitleAtIndex(i);
            }
        }

        // With no scripts, the plus button returns to its original place and naming a first script
        // starts at once; otherwise it moves one step below the last visible button and the input
        // field is hidden.
        if (numScripts == 0) {
            plusButton.anchoredPosition = originalPlusButtonAnchoredPosition;
            EditTitleAtIndex(0);
        } else {
            plusButton.anchoredPosition = scriptButtons[numScripts - 1].anchoredPosition - new Vector2(0.0f, plusButton.sizeDelta.y + MIN_BUTTON_SPACING);
            inputField.gameObject.SetActive(false);
        }
    }

    private void AddNewScriptButton() {
        // Each new title button is a copy of the plus button, so it takes the plus button's
        // current position; the plus button then moves down by its height plus spacing, and the
        // input field follows it.
        GameObject newScriptButton = Instantiate(plusButton.gameObject, Vector3.zero, Quaternion.identity);
        newScriptButton.transform.SetParent(plusButton.parent, false);
        Button scriptButton = newScriptButton.GetComponent<Button>();
        // Listeners cloned from the plus button are removed so the copy selects a script instead
        // of adding one.
        scriptButton.onClick.RemoveAllListeners();
        scriptButton.onClick.AddListener(ScriptButtonPressed);
        RectTransform scriptButtonRectTransform = (RectTransform)newScriptButton.transform;
        scriptButtonRectTransform.anchoredPosition = plusButton.anchoredPosition;
        scriptButtonRectTransform.localScale = plusButton.localScale;
        scriptButtons.Add(scriptButtonRectTransform);
        plusButton.anchoredPosition -= new Vector2(0, plusButton.sizeDelta.y + MIN_BUTTON_SPACING);
        inputField.GetComponent<RectTransform>().anchoredPosition = plusButton.anchoredPosition;
    }

    private void EditTitleAtIndex(int titleIndex) {
        int numScripts = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);
        // An index at or beyond the count means a new script, so an empty field is placed at the
        // plus button; otherwise the field covers that title button, prefilled with its name.
        if (titleIndex >= numScripts) {
            inputField.text = string.Empty;
            inputField.GetComponent<RectTransform>().anchoredPosition = plusButton.anchoredPosition;
        } else {
            inputField.text = ScriptManager.Instance.scriptCache.ComponentName(selectedGameObject, titleIndex);
            inputField.GetComponent<RectTransform>().anchoredPosition = scriptButtons[titleIndex].anchoredPosition;
        }

        inputField.gameObject.SetActive(true);
        inputField.ActivateInputField();
        inputField.Select();

        editingTitleIndex = titleIndex;
        // The screen rectangle is captured after positioning, so outside-click checks use the
        // field's new place.
        inputFieldScreenRect = RectTransformToScreenSpace(inputField.GetComponent<RectTransform>());
    }

    private void UpdateTitleAtIndex(int titleIndex) {
        Text text = scriptButtons[titleIndex].GetComponentInChildren<Text>();
        string scriptTitle = ScriptManager.Instance.scriptCache.ComponentName(selectedGameObject, titleIndex);
        text.text = scriptTitle;

        string buttonText = text.text;
        if (buttonText != ScriptManager.Instance.scriptCache.ComponentName(selectedGameObject, titleIndex) || (titleIndex == currentIndex && codeWindowText.text != ScriptManager.Instance.scriptCache.ComponentCode(selectedGameObject, titleIndex)) || ScriptManager.Instance.scriptCache.ComponentHasChanged(selectedGameObject, titleIndex)) {
            // An asterisk marks a title whose cached state is reported as changed, or, for the
            // current script, differs from the editor.
            buttonText += '*';
        }
        text.text = buttonText;
    }

    private void CheckForScriptNameSubmit() {
        int numScripts = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);
        // A new script is being named when the edit index equals the script count, as AddNewScript
        // and an empty list set it.
        bool creatingNewScript = editingTitleIndex == numScripts;
        bool clickedOutsideInputField = false;
        // Holding Return, or holding the left mouse button outside the field, counts as
        // submitting; the mouse is not checked while Return is held.
        bool submittedWithKeyboard = Input.GetKey(KeyCode.Return);
        if (!submittedWithKeyboard && Input.GetMouseButton(0)) {
            Vector2 mousePos = Input.mousePosition;
            // Input.mousePosition has y measured from the bottom; flipping it matches the
            // top-origin rectangle from RectTransformToScreenSpace.
            Vector2 flippedMousePos = new Vector2(mousePos.x, Screen.height - mousePos.y);

            clickedOutsideInputField = !inputFieldScreenRect.Contains(flippedMousePos);
        }

        string inputValue = inputField.text;
        if (submittedWithKeyboard || clickedOutsideInputField) {
            // Empty names and titles that ComponentTitleExists reports are refused; editing stays
            // open and is checked again the next frame.
            if (inputValue.Length == 0 || ScriptManager.Instance.scriptCache.ComponentTitleExists(selectedGameObject, inputValue, editingTitleIndex)) {
                return;
            }
            // Preserved log lines for this object are dropped once a name is accepted.
            ClearPreservedText(selectedGameObject);
            if (creatingNewScript) {
                ScriptManager.Instance.scriptCache.AddNewComponent(selectedGameObject, inputValue);
                // For a new script, the editor is either reloaded at the current index or switched
                // to the new script through the same path as a button click, which stores the old
                // code first.
                if (currentIndex == editingTitleIndex) {
                    SetCurrentIndex(currentIndex);
                } else {
                    ScriptButtonAtIndexPressed(editingTitleIndex);
                }
            } else {
                ScriptManager.Instance.scriptCache.SetComponentName(selectedGameObject, currentIndex, inputValue);
            }
            if (!running) {
                StopRunning();
            }
            LoadScriptSelect();

            interfaceObject.SetActive(true);
            // Ends editing so that Update stops polling.
            editingTitleIndex = -1;
        }
    }

    /// <summary>
    /// Builds a screen rectangle with a top-left origin: size is scaled by lossyScale, then x and y
    /// move from the pivot to the corner. Example: pivot (0.5,0.5), size 100x20, position (200,300)
    /// on a 600-high screen gives x 150 and y 600-300-10 = 290.
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform) {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
        rect.x -= transform.pivot.x * size.x;
        rect.y -= (1.0f - transform.pivot.y) * size.y;
        return rect;
    }

    private void SetCurrentIndex(int newIndex) {
        // Loads the cached code for the new index into the editor without storing the old text;
        // callers that need it kept store it first.
        currentIndex = newIndex;
        codeWindowText.text = ScriptManager.Instance.scriptCache.ComponentCode(selectedGameObject, currentIndex);
    }
}
