// The start: builds the level that a Unity scene would hold, with plain placeholders for art and
// sound, then plays it from standard input, one step a line, and prints what the player would see
// and hear. Arguments NAME=VALUE set GameManager's options (width=N and height=N, the screen).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Command-line arguments go to the constructor as NAME=VALUE settings and are applied before any
// object is built, so car_choice or gameMode shape the level that is made.
Level level = new Level(args);
// Each input line is one step of play, and its report is written at once; the loop ends when
// ReadLine returns null at the end of input.
for (string line; (line = Console.ReadLine()) != null;) Console.Write(level.Step(line));

public class Level
{
	public Car car;
	public SmoothFollow follow;
	public GameObject[] hints;
	/// <summary>
	/// GameManager's public static fields as the first Level found them. Every later Level writes
	/// them back, so values changed by play or by settings do not carry into the next level.
	/// </summary>
	static Dictionary<FieldInfo, object> firstState;
	/// <summary>
	/// An underscore stands for a space when held, so joystick_button_4 is held as "joystick button
	/// 4".
	/// </summary>
	static string[] words = { "jump", "brake", "reset", "mirror", "nitro", "Slowmo", "Headlights", "Escape", "LeftShift", "RightShift",
		"UpArrow", "DownArrow", "LeftArrow", "RightArrow", "1", "2", "3", "4", "[1]", "[2]", "[3]", "[4]", "Camera_Normal",
		"Camera_Top_Down", "Camera_POV", "Camera_Locked_Behind", "joystick_button_4" };

	public Level(params string[] settings)
	{
		// The engine and GameManager's state start afresh, as in a new run of the game.
		PlayerLoop.Reset();
		// The snapshot is taken before the settings below are applied, so it keeps the starting
		// values, not one level's overrides.
		firstState ??= typeof(GameManager).GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => f.GetValue(null));
		foreach (var field in firstState) field.Key.SetValue(null, field.Value);
		// Width and height go to Screen, which PlayerLoop.Reset has just put back to 1024x768. Any
		// other name must match a public static field of GameManager, and its text is converted to
		// the field's type: opt_gravity=5 gives the float 5.
		foreach (string[] pair in settings.Select(s => s.Split('='))) {
			FieldInfo option = typeof(GameManager).GetField(pair[0]);
			if (pair[0] == "width") Screen.width = int.Parse(pair[1]);
			else if (pair[0] == "height") Screen.height = int.Parse(pair[1]);
			else if (option != null) option.SetValue(null, Convert.ChangeType(pair[1], option.FieldType));
			else Console.WriteLine("unknown setting " + pair[0]);
		}

		// Physics.Raycast reports no hit while this is unset, so the ground must exist before any
		// wheel steps.
		Physics.ground = new GameObject("Level").AddComponent<BoxCollider>().transform;
		GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
		manager.gameObject.AddComponent<AudioSource>();
		manager.menuSounds = new[] { (AudioClip)Placeholder(typeof(AudioClip), "Switch", null) };
		gameTimer timer = new GameObject("gameTimer").AddComponent<gameTimer>();
		// The timer's Start waits one second, so can_start turns true in the 51st frame, when
		// Time.time reaches 1.00.
		timer.startDelay = 1;
		// Three spots, myTeleport_0 to myTeleport_2, at x = -40, 0 and 40 along z = 80.
		timer.teleports = Enumerable.Range(0, 3).Select(i => Trigger("myTeleport_" + i, new Vector3(40*i - 40, 0, 80))).ToArray();
		// While switched off, GameObject.Find does not see them.
		foreach (GameObject spot in timer.teleports) spot.active = false;

