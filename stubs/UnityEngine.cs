// Stand-in for the Unity 4 engine (UnityEngine), which can't be had here: the types and members
// that the game's scripts call, doing the engine's work plainly on simulated time. Nothing is drawn
// and nothing sounds; what would sound or move is written as one line. Engine.cs runs the frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string	m_name;
		internal bool	m_bDestroyed;
		
		public virtual string name { get { return m_name; } set { m_name = value; } }
		internal virtual bool IsAlive() { return !m_bDestroyed; }
		
		public static bool operator ==(Object a, Object b)
		{
			bool aAlive = !ReferenceEquals(a, null) && a.IsAlive();
			bool bAlive = !ReferenceEquals(b, null) && b.IsAlive();
			return (aAlive && bAlive) ? ReferenceEquals(a, b) : aAlive == bAlive;
		}
		
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be instantiated here, unlike Unity, which also takes a
			// component and copies its whole object.
			return Engine.Clone((GameObject)original, position, rotation);
		}
		
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		/// <summary>
		/// Only GameObjects can be destroyed here: passing a component throws InvalidCastException,
		/// unlike Unity, which removes just that component.
		/// </summary>
		public static void Destroy(Object obj, float t) { Engine.m_destroys.Add(new KeyValuePair<GameObject, float>((GameObject)obj, Time.time + t)); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
	}
	
	public class GameObject : Object
	{
		public string				tag = "Untagged";
		internal bool				m_bActive = true;
		internal List<Component>	m_components = new List<Component>();
		
		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.m_objects.Add(this);
		}
		
		public Transform transform { get { return (Transform)m_components[0]; } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public bool activeInHierarchy { get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		
		/// <summary>
		/// Only the flag is set; OnEnable and OnDisable are not sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { m_bActive = value; }
		
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.m_gameObject = this;
			m_components.Add(component);
			return component;
		}
		
		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in m_components)
				if (component is T)
					return (T)component;
			return null;
		}
		
		// Calls the method of that name on each behaviour of the object that has one
		public void SendMessage(string methodName, params object[] args)
		{
			// A message that no behaviour handles is dropped silently, unlike Unity's default,
			// which logs an error saying it has no receiver.
			foreach (Component component in m_components.ToArray())
			{
				System.Reflection.MethodInfo method = Engine.Method(component, methodName);
				if (component is MonoBehaviour && method != null)
					method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
			}
		}
		
		public static GameObject Find(string name) { return Engine.m_objects.Find(go => go.name == name && go.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.m_objects.Find(go => go.tag == tag && go.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.m_objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray(); }
	}
	
	public class Component : Object
	{
		internal GameObject	m_gameObject;
		
		public GameObject gameObject { get { return m_gameObject; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Rigidbody2D rigidbody2D { get { return m_gameObject.rigidbody2D; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Animation animation { get { return m_gameObject.animation; } }
		internal override bool IsAlive() { return m_gameObject.IsAlive(); }
		
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
	}
	
	public class Transform : Component
	{
		/// <summary>
		/// Each object keeps its own world position, so moving a parent doesn't move its children
		/// and localScale isn't inherited, unlike Unity.
		/// </summary>
		public Vector3		position;
		public Quaternion	rotation;
		public Vector3		localScale = new Vector3(1, 1, 1);
		private Transform	m_parent;
		internal List<Transform>	m_children = new List<Transform>();
		
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (m_parent != null)
					m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null)
					value.m_children.Add(this);
			}
		}
	}
	
	public class MonoBehaviour : Component
	{
		internal bool	m_bStarted;
		
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }
		public bool IsInvoking(string methodName) { return Engine.m_timers.Exists(t => t.m_owner == this && t.m_method == methodName); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.m_timers.Add(new Engine.Timer { m_owner = this, m_method = methodName, m_time = Time.time + time, m_repeat = repeatRate });
		}
		
		public void StartCoroutine(string methodName)
		{
			Engine.Timer timer = new Engine.Timer { m_owner = this };
			timer.m_routine = (System.Collections.IEnumerator)Engine.Method(this, methodName).Invoke(this, null);
			Engine.m_timers.Add(timer);
			Engine.Step(timer);
		}
	}
	
	public class Rigidbody2D : Component
	{
		public Vector2	velocity;
		public bool		isKinematic;
		public float	angularVelocity;
		
		/// <summary>
		/// The force is added to the velocity as it is, whatever the mode, with no mass or time
		/// step, unlike Unity.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode) { velocity = velocity + force; }
		/// <summary>
		/// The physics step never turns angularVelocity into rotation, unlike Unity.
		/// </summary>
		public void AddTorque(float torque) { angularVelocity += torque; }
	}
	
	// A collider box of that size (scaled with the object); Collider2D takes part in the 2D physics
	public class Collider : Component
	{
		public Vector2	size = new Vector2(1, 1);
		
		internal Rect Box()
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = size.x * System.Math.Abs(s.x), h = size.y * System.Math.Abs(s.y);
			return new Rect { x = p.x - w / 2, y = p.y - h / 2, width = w, height = h };
		}
	}
	
	/// <summary>
	/// Here Collider2D derives from Collider, so Physics.Raycast also finds 2D boxes, unlike Unity,
	/// where 3D rays never hit 2D colliders.
	/// </summary>
	public class Collider2D : Collider
	{
	}
	
	public class Collision2D
	{
		public GameObject	gameObject;
	}
	
	public class Renderer : Component
	{
		public bool		enabled = true;
		public Vector2	size = new Vector2(1, 1);
		public Material	material = new Material();
		
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.localScale;
				return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, 0));
			}
		}
	}
	
	public class SpriteRenderer : Renderer
	{
		public Sprite	sprite;
	}
	
	public class TextMesh : Renderer
	{
		public string	text;
	}
	
	public class Material
	{
		public Color	color = new Color(1, 1, 1, 1);
	}
	
	public class Sprite : Object
	{
	}
	
	public class AudioClip : Object
	{
	}
	
	public class AudioSource : Component
	{
		public AudioClip	clip;
		
		public void Play() { Debug.Log("AudioSource.Play: " + clip.name); }
		public void Stop() { Debug.Log("AudioSource.Stop: " + clip.name); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Debug.Log("AudioSource.PlayClipAtPoint: " + clip.name); }
	}
	
	public class Animation : Component
	{
		public void Play() { Debug.Log("Animation.Play: " + name); }
	}
	
	public class Camera : Component
	{
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		
		/// <summary>
		/// The point comes back unchanged, unlike Unity, which maps screen pixels to world units,
		/// so screen and world coordinates are the same here.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray { origin = new Vector3(position.x, position.y, transform.position.z), direction = new Vector3(0, 0, 1) };
		}
	}
	
	public struct Ray
	{
		public Vector3	origin;
		public Vector3	direction;
	}
	
	public struct RaycastHit
	{
		public Transform	transform;
	}
	
	public struct RaycastHit2D
	{
		public Collider2D	collider;
		public Transform	transform;
	}
	
	public static class Physics
	{
		// Along the view: the collider box nearest the camera under the ray's origin
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			foreach (Collider collider in Engine.Colliders<Collider>())
			{
				Rect box = collider.Box();
				float d = collider.transform.position.z - ray.origin.z;
				if (d >= 0 && d <= distance && box.x <= ray.origin.x && ray.origin.x <= box.x + box.width
					&& box.y <= ray.origin.y && ray.origin.y <= box.y + box.height)
				{
					distance = d;
					hitInfo.transform = collider.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}
	
	public static class Physics2D
	{
		// The nearest 2D collider box along the ray; one holding the origin is hit at once
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			RaycastHit2D hit = new RaycastHit2D();
			float nearest = float.MaxValue;
			foreach (Collider2D collider in Engine.Colliders<Collider2D>())
			{
				Rect box = collider.Box();
				float near = 0, far = float.MaxValue;
				float[] o = { origin.x, origin.y }, d = { direction.x, direction.y }, min = { box.x, box.y }, max = { box.x + box.width, box.y + box.height };
				for (int axis = 0; axis < 2; axis++)
				{
					if (d[axis] == 0)
					{
						if (o[axis] < min[axis] || o[axis] > max[axis])
							far = -1;
						continue;
					}
					float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
					near = System.Math.Max(near, System.Math.Min(t1, t2));
					far = System.Math.Min(far, System.Math.Max(t1, t2));
				}
				if (near <= far && near < nearest)
				{
					nearest = near;
					hit.collider = collider;
					hit.transform = collider.transform;
				}
			}
			return hit;
		}
	}
	
	public struct Vector2
	{
		public float	x, y;
		
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 up { get { return new Vector2(0, 1); } }
		public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 0 ? this * (1 / m) : zero; } }
		
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}
	
	public struct Vector3
	{
		public float	x, y, z;
		
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	}
	
	public struct Quaternion
	{
		public float	x, y, z, w;
	}
	
	public struct Color
	{
		public float	r, g, b, a;
		
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}
	
	public struct Rect
	{
		public float	x, y, width, height;
	}
	
	public struct Bounds
	{
		public Vector3	center, size;
		
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		
		public bool Contains(Vector3 point)
		{
			return System.Math.Abs(point.x - center.x) <= size.x / 2 && System.Math.Abs(point.y - center.y) <= size.y / 2
				&& System.Math.Abs(point.z - center.z) <= size.z / 2;
		}
	}
	
	public enum ForceMode2D { Force, Impulse }
	public enum KeyCode { None, Escape, Menu }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchScreenKeyboardType { Default }
	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, MetroPlayerARM, WindowsPhone8, BB10Player }
	
	public struct Touch
	{
		public TouchPhase	phase;
		public Vector2		position;
	}
	
	// Set by the start for the next frame: no touches, the mouse and one key
	public static class Input
	{
		public static Vector3	mousePosition;
		public static bool		m_bMouseDown, m_bMouseUp;
		public static KeyCode	m_keyDown;
		
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool GetKeyDown(KeyCode key) { return m_keyDown == key; }
		/// <summary>
		/// Any button index reads the same flag, unlike Unity, where 0, 1 and 2 are separate
		/// buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return m_bMouseDown; }
		public static bool GetMouseButtonUp(int button) { return m_bMouseUp; }
	}
	
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard	m_open;
		public string	text;
		public bool		done;
		
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			Debug.Log("TouchScreenKeyboard.Open: " + text);
			return m_open = new TouchScreenKeyboard { text = text };
		}
	}
	
	public static class Time
	{
		public static float	time;
		public static float deltaTime { get { return Engine.m_step; } }
	}
	
	public static class Application
	{
		public static string	loadedLevelName;
		public static string	persistentDataPath = "data";
		internal static string	m_levelToLoad;
		
		/// <summary>
		/// This always gives LinuxPlayer, unlike Unity, which reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void LoadLevel(string name) { m_levelToLoad = name; }
	}
	
	public class WaitForSeconds
	{
		internal float	m_seconds;
		
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	
	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
	}
	
	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
	}
	
	public static class Random
	{
		private static System.Random	m_random = new System.Random();
		
		public static int seed { set { m_random = new System.Random(value); } }
		/// <summary>
		/// The max value is never returned, because NextDouble stays below 1, unlike Unity's float
		/// Range, which includes it.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)m_random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return m_random.Next(min, max); }
	}
}
