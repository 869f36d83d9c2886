// Stand-in for Unity 4's Debug: messages go to EngineHost.Logged.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log("Log", message); }
		public static void Log(object message, Object context) { EngineHost.Log("Log", message); }
		public static void LogWarning(object message) { EngineHost.Log("Warning", message); }
		public static void LogWarning(object message, Object context) { EngineHost.Log("Warning", message); }
		public static void LogError(object message) { EngineHost.Log("Error", message); }
		public static void LogError(object message, Object context) { EngineHost.Log("Error", message); }

		// Pauses the editor; a player (and this host) ignores it.
		public static void Break() { }
	}
}