		// The car: a mass of 4 lets a plain jump (an impulse of 30) fly about a second and a half.
		GameObject body = new GameObject("Car");
		body.AddComponent<Rigidbody>().mass = 4;
		body.AddComponent<BoxCollider>();
		car = body.AddComponent<Car>();
		Transform Child(string name, float x, float y, float z) {
			GameObject part = new GameObject(name);
			part.transform.parent = body.transform;
			part.transform.localPosition = new Vector3(x, y, z);
			return part.transform;
		}
		// Wheels sit 0.3 above the car's origin. With the car resting at y = 0, the downward ray
		// meets the ground at 0.3, within a Wheel's default reach of 0.5.
		Transform Wheel(string name, float x, float z) {
			Transform wheel = Child(name, x, 0.3f, z);
			wheel.gameObject.AddComponent<Wheel>();
			return wheel;
		}
		car.wheelFL = Wheel("wheelFL", -0.8f, 1.2f);
		car.wheelFR = Wheel("wheelFR", 0.8f, 1.2f);
		car.wheelBL = Wheel("wheelBL", -0.8f, -1.2f);
		// With car_choice 5 the car has three wheels, and wheelBR stays null, since Fill skips
		// Transform fields.
		if (GameManager.car_choice != 5) car.wheelBR = Wheel("wheelBR", 0.8f, -1.2f);
		Child("Mirror", 0, 1, 0.3f);
		car.camPOV = Child("camPOV", 0, 1, 0.5f);
		car.camLOCK = Child("camLOCK", 0, 2, -5);
		car.camTARGET = Child("camTARGET", 0, 0.8f, 0);
		car.com_wheelie = Child("com_wheelie", 0, 0, -1);
		car.frontWheelSteering = car.rearWheelDrive = true;
		car.minSteeringAngle = 10;
		car.maxSteeringAngle = 30;
		car.motorDrag = 0.5f;
		car.maxAcceleration = 20;
		car.maxMotorSpeed = 40;
		car.minTorque = 100;
		car.maxTorque = 300;
		car.gTimer = timer;

		// Camera.main looks for this tag, and Step reads its field of view for every report.
		GameObject view = new GameObject("Main Camera") { tag = "MainCamera" };
		view.transform.position = new Vector3(0, 1.5f, -4);
		view.AddComponent<Camera>();
		view.AddComponent<SphereCollider>();
		// Without gravity, the physics step does not drop the camera to the ground.
		view.AddComponent<Rigidbody>().useGravity = false;
		view.AddComponent<MotionBlur>();
		follow = view.AddComponent<SmoothFollow>();
		follow.target = body.transform;
		follow.targetCam = car.camTARGET;
		follow.targetLock = car.camLOCK;
		follow.targetPOV = car.camPOV;
		follow.carLogic = car;
		car.camMAIN = follow;
		// Filled after every link above is set: Fill touches only fields still null, so these
		// links are kept.
		Fill(car);

		Fill(new GameObject("HUD").AddComponent<Scoring>());
		// Step lists the names of the hints whose GUITexture is enabled as "shown".
		hints = new[] { "superspinout", "trickmaster", "collectedError" }.Select(name => new GameObject(name)).ToArray();
		foreach (GameObject hint in hints) hint.AddComponent<GUITexture>().enabled = false;

