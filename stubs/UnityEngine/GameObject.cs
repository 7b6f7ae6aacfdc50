// Stand-in for UnityEngine (Unity cannot be had here): GameObject, Component and Transform (the object tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool constructing, activeState;
		bool _activeSelf = true, _isPrefab;
		public Transform transform { get; private set; }
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
		/// in the project is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) : this(name, true)
		{
			foreach (Type t in types) AddComponentSilently(t);
			constructing = false;
			ActivationChanged();
		}
		internal GameObject(string name, bool constructing)
		{
			this.name = name;
			this.constructing = constructing;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			PlayerLoop.gameObjects.Add(this);
		}

		// A prefab (template) takes no part in the loop: it is never active in the hierarchy; its clones are.
		public bool isPrefab { get { return _isPrefab; } set { _isPrefab = value; ActivationChanged(); } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return _activeSelf && !constructing && !_isPrefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			ActivationChanged();
		}
		internal void SetActiveSilently(bool value) { _activeSelf = value; }

		// Sends Awake/OnEnable or OnDisable to every object under this one whose active state changed.
		internal void ActivationChanged()
		{
			bool now = activeInHierarchy;
			if (now != activeState)
			{
				activeState = now;
				foreach (Component c in components.ToArray())
				{
					if (activeState != now || c.destroyed) break;
					if (now) c.Activated(); else c.Deactivated();
				}
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.ActivationChanged();
		}

		public bool CompareTag(string t) { return tag == t; }
		/// <summary>
		/// This does nothing in the stub; Unity poses the object's animated properties as they are
		/// at the given time of the clip.
		/// </summary>
		public void SampleAnimation(AnimationClip clip, float time) { }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = AddComponentSilently(type);
			if (activeState) c.Activated();
			return c;
		}
		internal Component AddComponentSilently(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return SelfAndDescendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(type) : null;
				if (c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) received |= mb.Message(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options argument is ignored and nothing is logged when no object receives the
		/// message, whereas Unity reports an error under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (GameObject g in SelfAndDescendants(false).ToList()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		// A plain name is searched everywhere; a path ("Root/Child") starts at a root object.
		public static GameObject Find(string name)
		{
			if (!name.Contains("/")) return PlayerLoop.gameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject g in PlayerLoop.gameObjects.ToArray())
			{
				if (g.transform.parent != null || g.name != parts[0]) continue;
				Transform t = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroyComponent(false);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			transform.parent?.children.Remove(transform);
			PlayerLoop.gameObjects.Remove(this);
			destroyed = transform.destroyed = true;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		internal virtual void Activated() { }
		internal virtual void Deactivated() { }
		internal virtual void DestroyComponent(bool alone)
		{
			if (destroyed || this is Transform) return;
			if (alone) gameObject.components.Remove(this);
			if (this is MonoBehaviour mb) PlayerLoop.behaviours.Remove(mb);
			destroyed = true;
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, value, options); }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			SetParentSilently(p);
			if (worldPositionStays) position = world;
			gameObject.ActivationChanged();
		}
		internal void SetParentSilently(Transform p)
		{
			for (Transform t = p; t != null; t = t._parent) if (t == this) throw new InvalidOperationException("Cannot parent a transform under itself");
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
		}
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public Transform FindChild(string path) { return Find(path); }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// World position here is the parent's world position plus the local offset, so parent
		/// rotation and scale are ignored, while Unity applies both.
		/// </summary>
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		/// <summary>
		/// Here rotation is just the local rotation; Unity returns the world rotation, combined
		/// through all parents.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
	}
}
