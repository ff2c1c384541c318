/*
 * Draws a script editor through Unity's immediate-mode OnGUI. It has a code text area, a debug
 * log, a row of action buttons and a column of buttons listing the scripts of the selected object.
 * Script text, names and counts are read from ScriptManager.Instance.scriptCache on every draw,
 * and edits are written back to it. Selection is held in currentIndex and editingTitleIndex.
 * GameObjectSelected, registered in Start, resets both when the selection changes. TextureHelper
 * builds the solid-colour backgrounds the skin uses.
 */
using UnityEngine;

public class ProgrammingUIOld : MonoBehaviour
{
    public GUISkin editorStyle;
    public GameObject selectedGameObject;

    private const int X_MARGIN = 10;
    private const int Y_MARGIN = 10;
    private const int MID_MARGIN = 5;
    private const int ROUNDED_REC_DIFF = 5;

    private const int LINE_HEIGHT = 15;
    private const int CODE_AREA_WIDTH = 450;
    private const int SCROLL_BAR_WIDTH = 15;

    private const int DEBUG_AREA_HEIGHT = 70;

    private const int BUTTON_WIDTH = 120;
    private const int BUTTON_HEIGHT = 20;
    private const int BUTTON_SPACING = 5;
    private const int BUTTON_HEIGHT_PLUS_SPACING = BUTTON_HEIGHT + BUTTON_SPACING;

    private const int MAX_TITLE_LENGTH = 25;
    /// <summary>
    /// Number of trailing characters RenderTextArea compares to detect a line break typed at the
    /// end of the script.
    /// </summary>
    private const int COMPARE_CHARACTERS_COUNT = 5;

    private Vector2 codeScrollPosition;
    private Vector2 debugScrollPosition;
    /// <summary>
    /// Index of the script shown in the text area; it equals the script count while a new script is
    /// being named.
    /// </summary>
    private int currentIndex;
    private Texture2D standardButtonBackground;
    private Texture2D selectedButtonBackground;

    /// <summary>
    /// Picks whether the Run or the Stop button is drawn; only this class's buttons change it.
    /// </summary>
    bool running = false;

    /// <summary>
    /// True draws the full editor; false draws only the Show button and the bottom button row.
    /// </summary>
    bool editingCode = true;
    /// <summary>
    /// -1 means no title is being edited; otherwise it is the list row of the title field, and a
    /// value equal to the script count means a new script is being named.
    /// </summary>
    int editingTitleIndex = -1;
    string titleText = string.Empty;
    string debugText = string.Empty;

    void Start()
    {
        // Swaps the skin's box and textarea backgrounds for 2x2 textures of black at 0.75 alpha;
        // the button backgrounds are kept in fields and applied per button.
        editorStyle.GetStyle("box").normal.background = TextureHelper.MakeTexture(2, 2, new Color(0, 0, 0, 0.75f));

        editorStyle.GetStyle("textarea").normal.background = TextureHelper.MakeTexture(2, 2, new Color(0, 0, 0, 0.75f));
        editorStyle.GetStyle("textarea").focused.background = TextureHelper.MakeTexture(2, 2, new Color(0, 0, 0, 0.75f));
        standardButtonBackground = TextureHelper.MakeTexture(2, 2, new Color(0, 0, 0, 0.60f));
        selectedButtonBackground = TextureHelper.MakeTexture(2, 2, new Color(0, 0, 0, 0.90f));

        // Calling the handler once after subscribing sets up the index and naming state for the
        // object assigned in the inspector before the first OnGUI.
        Delegates.Instance.GameObjectSelectedListeners += GameObjectSelected;
        GameObjectSelected(selectedGameObject);
    }

    private void OnDestroy()
    {
        if (Delegates.Instance != null && Delegates.Instance.GameObjectSelectedListeners != null)
        {
            Delegates.Instance.GameObjectSelectedListeners -= GameObjectSelected;
        }
    }

    private void OnGUI()
    {
        GUI.skin = editorStyle;

        bool isEditingTitle = editingTitleIndex >= 0;

        // Screen height left after the top margin, two mid margins, the debug area, the button row
        // and the bottom margin; a 600 pixel screen gives 600-10-5-70-5-20-10 = 480.
        int textAreaHeight = Screen.height - Y_MARGIN - MID_MARGIN - DEBUG_AREA_HEIGHT - MID_MARGIN - BUTTON_HEIGHT - Y_MARGIN;
        if (editingCode)
        {
            if (isEditingTitle)
            {
                // While a title is edited, the code, log and bottom buttons are disabled, so only
                // the script list and title field take input; GUI.enabled is restored before the
                // list is drawn.
                GUI.enabled = false;
            }
            RenderTextArea(textAreaHeight);
            RenderDebugAndErrorTextArea(textAreaHeight);
            RenderTestAndSubmitButtons(textAreaHeight);
            if (isEditingTitle)
            {
                GUI.enabled = true;
            }
            RenderCloseAndFunctionButtons();
        }
        else
        {
            // Hidden mode draws the Show button at the top and the bottom row at the same position
            // as in full mode.
            RenderShowButton();
            if (isEditingTitle)
            {
                GUI.enabled = false;
            }
            RenderTestAndSubmitButtons(textAreaHeight);
            if (isEditingTitle)
            {
                GUI.enabled = true;
            }
        }
    }