		if (GameManager.gameMode == "1to21") {
			for (int i = 1; i <= 21; i++) {
				GameObject bubble = new GameObject(i.ToString());
				// Bubble i stands at x = 6i - 66, z = 30 + 10·(i mod 4). Bubble 1 is at (-60, 1,
				// 40), bubble 4 at (-42, 1, 30) and bubble 21 at (60, 1, 40).
				bubble.transform.position = new Vector3(i*6 - 66, 1, 30 + i%4*10);
				bubble.AddComponent<wp_1to41>();
				// The trigger is made at the origin and then parented. Setting a parent keeps the
				// local position, so the trigger lands on the bubble.
				Trigger("sphere_bubble", Vector3.zero).transform.parent = bubble.transform;
			}
		} else {
			string[] pickups = { "bonus_100p", "bonus_500p", "bonus_5000p", "bonus_nitro", "bonus_teleport", "bonus_mirror", "bonus_jump",
				"bonus_gravity", "bonus_slider", "Lant", "hardarea_1", "hardarea_2" };
			// Only the first three pickups get a marker and the "bonus" tag, so GameManager.Start,
			// run on the first frame, counts num_bonuses = 3.
			Type[] markers = { typeof(wp_Bonus_100p), typeof(wp_Bonus_500p), typeof(wp_Bonus_5000p) };
			for (int i = 0; i < pickups.Length; i++) {
				GameObject pickup = Trigger(pickups[i], new Vector3(i*5 - 30, 1, 20));
				if (i < markers.Length) {
					pickup.tag = "bonus";
					pickup.AddComponent(markers[i]);
				}
				if (pickups[i].StartsWith("hardarea")) pickup.tag = "hardarea";
			}
		}
	}

	static GameObject Trigger(string name, Vector3 position)
	{
		GameObject trigger = new GameObject(name);
		trigger.transform.position = position;
		trigger.AddComponent<BoxCollider>().isTrigger = true;
		return trigger;
	}

	/// <summary>Gives every public field of a scene object that the scene would fill (sounds, clips,
	/// particles, lights, trails, textures, skin) a placeholder named after the field.</summary>
	static void Fill(Component c)
	{
		// Value-type fields never read as null, so only reference fields left unset are filled.
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null && f.FieldType != typeof(Transform)) f.SetValue(c, Placeholder(f.FieldType, f.Name, c.transform));
	}

	/// <summary>
	/// Arrays get three elements named name0 to name2. GameObjects and components become children
	/// of parent, and any other type is made as a loose asset named after the field.
	/// </summary>
	static object Placeholder(Type type, string name, Transform parent)
	{
		if (type.IsArray) {
			Array set = Array.CreateInstance(type.GetElementType(), 3);
			for (int i = 0; i < set.Length; i++) set.SetValue(Placeholder(type.GetElementType(), name + i, parent), i);
			return set;
		}
		if (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component))) {
			GameObject part = new GameObject(name);
			part.transform.parent = parent;
			if (type == typeof(GameObject)) return part;
			Component c = part.AddComponent(type);
			// The source gets a clip of its own name, so playing it logs "sound X:X".
			if (c is AudioSource source) source.clip = (AudioClip)Placeholder(typeof(AudioClip), name, null);
			return c;
		}
		UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
		asset.name = name;
		// One second of clip keeps AudioSource.isPlaying true for 50 frames after Play.
		if (asset is AudioClip clip) clip.length = 1;
		return asset;
	}

	/// <summary>The collider of the named object (a bubble's "sphere_bubble"), or of one made at the car.</summary>
	Collider Touched(string name)
	{
		// Find sees only active objects. An unknown name gets a new trigger at the car, which
		// stays in the scene, so a later step naming it finds the same one.
		GameObject found = GameObject.Find(name) ?? Trigger(name, car.transform.position);
		// A bubble's collider is on its "sphere_bubble" child; any other object gives its own
		// collider.
		return (found.transform.FindChild("sphere_bubble") ?? found.transform).collider;
	}

	/// <summary>Plays one line: words held, axes set, triggers entered, hits, gizmos, then xN frames.
	/// Returns what the player would see and hear.</summary>
	public string Step(string line)
	{
		// Nothing is held over between lines. A button named on the last line and not on this one
		// reads as released on this line's first frame, since Input.heldBefore still holds the
		// last frame's buttons.
		PlayerLoop.log.Clear();
		Input.held.Clear();
		Input.axes.Clear();
		string said = "";
		// One frame unless a token xN asks for N: "nitro x50" holds nitro for 50 frames, one
		// second.
		int frames = 1;
		// Messages are gathered and sent only after every token is read and before the frames run.
		List<Action> events = new List<Action>();
		string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Tokens are tried in order: enter NAME, hit NAME [camera], gizmos, xN, NAME=VALUE as an
		// axis, then a known button or key. Anything else is reported back.
		for (int i = 0; i < tokens.Length; i++) {
			string word = tokens[i], next = i + 1 < tokens.Length ? tokens[i + 1] : null;
			string[] pair = word.Split('=');
			if (word == "enter" && next != null) {
				Collider other = Touched(tokens[++i]);
				events.Add(() => PlayerLoop.Send(car.gameObject, "OnTriggerEnter", other));
			} else if (word == "hit" && next != null) {
				Collision collision = new Collision { collider = Touched(tokens[++i]) };
				bool atCamera = i + 1 < tokens.Length && tokens[i + 1] == "camera";
				if (atCamera) i++;
				GameObject target = atCamera ? follow.gameObject : car.gameObject;
				events.Add(() => PlayerLoop.Send(target, "OnCollisionEnter", collision));
			} else if (word == "gizmos") events.Add(PlayerLoop.DrawGizmos);
			else if (word.Length > 1 && word[0] == 'x' && int.TryParse(word.Substring(1), out int n)) frames = n;
			else if (pair.Length == 2 && float.TryParse(pair[1], out float value)) Input.axes[pair[0]] = value;
			else if (words.Contains(word)) Input.held.Add(word.Replace('_', ' '));
			else said += "unknown word " + word + "\n";
		}
		events.ForEach(e => e());
		for (int f = 0; f < frames; f++) PlayerLoop.Frame();

		Transform c = car.transform, v = follow.transform;
		string shown = string.Join(",", hints.Where(h => h.guiTexture.enabled).Select(h => h.name));
		// The gui part shows only the last frame's drawing, since Frame clears GUI.drawn before
		// OnGUI.
		return said + $"t={Time.time:0.00} car {c.position} rot {c.eulerAngles} speed {car.myRM:0.0} | camera {follow.cam} {v.position} fov {Camera.main.fieldOfView:0}"
			+ $" | shown {shown} | {string.Join("; ", PlayerLoop.log)}\n  gui: {string.Join("; ", GUI.drawn)}\n";
	}
}
