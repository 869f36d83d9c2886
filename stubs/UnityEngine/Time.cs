// Stand-in for Unity 4's Time: a fixed game-time step per frame (0.02 s), so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		internal static float delta = 0.02f;

		// Game time at the start of this frame, in seconds.
		public static float time { get { return (float)now; } }

		// Seconds the last frame took.
		public static float deltaTime { get { return delta; } }
	}
}
