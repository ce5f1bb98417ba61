// Stand-in for the Unity engine (UnityEngine), which is not on these machines: time, input, screen,
// GUI, gizmos and physics queries as the game's scripts call them, and a small player loop of the
// stand-in's own (PlayerLoop, not Unity API) that the example host and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static int frameCount;
		/// <summary>Frames of 0.02 s.</summary>
		public static float deltaTime => 0.02f;
		public static float time => frameCount * 0.02f;
		public static float fixedTime => time;
	}

	public enum KeyCode { Escape, LeftShift, RightShift, UpArrow, DownArrow, LeftArrow, RightArrow }

	public static class Input
	{
		/// <summary>Set by the host each frame: the buttons and keys held, by name, and the axis values.</summary>
		public static HashSet<string> held = new HashSet<string>();
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static HashSet<string> heldBefore = new HashSet<string>();

		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonDown(string name) => held.Contains(name) && !heldBefore.Contains(name);
		public static bool GetButtonUp(string name) => !held.Contains(name) && heldBefore.Contains(name);
		public static bool GetKey(KeyCode key) => GetButton(key.ToString());
		public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
		public static bool GetKeyDown(string name) => GetButtonDown(name);
		public static bool GetKeyUp(string name) => GetButtonUp(name);
		public static float GetAxisRaw(string name) => GetAxis(name);

		/// <summary>Horizontal and Vertical fall back to the arrow keys, as in Unity's default input settings.</summary>
		public static float GetAxis(string name)
		{
			if (axes.TryGetValue(name, out float value)) return value;
			if (name == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
			if (name == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
			return 0;
		}
	}

	/// <summary>Set by the host before the objects are made.</summary>
	public static class Screen
	{
		public static int width = 1024, height = 768;
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;
		public static Matrix4x4 matrix;
		/// <summary>The stand-in's own: what the last frame's OnGUI calls drew, in order.</summary>
		public static List<string> drawn = new List<string>();
		static float groupX, groupY;

		public static void BeginGroup(Rect position) { groupX = position.x; groupY = position.y; }
		public static void EndGroup() { groupX = groupY = 0; }
		public static void Box(Rect position, string text, string style) => Draw("Box " + style, position, text);
		public static void Label(Rect position, string text, string style) => Draw("Label " + style, position, text);
		public static void DrawTexture(Rect position, Texture2D image) => Draw("Texture " + image.name, position, "");

		/// <summary>Logs the screen rectangle, after the group and the matrix's scale and shift.</summary>
		static void Draw(string what, Rect r, string text)
		{
			Vector3 s = matrix.scale, t = matrix.position;
			drawn.Add($"{what} \"{text}\" [{(r.x + groupX) * s.x + t.x:0},{(r.y + groupY) * s.y + t.y:0} {r.width * s.x:0}x{r.height * s.y:0}]" + (color == Color.white ? "" : " " + color));
		}
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name) => PlayerLoop.log.Add("icon " + name + " at " + center);
	}

	public struct RaycastHit
	{
		public Transform transform;
		public Vector3 point;
	}

	public static class Physics
	{
		/// <summary>The stand-in's own: the object that holds the flat ground at y = 0 (set by the host).
		/// Everything below y = 0 is ground.</summary>
		public static Transform ground;

		public static void IgnoreCollision(Collider a, Collider b) { }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			direction = direction.normalized;
			float distance = origin.y <= 0 ? 0 : direction.y < 0 ? origin.y / -direction.y : float.MaxValue;
			hit = new RaycastHit { transform = ground, point = origin + direction * distance };
			return ground && distance <= maxDistance;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) => Raycast(start, end - start, out hit, (end - start).magnitude);
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class ExecuteInEditMode : Attribute { }

	/// <summary>
	/// The stand-in's own player loop. Frame() runs one frame: behaviours new to the scene get Awake,
	/// Main, then Start; then FixedUpdate, the physics step, Update, coroutines, LateUpdate and OnGUI,
	/// for active, enabled behaviours. What a frame spawns, destroys, switches or plays is logged.
	/// </summary>
	public static class PlayerLoop
	{
		public static List<string> log = new List<string>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		static List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> waiting = new List<(MonoBehaviour, IEnumerator, int, float)>();

		/// <summary>Empties the scene and starts the clock, input and screen afresh, for a new level.</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			bodies.Clear();
			waiting.Clear();
			log.Clear();
			Input.held.Clear();
			Input.heldBefore.Clear();
			Time.frameCount = 0;
			Random.numbers = new System.Random(1);
			Screen.width = 1024;
			Screen.height = 768;
		}

		public static void Frame()
		{
			List<MonoBehaviour> all = behaviours.ToList(), fresh = all.FindAll(b => !b.started && Live(b));
			fresh.ForEach(b => b.started = true);
			Call(fresh, "Awake");
			Call(fresh, "Main");
			Call(fresh, "Start");
			Call(all, "FixedUpdate");
			foreach (Rigidbody body in bodies.ToList()) if (body.gameObject.activeInHierarchy) body.Step(Time.deltaTime);
			Call(all, "Update");
			var due = waiting.FindAll(w => w.frame < Time.frameCount && Time.time >= w.time - 1e-4f);
			waiting.RemoveAll(due.Contains);
			foreach (var w in due) Resume(w.owner, w.routine);
			Call(all, "LateUpdate");
			GUI.drawn.Clear();
			Call(all, "OnGUI");
			Input.heldBefore = new HashSet<string>(Input.held);
			Time.frameCount++;
		}

		/// <summary>Sends a message (OnTriggerEnter, OnCollisionEnter ...) to the object's behaviours.</summary>
		public static void Send(GameObject target, string message, object argument) =>
			target.components.OfType<MonoBehaviour>().ToList().ForEach(b => Invoke(b, message, argument));

		/// <summary>The editor's pass over the scene view: every behaviour draws its gizmos.</summary>
		public static void DrawGizmos() => behaviours.ToList().ForEach(b => Invoke(b, "OnDrawGizmos"));

		static bool Live(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;

		static void Call(List<MonoBehaviour> list, string message)
		{
			foreach (MonoBehaviour b in list) if (b.started && Live(b)) Invoke(b, message);
		}

		static void Invoke(MonoBehaviour b, string message, params object[] arguments)
		{
			MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (method == null) return;
			if (message == "OnGUI") {
				GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				GUI.color = Color.white;
			}
			if (method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, arguments, null) is IEnumerator routine) Resume(b, routine);
		}

		/// <summary>Runs a coroutine to its next yield: null waits a frame, WaitForSeconds that long.</summary>
		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext()) waiting.Add((owner, routine, Time.frameCount, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
		}
	}
}