    /// <summary>
    /// Tells ScriptManager about the new object, selects its first script and cancels any title
    /// edit. An object with no scripts goes straight into naming a new script at index 0.
    /// </summary>
    public void GameObjectSelected(GameObject aSelectedGameObject)
    {
        selectedGameObject = aSelectedGameObject;

        ScriptManager.Instance.GameObjectSelected(selectedGameObject);
        currentIndex = 0;
        editingTitleIndex = -1;
        titleText = string.Empty;

        int scriptsCount = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);

        if (scriptsCount <= 0)
        {
            editingTitleIndex = 0;
        }
    }

    public void AddDebugLine(string text)
    {
        AddDebugInfo("Debug", text, "white");
    }

    public void AddWarningLine(string text)
    {
        AddDebugInfo("Warning", text, "yellow");
    }

    public void AddErrorLine(string text)
    {
        AddDebugInfo("Error", text, "red");
    }

    /// <summary>
    /// Each entry becomes one rich-text line wrapped in a color tag, with a line break only between
    /// entries; an infinite scroll y moves the log to its end on the next draw.
    /// </summary>
    private void AddDebugInfo(string type, string text, string color)
    {
        if (debugText.Length > 0)
        {
            debugText += "\n";
        }
        debugText += "<color=" + color + ">" + type + ": " + text + "</color>";
        debugScrollPosition = new Vector2(0, float.PositiveInfinity);
    }

    private void RenderShowButton()
    {
        // Define the area.
        GUILayout.BeginArea(new Rect(
            X_MARGIN, 
            LINE_HEIGHT, 
            BUTTON_WIDTH, 
            BUTTON_HEIGHT));

        GUILayout.BeginVertical();

        if (GUILayout.Button("Show", GetStandardButtonStyle()))
        {
            editingCode = true;
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Shows the current script in a scroll view. When the text changes, it writes the text back
    /// and scrolls so the edit stays visible.
    /// </summary>
    private void RenderTextArea(int textAreaHeight)
    {
        Rect textAreaArea = new Rect(
             X_MARGIN,
             Y_MARGIN,
             CODE_AREA_WIDTH, 
             textAreaHeight);

        GUILayout.BeginArea(textAreaArea);
        GUILayout.BeginVertical();

        codeScrollPosition = GUILayout.BeginScrollView(codeScrollPosition);

        int scriptsCount = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);

        // currentIndex equals the count while a new script is being named, so the area shows empty
        // text.
        bool validIndex = (currentIndex >= 0 && currentIndex < scriptsCount);

        string currentCode = string.Empty;
        if (validIndex)
        {
            currentCode = ScriptManager.Instance.scriptCache.ComponentCode(selectedGameObject, currentIndex);
        }

        string newCode = GUILayout.TextArea(currentCode, GUILayout.ExpandHeight(true));

        // Edits are written back only for an existing script and only when no title is being
        // edited.
        bool setCode = validIndex && editingTitleIndex < 0;

        if (setCode && currentCode != newCode)
        {
            ScriptManager.Instance.scriptCache.SetComponentCode(selectedGameObject, currentIndex, newCode);

            // Walks the common prefix of old and new text, counting line breaks before the first
            // differing character, which gives the line of the edit.
            bool characterDiff = false;
            int lineChange = 0;
            for (int i = 0; i < Mathf.Min(currentCode.Length, newCode.Length); i++)
            {
                if (currentCode[i] != newCode[i])
                {
                    characterDiff = true;
                    break;
                }
                if (newCode[i] == '\n')
                {
                    lineChange++;
                }
            }
            int visibleLineCount = textAreaHeight / LINE_HEIGHT;
            int visibleLineHalf = visibleLineCount / 2;
            lineChange -= visibleLineHalf;

            // characterDiff stays false when one text is a prefix of the other, that is, when
            // characters were only added or removed at the end.
            if (characterDiff)
            {
                codeScrollPosition = new Vector2(0, lineChange * LINE_HEIGHT);
            }
            else
            {
                // We can't see the difference if it later in the line.
                // In this case we scroll to the bottom.
                codeScrollPosition = new Vector2(0, float.PositiveInfinity);
            }

            // This case overrides the scroll above: if the last five characters changed and the
            // text now ends in a line break, the view scrolls to content height minus area height,
            // measured at the area width less the scroll bar and floored at 0; content 900 high in
            // a 480 area gives 420.
            if(currentCode.Length > COMPARE_CHARACTERS_COUNT && newCode.Length > COMPARE_CHARACTERS_COUNT)
            {
                if(currentCode.Substring(currentCode.Length - COMPARE_CHARACTERS_COUNT) != newCode.Substring(newCode.Length - COMPARE_CHARACTERS_COUNT) &&
                    newCode.Substring(newCode.Length - 1) == "\n")
                {
                    GUIStyle style = editorStyle.GetStyle("textarea");
                    float height = Mathf.Max(0 ,Mathf.Round(style.CalcHeight(new GUIContent(newCode), CODE_AREA_WIDTH - SCROLL_BAR_WIDTH) - textAreaHeight));
                    codeScrollPosition = new Vector2(0, height);
                }
            }
        }

        GUILayout.EndScrollView();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void RenderDebugAndErrorTextArea(int textAreaHeight)
    {
        // Sits directly under the code area with a mid margin between them.
        Rect debugTextAreaArea = new Rect(
             X_MARGIN,
             Y_MARGIN + textAreaHeight + MID_MARGIN,
             CODE_AREA_WIDTH,
             DEBUG_AREA_HEIGHT);

        GUILayout.BeginArea(debugTextAreaArea);
        GUILayout.BeginVertical();

        debugScrollPosition = GUILayout.BeginScrollView(debugScrollPosition);
        GUILayout.Box(debugText, GUILayout.ExpandHeight(true));
        GUILayout.EndScrollView();

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void RenderTestAndSubmitButtons(int textAreaHeight)
    {
        // Top of the bottom row, just under the debug area.
        int height = Y_MARGIN + textAreaHeight + MID_MARGIN + DEBUG_AREA_HEIGHT + MID_MARGIN;
        GUILayout.BeginArea(new Rect(
            X_MARGIN,
            height,
            CODE_AREA_WIDTH,
            BUTTON_HEIGHT));

        GUILayout.BeginHorizontal();

        // Selection moves to the previous script and wraps to the last when the first is deleted.
        // With none left the index becomes 0, the count, and naming a new script starts.
        if (GUILayout.Button("Delete", GetStandardButtonStyle()))
        {
            ScriptManager.Instance.Delete(selectedGameObject, currentIndex);
            // The count is read after deletion, so the wrap goes to the new last script: with 3
            // scripts, deleting index 0 leaves 2 and selects index 1.
            int scriptsCount = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);

            currentIndex--;

            if(currentIndex < 0)
            {
                currentIndex = scriptsCount - 1;
            }

            if (scriptsCount <= 0)
            {
                editingTitleIndex = 0;
                currentIndex = 0;
            }
        }

        if (GUILayout.Button("Save File", GetStandardButtonStyle()))
        {
            // Saving also stops any run and clears the flag, so the Run button is shown again.
            ScriptManager.Instance.Save(selectedGameObject, currentIndex);
            ScriptManager.Instance.StopRunning();
            running = false;
        }
        if (GUILayout.Button("Save All", GetStandardButtonStyle()))
        {
            ScriptManager.Instance.SaveAll();
            ScriptManager.Instance.StopRunning();
            running = false;
        }
        // A label of spaces only adds a gap between the file buttons and the run buttons.
        GUILayout.Label("     ", GetStandardButtonStyle());

        if (GUILayout.Button("Reset", GetStandardButtonStyle()))
        {
            // Reset also stops running and empties the debug log.
            ScriptManager.Instance.Reset();
            ScriptManager.Instance.StopRunning();
            running = false;
            debugText = string.Empty;
        }
        if (GUILayout.Button("Run Once", GetStandardButtonStyle()))
        {
            // A single run leaves the running flag unchanged.
            ScriptManager.Instance.RunOnce();
        }
        if (running)
        {
            if (GUILayout.Button("Stop", GetStandardButtonStyle()))
            {
                ScriptManager.Instance.StopRunning();
                running = false;
            }
        }
        else 
        {
            if(GUILayout.Button("Run", GetStandardButtonStyle()))
            {
                ScriptManager.Instance.StartRunning();
                running = true;
            }
        }

        if (GUILayout.Button("Submit", GetStandardButtonStyle()))
        {
            
        }

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws the Hide button to the right of the code area, then the script list, the "+" button
    /// and the floating title field.
    /// </summary>
    private void RenderCloseAndFunctionButtons()
    {
        int x = X_MARGIN + CODE_AREA_WIDTH + MID_MARGIN;
        int y = LINE_HEIGHT;
        // Define the area.
        GUILayout.BeginArea(new Rect(
            x,
            y, 
            BUTTON_WIDTH, 
            BUTTON_HEIGHT));

        GUILayout.BeginVertical();
        
        if (GUILayout.Button("Hide", GetStandardButtonStyle()))
        {
            editingCode = false;
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();

        // The list starts below the Hide button: 15 + 2*15 + 2*5 = 55.
        y += LINE_HEIGHT * 2 + ROUNDED_REC_DIFF * 2;

        GUILayout.BeginArea(new Rect(
            x,
            y, 
            BUTTON_WIDTH,
            Screen.height - y));

        GUILayout.BeginVertical();
        int scriptsCount = ScriptManager.Instance.scriptCache.ComponentCount(selectedGameObject);

        for (int i = 0; i < scriptsCount; i++)
        {
            bool selected = i == currentIndex;

            string buttonText = ScriptManager.Instance.scriptCache.ComponentName(selectedGameObject, i);
            // An asterisk marks a script the cache reports as changed.
            if (ScriptManager.Instance.scriptCache.ComponentHasChanged(selectedGameObject, i))
            {
                buttonText += "*";
            }

            if (GUILayout.Button(buttonText, selected
                ? GetSelectedButtonStyle()
                : GetStandardButtonStyle()))
            {
                // The first click only selects a script; clicking the script that is already
                // selected starts renaming it, prefilled with its current name.
                if (currentIndex == i)
                {
                    editingTitleIndex = i;
                    titleText = ScriptManager.Instance.scriptCache.ComponentName(selectedGameObject, i);
                }
                currentIndex = i;
            }
        }

        // "+" is hidden while a title is edited. It sets both indexes to the count, so the code
        // area goes blank and the title field appears in the row after the last script.
        if (editingTitleIndex == -1 && GUILayout.Button("+", GetStandardButtonStyle()))
        {
            editingTitleIndex = scriptsCount;
            currentIndex = scriptsCount;
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();

        if (editingTitleIndex != -1)
        {
            // A rename puts the field beside the button column; a new name puts it in the column
            // at the row that "+" held. Each row is 25 pixels, so row 2 sits at y = 55 + 50 = 105.
            bool renamingScript = editingTitleIndex != scriptsCount;
            if (renamingScript)
            {
                x += BUTTON_WIDTH + BUTTON_SPACING;
            }

            Rect titlePosition = new Rect(x, y + editingTitleIndex * BUTTON_HEIGHT_PLUS_SPACING, BUTTON_WIDTH, BUTTON_HEIGHT);
            titleText = GUI.TextField(titlePosition, titleText, MAX_TITLE_LENGTH);

            // Editing ends on Enter or on a mouse press outside the field; Input.mousePosition
            // counts y from the bottom, so it is flipped into GUI coordinates before the test.
            bool editFinishedWithEnter = Event.current.isKey && Event.current.keyCode == KeyCode.Return;

            bool editFinishedWithClick = false;
            if (!editFinishedWithEnter && Input.GetMouseButton(0))
            {
                Vector2 mousePos = Input.mousePosition;
                Vector2 mousePosScreen = new Vector2(mousePos.x, Screen.height - mousePos.y);
                editFinishedWithClick = !titlePosition.Contains(mousePosScreen);
            }

            if (editFinishedWithEnter || editFinishedWithClick)
            {
                // An empty name does not end the edit; the field stays open.
                if (titleText.Length == 0)
                {
                    return;
                }

                if (renamingScript)
                {
                    ScriptManager.Instance.scriptCache.SetComponentName(selectedGameObject, currentIndex, titleText);
                }
                else
                {
                    // currentIndex already equals the old count, so after adding it points at the
                    // new script.
                    ScriptManager.Instance.scriptCache.AddNewComponent(selectedGameObject, titleText);
                }
                editingTitleIndex = -1;
            }
        }
    }

    /// <summary>
    /// Both style methods change and return the same shared "button" style, so its background is
    /// set right before each button that uses it.
    /// </summary>
    private GUIStyle GetStandardButtonStyle()
    {
        GUIStyle style = editorStyle.GetStyle("button");
        style.normal.background = standardButtonBackground;
        return style;
    }

    private GUIStyle GetSelectedButtonStyle()
    {
        GUIStyle style = editorStyle.GetStyle("button");
        style.normal.background = selectedButtonBackground;
        return style;
    }
}

public static class TextureHelper
{
    /// <summary>
    /// Fills a width by height array with one colour and uploads it to a new texture with Apply;
    /// this class only makes 2x2 textures.
    /// </summary>
    public static Texture2D MakeTexture(int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; i++)
            pix[i] = col;

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }
}
