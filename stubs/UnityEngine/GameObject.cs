// Stand-in for Unity 4's GameObject: components, activation, Find, AddComponent/GetComponent forms, shortcuts, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform _transform;
		bool _activeSelf = true, _isAsset;
		// activeInScene, cached until the hierarchy changes (EngineHost.hierarchyVersion)
		bool _activeCache;
		int _activeCacheVersion = -1;

		internal bool activeSelf
		{
			get { return _activeSelf; }
			set { _activeSelf = value; EngineHost.hierarchyVersion++; }
		}

		// A prefab/asset object (it and its children are out of the scene).
		internal bool isAsset
		{
			get { return _isAsset; }
			set { _isAsset = value; EngineHost.hierarchyVersion++; }
		}

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false)
		{
			EngineHost.Register(this, false);
		}

		internal GameObject(string name, bool register)
		{
			SetName(name);
			_transform = new Transform();
			AttachComponent(_transform);
			if (register) EngineHost.Register(this, false);
		}

		// An asset (prefab) object: no messages, not found, not in the scene.
		internal static GameObject CreateAsset(string name)
		{
			GameObject go = new GameObject(name, false);
			go.isAsset = true;
			EngineHost.Register(go, false);
			return go;
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		// Unity 4: setting = SetActive; reading gives activeInHierarchy.
		public bool active
		{
			get { return activeInHierarchy; }
			set { EngineHost.ChangeActivation(this, () => activeSelf = value); }
		}

		public void SetActiveRecursively(bool state)
		{
			EngineHost.ChangeActivation(this, () => SetSelfAndChildren(this, state));
		}

		static void SetSelfAndChildren(GameObject go, bool state)
		{
			go.activeSelf = state;
			foreach (Transform t in go._transform.children) SetSelfAndChildren(t.gameObject, state);
		}

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parentInternal)
					if (!t.gameObject.activeSelf) return false;
				return true;
			}
		}

		// Not an asset, not destroyed (its root is not an asset).
		internal bool inScene
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = _transform; t != null; t = t.parentInternal)
					if (t.gameObject.isAsset) return false;
				return true;
			}
		}

		// Gets messages and is found/raycast: in the scene and active in the hierarchy.
		internal bool activeInScene
		{
			get
			{
				if (_activeCacheVersion == EngineHost.hierarchyVersion) return _activeCache;
				bool a = !destroyed;
				for (Transform t = _transform; t != null && a; t = t.parentInternal)
				{
					GameObject g = t.go;
					if (g._isAsset || !g._activeSelf) a = false;
				}
				_activeCache = a;
				_activeCacheVersion = EngineHost.hierarchyVersion;
				return a;
			}
		}

		// ---- Find ----

		// An active scene object by name, or by "a/b" path (a leading '/' means from a root).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInScene) continue;
				Transform t = go._transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parentInternal;
					ok = t != null && t.gameObject.name == parts[i];
				}
				if (ok && rooted && t.parentInternal != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		// ---- AddComponent ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			c.OnAttach();
			if (c is MonoBehaviour mb) EngineHost.RefreshBehaviour(mb);
			return c;
		}

		// Unity 4: by class name (any loaded assembly, e.g. the game's Assembly-CSharp).
		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: class '" + className + "' not found!");
				return null;
			}
			return AddComponent(t);
		}

		internal void AttachComponent(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		// ---- GetComponent forms ----

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			Type t = EngineHost.FindComponentType(type);
			return t == null ? null : GetComponent(t);
		}

		public T[] GetComponents<T>() where T : Component
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c);
		}

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		// Depth first, only on active objects.
		public Component GetComponentInChildren(Type type)
		{
			if (activeInHierarchy)
			{
				Component c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (Transform t in _transform.children)
			{
				Component c = t.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			var list = new List<Component>();
			CollectInChildren(type, false, list, true);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list, true);
			return list.ConvertAll(c => (T)c).ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool root)
		{
			if (!includeInactive && !(root ? activeInHierarchy : activeSelf)) return;
			list.AddRange(GetComponents(type));
			foreach (Transform t in _transform.children) t.gameObject.CollectInChildren(type, includeInactive, list, false);
		}

		// ---- Unity 4 shortcuts ----

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		// ---- SendMessage (used by the iTween stand-in for its callbacks) ----

		// Calls methodName on every MonoBehaviour of this object (with value if the method takes one argument).
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					MethodInfo m = EngineHost.FindMessage(mb.GetType(), methodName, true);
					if (m == null) continue;
					received = true;
					ParameterInfo[] ps = m.GetParameters();
					EngineHost.Invoke(mb, m, ps.Length == 0 ? null : new object[] { value });
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
