// Stand-in for the Unity player's engine loop, core part: the scene, the frame loop (messages, coroutines, destroys),
// game time and input for the host (the player program and the tests). The one entry beyond Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Every live GameObject (scene and asset ones), in creation order; destroyed ones are dropped at the end of a frame.
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static int frameCount;
		// Bumped by every change of activity, parent, asset flag or destruction (GameObject caches activeInScene by it).
		internal static int hierarchyVersion;
		static bool inEndOfFramePass;
		static float _frameTime = 0.02f;

		// Unity's runtime (Mono with its I18N assemblies) has the Windows code pages (e.g. Windows-1251); .NET registers them on demand.
		static EngineHost()
		{
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			// Unity's Mono gives the user's data folder even when it is missing (.NET gives "" then): it is made
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
		}

		static partial void OnReset();
		static partial void OnGUIBegin();
		static partial void OnGUIEnd();

		// ---- host entry ----

		// Empties the scene (no messages) and resets time, input, pending destroys and coroutines.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				if (go.destroyed || !go.inScene) continue;
				MarkDestroyed(go);
			}
			foreach (GameObject go in objects)
				if (go.destroyed && go.transform.parentInternal != null && !go.transform.parentInternal.destroyed)
					go.transform.AttachTo(null);
			objects.RemoveAll(g => g.destroyed);
			coroutines.Clear();
			pendingDestroys.Clear();
			frameCount = 0;
			Time.now = 0;
			Time.delta = _frameTime;
			Input.Clear();
			Random.Reseed();
			Screen.ResetState();
			OnReset();
		}

		// Runs frames.
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		// Runs frames until that much game time has passed.
		public static void Run(float seconds)
		{
			double end = Time.now + seconds;
			while (Time.now + 1e-7 < end) Frame();
		}

		// True when the host is the editor's play mode rather than a player (Application.isEditor); kept by Reset.
		public static bool IsEditor { get; set; }

		// Input held for the next frames (pixels, origin bottom left).
		public static void SetMousePosition(Vector3 screenPos) { Input.nextMouse = screenPos; }

		public static void SetMouseButton(int button, bool pressed)
		{
			if (button >= 0 && button < 3) Input.nextButtons[button] = pressed;
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) Input.nextKeys.Add(key); else Input.nextKeys.Remove(key);
		}

		// Input.inputString for the next frame.
		public static void TypeText(string text) { Input.nextText.Append(text); }

		// kind: "Log", "Warning", "Error" or "Exception".
		public static event Action<string, string> Logged;

		// Every live scene object (active or not).
		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in LiveObjects())
				if (go.inScene) yield return go;
		}

		// ---- the frame ----

		static void Frame()
		{
			frameCount++;
			Input.Apply();
			// a standalone player switches full screen by itself on Alt+Enter (the game sees Screen.fullScreen change)
			if (!IsEditor && Input.GetKeyDown(KeyCode.Return) && (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)))
				Screen.fullScreen = !Screen.fullScreen;
			Time.delta = _frameTime;

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started || !mb.awoken || !mb.enabledFlag || mb.destroyed || !mb.go.activeInScene) continue;
				mb.started = true;
				object r = Call(mb, "Start");
				if (r is IEnumerator e) StartCoroutine(mb, e, null);
			}
			CallAll("Update");
			CoroutinePass();
			foreach (GameObject go in ActiveObjects())
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || (c is Behaviour b && !b.enabledFlag) || !go.activeInScene) continue;
					try { c.EngineUpdate(); }
					catch (Exception ex) { LogException(ex); }
				}
			CallAll("LateUpdate");
			OnGUIBegin();
			CallAll("OnGUI");
			OnGUIEnd();
			EndOfFramePass();
			ProcessDestroys();
			Time.now += _frameTime;
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabledFlag && !mb.destroyed && mb.go.activeInScene)
					Call(mb, message);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			for (int i = 0; i < objects.Count; i++)
				if (!objects[i].destroyed) yield return objects[i];
		}

		static List<GameObject> ActiveObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in objects)
				if (go.activeInScene) list.Add(go);
			return list;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
			{
				if (!go.activeInScene) continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb) list.Add(mb);
			}
			return list;
		}

		// ---- objects: registration, activation ----

		internal static void Register(GameObject go, bool withTree)
		{
			if (!withTree)
			{
				objects.Add(go);
				return;
			}
			var tree = new List<GameObject>();
			CollectTree(go, tree);
			objects.AddRange(tree);
			foreach (GameObject g in tree)
				if (g.activeInScene) Activated(g);
		}

		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children) CollectTree(t.gameObject, list);
		}

		// Runs change, then OnEnable/Awake or OnDisable on the objects of the tree whose activity changed.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			var tree = new List<GameObject>();
			CollectTree(root, tree);
			var before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInScene;
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].activeInScene;
				if (now == before[i]) continue;
				if (now) Activated(tree[i]); else Deactivated(tree[i]);
			}
		}

		static void Activated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) RefreshBehaviour(mb);
		}

		static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				StopCoroutines(mb, null);
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Call(mb, "OnDisable");
				}
			}
		}

		// Awake (once, when its object is active), then OnEnable/OnDisable to match enabled && active.
		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.go == null) return;
			if (!mb.go.activeInScene)
			{
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Call(mb, "OnDisable");
				}
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed || !mb.go.activeInScene) return;
			}
			if (mb.enabledFlag && !mb.enableCalled)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!mb.enabledFlag && mb.enableCalled)
			{
				mb.enableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, t)));
		}

		static void ProcessDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = new List<Object>();
				for (int i = 0; i < pendingDestroys.Count; i++)
					if (pendingDestroys[i].Value <= Time.now + 1e-6)
					{
						due.Add(pendingDestroys[i].Key);
						pendingDestroys.RemoveAt(i--);
					}
				if (due.Count == 0) break;
				foreach (Object o in due)
					if (!o.destroyed) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
				{
					var mbs = new List<MonoBehaviour>();
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) mbs.Add(mb);
					foreach (MonoBehaviour mb in mbs)
					{
						StopCoroutines(mb, null);
						if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
					}
					foreach (MonoBehaviour mb in mbs)
						if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				}
				foreach (GameObject g in tree) MarkDestroyed(g);
				go.transform.AttachTo(null);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				if (comp is MonoBehaviour mb)
				{
					StopCoroutines(mb, null);
					if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				comp.destroyed = true;
				comp.go?.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject g)
		{
			foreach (Component c in g.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) StopCoroutines(mb, null);
			}
			g.destroyed = true;
			hierarchyVersion++;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null!");
				return null;
			}
			if (owner.destroyed || !owner.go.activeInScene)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && !c.done && (methodName == null || c.methodName == methodName))
					c.done = true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				LogException(e);
				Finish(c);
				return;
			}
			if (c.done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.routine.Current;
			c.yieldFrame = frameCount;
			c.yieldedInEndPass = inEndOfFramePass;
			c.waitObject = y;
			if (y is WaitForSeconds ws) { c.waitKind = 1; c.resumeTime = Time.now + ws.seconds; }
			else if (y is WaitForEndOfFrame) c.waitKind = 2;
			else if (y is WWW) c.waitKind = 3;
			else if (y is Coroutine) c.waitKind = 4;
			else c.waitKind = 0;   // null or anything else: the next frame
		}

		// Ends c and resumes at once the coroutines that wait for it.
		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in coroutines.ToArray())
				if (!w.done && w.waitKind == 4 && w.waitObject == (object)c && w.yieldFrame < frameCount)
					Advance(w);
		}

		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed || !c.owner.go.activeInScene) { c.done = true; return false; }
			switch (c.waitKind)
			{
				case 1: return frameCount > c.yieldFrame && Time.now + 1e-6 >= c.resumeTime;
				case 2: return !c.yieldedInEndPass || frameCount > c.yieldFrame;
				case 3: return frameCount > c.yieldFrame && ((WWW)c.waitObject).isDone;
				case 4: return frameCount > c.yieldFrame && ((Coroutine)c.waitObject).done;
				default: return frameCount > c.yieldFrame;
			}
		}

		static void CoroutinePass()
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitKind != 2 && Ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
		}

		static void EndOfFramePass()
		{
			inEndOfFramePass = true;
			try
			{
				foreach (Coroutine c in coroutines.ToArray())
					if (!c.done && c.waitKind == 2 && Ready(c)) Advance(c);
			}
			finally { inEndOfFramePass = false; }
			coroutines.RemoveAll(c => c.done);
		}

		// ---- messages ----

		// A message method on the behaviour's class or a base class (private ones too); no parameters unless oneParam allowed.
		internal static MethodInfo FindMessage(Type type, string name, bool oneParamAllowed)
		{
			var key = (type, name, oneParamAllowed);
			if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 || (oneParamAllowed && n == 1)) { found = m; if (n == 0 || oneParamAllowed) break; }
				}
			messageCache[key] = found;
			return found;
		}

		static object Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMessage(mb.GetType(), message, false);
			return m == null ? null : Invoke(mb, m, null);
		}

		// Invokes; an exception is logged and the frame goes on.
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		// ---- types by name (AddComponent(string), GetComponent(string)) ----

		internal static Type FindComponentType(string name)
		{
			if (name == null) return null;
			if (typeCache.TryGetValue(name, out Type t)) return t;
			Type engineMatch = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				catch { continue; }
				foreach (Type x in types)
				{
					if (x == null || (x.Name != name && x.FullName != name) || !typeof(Component).IsAssignableFrom(x)) continue;
					if (a == typeof(Component).Assembly) engineMatch = x;
					else { typeCache[name] = x; return x; }
				}
			}
			if (engineMatch != null) typeCache[name] = engineMatch;
			return engineMatch;
		}

		// ---- log ----

		internal static void Log(string kind, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			Logged?.Invoke(kind, s);
		}

		internal static void LogException(Exception e)
		{
			Log("Exception", e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
