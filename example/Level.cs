// The host's part of the game: builds the scenes that Unity would load from scene files, runs the
// stand-in's frame loop and turns typed commands into the input and physics events Unity would deliver.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// Holds the scene that Load builds between commands. ui is set only for the basketball level, and
/// Command and PrintScreen treat a null ui as the Benchmark03 scene.
/// </summary>
public static class Level
{
	static ProgrammingUI ui;
	/// <summary>
	/// The ball that LoadBasketball makes. The trigger command passes its Collider as the other
	/// collider, so it relies on the basketball level.
	/// </summary>
	static GameObject ball;

	// No arguments: the level; "files": the level with scripts loaded from their files;
	// "Benchmark03 SPAWNTYPE COUNT": the Benchmark03 scene.
	public static void Load(string[] args) {
		// Reset first, because only LoadBasketball sets ui and a null ui is what marks the
		// Benchmark03 scene.
		ui = null;
		// The benchmark needs exactly three words; any other count falls through to the level. For
		// example, "Benchmark03 1" loads the basketball level with fromFiles false.
		if (args.Length == 3 && args[0] == "Benchmark03") {
			Player.LoadScene("Benchmark03");
			GameObject root = Make("Benchmark03", null);
			// The root stays inactive while the benchmark's fields are set, so any Awake on
			// Benchmark03 runs only at the activation below and sees SpawnType, NumberOfNPC and
			// TheFont already set.
			root.SetActive(false);
			Benchmark03 benchmark = Make("Benchmark", root.transform, typeof(Benchmark03)).GetComponent<Benchmark03>();
			// A word that is not a whole number makes int.Parse throw a FormatException.
			benchmark.SpawnType = int.Parse(args[1]);
			benchmark.NumberOfNPC = int.Parse(args[2]);
			benchmark.TheFont = new Font("Arial");
			root.SetActive(true);
		} else {
			LoadBasketball(args.Length > 0 && args[0] == "files");
		}
		// One frame runs Start on the new scene's scripts before the first screen is printed.
		Player.Frame();
		PrintScreen();
	}

