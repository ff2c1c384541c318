// Stand-in for the Unity player itself: the loaded scene's objects, the frame loop with its messages and
// coroutines, and the input that the start says is held. The start in example/ drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
	public static class Player
	{
		public const float FrameTime = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static int frameCount;

		public static string SceneName { get; private set; } = string.Empty;
		public static string StreamingAssetsPath { get; set; }
		public static float Time { get { return frameCount * FrameTime; } }
		public static HashSet<KeyCode> KeysHeld { get; } = new HashSet<KeyCode>();
		public static bool MouseHeld { get; set; }
		public static Vector3 MousePosition { get; set; }
		public static GameObject[] Objects { get { return objects.ToArray(); } }

		public static bool IsActive(GameObject gameObject) { return gameObject.activeInHierarchy; }

		internal static Component[] Components(bool activeOnly) {
			return objects.Where(o => !activeOnly || o.activeInHierarchy).SelectMany(o => o.components).ToArray();
		}

		// Loading a scene first destroys what the last one left.
		public static void LoadScene(string name) {
			DestroyAll();
			SceneName = name;
			frameCount = 0;
		}

		public static void Quit() {
			foreach (Component component in Components(true))
				Send(component, "OnApplicationQuit");
			DestroyAll();
		}

		// The objects made last go first, so the singletons that the rest ask for in OnDestroy go last.
		static void DestroyAll() {
			while (objects.Count > 0) {
				Transform root = objects[objects.Count - 1].transform;
				while (root.parent != null) root = root.parent;
				root.gameObject.Destroy();
			}
			routines.Clear();
		}

		// Start, Update, the coroutines and LateUpdate, for enabled behaviours on active objects. The
		// events of this frame (input, collisions) come first in the Update phase, as the event system
		// and physics deliver them; what they add is updated from the next frame on.
		public static void Frame(Action events = null) {
			frameCount++;
			foreach (MonoBehaviour behaviour in Running())
				if (!behaviour.started && IsRunning(behaviour)) {
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			MonoBehaviour[] updating = Running();
			if (events != null) Guard(events);
			foreach (MonoBehaviour behaviour in updating)
				if (behaviour.started && IsRunning(behaviour)) Send(behaviour, "Update");
			foreach (Routine routine in routines.ToArray()) {
				if (routine.owner.destroyed) routines.Remove(routine);
				else if (IsRunning(routine.owner) && frameCount >= routine.frame && Time >= routine.time - 0.0001f) Step(routine);
			}
			foreach (MonoBehaviour behaviour in Running())
				if (behaviour.started && IsRunning(behaviour)) Send(behaviour, "LateUpdate");
		}

		static MonoBehaviour[] Running() { return Components(true).OfType<MonoBehaviour>().ToArray(); }
		static bool IsRunning(MonoBehaviour behaviour) { return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy; }

		internal static void Awake(Component component) {
			if (component.awoken) return;
			component.awoken = true;
			Send(component, "Awake");
		}

		// A message from outside the loop goes to every script on the object, enabled or not.
		public static void Send(GameObject gameObject, string message, params object[] args) {
			foreach (Component component in gameObject.components.ToArray())
				Send(component, message, args);
		}

		internal static void Send(Component component, string message, params object[] args) {
			if (!(component is MonoBehaviour)) return;
			MethodInfo method = Message(component.GetType(), message);
			if (method == null) return;
			Guard(() => method.Invoke(component, method.GetParameters().Length == 0 ? null : args));
		}

		static MethodInfo Message(Type type, string message) {
			if (!messages.TryGetValue((type, message), out MethodInfo method)) {
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == message);
				messages[(type, message)] = method;
			}
			return method;
		}

		// An exception is printed as Unity's console prints it, and the game goes on.
		public static void Guard(Action action) {
			try {
				action();
			} catch (Exception exception) {
				Exception e = exception is TargetInvocationException ? exception.InnerException : exception;
				Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int frame;
			public float time;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps) { Step(new Routine { owner = owner, steps = steps }); }

		// null waits a frame, WaitForSeconds that much game time.
		static void Step(Routine routine) {
			routines.Remove(routine);
			bool more = false;
			Guard(() => more = routine.steps.MoveNext());
			if (!more) return;
			routine.frame = frameCount + 1;
			routine.time = routine.steps.Current is WaitForSeconds wait ? Time + wait.seconds : 0;
			routines.Add(routine);
		}
	}
}
