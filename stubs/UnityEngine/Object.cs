// Stand-in for Unity 4's UnityEngine.Object: name, Destroy (end of frame), Instantiate (deep copy), destroyed == null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override string ToString() { return GetName() + " (" + GetType().FullName + ")"; }

		// Removed at the end of the current frame (or after t seconds of game time).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			EngineHost.DestroyNow(obj);
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { { original, copy } };
				ObjectCopier.CopyAllFields(original, copy, original.GetType(), typeof(Object), map);
				copy._name = original._name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> m = ObjectCopier.CloneTree(srcGo, placed, position, rotation);
			return (Object)m[original];
		}
	}

	// Field copy used by Instantiate: game classes copy what Unity serializes, engine classes copy all their state.
	static class ObjectCopier
	{
		static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		internal static Dictionary<object, object> CloneTree(GameObject srcRoot, bool placed, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var gos = new List<GameObject>();
			Collect(srcRoot, gos);
			foreach (GameObject src in gos)
			{
				GameObject dst = new GameObject(src == srcRoot ? src.name + "(Clone)" : src.name, false);
				dst.activeSelf = src.activeSelf;
				map[src] = dst;
				map[src.transform] = dst.transform;
				if (src != srcRoot)
				{
					Transform dp = (Transform)map[src.transform.parentInternal];
					dst.transform.AttachTo(dp);
				}
				dst.transform.lp = src.transform.lp;
				dst.transform.lr = src.transform.lr;
				dst.transform.ls = src.transform.ls;
			}
			foreach (GameObject src in gos)
			{
				GameObject dst = (GameObject)map[src];
				foreach (Component c in src.components)
				{
					if (c is Transform || c.destroyed) continue;
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					dst.AttachComponent(copy);
					map[c] = copy;
				}
			}
			foreach (GameObject src in gos)
				foreach (Component c in src.components)
					if (!(c is Transform) && !c.destroyed)
						CopyComponent(c, (Component)map[c], map);

			GameObject root = (GameObject)map[srcRoot];
			if (placed)
			{
				root.transform.lp = position;
				root.transform.lr = rotation;
			}
			else
			{
				root.transform.lp = srcRoot.transform.position;
				root.transform.lr = srcRoot.transform.rotation;
			}
			EngineHost.Register(root, true);
			return map;
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children) Collect(t.gameObject, list);
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == EngineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine)
						f.SetValue(dst, EngineCopy(f.GetValue(src), map, 0));
					else if (IsSerializedField(f))
						CopySerialized(f, src, dst, map, 0);
				}
			}
			if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
		}

		// Fields of t and its bases up to (excluding) stop, engine-style.
		internal static void CopyAllFields(object src, object dst, Type t, Type stop, Dictionary<object, object> map)
		{
			for (; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, EngineCopy(f.GetValue(src), map, 0));
		}

		static object Remap(Object o, Dictionary<object, object> map)
		{
			return map.TryGetValue(o, out object c) ? c : o;
		}

		// Engine state: arrays, lists, dictionaries and engine helper objects are copied; Objects remapped; the rest shared.
		static object EngineCopy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			if (v is Object o) return Remap(o, map);
			if (map.TryGetValue(v, out object done)) return done;
			if (depth > 8) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array c = (Array)a.Clone();
				map[v] = c;
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) c.SetValue(EngineCopy(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				IList src = (IList)v, c = (IList)Activator.CreateInstance(t);
				map[v] = c;
				foreach (object e in src) c.Add(EngineCopy(e, map, depth + 1));
				return c;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				IDictionary src = (IDictionary)v, c = (IDictionary)Activator.CreateInstance(t);
				map[v] = c;
				foreach (DictionaryEntry e in src) c[e.Key] = EngineCopy(e.Value, map, depth + 1);
				return c;
			}
			if (t.Assembly == EngineAssembly)
			{
				object c = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = c;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(c, EngineCopy(f.GetValue(v), map, depth + 1));
				return c;
			}
			return v;
		}

		// Unity's rule: public or [SerializeField], not [NonSerialized], not static/readonly, of a serializable type.
		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, 0);
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == EngineAssembly && t.IsValueType) return true;
			if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), 1);
			if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], 1);
			if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(object).Assembly || t.Assembly == EngineAssembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopySerialized(FieldInfo f, object src, object dst, Dictionary<object, object> map, int depth)
		{
			f.SetValue(dst, SerializedCopy(f.GetValue(src), f.FieldType, map, depth));
		}

		static object SerializedCopy(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			// A null array, list or [Serializable] class value stays null in the copy here;
			// Unity's serializer cannot keep null for these, so its copy gets an empty array or
			// list, or a new default instance of the class.
			if (v == null) return null;
			if (v is Object o) return Remap(o, map);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == EngineAssembly)) return v;
			if (depth > 7) return null;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				Array c = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(SerializedCopy(a.GetValue(i), et, map, depth + 1), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) c.Add(SerializedCopy(e, et, map, depth + 1));
				return c;
			}
			// a [Serializable] class or struct of the game: copied field by field (Unity serializes it inline)
			object copy = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerializedField(f)) f.SetValue(copy, SerializedCopy(f.GetValue(v), f.FieldType, map, depth + 1));
			return copy;
		}

		static object CreateInstance(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
