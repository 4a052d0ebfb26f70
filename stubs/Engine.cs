// Stand-in for the Unity player's loop, beside the UnityEngine stand-in: the scene's objects, the frame
// (Start, FixedUpdate, the physics step, Update, invokes and coroutines, LateUpdate), delayed destroys,
// level loading through the builders that the start registers, and copies of prefabs.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Timer
		{
			public MonoBehaviour	m_owner;
			public string			m_method;
			public IEnumerator		m_routine;
			public float			m_time;
			public float			m_repeat;
		}
		
		/// <summary>
		/// Every frame moves Time.time on by exactly this step, and deltaTime returns it, unlike
		/// Unity, where frame time varies and FixedUpdate runs on its own timestep, sometimes
		/// several times a frame.
		/// </summary>
		public const float		m_step = 0.02f;
		public static List<GameObject>	m_objects = new List<GameObject>();
		internal static List<Timer>		m_timers = new List<Timer>();
		internal static List<KeyValuePair<GameObject, float>>	m_destroys = new List<KeyValuePair<GameObject, float>>();
		private static Dictionary<string, System.Action>		m_scenes = new Dictionary<string, System.Action>();
		private static HashSet<KeyValuePair<Collider2D, Collider2D>>	m_contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
		private static int		m_frame;
		
		public static void RegisterScene(string name, System.Action builder) { m_scenes[name] = builder; }
		
		// A new run: no objects, time 0, saved values read again, then the first scene
		public static void Start(string firstScene)
		{
			m_objects.Clear();
			m_frame = 0;
			Time.time = 0;
			PreviewLabs.PlayerPrefs.m_values = null;
			TouchScreenKeyboard.m_open = null;
			Load(firstScene);
		}
		
		// Takes the object and its children out of the scene, to serve as a prefab
		public static GameObject Prefab(GameObject go)
		{
			foreach (GameObject part in Tree(go))
				m_objects.Remove(part);
			return go;
		}
		
		/// <summary>
		/// No behaviour ever receives Awake or OnEnable here, unlike Unity, which calls them when a
		/// component is created or enabled.
		/// </summary>
		public static void Frame()
		{
			m_frame++;
			Time.time = m_frame * m_step;
			
			List<MonoBehaviour> unstarted;
			while ((unstarted = Behaviours().FindAll(b => !b.m_bStarted)).Count > 0)
			{
				foreach (MonoBehaviour behaviour in unstarted)
				{
					behaviour.m_bStarted = true;
					Call(behaviour, "Start");
				}
			}
			
			foreach (MonoBehaviour behaviour in Behaviours())
				Call(behaviour, "FixedUpdate");
			PhysicsStep();
			foreach (MonoBehaviour behaviour in Behaviours())
				Call(behaviour, "Update");
			
			foreach (Timer timer in m_timers.ToArray())
			{
				if (!timer.m_owner)
					m_timers.Remove(timer);
				else if (!Due(timer.m_time))
					continue;
				else if (timer.m_routine != null)
					Step(timer);
				else
				{
					Call(timer.m_owner, timer.m_method);
					timer.m_time += timer.m_repeat;
					if (timer.m_repeat <= 0)
						m_timers.Remove(timer);
				}
			}
			
			foreach (MonoBehaviour behaviour in Behaviours())
				Call(behaviour, "LateUpdate");
			
			foreach (KeyValuePair<GameObject, float> destroy in m_destroys.ToArray())
			{
				if (Due(destroy.Value))
				{
					m_destroys.Remove(destroy);
					DestroyNow(destroy.Key);
				}
			}
			
			Input.m_bMouseDown = Input.m_bMouseUp = false;
			Input.m_keyDown = KeyCode.None;
			if (Application.m_levelToLoad != null)
				Load(Application.m_levelToLoad);
		}
		
		public static void Quit()
		{
			foreach (GameObject go in m_objects.ToArray())
				go.SendMessage("OnApplicationQuit");
		}
		
		// Whether a time falls in this frame or before it
		private static bool Due(float time)
		{
			return time <= Time.time + m_step / 2;
		}
		
		internal static MethodInfo Method(object target, string methodName)
		{
			return target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		
		internal static void Step(Timer timer)
		{
			if (!timer.m_routine.MoveNext())
			{
				m_timers.Remove(timer);
				return;
			}
			WaitForSeconds wait = timer.m_routine.Current as WaitForSeconds;
			timer.m_time = Time.time + (wait == null ? m_step : wait.m_seconds);
		}
		
		internal static List<T> Colliders<T>() where T : Collider
		{
			List<T> colliders = new List<T>();
			foreach (GameObject go in m_objects)
				if (go.activeInHierarchy && go.GetComponent<T>() != null)
					colliders.Add(go.GetComponent<T>());
			return colliders;
		}
		
		internal static GameObject Clone(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			List<GameObject> originals = Tree(prefab);
			foreach (GameObject original in originals)
			{
				GameObject copy = new GameObject(original.name);
				copy.tag = original.tag;
				copy.m_bActive = original.m_bActive;
				copies[original] = copy;
				copies[original.transform] = copy.transform;
				foreach (Component component in original.m_components.GetRange(1, original.m_components.Count - 1))
				{
					Component clone = (Component)System.Activator.CreateInstance(component.GetType());
					clone.m_gameObject = copy;
					copy.m_components.Add(clone);
					copies[component] = clone;
				}
			}
			
			foreach (GameObject original in originals)
			{
				GameObject copy = (GameObject)copies[original];
				if (original != prefab)
					copy.transform.parent = (Transform)copies[original.transform.parent];
				// Only public instance fields are copied, unlike Unity, which also copies private
				// fields marked SerializeField.
				for (int i = 0; i < original.m_components.Count; i++)
					foreach (FieldInfo field in original.m_components[i].GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
						field.SetValue(copy.m_components[i], Remap(field.GetValue(original.m_components[i]), copies));
				
				copy.transform.position.x += position.x - prefab.transform.position.x;
				copy.transform.position.y += position.y - prefab.transform.position.y;
				copy.transform.position.z += position.z - prefab.transform.position.z;
			}
			
			GameObject root = (GameObject)copies[prefab];
			root.transform.rotation = rotation;
			return root;
		}
		
		// A field that points inside the prefab points at the copy
		private static object Remap(object value, Dictionary<Object, Object> copies)
		{
			System.Array array = value as System.Array;
			if (array != null)
			{
				array = (System.Array)array.Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Remap(array.GetValue(i), copies), i);
				return array;
			}
			Object obj = value as Object;
			return (!ReferenceEquals(obj, null) && copies.ContainsKey(obj)) ? copies[obj] : value;
		}
		
		private static List<GameObject> Tree(GameObject go)
		{
			List<GameObject> tree = new List<GameObject> { go };
			foreach (Transform child in go.transform.m_children)
				tree.AddRange(Tree(child.gameObject));
			return tree;
		}
		
		/// <summary>
		/// OnDestroy is never sent, unlike Unity, which calls it on each destroyed behaviour.
		/// </summary>
		private static void DestroyNow(GameObject go)
		{
			if (go.m_bDestroyed)
				return;
			foreach (GameObject part in Tree(go))
			{
				if (part.activeInHierarchy)
					part.SendMessage("OnDisable");
				part.m_bDestroyed = true;
				m_objects.Remove(part);
			}
		}
		
		private static void Load(string name)
		{
			Application.m_levelToLoad = null;
			foreach (GameObject go in m_objects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			m_timers.Clear();
			m_destroys.Clear();
			m_contacts.Clear();
			Application.loadedLevelName = name;
			m_scenes[name]();
		}
		
		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in m_objects)
				if (go.activeInHierarchy)
					foreach (Component component in go.m_components)
						if (component is MonoBehaviour)
							behaviours.Add((MonoBehaviour)component);
			return behaviours;
		}
		
		private static void Call(MonoBehaviour behaviour, string methodName)
		{
			MethodInfo method = Method(behaviour, methodName);
			if (behaviour && behaviour.m_bStarted && method != null)
				method.Invoke(behaviour, null);
		}
		
		// Moves the bodies by their velocity; when two collider boxes begin to overlap, bounces
		// the moving ones apart on the axis of least overlap and tells both objects
		private static void PhysicsStep()
		{
			// No gravity, mass, friction or rotation applies here, unlike Unity's Rigidbody2D,
			// which falls under gravity by default.
			List<Collider2D> colliders = Colliders<Collider2D>();
			foreach (Collider2D collider in colliders)
			{
				Rigidbody2D body = collider.rigidbody2D;
				if (body != null && !body.isKinematic)
				{
					collider.transform.position.x += body.velocity.x * m_step;
					collider.transform.position.y += body.velocity.y * m_step;
				}
			}
			
			HashSet<KeyValuePair<Collider2D, Collider2D>> contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (!Moving(a) && !Moving(b))
						continue;
					Rect boxA = a.Box(), boxB = b.Box();
					float overlapX = System.Math.Min(boxA.x + boxA.width, boxB.x + boxB.width) - System.Math.Max(boxA.x, boxB.x);
					float overlapY = System.Math.Min(boxA.y + boxA.height, boxB.y + boxB.height) - System.Math.Max(boxA.y, boxB.y);
					if (overlapX <= 0 || overlapY <= 0)
						continue;
					
					KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
					contacts.Add(pair);
					if (m_contacts.Contains(pair))
						continue;
					entered.Add(pair);
					// Bodies are not pushed out of the overlap, unlike Unity; only the signs of
					// their velocities change, and a pair that is still touching isn't bounced
					// again until it separates.
					Bounce(a, b, overlapX < overlapY);
					Bounce(b, a, overlapX < overlapY);
				}
			}
			m_contacts = contacts;
			
			foreach (KeyValuePair<Collider2D, Collider2D> pair in entered)
			{
				pair.Key.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = pair.Value.gameObject });
				pair.Value.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = pair.Key.gameObject });
			}
		}
		
		private static bool Moving(Collider2D collider)
		{
			return collider.rigidbody2D != null && !collider.rigidbody2D.isKinematic;
		}
		
		private static void Bounce(Collider2D collider, Collider2D other, bool onX)
		{
			if (!Moving(collider))
				return;
			Rigidbody2D body = collider.rigidbody2D;
			if (onX)
				body.velocity.x = System.Math.Abs(body.velocity.x) * System.Math.Sign(collider.transform.position.x - other.transform.position.x);
			else
				body.velocity.y = System.Math.Abs(body.velocity.y) * System.Math.Sign(collider.transform.position.y - other.transform.position.y);
		}
	}
}
