/*
 * Static extension helpers used throughout the ObteRia code for Unity GameObjects, the non-generic
 * Hashtable and ArrayList, generic collections, strings, numbers and enums. The GameObject helpers
 * read the MeshFilter's shared mesh and scale its local-space bounds by the transform's scale, so
 * size, bounds and area queries never create a per-object mesh copy. Nested Hashtable/ArrayList
 * trees are cleared, deep-copied and printed by walking values whose runtime type is exactly
 * Hashtable or ArrayList. The parse helpers return 0, false or empty instead of throwing, except
 * the enum parser, Get<T> on a type mismatch, and calls on a null receiver.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

namespace ObteRia
{
	///  <summary>
	///  Методы расширения для некоторых классов
	///  </summary>
    public static class CommonExtensions
    {
		#region GameObject

        /// <summary>
        /// Same as Plug(go, true): returns the existing component of type T if there is one,
        /// otherwise adds one.
        /// </summary>
        public static T Plug<T>(this GameObject go) where T:Component
        {
            return go.Plug<T>(true);
        }
		
		/// <summary>
		/// With unique set, at most one T is added by this call because an existing one is reused.
		/// With unique false, a new T is always added, even when the object already has one.
		/// </summary>
		public static T Plug<T>(this GameObject go, bool unique) where T:Component
		{
			T comp;
			if (unique)
			{
				comp = go.GetComponent<T>();
				
				if (comp == null)
				{
					comp = go.AddComponent<T>();
				}
			}
			else
			{
				comp = go.AddComponent<T>();
			}
			return comp;
		}
		
		/// <summary>
		/// Destroy is deferred by Unity to the end of the current frame, so GetComponent&lt;T&gt;
		/// can still find these components until then.
		/// </summary>
		public static void UnplugAll<T>(this GameObject go) where T:Component
		{
            Component[] comps = go.GetComponents(typeof(T));
			if (comps == null) return;
			
			for (int i = 0; i < comps.Length; i++)
			{
				GameObject.Destroy(comps[i]);
			}
		}
		
        /// <summary>
        /// Nested tables are emptied depth-first inside the loop, and the outer table is cleared
        /// only afterwards, so the Keys enumeration is never modified while it runs. Only values
        /// whose exact type is Hashtable are descended into. A nested table referenced from
        /// elsewhere is emptied for those holders too.
        /// </summary>
        public static void ClearRecursive(this Hashtable hash)
        {
            if (hash == null) return;
            foreach (object key in hash.Keys)
            {
                object val = hash[key];
				if (val != null && val.GetType() == typeof(Hashtable))
				{
					ClearRecursive(val as Hashtable);
				}
            }
            
			hash.Clear();
        }
		
        /// <summary>
        /// Клонирует объект Hashtable рекурсивно (вложенные Hashtable и ArrayList). Не реализовано для списков (List)
        /// </summary>
        public static Hashtable CloneRecursive(this Hashtable hash)
        {
            if (hash == null) return null;
            // Hashtable.Clone is shallow, so the loop below swaps each nested Hashtable or
            // ArrayList for its own deep copy. Any other reference value stays shared between the
            // original and the clone.
            Hashtable cloneHash = hash.Clone() as Hashtable;
            if (cloneHash != null)
            {
                // Keys are enumerated on the original while writes go to the clone, which keeps
                // the enumeration valid. Each write replaces an existing key and adds none.
                foreach (object key in hash.Keys)
                {
                    object val = hash[key];
                    if (val != null)
                    {
                        if (val.GetType() == typeof(Hashtable)) //---------------  Hashtable  ------------
                        {
                            cloneHash[key] = CloneRecursive(val as Hashtable);
                        }
                        
                        if (val.GetType() == typeof(ArrayList)) //-------------  ArrayList  --------------
                        {
                            cloneHash[key] = CloneRecursive(val as ArrayList);
                        }
                    }
                }
            }
            return cloneHash;
        }
        
        /// <summary>
        /// Клонирует объект ArrayList рекурсивно (вложенные Hashtable и ArrayList)
        /// </summary>
        public static ArrayList CloneRecursive(this ArrayList arr)
        {
            if (arr == null) return null;
            // Shallow copy first, then nested containers at the same index are replaced with deep
            // copies. For [1, {x:2}], the clone holds 1 and a new Hashtable {x:2}.
            ArrayList clone = arr.Clone() as ArrayList;
            if (clone != null)
            {
                int len = arr.Count;
                for (int i = 0; i < len; i++)
                {
                    object val = arr[i];
                    if (val != null)
                    {
                        if (val.GetType() == typeof(Hashtable)) //---------------  Hashtable  ------------
                        {
                            clone[i] = CloneRecursive(val as Hashtable);
                        }
                        
                        if (val.GetType() == typeof(ArrayList)) //-------------  ArrayList  --------------
                        {
                            clone[i] = CloneRecursive(val as ArrayList);
                        }
                    }
                }
            }
            return clone;
        }
        
        /// <summary>
        /// Возвращает меш объекта, если он существует
        /// </summary>
        public static Mesh GetMesh(this GameObject go)
        {
            if (go == null) return null;
            MeshFilter mf = go.GetComponent<MeshFilter>();
            if (mf == null) return null;
            // In Unity, MeshFilter.mesh instantiates a copy of the shared mesh for this object on
            // first access. GetSharedMesh avoids that.
            return mf.mesh;
        }
        
        /// <summary>
        /// Возвращает общий меш объекта
        /// </summary>
        public static Mesh GetSharedMesh(this GameObject go)
        {
            if (go == null) return null;
            MeshFilter mf = go.GetComponent<MeshFilter>();
            if (mf == null) return null;
            return mf.sharedMesh;
        }
        
        /// <summary>
        /// Возвращает размер объекта, с учётом его lossyScale
        /// </summary>
        public static Vector3 GetLossySize(this GameObject go)
        {
            // A zero vector is returned when the object is null or has no MeshFilter/mesh, so
            // callers cannot tell that case apart from an empty mesh.
            Vector3 vec = new Vector3(0f, 0f, 0f);
            if (go == null) return vec;
            Mesh mesh = go.GetSharedMesh();
            if (mesh == null) return vec;
            Vector3 scale = go.transform.lossyScale;
            // Per-axis product of the local mesh bounds size and the world lossy scale. For
            // example, size (2,1,4) with lossyScale (3,2,1) gives (6,2,4).
            vec = Vector3.Scale(mesh.bounds.size, scale);
            return vec;
        }
        
        /// <summary>
        /// Возвращает минимальный угол объекта, с учётом его lossyScale
        /// </summary>
        public static Vector3 GetLossyBoundsMin(this GameObject go)
        {
            Vector3 vec = new Vector3(0f, 0f, 0f);
            if (go == null) return vec;
            Mesh mesh = go.GetSharedMesh();
            if (mesh == null) return vec;
            Vector3 scale = go.transform.lossyScale;
            // The local bounds minimum is scaled per axis, then offset by the world position. For
            // example, min (-1,0,-2) at scale (2,2,2) and position (10,0,0) gives (8,0,-4).
            vec = Vector3.Scale(mesh.bounds.min, scale) + go.transform.position;
            return vec;
        }
        
        /// <summary>
        /// Возвращает максимальный угол объекта, с учётом его lossyScale
        /// </summary>
        public static Vector3 GetLossyBoundsMax(this GameObject go)
        {
            Vector3 vec = new Vector3(0f, 0f, 0f);
            if (go == null) return vec;
            Mesh mesh = go.GetSharedMesh();
            if (mesh == null) return vec;
            Vector3 scale = go.transform.lossyScale;
            vec = Vector3.Scale(mesh.bounds.max, scale) + go.transform.position;
            return vec;
        }
        
        /// <summary>
        /// Возвращает "протяжённость" границ объекта в трёх измерениях, с учётом его lossyScale
        /// </summary>
        public static Vector3 GetLossyExtents(this GameObject go)
        {
            Vector3 vec = new Vector3(0f, 0f, 0f);
            if (go == null) return vec;
            Mesh mesh = go.GetSharedMesh();
            if (mesh == null) return vec;
            Vector3 scale = go.transform.lossyScale;
            // Extents are half of the size, so this equals half of GetLossySize.
            vec = Vector3.Scale(mesh.bounds.extents, scale);
            return vec;
        }
        
        /// <summary>
        /// Возвращает bounds объекта, с учётом его lossyScale
        /// </summary>
        public static Bounds GetLossyBounds(this GameObject go)
        {
            Bounds bnd = new Bounds();
            if (go == null) return bnd;
            Mesh mesh = go.GetSharedMesh();
            if (mesh == null) return bnd;
            Vector3 scale = go.transform.lossyScale;
            bnd = new Bounds(mesh.bounds.center + go.transform.position, Vector3.Scale(mesh.bounds.size, scale));
            return bnd;
        }

        /// <summary>
        /// Возвращает локальный размер объекта
        /// </summary>
        public static Vector3 GetLocalSize(this GameObject go)
        {
            Vector3 vec = new Vector3(0f, 0f, 0f);
            if (go == null) return vec;
            Mesh mesh = go.GetSharedMesh();
            if (mesh == null) return vec;
            // localScale ignores every parent's scale, unlike the lossyScale used by the other
            // size helpers.
            Vector3 scale = go.transform.localScale;
            vec = Vector3.Scale(mesh.bounds.size, scale);
            return vec;
        }
        
        /// <summary>
        /// Возвращает площадь поверхности объекта, с учётом его lossyScale
        /// </summary>
        public static float GetLossySquare(this GameObject go)
        {
            if (go == null) return 0f;
            Vector3 vec = go.GetLossySize();
            // Only x and y of the lossy size are multiplied, and depth is ignored. For a lossy
            // size of (6,2,4) the result is 12.
            return vec.x * vec.y;
        }
        
        /// <summary>
        /// Возвращает площадь поверхности объекта, с учётом его локального масштаба
        /// </summary>
        public static float GetLocalSquare(this GameObject go)
        {
            if (go == null) return 0f;
            Vector3 vec = go.GetLocalSize();
            return vec.x * vec.y;
        }
		
		/// <summary>
		/// Стоп эмиттеров, при clear частицы сразу удаляются
		/// </summary>
		public static void StopParticlesEmit(this GameObject go, bool clear = false)
		{
			if (go == null) return;
			// The non-generic lookup searches the object itself and its children. The foreach then
			// casts each found component to the legacy ParticleEmitter type.
			Component[] emitters = go.GetComponentsInChildren(typeof(ParticleEmitter));
			if (emitters == null) return;
			
			foreach (ParticleEmitter c in emitters)
			{
				c.emit = false;
				// ClearParticles removes particles that are already alive. Without it, existing
				// particles finish their lifetime after emission stops.
				if (clear) c.ClearParticles();
			}
		}
		
		/// <summary>
		///  Старт эмиттеров
		/// </summary>
		public static void StartParticlesEmit(this GameObject go)
		{
			if (go == null) return;
			Component[] emitters = go.GetComponentsInChildren(typeof(ParticleEmitter));
			if (emitters == null) return;
			
			foreach (ParticleEmitter c in emitters)
			{
				c.emit = true;
			}
		}
		
		/// <summary>
		///  Вернуть время максимального энергетского срока жизни всех эмиттеров
		/// </summary>
		public static float GetParticlesMaxEnergy(this GameObject go)
		{
			// Starting from 0 means the result is never negative, and an object with no emitters
			// returns 0.
			float max = 0f;
			if (go == null) return max;
			Component[] emitters = go.GetComponentsInChildren(typeof(ParticleEmitter));
			if (emitters == null) return max;
			
			foreach (ParticleEmitter c in emitters)
			{
				if (max < c.maxEnergy) max = c.maxEnergy;
			}
			
			return max;
		}

		#endregion
		
		#region Hashtable

        /// <summary>
        /// Set-or-add: overwrites an existing key or inserts a new one, then returns val so the
        /// call can be used inline.
        /// </summary>
        public static T AddEx<T>(this Hashtable hash, System.Object key, T val)
        {
            if (hash.Contains(key))
            {
                hash[key] = val;
            }
            else
            {
                hash.Add(key, val);
            }
            return val;
        }

		#endregion
		
		#region Dictionary<T1,T2>

        /// <summary>
        /// Same set-or-add behaviour for a generic Dictionary. ContainsKey avoids the
        /// ArgumentException that Add throws on a duplicate key.
        /// </summary>
        public static T2 AddEx<T1, T2>(this Dictionary<T1, T2> dict, T1 key, T2 val)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = val;
            }
            else
            {
                dict.Add(key, val);
            }
            return val;
        }

		#endregion
		
		#region List<T>

        /// <summary>
        /// Adds val only if an Equals-equal item is not already in the list. Contains is a linear
        /// scan, so each call costs O(n).
        /// </summary>
        public static T AddEx<T>(this List<T> dict, T val)
        {
            if (!dict.Contains(val))
            {
				dict.Add(val);
            }
            return val;
        }

		#endregion
		
		#region ArrayList
		
        public static T AddEx<T>(this ArrayList arrList, T val)
        {
           // An existing item is moved to the end rather than duplicated. Remove drops only the
           // first equal occurrence, so [a,b,c] with AddEx(a) becomes [b,c,a].
           if (arrList.Contains(val))
            {
				arrList.Remove(val);
				arrList.Add(val);
            }
            else
            {
                arrList.Add(val);
            }
            return val;
        }
		
		#endregion
		
        #region ToStringRecursive

        /// <summary>
        /// Builds "{key: value, ...}" and recurses through the object overload for each value.
        /// Entries with a null value are skipped, and a null table prints as "NULL". For {a:1,
        /// b:{c:2}} the output is "{a: 1, b: {c: 2}}", with key order following Hashtable
        /// enumeration.
        /// </summary>
        public static string ToStringRecursive(this Hashtable hash)
        {
            if (hash != null)
            {
                string str = "{";
                object oval;
                string ovalStr, okey;
                string comma = string.Empty;
                
                foreach (object key in hash.Keys)
                {
                    oval = hash[key];
                    if (oval != null)
                    {
                        okey = key.ToString();
                        ovalStr = ToStringRecursive(oval);
                        
                        str += comma + KeyPlusVal(okey, ovalStr);
                        // The separator starts empty and becomes ", " after the first printed
                        // entry, so every entry except the first gets a leading comma. Skipped
                        // null values leave no gap.
                        if (comma == string.Empty) comma = ", ";
                    }
                }
                str += "}";
                return str;
            }
            return "NULL";
        }
        
        /// <summary>
        /// A null dictionary yields an empty string here, not "NULL" as in the Hashtable version.
        /// </summary>
        public static string ToStringRecursive<T1, T2>(this Dictionary<T1, T2> dict)
        {
			string str = string.Empty;
            if (dict != null)
            {
                str += "{";
                object oval;
                string ovalStr, okey;
                string comma = string.Empty;
				Dictionary<T1,T2> subDict;
                
                foreach (T1 key in dict.Keys)
                {
                    oval = dict[key];
                    if (oval != null)
                    {
                        okey = key.ToString();
						// A value is printed through this generic overload only when its type is
						// exactly Dictionary<T1,T2> with the same type arguments. Any other value
						// goes through the object overload.
						if (oval.GetType() == typeof(Dictionary<T1, T2>))
						{
							subDict = (Dictionary<T1, T2>)oval;
							ovalStr = ToStringRecursive(subDict);
						}
						else
						{
							ovalStr = ToStringRecursive(oval);
						}
                        
                        str += comma + KeyPlusVal(okey, ovalStr);
                        if (comma == string.Empty) comma = ", ";
                    }
                }
                str += "}";
            }
            return str;
        }
        
        /// <summary>
        /// Prints each non-null element inside braces with ", " between them. Elements are
        /// formatted through the object overload, so nested Hashtables are expanded.
        /// </summary>
        public static string ToStringRecursive(this IEnumerable list)
        {
            string str = "{";
            string ostr;
            string comma = string.Empty;
            
            foreach (object obj in list)
            {
                if (obj != null)
                {
                    ostr = ToStringRecursive(obj);
                        
                    str += comma + ostr;
                    if (comma == string.Empty) comma = ", ";
                }
            }
            str += "}";
            return str;
        }
        
        public static string ToStringRecursive(this object obj)
        {
            string objStr;
                 
            // Dispatch uses exact runtime types. Only Hashtable and GameObject[] get structured
            // output, while every other value, including ArrayList or List, uses its own ToString.
            if (obj.GetType() == typeof(Hashtable))
            {
                objStr = ToStringRecursive(obj as Hashtable);
            }
            else if (obj.GetType() == typeof(GameObject[]))
            {
                objStr = ToStringRecursive(obj as IEnumerable);
            }
            else 
            {
                objStr = obj.ToString();
            }
            
            return objStr;
        }
        
        private static string KeyPlusVal(string key, string val)
        {
            return key + ": " + val;
        }
        
        /// <summary>
        /// Joins the strings into "{a, b, c}". A null entry adds nothing but still gets its
        /// separator.
        /// </summary>
        public static string ToDebugString(this IEnumerable<string> list)
        {
            string str = "{";
            string comma = string.Empty;
            
            foreach (string s in list) {
                str += comma + s;
                if (comma == string.Empty) comma = ", ";
            }
            str += "}";
            
            return str;
        }
        
        #endregion
		
		#region Numbers
		
		/// <summary>
		/// Checks the boxed runtime type exactly, so only float, double and decimal count. An int
		/// holding a whole number returns false.
		/// </summary>
		public static bool IsDecimal(this object num)
        {
            Type numType = num.GetType();
            if ((numType == typeof(float))
                || (numType == typeof(double))
                || (numType == typeof(Decimal)))
            {
                return true;
            }
            return false;
        }
		
		/// <summary>
		/// Only short, int and long count. byte, sbyte, unsigned types and float values with no
		/// fraction all return false.
		/// </summary>
		public static bool IsInteger(this object num)
        {
            Type numType = num.GetType();
            if ((numType == typeof(short))
                || (numType == typeof(int))
                || (numType == typeof(long)))
            {
                return true;
            }
            return false;
        }
		
		/// <summary>
		/// float.TryParse uses the current culture, so the string is retried with "," turned into
		/// "." and then "." turned into ",". Under a culture with a comma decimal mark, "3.25"
		/// fails the first two attempts and parses as 3.25 on the third. If every attempt fails,
		/// TryParse has left val at 0, so 0 is returned.
		/// </summary>
		public static float ParseFloat(this string str)
        {
            bool pr = false;
            float val = 0f;
            pr = float.TryParse(str, out val);
			
            if (!pr)
            {
                string s = str.Replace(",", ".");
                pr = float.TryParse(s, out val);
                
                if (!pr)
                {
                    s = str.Replace(".", ",");
                    pr = float.TryParse(s, out val);
                }
            }
            
            return val;
        }
        
        public static string ToFloatString(this object obj)
        {
            string str = obj.ToString();
            
            if (IsDecimal(obj))
            {
                // A culture with a comma decimal mark prints 1.5f as "1,5". Replacing the comma
                // gives "1.5" for float, double and decimal, while other types keep their ToString
                // text.
                str = str.Replace(",", ".");
            }
            
            return str;
        }
        
        /// <summary>
        /// Возвращает true, если строка равна "true" без учёта регистра, иначе false
        /// </summary>
        public static bool ParseBool(this string str)
        {
            // ToLower uses the current culture. "TRUE" and "True" both give true, and any other
            // text, including "1" or "yes", gives false.
            if (str.ToLower() == "true")
            {
                return true;
            }
            
            return false;
        }
        
        public static string ToBoolString(this bool val)
        {
            // Always lowercase, unlike bool.ToString, which produces "True"/"False". The output
            // therefore round-trips through ParseBool.
            string str = "false";
            if (val) str = "true";
            return str;
        }
        
        public static int ParseInt(this string str)
        {
            int val = 0;
            // On failure TryParse sets val to 0, so invalid or out-of-range text yields 0.
            int.TryParse(str, out val);
            
            return val;
        }
        
        public static string ToIntString(this int intValue)
        {
            string str = intValue.ToString();
            
            return str;
        }
        
        public static List<string> GetSortStrings(this ICollection strlist)
        {
            // The collection's elements are copied into a new array and list, so sorting never
            // reorders the caller's collection. CopyTo into string[] requires every element to be
            // a string.
            string[] strarr = new string[strlist.Count];
            strlist.CopyTo(strarr, 0);
            
            List<string> strBanks = new List<string>(strarr);
            AlphanumComparer comparer = new AlphanumComparer();
            strBanks.Sort(comparer);
            
            return strBanks;
        }
        
        /// <summary>
        /// Not an extension method. It copies the list before sorting with AlphanumComparer,
        /// leaving the argument's order unchanged.
        /// </summary>
        public static List<string> GetSortStrings(List<string> strlist)
        {
            string[] strarr = strlist.ToArray();
            
            List<string> strBanks = new List<string>(strarr);
            AlphanumComparer comparer = new AlphanumComparer();
            strBanks.Sort(comparer);
            
            return strBanks;
        }
		
        public static List<string> GetSortStrings(string[] strArr)
        {
            // The list constructor copies the array, so the array passed in keeps its order.
            List<string> strBanks = new List<string>(strArr);
            AlphanumComparer comparer = new AlphanumComparer();
            strBanks.Sort(comparer);
            
            return strBanks;
        }
		
		#endregion
		
		#region String

		/// <summary>
		/// Возвращает подстроку после разделителя. Если разделители во множественном числе то последнюю подстроку
		/// </summary>
        public static string SubstrAfter(this string str, string symbol)
        {
			string[] delim = { symbol };
			// Empty pieces are dropped, so for "a/b/" with "/" the result is "b", not "". When the
			// delimiter is absent, the whole string is returned.
			string[] names = str.Split(delim, StringSplitOptions.RemoveEmptyEntries);
			string val = string.Empty;
			int len = names.Length;
			if (len > 0) val = names[len-1];
            return val;
        }
		
		/// <summary>
		/// Возвращает подстроку до первого вхождения разделителя
		/// </summary>
        public static string SubstrBefore(this string str, string symbol)
        {
			string[] delim = { symbol };
			// Because empty pieces are dropped, a leading delimiter is skipped. "/a/b" with "/"
			// gives "a", not "".
			string[] names = str.Split(delim, StringSplitOptions.RemoveEmptyEntries);
			string val = string.Empty;
			int len = names.Length;
			if (len > 0) val = names[0];
            return val;
        }
		
		/// <summary>
		/// Возвращает подстроку после первого вхождения разделителя
		/// </summary>
        public static string SubstrAfterFirst(this string str, string symbol)
        {
			string val = string.Empty;
            // Ordinal search is not used, so IndexOf with a string compares by the current
            // culture. For "a.b.c" with ".", the match at index 1 plus its length 1 gives start 2
            // and the result "b.c". A missing delimiter gives an empty string.
            int l = str.IndexOf(symbol);
            if (l >= 0)
            {
                l += symbol.Length;
                val = str.Substring(l, (str.Length - l));
            }
            return val;
        }
		
		#endregion

		
		#region Hashtable

		/// <summary>
		/// Возвращает значение из словаря с автоприведением к типу. Логирует при ошибках ключей и значений
		/// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="key">Ключ</param>
        /// <param name="defaultValue">Значение, возвращаемое по умолчанию, если не найден ключ или значение равно null</param>
        /// <param name="log">Логировать ошибки ключей и значений</param>
        public static T Get<T>(this Hashtable hash, object key, [System.Runtime.InteropServices.Optional] T defaultValue, bool log = false)
        {
			T result = defaultValue;
			
			if (hash != null)
			{
				if (hash.Contains(key))
				{
					object val = hash[key];
					if (val != null)
					{
						// This is an unboxing or reference cast, so a stored value of another
						// type, such as a boxed int read as float, throws InvalidCastException
						// instead of returning defaultValue.
						result = (T)val;
					}
					else
					{
						if (log && Stat.isDebug) Debug.LogWarning("Hashtable.Get(" + key + "): value is null");
					}
				}
				else 
				{
					if (log && Stat.isDebug) Debug.LogWarning("Hashtable.Get(" + key + "): not found key");
				}
			}
			else 
			{
				if (log && Stat.isDebug) Debug.LogWarning("Hashtable.Get(" + key + "): hash is null");
			}
			return result;
        }

		#endregion
		
		#region GameObject

		/// <summary>
		/// Возвращает полный путь до объекта. Например: "T3D/ROOT/Container/_COMMON/Level_01"
		/// </summary>
        public static string GetFullName(this GameObject go)
        {
            // Walks up the parent chain and prepends each name, so an object "Level_01" under
            // "Container" under "ROOT" gives "ROOT/Container/Level_01". A null object gives null.
            string path = null;
            if (go == null) return path;
            GameObject current = go;
            path = current.name;
            while (current.transform.parent != null)
            {
                current = current.transform.parent.gameObject;
                path = current.name + "/" + path;
            }
            return path;
        }

		#endregion
		

		#region Enum

		/// <summary>
		/// Возвращает параметр enum из строкового значения
		/// </summary>
		public static TEnum EnumParse<TEnum>(this string value)
		{
			// Enum.Parse with this overload is case-sensitive and throws for text that matches no
			// member name or number.
			return (TEnum)Enum.Parse(typeof(TEnum), value);
		}

		/// <summary>
		/// Проверяет корректность строкового значения диапазону enum
		/// </summary>
		public static bool EnumTryParse<TEnum>(this string value)
		{
			bool success = true;
			// Any exception from Enum.Parse, including one for a null or empty value, is swallowed
			// and reported as false.
			try
			{
				Enum.Parse(typeof(TEnum), value);
			}
			catch
			{
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Проверяет корректность строкового значения диапазону enum и сохраняет его значение в параметр
		/// </summary>
		public static bool EnumTryParse<TEnum>(this string value, out TEnum result)
		{
			bool success = true;
			// result is assigned before the try so the out parameter is set even when parsing
			// throws, and it stays default(TEnum) on failure.
			result = default(TEnum);

			try
			{
				result = (TEnum)Enum.Parse(typeof(TEnum), value);
			}
			catch
			{
				success = false;
			}

			return success;
		}

		#endregion
    }
}