	// Built under an inactive root and activated once, so every object exists before the first Awake.
	static void LoadBasketball(bool fromFiles) {
		Player.LoadScene("Basketball");
		Transform root = Make("Basketball", null).transform;
		root.gameObject.SetActive(false);
		Make("GameManager", root, typeof(GameManager)).GetComponent<GameManager>().loadFromUI = !fromFiles;
		Make("Delegates", root, typeof(Delegates));
		Make("ScriptManager", root, typeof(ScriptManager));

		ball = Make("Ball", root, typeof(Rigidbody), typeof(Collider), typeof(DynamicGameObjectScript), typeof(BasketBallBounceScript));
		ball.transform.position = new Vector3(0, 1, -4);
		for (int i = 0; i < 7; i++)
			Make("Bounce " + i, ball.transform, typeof(AudioSource));
		GameObject basket = Make("Basket", root, typeof(Collider), typeof(AudioSource), typeof(DynamicGameObjectScript), typeof(BasketMadeScript));
		basket.transform.position = new Vector3(0, 3, 4);
		basket.GetComponent<BasketMadeScript>().basketMadeAudioSource = basket.GetComponent<AudioSource>();
		Make("Rim", basket.transform, typeof(Collider), typeof(BasketComponentScript));
		Make("Net", basket.transform, typeof(Collider), typeof(BasketComponentScript));
		Camera mainCamera = Make("Main Camera", root, typeof(Camera)).GetComponent<Camera>();
		Camera sideCamera = Make("Side Camera", root, typeof(Camera)).GetComponent<Camera>();
		// Only the main camera starts active. PrintScreen names the first active camera in
		// ui.cameras, so at least one must stay active or First throws.
		sideCamera.gameObject.SetActive(false);

		GameObject canvas = Make("Canvas", root, typeof(ProgrammingUI));
		ui = canvas.GetComponent<ProgrammingUI>();
		ui.selectedGameObject = ball;
		ui.cameras = new[] { mainCamera, sideCamera };
		ui.interfaceObject = Make("Interface", canvas.transform);
		Transform window = ui.interfaceObject.transform;
		// Widget takes x and y as anchoredPosition, then width and height; for example, the goal
		// text sits at (15, -15) and is 800 by 30.
		ui.goalText = Widget("Goal", window, 15, -15, 800, 30).AddComponent<Text>();
		ui.goalText.text = "Make a basket: the ball through the rim and the net.";
		ui.codeWindow = (RectTransform)Widget("Code Window", window, 15, -60, 800, 325).transform;
		ui.codeWindowText = ui.codeWindow.gameObject.AddComponent<TMP_InputField>();
		ui.debugWindow = (RectTransform)Widget("Debug Window", window, 15, 50, 800, 70).transform;
		ui.debugWindowScrollRect = ui.debugWindow.gameObject.AddComponent<ScrollRect>();
		ui.debugWindowText = ui.debugWindow.gameObject.AddComponent<Text>();
		ui.plusButton = (RectTransform)Button("+", window, 880, -60, null).transform;
		// labels and handlers are parallel arrays: the i-th label's button runs the i-th handler,
		// so both must keep the same length and order. With 10 labels the buttons sit at x = 15,
		// 115, ... 915, all at y = 10.
		string[] labels = { "Delete", "Save", "Save All", "Clear", "Reset", "Run Once", "Run", "Submit", "Camera", "Hide" };
		// The method groups are bound to the current ui now; the Hide entry is a lambda, so it
		// reads ui when pressed.
		Action[] handlers = { ui.DeleteScript, ui.SaveScript, ui.SaveAllScripts, ui.Clear, ui.Reset, ui.RunOnce, ui.ToggleRunning, ui.Submit, ui.SwitchCameras, () => ui.ShowInterface(false) };
		for (int i = 0; i < labels.Length; i++) {
			GameObject button = Button(labels[i], window, 15 + i * 100, 10, handlers[i]);
			// The Run button's caption Text is handed to ProgrammingUI, and PrintScreen prints it
			// as the Run button line.
			if (labels[i] == "Run") ui.runButtonText = button.transform.GetComponentInChildren<Text>();
			if (labels[i] == "Reset") ui.bottomButton = (RectTransform)button.transform;
		}
		// Show sits directly under the canvas, not inside Interface, so it stays reachable while
		// the interface is hidden; it starts inactive.
		ui.showButton = Button("Show", canvas.transform, 15, -15, () => ui.ShowInterface(true)).GetComponent<Button>();
		ui.showButton.gameObject.SetActive(false);
		// The name field also sits outside Interface; the type command writes into it whenever it
		// is active, and into the code window otherwise.
		ui.inputField = Widget("Name Field", canvas.transform, 880, -60, 120, 30).AddComponent<InputField>();
		// Activating the root wakes everything built above in one pass: each object's components
		// in the order they were added, then its children.
		root.gameObject.SetActive(true);
	}

