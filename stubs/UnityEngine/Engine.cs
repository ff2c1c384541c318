// Stand-in for the rest of Unity's engine API that the game calls: components with no physics, rendering
// or sound behind them, the screen, input, files, logging and attributes.
using System;
using System.IO;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool useGravity { get; set; } = true;
	}

	public class Collider : Component { }

	public class Collision { }

	public sealed class Camera : Behaviour { }

	public sealed class AudioSource : Behaviour
	{
		// The speakers' stand-in.
		public void Play() { Console.WriteLine(gameObject.name + " plays"); }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
	}

	public class Material : Object { }

	public sealed class Font : Object
	{
		public Font(string name) { this.name = name; }

		public Material material { get; } = new Material { name = "Font Material" };
	}

	public enum TextAnchor { MiddleCenter = 4 }

	[RequireComponent(typeof(Renderer))]
	public sealed class TextMesh : Component
	{
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
		public int fontSize { get; set; }
		public Color color { get; set; }
		public string text { get; set; }
	}

	public sealed class Canvas : Behaviour
	{
		/// <summary>
		/// Does nothing in this stub; Unity recomputes the layout of its canvases here.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 in this stub; Unity reports the actual screen or window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public enum KeyCode { Return = 13 }

	// What the start says is held in this frame.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Player.MousePosition; } }

		public static bool GetKey(KeyCode key) { return Player.KeysHeld.Contains(key); }
		/// <summary>
		/// Only button 0 can be held in this stub; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Player.MouseHeld; }
	}

	public static class Application
	{
		public static string streamingAssetsPath { get { return Player.StreamingAssetsPath ?? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets"); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	public static class Resources
	{
		// On inactive objects too; the array is of the type asked for.
		public static Object[] FindObjectsOfTypeAll(Type type) {
			// Only components are searched here; Unity's FindObjectsOfTypeAll also returns assets
			// and other objects of the type.
			Component[] found = Player.Components(false).Where(type.IsInstanceOfType).ToArray();
			Array result = Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return (Object[])result;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
