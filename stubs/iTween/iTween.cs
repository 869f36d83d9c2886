// Stand-in for the iTween plug-in (a locally changed copy of the free Unity tweening plug-in): only the members the game
// uses (see /work/shared/reference/itween.md), written from the game's calls. Each tween is an iTween component on its
// object, driven by Update/Time.deltaTime; callbacks are sent with GameObject.SendMessage(..., DontRequireReceiver).
// Curves: as usual (value = start + (end - start) * ease(t)); the project's own easeOutGame = cubic ease-out
// 1-(1-t)^3, easeInOutGame = cubic ease-in-out. Default ease (no "easetype") is easeOutExpo as in stock iTween.
// Paths ("path") are followed piecewise-linearly at constant speed. "mylook"/"orienttopath" turn the object in its
// XY plane (about z, "axis" "z" / "up" -forward as the game passes them) so its local +Y points along its motion.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutQuart, easeOutCirc, easeInOutCirc,
		easeOutGame, easeInOutGame
	}

	public enum LoopType { none, loop, pingPong }

	// tween state
	Hashtable args;
	string type, method;
	bool local, running, begun, reverse, disposed, look;
	float time, delay, waited, elapsed, lookTime;
	EaseType ease;
	bool defaultEase;
	LoopType loopType;
	Vector3 from, to;
	Vector3[] path;
	float[] pathLengths;

	#region public API

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0) {
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", "from"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, "scale", "by"); }
	public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, args, "scale", "add"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateFrom(GameObject target, Hashtable args) { Launch(target, args, "rotate", "from"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), "shake", "position");
	}

	// Moves currentValue toward targetValue by the fraction speed * Time.deltaTime of the remaining distance.
	public static Vector3 Vector3Update(Vector3 currentValue, Vector3 targetValue, float speed)
	{
		return currentValue + (targetValue - currentValue) * (speed * Time.deltaTime);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Dispose();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (includechildren)
			for (int i = 0; i < target.transform.childCount; i++)
				Stop(target.transform.GetChild(i).gameObject, true);
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			if (tween.args["name"] as string == name)
				tween.Dispose();
	}

	#endregion

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry e in args)
			lower[e.Key is string s ? s.ToLowerInvariant() : e.Key] = e.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.args = lower;
		tween.type = type;
		tween.method = method;
		tween.time = lower.Contains("time") ? ToFloat(lower["time"]) : 1f;
		tween.delay = lower.Contains("delay") ? ToFloat(lower["delay"]) : 0f;
		tween.ReadEase();
		tween.loopType = ReadEnum(lower["looptype"], LoopType.none);
	}

	void Update()
	{
		if (disposed)
			return;
		float dt = Time.deltaTime;
		if (!running) {
			waited += dt;
			if (waited < delay)
				return;
			if (!Begin())
				return;
			dt = waited - delay;
		}
		elapsed += dt;
		float p = (time <= 0f || elapsed >= time - 1e-5f) ? 1f : elapsed / time;
		float value = Apply(reverse ? 1f - p : p, dt);
		if (type == "value")
			Send("onupdate", value, true);
		else
			Send("onupdate", null, false);
		if (p >= 1f)
			Complete();
	}

	// Starts the tween (after its delay): resolves conflicts, reads the targets (first time only), sends onstart.
	bool Begin()
	{
		running = true;
		if (!begun) {
			begun = true;
			if (type != "value")
				foreach (iTween other in GetComponents<iTween>()) {
					if (other == this || other.disposed || !other.running || other.type != type || other.method != method)
						continue;
					if (SameArgs(other.args)) {
						Dispose();
						return false;
					}
					other.Dispose();
				}
			ReadTargets();
			if (args.Contains("speed")) {
				float distance = path != null ? pathLengths[pathLengths.Length - 1] : Vector3.Distance(from, to);
				time = distance / ToFloat(args["speed"]);
			}
		}
		Send("onstart", null, false);
		return true;
	}

	void Complete()
	{
		if (loopType == LoopType.none) {
			Dispose();
		} else {
			if (loopType == LoopType.pingPong)
				reverse = !reverse;
			else
				Apply(0f, 0f);
			running = false;
			waited = 0f;
			elapsed = 0f;
		}
		Send("oncomplete", null, false);
	}

	void Dispose()
	{
		disposed = true;
		Destroy(this);
	}

	void ReadTargets()
	{
		Transform t = transform;
		switch (type) {
			case "move":
				local = ReadBool("islocal");
				look = ReadBool("mylook") || ReadBool("orienttopath");
				lookTime = args.Contains("looktime") ? ToFloat(args["looktime"]) : 0f;
				Vector3 pos = local ? t.localPosition : t.position;
				if (method == "by" || method == "add") {
					local = false;
					from = t.position;
					to = from + t.rotation * ReadVector("amount", Vector3.zero);
				} else if (method == "to" && args["path"] is Vector3[] points) {
					path = new Vector3[points.Length + 1];
					path[0] = pos;
					Array.Copy(points, 0, path, 1, points.Length);
					pathLengths = new float[path.Length];
					for (int i = 1; i < path.Length; i++)
						pathLengths[i] = pathLengths[i - 1] + Vector3.Distance(path[i - 1], path[i]);
					from = pos;
					to = path[path.Length - 1];
				} else {
					from = pos;
					to = ReadVector("position", pos);
					// Stock iTween's MoveFrom puts the object at the given position as soon as it
					// is called, so the object waits there through any delay. Here the swap
					// happens only when the tween begins after its delay, so until then the object
					// stays where it was.
					if (method == "from") {
						Vector3 swap = from; from = to; to = swap;
					}
				}
				break;
			case "scale":
				local = true;
				from = t.localScale;
				if (method == "by") {
					Vector3 k = ReadVector("amount", Vector3.one);
					to = new Vector3(from.x * k.x, from.y * k.y, from.z * k.z);
				} else if (method == "add")
					to = from + ReadVector("amount", Vector3.zero);
				else {
					to = ReadVector("scale", from);
					if (method == "from") {
						Vector3 swap = from; from = to; to = swap;
					}
				}
				break;
			case "rotate":
				if (method == "by" || method == "add") {
					local = true;
					from = t.localEulerAngles;
					to = from + ReadVector("amount", Vector3.zero) * (method == "by" ? 360f : 1f);
				} else {
					local = ReadBool("islocal");
					Vector3 cur = local ? t.localEulerAngles : t.eulerAngles;
					Vector3 given = ReadVector("rotation", cur);
					// the short way round on each axis
					Vector3 target = new Vector3(cur.x + DeltaAngle(cur.x, given.x),
						cur.y + DeltaAngle(cur.y, given.y), cur.z + DeltaAngle(cur.z, given.z));
					from = method == "from" ? target : cur;
					to = method == "from" ? cur : target;
				}
				break;
			case "value":
				// Only numbers are tweened here, with the result in from.x and to.x. Stock
				// iTween's ValueTo also tweens Vector2, Vector3, Color and Rect values, which
				// ToFloat cannot convert.
				from = new Vector3(ToFloat(args["from"]), 0f, 0f);
				to = new Vector3(ToFloat(args["to"]), 0f, 0f);
				break;
			case "shake":
				local = ReadBool("islocal");
				from = local ? t.localPosition : t.position;
				to = ReadVector("amount", Vector3.zero);
				break;
		}
	}

	// Puts the object at fraction p of the tween; returns the current value (for ValueTo).
	float Apply(float p, float dt)
	{
		Transform t = transform;
		float e = Ease(p);
		switch (type) {
			case "move":
				// A path is followed segment by segment in straight lines, unlike stock iTween,
				// which moves along a Catmull-Rom spline through the points.
				Vector3 pos = path != null ? PointOnPath(e) : from + (to - from) * e;
				Vector3 old = local ? t.localPosition : t.position;
				if (local) t.localPosition = pos; else t.position = pos;
				if (look)
					Look(pos - old, dt);
				break;
			case "scale":
				t.localScale = from + (to - from) * e;
				break;
			case "rotate":
				Vector3 euler = from + (to - from) * e;
				if (local) t.localEulerAngles = euler; else t.eulerAngles = euler;
				break;
			case "shake":
				Vector3 shake = from;
				if (p < 1f) {
					float k = 1f - p;
					shake += new Vector3(UnityEngine.Random.Range(-to.x, to.x) * k, UnityEngine.Random.Range(-to.y, to.y) * k,
						UnityEngine.Random.Range(-to.z, to.z) * k);
				}
				if (local) t.localPosition = shake; else t.position = shake;
				break;
		}
		return from.x + (to.x - from.x) * e;
	}

	// "mylook": turn about z so that the object's local +Y points along the motion (over "looktime").
	void Look(Vector3 delta, float dt)
	{
		if (delta.x * delta.x + delta.y * delta.y < 1e-10f)
			return;
		Transform t = transform;
		float angle = MathF.Atan2(delta.y, delta.x) * 180f / MathF.PI - 90f;
		Vector3 euler = local ? t.localEulerAngles : t.eulerAngles;
		float k = lookTime > 0f ? MathF.Min(1f, dt / lookTime) : 1f;
		euler.z += DeltaAngle(euler.z, angle) * k;
		if (local) t.localEulerAngles = euler; else t.eulerAngles = euler;
	}

	Vector3 PointOnPath(float e)
	{
		float length = pathLengths[pathLengths.Length - 1] * e;
		for (int i = 1; i < path.Length; i++) {
			float segment = pathLengths[i] - pathLengths[i - 1];
			if (length <= pathLengths[i] && segment > 0f)
				return path[i - 1] + (path[i] - path[i - 1]) * ((length - pathLengths[i - 1]) / segment);
		}
		return e <= 0f ? path[0] : path[path.Length - 1];
	}

	void Send(string callback, object value, bool useValue)
	{
		string name = args[callback] as string;
		if (string.IsNullOrEmpty(name))
			return;
		GameObject target = args[callback + "target"] as GameObject ?? gameObject;
		target.SendMessage(name, useValue ? value : args[callback + "params"], SendMessageOptions.DontRequireReceiver);
	}

	bool SameArgs(Hashtable other)
	{
		if (other.Count != args.Count)
			return false;
		foreach (DictionaryEntry e in args)
			if (!other.Contains(e.Key) || !Equals(other[e.Key], e.Value))
				return false;
		return true;
	}

	// The Vector3 under key (if any), else current, with "x"/"y"/"z" overriding single components.
	Vector3 ReadVector(string key, Vector3 current)
	{
		Vector3 v = args[key] is Vector3 given ? given : current;
		if (args.Contains("x")) v.x = ToFloat(args["x"]);
		if (args.Contains("y")) v.y = ToFloat(args["y"]);
		if (args.Contains("z")) v.z = ToFloat(args["z"]);
		return v;
	}

	bool ReadBool(string key)
	{
		object v = args[key];
		return v is bool b ? b : v is string s && s.ToLowerInvariant() == "true";
	}

	void ReadEase()
	{
		object v = args["easetype"];
		defaultEase = v == null;
		if (v is EaseType given)
			ease = given;
		else if (v != null && !Enum.TryParse(v.ToString(), true, out ease)) {
			Debug.LogWarning("iTween: unknown easetype " + v + ", using the default");
			defaultEase = true;
		}
	}

	static T ReadEnum<T>(object v, T fallback) where T : struct
	{
		if (v is T given)
			return given;
		return v != null && Enum.TryParse(v.ToString(), true, out T parsed) ? parsed : fallback;
	}

	// Signed shortest turn from a to b in degrees (-180..180].
	static float DeltaAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d <= -180f) d += 360f;
		return d;
	}

	// Values may come as float, int, double or (from config strings) text.
	static float ToFloat(object v)
	{
		return v is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : Convert.ToSingle(v);
	}

	float Ease(float t)
	{
		if (defaultEase)
			return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);  // easeOutExpo
		switch (ease) {
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
			case EaseType.easeOutQuart: return 1f - MathF.Pow(1f - t, 4f);
			case EaseType.easeOutCirc: return MathF.Sqrt(1f - (1f - t) * (1f - t));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - 4f * (1f - t) * (1f - t)) + 1f) / 2f;
			case EaseType.easeOutGame: return 1f - MathF.Pow(1f - t, 3f);
			case EaseType.easeInOutGame: return t < 0.5f ? 4f * t * t * t : 1f - 4f * MathF.Pow(1f - t, 3f);
			default: return t;
		}
	}
}
