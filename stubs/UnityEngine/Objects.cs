// Stand-in for the Unity engine (UnityEngine), which is not on these machines: the scene's objects
// and components that the game's scripts call, each doing the plain thing its name says.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		static int made;
		readonly int id = ++made;

		public virtual string name { get; set; }

		/// <summary>A number of this object's own, unlike its name.</summary>
		public int GetInstanceID() => id;

		/// <summary>A missing or destroyed object tests false.</summary>
		public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

		/// <summary>Copies the object (or a component's object) as "name(Clone)" at the given place.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			// Copies only the object's own components, shallowly, and none of its children, unlike
			// Unity, which copies the whole hierarchy.
			foreach (Component c in source.components) if (!(c is Transform)) copy.Add((Component)c.MemberwiseClone());
			PlayerLoop.log.Add("spawned " + copy.name);
			return original is GameObject ? copy : copy.GetComponent(original.GetType());
		}

		/// <summary>
		/// Destroys at once, so the object tests false right away; Unity destroys only after the
		/// current frame's updates.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (!o) return;
			if (o is GameObject go) {
				PlayerLoop.log.Add("destroyed " + go.name);
				foreach (Component c in go.components) c.destroyed = true;
				foreach (Transform child in go.transform.children) Destroy(child.gameObject);
			}
			o.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool isActive = true;
		/// <summary>
		/// Any string is taken as a tag, unlike Unity, which throws for a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			Add(transform = new Transform());
		}

		public Transform transform { get; }
		public GUITexture guiTexture => (GUITexture)GetComponent(typeof(GUITexture));

		/// <summary>Each change is logged for the host.</summary>
		public bool active {
			get => isActive;
			set { if (isActive != value) PlayerLoop.log.Add((value ? "on " : "off ") + name); isActive = value; }
		}

		internal bool activeInHierarchy => isActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(state);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal void Add(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) {
				b.started = false;
				PlayerLoop.behaviours.Add(b);
			}
			if (c is Rigidbody body) PlayerLoop.bodies.Add(body);
		}

		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = components.FindAll(type.IsInstanceOfType);
			foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren(type));
			return found.ToArray();
		}

		/// <summary>Active objects only, as Unity finds them.</summary>
		public static GameObject Find(string name) => PlayerLoop.objects.Find(o => o.name == name && o.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.objects.FindAll(o => o.tag == tag && o.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
		public AudioSource audio => (AudioSource)GetComponent(typeof(AudioSource));
		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public Collider collider => (Collider)GetComponent(typeof(Collider));
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		/// <summary>Setting it keeps the local position and rotation.</summary>
		public Transform parent {
			get => parentTransform;
			// Unity's parent setter keeps the world position instead, so an object parented here
			// can end up elsewhere than in Unity.
			set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Transform root => parent == null ? this : parent.root;
		public Transform FindChild(string name) => children.Find(c => c.name == name);
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 point) => rotation = Quaternion.LookRotation(point - position);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Returns nothing, where Unity's StartCoroutine returns a Coroutine; as in Unity, the
		/// routine runs to its first yield at once.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		/// <summary>Gravity pulls the body down at 9.81, unless the host turns it off.</summary>
		public bool useGravity = true;
		public Vector3 velocity, angularVelocity, centerOfMass;
		Vector3 force, torque;
		bool sleeping;

		public void Sleep() => sleeping = true;
		public bool IsSleeping() => sleeping;

		Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;

		// Forces are gathered until the physics step; impulses and velocity changes act at once.
		// The turning inertia is taken as the mass, about every axis.
		public void AddForce(Vector3 push, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			if (mode == ForceMode.Force) force += push; else velocity += mode == ForceMode.Impulse ? push / mass : push;
		}

		public void AddTorque(Vector3 twist, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			if (mode == ForceMode.Force) torque += twist; else angularVelocity += mode == ForceMode.Impulse ? twist / mass : twist;
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			AddForce(force);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force));
		}

		public Vector3 GetPointVelocity(Vector3 point) => velocity + Vector3.Cross(angularVelocity, point - worldCenterOfMass);

		/// <summary>One physics step. The ground at y = 0 holds the body up and levels it, while
		/// gravity at the centre of mass tips it about its resting point.</summary>
		internal void Step(float dt)
		{
			if (sleeping) return;
			velocity += force / mass * dt;
			angularVelocity += torque / mass * dt;
			force = torque = Vector3.zero;
			if (useGravity) velocity.y -= 9.81f * dt;
			Vector3 p = transform.position + velocity * dt;
			if (p.y < 0) {
				p.y = 0;
				if (velocity.y < 0) velocity.y = 0;
				angularVelocity += (Vector3.Cross(transform.up, Vector3.up) + Vector3.Cross(transform.rotation * centerOfMass, Vector3.down)) * 9.81f * dt;
				angularVelocity -= new Vector3(angularVelocity.x, 0, angularVelocity.z) * 3 * dt;
			}
			// Unity's default cap on angular speed.
			if (angularVelocity.magnitude > 7) angularVelocity = angularVelocity.normalized * 7;
			transform.position = p;
			transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public enum ForceMode { Force, Impulse, VelocityChange }

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider { }

	public class SphereCollider : Collider
	{
		public float radius;
	}

	public class Collision
	{
		public Collider collider;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		float playingUntil;

		/// <summary>True until Stop or until the clip's length has passed.</summary>
		public bool isPlaying => Time.time < playingUntil;

		public void Play()
		{
			playingUntil = Time.time + (clip ? clip.length : 0);
			Started(clip);
		}

		public void Stop() => playingUntil = 0;
		public void PlayOneShot(AudioClip oneShot) => Started(oneShot);
		void Started(AudioClip sound) => PlayerLoop.log.Add("sound " + name + ":" + (sound ? sound.name : ""));
	}

	public class Light : Behaviour
	{
		public float intensity, range;
	}

	public class ParticleEmitter : Component
	{
		public float minSize, maxSize;
		public Vector3 localVelocity;
		public bool emit;
	}

	public class Material : Object
	{
		public Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class TrailRenderer : Renderer
	{
		public float time;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		/// <summary>The camera of the object tagged "MainCamera".</summary>
		public static Camera main => (Camera)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent(typeof(Camera));
	}

	public class GUITexture : Behaviour { }
	public class GUIText : Behaviour { }
	public class GUISkin : Object { }
	public class Texture2D : Object { }
}