	/// <summary>
	/// Components are added in the order given; a null parent makes a root object.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] components) {
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent, false);
		foreach (Type type in components)
			gameObject.AddComponent(type);
		return gameObject;
	}

	static GameObject Widget(string name, Transform parent, float x, float y, float width, float height) {
		// Adding a RectTransform replaces the object's plain Transform, so the returned object's
		// transform is this rect.
		RectTransform rect = Make(name, parent, typeof(RectTransform)).GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(x, y);
		rect.sizeDelta = new Vector2(width, height);
		return rect.gameObject;
	}

	static GameObject Button(string label, Transform parent, float x, float y, Action onClick) {
		// Every button is 90 by 30, which leaves 10 between neighbours at the 100 steps
		// LoadBasketball uses. Its caption is a child named Text holding the label, and Label and
		// Press match against that caption.
		GameObject button = Widget(label, parent, x, y, 90, 30);
		button.AddComponent<Button>();
		// A null onClick, as for the + button, adds no listener.
		if (onClick != null) button.GetComponent<Button>().onClick.AddListener(() => onClick());
		Make("Text", button.transform, typeof(Text)).GetComponent<Text>().text = label;
		return button;
	}

	// Runs one typed command, then one frame with its event; false once the game has quit.
	public static bool Command(string line) {
		// Splits into at most two parts: the command word and the rest, which keeps its spaces.
		// For example, "type a b" gives type and "a b". An empty line gives one empty word, which
		// reaches the default case.
		string[] words = line.Trim().Split(' ', 2);
		string argument = words.Length > 1 ? words[1] : string.Empty;
		Action input = null;
		// Commands that use ProgrammingUI or the ball are refused in the Benchmark03 scene, where
		// ui is null, before they reach it.
		if (ui == null && new[] { "type", "code", "enter", "mouse", "collide", "trigger" }.Contains(words[0])) {
			Console.WriteLine("This scene has no level: " + words[0] + " does nothing here.");
			return true;
		}
		switch (words[0]) {
		case "click":
			input = Send(argument, "OnMouseDown");
			break;
		case "press":
			input = Press(argument);
			break;
		case "type":
			// The empty action still lets the frame below run, so scripts see the new text in an
			// Update.
			if (Player.IsActive(ui.inputField.gameObject)) ui.inputField.text = argument;
			else ui.codeWindowText.text = argument;
			input = () => { };
			break;
		case "code":
			// The path is taken as given, relative to the working directory. A missing file prints
			// a message and leaves input null, so no frame runs.
			if (File.Exists(argument)) {
				ui.codeWindowText.text = File.ReadAllText(argument);
				input = () => { };
			} else {
				Console.WriteLine("No file " + argument);
			}
			break;
		// Return is held for exactly one frame and released after it, so Input.GetKey reports it
		// in that frame only.
		case "enter":
			Player.KeysHeld.Add(KeyCode.Return);
			Player.Frame();
			Player.KeysHeld.Clear();
			return true;
		case "mouse":
			// Expects two numbers, x then y, as screen coordinates. With one number point[1] is
			// out of range, and a non-number makes float.Parse throw.
			string[] point = argument.Split(' ');
			Player.MousePosition = new Vector3(float.Parse(point[0]), float.Parse(point[1]), 0);
			Player.MouseHeld = true;
			Player.Frame();
			Player.MouseHeld = false;
			return true;
		// Runs that many frames with no events; zero or a negative count runs none.
		case "frames":
			for (int i = int.Parse(argument); i > 0; i--)
				Player.Frame();
			return true;
		case "collide":
			// A new, empty Collision is passed as the only argument.
			input = Send(argument, "OnCollisionEnter", new Collision());
			break;
		case "trigger":
			// The ball's Collider is passed as the other collider, as though the ball entered the
			// named object's trigger.
			input = Send(argument, "OnTriggerEnter", ball.GetComponent<Collider>());
			break;
		case "screen":
			PrintScreen();
			return true;
		case "quit":
			Player.Quit();
			return false;
		default:
			Console.WriteLine("Unknown command: " + line);
			return true;
		}
		// A null input means the command found no target, so no frame runs for it.
		if (input != null) Player.Frame(input);
		return true;
	}

	/// <summary>
	/// Only active objects match, and when names repeat, the earliest made wins.
	/// </summary>
	static GameObject ObjectNamed(string name) {
		return Player.Objects.FirstOrDefault(o => o.name == name && Player.IsActive(o));
	}

	// Mouse, collision and trigger messages reach only an object with a Collider, as in Unity.
	static Action Send(string name, string message, params object[] args) {
		// The target is looked up when the command is read, but its Collider is checked inside the
		// frame, as the event is delivered.
		GameObject target = ObjectNamed(name);
		if (target == null) {
			Console.WriteLine("No object " + name);
			return null;
		}
		return () => { if (target.GetComponent<Collider>() != null) Player.Send(target, message, args); };
	}

	// A script button goes by its title, without a trailing *.
	static Action Press(string label) {
		// Finding every button with the label first lets the message tell a hidden button apart
		// from one that does not exist.
		Button[] buttons = Player.Objects.Select(o => o.GetComponent<Button>()).Where(b => b != null && Label(b) == label).ToArray();
		Button button = buttons.FirstOrDefault(b => Player.IsActive(b.gameObject));
		if (button == null) {
			Console.WriteLine(buttons.Length > 0 ? "The " + label + " button is hidden." : "No button " + label);
			return null;
		}
		return () => {
			// The button is selected before its listeners run, so a handler that reads
			// currentSelectedGameObject finds this button.
			EventSystem.current.currentSelectedGameObject = button.gameObject;
			button.onClick.Invoke();
		};
	}

	/// <summary>
	/// A caption "ABC*" matches the label "ABC".
	/// </summary>
	static string Label(Button button) { return button.GetComponentInChildren<Text>().text.TrimEnd('*'); }

	public static void PrintScreen() {
		// Starts with the active scene's name, e.g. "== Basketball ==".
		StringBuilder screen = new StringBuilder("== " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==\n");
		// Without a level, lists every TextMeshPro and TextMesh on any object, active or not.
		if (ui == null) {
			foreach (GameObject label in Player.Objects) {
				TextMeshPro pro = label.GetComponent<TextMeshPro>();
				TextMesh mesh = label.GetComponent<TextMesh>();
				if (pro != null)
					screen.AppendLine("TextMeshPro \"" + pro.text + "\" at " + label.transform.position + ": size " + pro.fontSize + ", color " + pro.color + ", alignment " + pro.alignment);
				if (mesh != null)
					screen.AppendLine("TextMesh \"" + mesh.text + "\" at " + label.transform.position + ": size " + mesh.fontSize + ", color " + mesh.color + ", anchor " + mesh.anchor + ", font " + mesh.font.name + ", material " + label.GetComponent<Renderer>().sharedMaterial.name);
			}
			Console.Write(screen);
			return;
		}
		if (Player.IsActive(ui.interfaceObject)) {
			// currentIndex is a private field of ProgrammingUI read by reflection; if it is
			// renamed there, this line fails at run time.
			int current = (int)typeof(ProgrammingUI).GetField("currentIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
			// Script buttons are the active clones that share the + button's parent. Their
			// captions are listed in creation order, the current one in brackets, with + last,
			// e.g. "A | [B] | +".
			var titles = Player.Objects.Where(o => o.transform.parent == ui.plusButton.parent && o.name.EndsWith("(Clone)") && Player.IsActive(o))
				.Select(o => o.transform.GetComponentInChildren<Text>().text).Select((title, i) => i == current ? "[" + title + "]" : title);
			screen.AppendLine("Goal: " + ui.goalText.text);
			screen.AppendLine("Scripts: " + string.Join(" | ", titles.Append("+")));
			screen.AppendLine("Code:\n" + ui.codeWindowText.text);
			screen.AppendLine("Debug:\n" + ui.debugWindowText.text);
			screen.AppendLine("Run button: " + ui.runButtonText.text);
		} else {
			screen.AppendLine("Interface hidden: Show button");
		}
		if (Player.IsActive(ui.inputField.gameObject)) screen.AppendLine("Name field: " + ui.inputField.text);
		screen.AppendLine("Camera: " + ui.cameras.First(c => Player.IsActive(c.gameObject)).name);
		foreach (GameObject programmable in Player.Objects.Where(o => o.GetComponent<DynamicGameObjectScript>() != null)) {
			Rigidbody body = programmable.GetComponent<Rigidbody>();
			// Only scripts on this very object count, and only those whose type comes from an
			// assembly with an empty Location, as one loaded from bytes reports. This leaves out
			// the built-in components.
			var scripts = programmable.transform.GetComponentsInChildren<Behaviour>().Where(c => c.gameObject == programmable && c.GetType().Assembly.Location == string.Empty)
				.Select(c => c.GetType().Name + (c.enabled ? " (enabled)" : " (disabled)")).ToArray();
			// A programmable object without a Rigidbody, such as the basket, shows no velocity or
			// gravity.
			screen.AppendLine(programmable.name + ": position " + programmable.transform.position
				+ (body == null ? string.Empty : ", velocity " + body.velocity + ", gravity " + (body.useGravity ? "on" : "off"))
				+ "; scripts: " + (scripts.Length == 0 ? "none" : string.Join(", ", scripts)));
		}
		Console.Write(screen);
	}
}
