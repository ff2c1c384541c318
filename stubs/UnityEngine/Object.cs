// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform): plain C# objects; UnityStandIn.Player sends them Unity's messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceID;
		int instanceID = ++lastInstanceID;
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceID; }

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			bool aIsNull = (object)a == null || a.destroyed, bIsNull = (object)b == null || b.destroyed;
			return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return instanceID; }

		internal Object Copy() {
			Object copy = (Object)MemberwiseClone();
			copy.instanceID = ++lastInstanceID;
			return copy;
		}

		/// <summary>
		/// Only a GameObject original is copied in this stub; Unity also takes a component and
		/// returns that component on the copied object.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject copy = (original as GameObject).Clone();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.AwakeAll();
			return copy as T;
		}

		public static void DestroyImmediate(Object obj) {
			if (obj is GameObject gameObject)
				gameObject.Destroy();
			else if (obj is Component component)
				component.gameObject.Remove(component);
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) { return Player.Components(true).Where(type.IsInstanceOfType).ToArray(); }

		// The stand-in destroys every object when a scene loads, so nothing is kept.
		public static void DontDestroyOnLoad(Object target) { }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Add(transform);
			Player.objects.Add(this);
		}

		internal bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only Awake can follow in this stub; Unity also sends OnEnable or OnDisable to the
		/// object's scripts.
		/// </summary>
		public void SetActive(bool value) {
			activeSelf = value;
			AwakeAll();
		}

		// Awake runs once a component is on an active object.
		internal void AwakeAll() {
			if (!activeInHierarchy) return;
			foreach (Component component in components.ToArray())
				Player.Awake(component);
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.AwakeAll();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(require.type.IsInstanceOfType))
					AddComponent(require.type);
			Component component = (Component)Activator.CreateInstance(type, true);
			if (component is RectTransform rectTransform) {
				rectTransform.Replace(transform);
				components.Remove(transform);
				transform = rectTransform;
			}
			Add(component);
			if (activeInHierarchy) Player.Awake(component);
			return component;
		}
		void Add(Component component) {
			component.gameObject = this;
			components.Add(component);
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		internal T[] GetComponentsInChildren<T>() {
			return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		internal void Remove(Component component) {
			components.Remove(component);
			if (component.awoken) Player.Send(component, "OnDestroy");
			component.destroyed = true;
		}

		internal void Destroy() {
			foreach (Transform child in transform.children.AsEnumerable().Reverse().ToArray())
				child.gameObject.Destroy();
			foreach (Component component in components.ToArray())
				Remove(component);
			transform.parent?.children.Remove(transform);
			Player.objects.Remove(this);
			destroyed = true;
		}

		// Copies the object, its children and its components' field values; Awake is left to the caller.
		internal GameObject Clone() {
			GameObject copy = new GameObject(name + "(Clone)") { activeSelf = activeSelf };
			copy.components.Clear();
			foreach (Component component in components) {
				Component componentCopy = component.Clone();
				copy.Add(componentCopy);
				if (componentCopy is Transform transformCopy) {
					transformCopy.parentTransform = null;
					transformCopy.children = new List<Transform>();
					copy.transform = transformCopy;
				}
			}
			foreach (Transform child in transform.children) {
				GameObject childCopy = child.gameObject.Clone();
				childCopy.name = child.gameObject.name;
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		/// <summary>
		/// Here and in the next method, components on inactive children are included; Unity's
		/// default leaves out inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>() { return gameObject.GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		/// <summary>
		/// Field values are copied as they stand, so a reference to an object inside the original
		/// still points into the original; Unity redirects such references to the matching copies.
		/// </summary>
		internal virtual Component Clone() {
			Component copy = (Component)Copy();
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine) { Player.StartCoroutine(this, routine); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		// The stand-in keeps no hierarchy of poses: position and scale are the object's own.
		public virtual Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Vector3 lossyScale { get { return localScale; } }
		public Transform parent { get { return parentTransform; } }

		public void SetParent(Transform newParent, bool worldPositionStays) {
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		internal void Replace(Transform old) {
			parentTransform = old.parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
			children = old.children;
			foreach (Transform child in children) child.parentTransform = this;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		// Every rect is anchored to the screen's top-left corner, with y up.
		public override Vector3 position {
			get { return new Vector3(anchoredPosition.x, Screen.height + anchoredPosition.y, 0); }
			set { anchoredPosition = new Vector2(value.x, value.y - Screen.height); }
		}
	}
}
