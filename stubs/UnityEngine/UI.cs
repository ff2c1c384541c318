// Stand-in for Unity's UI widgets, event system, scene manager and events: they hold their values and call
// their listeners; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine.UI
{
	public sealed class Text : Behaviour
	{
		public string text { get; set; } = string.Empty;
	}

	public sealed class InputField : Behaviour
	{
		public string text { get; set; } = string.Empty;

		public void ActivateInputField() { }
		public void Select() { }
	}

	public sealed class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}

	public sealed class Button : Behaviour
	{
		public UnityEvent onClick { get; private set; } = new UnityEvent();

		// Listeners added while the game runs are not copied.
		internal override Component Clone() {
			Button copy = (Button)base.Clone();
			copy.onClick = new UnityEvent();
			return copy;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() {
			foreach (UnityAction listener in listeners.ToArray())
				listener();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public sealed class EventSystem : Behaviour
	{
		public static EventSystem current { get; } = new EventSystem();

		// The button being clicked.
		public GameObject currentSelectedGameObject { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Player.SceneName }; }
	}
}
