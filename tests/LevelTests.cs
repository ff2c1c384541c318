/*
 * Xunit tests that drive the level through Level.Load and Level.Command and check only what those
 * calls print to the console. Each test instance makes its own temporary folder and points
 * Player.StreamingAssetsPath at it before loading. Load sends Console.Out to one StringWriter, and
 * Type slices out only what a run of commands adds to it. Screen then keeps the last screen dump.
 * Dispose restores the console and deletes the folder, so one test's files and output don't reach
 * the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the level in a folder of its own and types what a player would.
public class LevelTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets a fresh empty folder; Save
	/// writes scripts under Basketball/&lt;object&gt; inside it.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory("level").FullName;
	/// <summary>
	/// Kept so Dispose can put the console back after Load redirects it; otherwise later tests
	/// would keep printing into this test's writer.
	/// </summary>
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Never cleared, so it holds everything printed since the first Load of the test.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public void Dispose() {
		Console.SetOut(console);
		Directory.Delete(folder, true);
	}

	/// <summary>
	/// Returns the whole writer, so a second Load in one test also returns the first load's text;
	/// Screen and the Benchmark03 counts still work on it.
	/// </summary>
	string Load(params string[] args) {
		Player.StreamingAssetsPath = folder;
		Console.SetOut(output);
		Level.Load(args);
		return output.ToString();
	}

	// Types the commands, then returns what they printed and the screen after them.
	string Type(params string[] commands) {
		// The offset where this batch starts, so the result holds only this batch's output.
		int start = output.ToString().Length;
		// A final "screen" command is added, so every result ends with a screen dump; Type("click
		// Basket") runs "click Basket" and then "screen".
		foreach (string command in commands.Append("screen"))
			Level.Command(command);
		return output.ToString().Substring(start);
	}

	/// <summary>
	/// Takes the text from the last "== " on, which is the latest screen dump in the output. If "==
	/// " is missing, LastIndexOf gives -1 and Substring throws.
	/// </summary>
	static string Screen(string printed) { return printed.Substring(printed.LastIndexOf("== ")); }
	/// <summary>
	/// Regex.Escape makes characters such as "(", "[", "*" and "|" match literally; the result is
	/// the number of non-overlapping matches.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }
	/// <summary>
	/// Script("Spin", "") gives "using UnityEngine; public class Spin : MonoBehaviour {  }" with
	/// two spaces, and one test compares the editor text against exactly that.
	/// </summary>
	static string Script(string name, string body) { return "using UnityEngine; public class " + name + " : MonoBehaviour { " + body + " }"; }

	/// <summary>
	/// Creates the directory first because File.WriteAllText does not create it; tests call this
	/// before Load so the file is there when the level reads its folder.
	/// </summary>
	void Save(string objectName, string name, string code) {
		Directory.CreateDirectory(Path.Combine(folder, "Basketball", objectName));
		File.WriteAllText(Path.Combine(folder, "Basketball", objectName, name + ".cs"), code);
	}

	/// <summary>
	/// One log line per Start and one per Update, so a test counts frames by counting "Debug:
	/// Update".
	/// </summary>
	const string Counter = "void Start() { HotfixDebug.Log(\"Start\"); } void Update() { HotfixDebug.Log(\"Update\"); }";

	/// <summary>
	/// With no saved files the name field is open; once Ball/Spin.cs exists, Spin is listed with no
	/// star and its component starts disabled.
	/// </summary>
	[Fact]
	public void TheLevelStartsWithTheNameFieldOpenOrWithItsSavedScriptsPaused() {
		string screen = Screen(Load());
		Assert.Contains("<color=white>Debug: It's usually helpful to reset before running or running once.</color>", screen);
		Assert.Contains("Name field: \n", screen);

		Save("Ball", "Spin", Script("Spin", ""));
		screen = Screen(Load());
		Assert.Contains("Scripts: [Spin] | +", screen);
		Assert.DoesNotContain("Name field", screen);
		Assert.Contains("scripts: Spin (disabled)", screen);
	}

	/// <summary>
	/// "Ball Spin" is expected to give the title "Ball Spin*" and the class name BallSpin. Then an
	/// empty name, and then the name BallSpin that is already in use, must both leave the field
	/// open.
	/// </summary>
	[Fact]
	public void ANameAndEnterAddAScriptWithTheTemplateButAnEmptyOrUsedNameKeepsTheFieldOpen() {
		Load();
		string screen = Type("type Ball Spin", "enter");
		Assert.Contains("Scripts: [Ball Spin*] | +", screen);
		Assert.Contains("public class BallSpin : MonoBehaviour", screen);

		screen = Type("press +", "enter", "type BallSpin", "enter");
		Assert.Contains("Interface hidden", screen);
		Assert.Contains("Name field: BallSpin", screen);
		Assert.Contains("<color=yellow>Warning: An unsaved file already has that name.</color>", Type("type Other", "enter"));
	}

	[Fact]
	public void PressingTheCurrentScriptRenamesIt() {
		Load();
		string screen = Type("type Spin", "enter", "press Spin", "type Roll", "enter");
		Assert.Contains("Scripts: [Roll*] | +", screen);
	}

	[Fact]
	public void ClickingAnObjectSelectsItAndKeepsTheEditorTextWithTheObjectItWasTypedFor() {
		Load();
		Type("type Spin", "enter", "type // ball code");
		string screen = Type("click Basket");
		Assert.Contains("Code:\n\n", screen);
		Assert.Contains("Name field: \n", screen);

		screen = Type("type Hoop", "enter", "click Ball");
		Assert.Contains("Scripts: [Spin*] | +", screen);
		Assert.Contains("Code:\n// ball code\n", screen);
	}

	[Fact]
	public void AnObjectWithNoScriptCanBeSelectedAndRun() {
		Load();
		string printed = Type("click Basket", "press Run");
		Assert.DoesNotContain("Exception", printed);
		Assert.Contains("Run button: Stop", printed);
	}

	[Fact]
	public void RunStartsAndUpdatesTheScriptsEveryFrameAndStopPausesThem() {
		Load();
		// Two frames after Run give one Start line and two Update lines.
		string screen = Type("type Counter", "enter", "type " + Script("Counter", Counter), "press Run", "frames 2");
		Assert.Equal(1, Count(screen, "Debug: Start"));
		Assert.Equal(2, Count(screen, "Debug: Update"));
		Assert.Contains("Run button: Stop", screen);
		Assert.Contains("scripts: Counter (enabled)", screen);

		// The count stays at 2, the lines from the earlier run, so none of the three frames after
		// Stop ran Update.
		screen = Type("press Stop", "frames 3");
		Assert.Equal(2, Count(screen, "Debug: Update"));
		Assert.Contains("Run button: Run", screen);
		Assert.Contains("scripts: Counter (disabled)", screen);
	}

	[Fact]
	public void RunOnceRunsTheScriptsForOneFrame() {
		Load();
		// Three frames after Run Once still give exactly one Update line.
		string screen = Type("type Counter", "enter", "type " + Script("Counter", Counter), "press Run Once", "frames 3");
		Assert.Equal(1, Count(screen, "Debug: Update"));
		Assert.Contains("scripts: Counter (disabled)", screen);
	}

	[Fact]
	public void AScriptIsCompiledWhenStoredAndLogsInColour() {
		Load();
		Type("type Hello", "enter", "type " + Script("Hello", "void Start() { HotfixDebug.Log(\"one\"); HotfixDebug.LogWarning(\"two\"); HotfixDebug.LogError(\"three\"); }"));
		// Clicking Basket prints Ball's line with Hello disabled, before any Run, so storing the
		// script is expected to add its component.
		Assert.Contains("Ball: position (0.00, 1.00, -4.00), velocity (0.00, 0.00, 0.00), gravity on; scripts: Hello (disabled)", Type("click Basket"));
		string screen = Type("press Run", "frames 1");
		Assert.Contains("<color=white>Debug: one</color>\n<color=yellow>Warning: two</color>\n<color=red>Error: three</color>", screen);
	}

	[Fact]
	public void TypesThatCannotBeCreatedAreSkippedAndTheRestStillRun() {
		Load();
		// The interface cannot become a component and the iterator method is left uncalled; Hello
		// must still start and stay enabled.
		string code = "using UnityEngine; public interface IScore { } public class Hello : MonoBehaviour { System.Collections.IEnumerator Later() { yield return null; } void Start() { HotfixDebug.Log(\"one\"); } }";
		string screen = Type("type Hello", "enter", "type " + code, "press Run", "frames 1");
		Assert.DoesNotContain("Exception", screen);
		Assert.Contains("Debug: one", screen);
		Assert.Contains("scripts: Hello (enabled)", screen);
	}

	[Fact]
	public void AScriptWithASyntaxErrorAddsNoComponentAndShowsItsErrorOnceAfterClearToo() {
		Load();
		// The missing semicolon must produce exactly one error line, even after Run, and no
		// component; Clear must keep that error.
		string screen = Type("type Broken", "enter", "type public class Broken : UnityEngine.MonoBehaviour { void Start() { int x = 1 } }", "press Run");
		Assert.Contains("scripts: none", screen);
		Assert.Equal(1, Count(screen, "<color=red>Error: "));
		Assert.Contains("<color=red>Error: error CS1002: ; expected</color>", Type("press Clear"));
	}

	[Fact]
	public void ClearKeepsOnlyThePreservedLines() {
		Load();
		string screen = Type("type Counter", "enter", "type " + Script("Counter", Counter), "press Run Once", "frames 1", "press Clear");
		// After Clear, the Debug section holds only the reset hint, and "Run button" follows right
		// after it.
		Assert.Contains("Debug:\n<color=white>Debug: It's usually helpful to reset before running or running once.</color>\nRun button", screen);
	}

	[Fact]
	public void ResetReturnsTheObjectsToTheirStartPoseReloadsTheScriptsAndForgetsTheTriggers() {
		Load();
		// Mover moves the Ball and sets its velocity during the one frame, so Reset has a changed
		// pose to undo.
		string body = "void Update() { transform.position = new Vector3(5, 5, 5); GetComponent<Rigidbody>().velocity = new Vector3(1, 1, 1); }";
		Type("type Mover", "enter", "type " + Script("Mover", body), "press Run", "frames 1", "trigger Rim");
		// A Rim trigger followed by a Net trigger makes a basket (see
		// TheBallThroughBothTriggersMakesABasket), so no basket here means Reset forgot the
		// earlier Rim.
		string printed = Type("press Reset", "trigger Net");
		Assert.Contains("Ball: position (0.00, 1.00, -4.00), velocity (0.00, 0.00, 0.00), gravity off; scripts: Mover (disabled)", printed);
		Assert.Contains("reloading Mover.cs", printed);
		Assert.DoesNotContain("Basket Made!", printed);
	}

	[Fact]
	public void SaveWritesTheFileOnceAndARenamedScriptsOldFileGoes() {
		Load();
		string path = Path.Combine(folder, "Basketball", "Ball");
		// The first Save writes Spin.cs and the second reports it already saved.
		Assert.Contains("<color=white>Debug: Spin.cs Saved</color>", Type("type Spin", "enter", "press Save"));
		Assert.Contains("public class Spin", File.ReadAllText(Path.Combine(path, "Spin.cs")));
		Assert.Contains("<color=white>Debug: Spin.cs Already Saved</color>", Type("press Save"));

		// Renaming Spin to Roll and saving must leave Roll.cs as the only file in the folder.
		Assert.Contains("Roll.cs Saved", Type("press Spin", "type Roll", "enter", "press Save All"));
		Assert.Equal(new[] { "Roll.cs" }, Directory.GetFiles(path).Select(Path.GetFileName));

		// Saved out of order, a new script keeps its file when the one before it is saved.
		Type("press +", "type Second", "enter", "press +", "type Third", "enter", "press Save", "press Second", "press Save");
		Assert.Equal(new[] { "Roll.cs", "Second.cs", "Third.cs" }, Directory.GetFiles(path).Select(Path.GetFileName).OrderBy(name => name));
	}

	[Fact]
	public void DeleteRemovesTheScriptItsFileAndItsComponentAndShowsThePreviousScript() {
		Load();
		// Second is the current script when Delete is pressed; the "\n" after "First (disabled)"
		// checks that Second is no longer listed after it.
		Type("type First", "enter", "type " + Script("First", ""), "press +", "type Second", "enter", "type " + Script("Second", ""), "press Save All", "press Run");
		string screen = Type("press Delete");
		Assert.Contains("Scripts: [First] | +", screen);
		Assert.Contains("Code:\n" + Script("First", ""), screen);
		Assert.Contains("scripts: First (disabled)\n", screen);
		Assert.False(File.Exists(Path.Combine(folder, "Basketball", "Ball", "Second.cs")));
	}

	/// <summary>
	/// In "files" mode a saved script shows up only after Reset, so Reset is pressed both before
	/// and after Delete.
	/// </summary>
	[Fact]
	public void DeletingTheLastScriptInFileModeLeavesNoComponent() {
		Save("Ball", "Spin", Script("Spin", ""));
		Load("files");
		Assert.Contains("scripts: Spin (disabled)", Type("press Reset"));
		string screen = Type("press Delete", "press Reset");
		Assert.Contains("Ball: position (0.00, 1.00, -4.00), velocity (0.00, 0.00, 0.00), gravity off; scripts: none", screen);
	}

	[Fact]
	public void FileModeCompilesASavedScriptOnResetAndAgainWhenSaved() {
		Save("Ball", "Hello", Script("Hello", "void Start() { HotfixDebug.Log(\"v1\"); }"));
		// In "files" mode the saved Hello is not compiled on load; pressing Reset compiles it.
		string printed = Load("files");
		Assert.DoesNotContain("Exception", printed);
		Assert.Contains("scripts: none", Screen(printed));

		Assert.Contains("scripts: Hello (disabled)", Type("press Reset"));
		// Saving the new text must recompile it, so only v2 logs when the script runs.
		string screen = Type("type " + Script("Hello", "void Start() { HotfixDebug.Log(\"v2\"); }"), "press Save", "press Run", "frames 1");
		Assert.Contains("Debug: v2", screen);
		Assert.DoesNotContain("Debug: v1", screen);
	}

	[Fact]
	public void TheBallThroughBothTriggersMakesABasket() {
		Load();
		string printed = Type("trigger Rim", "trigger Net");
		Assert.Contains("Basket plays", printed);
		Assert.Contains("<color=green>Success: Basket Made!</color>", printed);
	}

	[Fact]
	public void ABasketHearsOnlyItsOwnTriggers() {
		Load();
		// A second basket with its own rim child, built by hand beside the level's basket.
		GameObject other = new GameObject("Other Basket");
		BasketMadeScript made = other.AddComponent<BasketMadeScript>();
		made.basketMadeAudioSource = other.AddComponent<AudioSource>();
		GameObject ring = new GameObject("Other Rim");
		ring.transform.SetParent(other.transform, false);
		ring.AddComponent<Collider>();
		ring.AddComponent<BasketComponentScript>();
		Type("frames 1", "trigger Other Rim");
		// "Other Basket plays" would also contain "Basket plays", so this check covers both
		// baskets: neither may complete from rims of different baskets.
		Assert.DoesNotContain("Basket plays", Type("trigger Rim"));

		UnityEngine.Object.DestroyImmediate(other);
		// The level basket heard its own Rim earlier, so its Net now completes it.
		Assert.Contains("Basket plays", Type("trigger Net"));

		// With no basket left to hear it, a trigger is ignored.
		UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType(typeof(BasketMadeScript)));
		// With every BasketMadeScript gone, a trigger must print no exception.
		Assert.DoesNotContain("Exception", Type("trigger Rim"));
	}

	[Fact]
	public void AHarderHitPlaysAHigherBounce() {
		Load();
		// Start sets the velocity to (0, 6, 3) and one frame runs it, so the later collision uses
		// that speed.
		Type("type Throw", "enter", "type " + Script("Throw", "void Start() { GetComponent<Rigidbody>().velocity = new Vector3(0, 6, 3); }"), "press Run", "frames 1");
		Assert.Contains("Bounce 4 plays", Type("collide Ball"));
	}

	[Fact]
	public void HideShowCameraAndSubmit() {
		Load();
		// With the interface hidden, pressing Run must only report that the button is hidden.
		string printed = Type("type Spin", "enter", "press Hide", "press Run");
		Assert.Contains("The Run button is hidden.", printed);
		Assert.Contains("Interface hidden: Show button", printed);
		Assert.Contains("Run button: Run", Type("press Show"));
		Assert.Contains("Camera: Side Camera", Type("press Camera"));
		Assert.Contains("Camera: Main Camera", Type("press Camera"));
		Assert.Contains("<color=green>Success: This is a single level demo.", Type("press Submit"));
	}

	[Fact]
	public void TitlesRefreshOnceASecondWithAStarWhileAScriptHasUnsavedChanges() {
		Load();
		// Right after Save the star is still there; the titles change only at the next refresh,
		// which 50 frames reach.
		Assert.Contains("Scripts: [Spin*]", Type("type Spin", "enter", "press Save"));
		Assert.Contains("Scripts: [Spin] | +", Type("frames 50"));
		Assert.Contains("Scripts: [Spin*] | +", Type("type // edited", "frames 50"));
	}

	[Fact]
	public void OnlyTheCurrentScriptIsComparedWithTheEditor() {
		Load();
		Type("type First", "enter", "press +", "type Second", "enter", "press Save All");
		// After Save All, neither title may keep a star, although the editor holds only Second's
		// text.
		Assert.Contains("Scripts: First | [Second] | +", Type("frames 50"));
	}

	[Fact]
	public void Benchmark03SpawnsCentredYellowLabels() {
		// The arguments after Benchmark03 pick the label kind and the count: "0", "3" gives three
		// TextMeshPro labels and "1", "2" gives two TextMesh labels. The first load's lines do not
		// match the TextMesh pattern.
		string screen = Load("Benchmark03", "0", "3");
		Assert.Equal(3, Count(screen, "TextMeshPro \"@\" at (0.00, 0.00, 0.00): size 96, color RGBA(1.000, 1.000, 0.000, 1.000), alignment Center"));
		screen = Load("Benchmark03", "1", "2");
		Assert.Equal(2, Count(screen, "TextMesh \"@\" at (0.00, 0.00, 0.00): size 96, color RGBA(1.000, 1.000, 0.000, 1.000), anchor MiddleCenter, font Arial, material Font Material"));
	}
}
