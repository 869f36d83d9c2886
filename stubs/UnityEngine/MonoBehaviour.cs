// Stand-in for Unity 4's MonoBehaviour (coroutines, print) and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Lifecycle bookkeeping of the frame loop (see EngineHost).
		internal bool awoken, enableCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		// The method may take one argument (value) or none.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = null;
			for (Type t = GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == methodName && mi.GetParameters().Length <= 1 && typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
					{
						m = mi;
						if (mi.GetParameters().Length == (value == null ? 0 : 1)) break;
					}
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!gameObject.activeInScene)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { value }, null);
			}
			catch (Exception e)
			{
				EngineHost.LogException(e);
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		// Stops the coroutines of this behaviour started by that method name.
		public void StopCoroutine(string methodName)
		{
			EngineHost.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction
	{
	}

	// Resumes the coroutine after that many seconds of game time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes the coroutine at the end of the frame (after OnGUI).
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine; yielding it waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;

		// what it waits for
		internal int waitKind;          // 0 next frame, 1 seconds, 2 end of frame, 3 WWW, 4 another coroutine
		internal int yieldFrame;
		internal bool yieldedInEndPass;
		internal double resumeTime;
		internal object waitObject;

		internal Coroutine() { }
	}
}
