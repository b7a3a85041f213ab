// Stand-in for the Unity engine (not Unity's code): its objects, components and the frame loop that the host drives,
// with only the members that the game's scripts, the NGUI stand-in and the host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The type argument is ignored here. In Unity, AddComponent also adds each component that
		/// RequireComponent names.
		/// </summary>
		public RequireComponent(Type type){}
	}

	public class Object {
		public string name;

		public static Object Instantiate(Object original){
			// This stub clones only GameObjects, and any other Object throws on the cast. Unity
			// also clones a component by cloning its object.
			return Engine.clone((GameObject)original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation){
			GameObject copy = Engine.clone((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj){
			// This stub accepts only GameObjects, so destroying a component throws here. Unity
			// removes just that component.
			Engine.doomed.Add((GameObject)obj);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		// A prefab is never in play; what Instantiate makes of it is.
		public bool isPrefab;
		public bool activeSelf { get; internal set; } = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed;

		public GameObject(string name){
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && !isPrefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Here Awake and OnEnable wait for the next Frame or SetActive. Unity runs them inside
		/// AddComponent when the object is active.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			return components.Find(c => c is T) as T;
		}

		public Component GetComponent(Type type){
			return components.Find(type.IsInstanceOfType);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// OnEnable and OnDisable run at once for every component whose object comes into or leaves play.
		public void SetActive(bool value){
			List<Component> before = Engine.live(this);
			activeSelf = value;
			List<Component> after = Engine.live(this);
			foreach (Component c in before.Except(after)){
				if (c.awake) Engine.call(c, "OnDisable");
			}
			foreach (Component c in after.Except(before)){
				Engine.wake(c);
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver){
			bool received = false;
			foreach (Component c in components.ToList()){
				received |= Engine.call(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver){
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options){
			SendMessage(methodName, null, options);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag){
			// A tag that was never used gives an empty array in this stub. Unity throws for a tag
			// that is not defined.
			return Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awake, started;

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public T GetComponent<T>() where T : class {
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver){
			gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options){
			gameObject.SendMessage(methodName, options);
		}
	}

	public class MonoBehaviour : Component {}

	public class Camera : Component {}

	public class Transform : Component {
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		private Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

		public Vector3 position {
			get { return _parent == null ? localPos : _parent.position + _parent.rotation * localPos; }
			set { localPos = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRot : _parent.rotation * localRot; }
			set { localRot = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// Keeps the world pose, as Unity does.
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index){ return children[index]; }

		public void Rotate(Vector3 axis, float angle){
			localRot = localRot * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 axis, float angle){
			rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}

	/// <summary>
	/// The engine's part: the scene's objects, the frame loop, message calls, cloning and level loads.
	/// </summary>
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> doomed = new List<GameObject>();
		/// <summary>Builds a scene by name; the host sets it, Application.LoadLevel uses it.</summary>
		public static Action<string> sceneBuilder;
		internal static string nextLevel;
		private static double fixedTime;
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public const float fixedDeltaTime = 0.02f;

		/// <summary>Ends every object of the current scene and builds the named one.</summary>
		public static void Load(string level){
			// Old objects get no OnDisable or OnDestroy here, unlike Unity, which calls both when
			// a scene unloads.
			foreach (GameObject g in objects) g.destroyed = true;
			objects.Clear();
			doomed.Clear();
			nextLevel = null;
			sceneBuilder(level);
		}

		/// <summary>One frame of 1/60 s: new components wake and start, fixed steps and physics, Update, LateUpdate.</summary>
		public static void Frame(){
			List<Component> all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
			foreach (Component c in all){
				if (!c.awake && c.gameObject.activeInHierarchy) wake(c);
			}
			foreach (Component c in all){
				if (!c.started && c.gameObject.activeInHierarchy){
					c.started = true;
					call(c, "Start");
				}
			}
			fixedTime += Time.timeScale / 60.0;
			while (fixedTime >= fixedDeltaTime){
				fixedTime -= fixedDeltaTime;
				Time.deltaTime = fixedDeltaTime;
				send(all, "FixedUpdate");
				foreach (Rigidbody body in all.OfType<Rigidbody>()) body.step(fixedDeltaTime);
			}
			Time.deltaTime = Time.timeScale / 60f;
			send(all, "Update");
			send(all, "LateUpdate");

			foreach (GameObject g in doomed.ToList()){
				foreach (Transform t in tree(g).ToList()){
					// Destroyed objects get no OnDisable or OnDestroy call here; Unity calls both.
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				g.transform.parent = null;
			}
			doomed.Clear();
			Input.keysDown.Clear();
			Input.mouseButtonUp = false;
			if (nextLevel != null) Load(nextLevel);
		}

		private static void send(List<Component> all, string message){
			foreach (Component c in all){
				if (c.started && c.gameObject.activeInHierarchy) call(c, message);
			}
		}

		internal static IEnumerable<Transform> tree(GameObject g){
			return new[] { g.transform }.Concat(g.transform.children.SelectMany(t => tree(t.gameObject)));
		}

		/// <summary>The components in play on this object and below it.</summary>
		internal static List<Component> live(GameObject g){
			return tree(g).Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components).ToList();
		}

		internal static void wake(Component c){
			if (!c.awake){
				c.awake = true;
				call(c, "Awake");
			}
			call(c, "OnEnable");
		}

		/// <summary>Calls the component's method of that name, of any access, with the value where it takes one.</summary>
		internal static bool call(Component c, string name, object value = null){
			MethodInfo m;
			if (!methods.TryGetValue((c.GetType(), name), out m)){
				for (Type t = c.GetType(); t != null && m == null; t = t.BaseType){
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				}
				methods[(c.GetType(), name)] = m;
			}
			if (m == null) return false;
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			} catch (TargetInvocationException e){
				// As in Unity, a script's exception is logged and the game goes on.
				Console.WriteLine(e.InnerException);
			}
			return true;
		}

		/// <summary>Copies a hierarchy; references inside it point to the copies, others stay.</summary>
		internal static GameObject clone(GameObject original){
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = copyTree(original, null, map);
			foreach (KeyValuePair<object, object> pair in map){
				if (pair.Key is Transform || !(pair.Key is Component)) continue;
				for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType){
					// This stub copies private fields as well. Unity's Instantiate copies only
					// serialized fields, so private fields without SerializeField keep their
					// initial values.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
						if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						object value = f.GetValue(pair.Key);
						object mapped;
						f.SetValue(pair.Value, value != null && map.TryGetValue(value, out mapped) ? mapped : value);
					}
				}
			}
			return copy;
		}

		private static GameObject copyTree(GameObject g, Transform parent, Dictionary<object, object> map){
			GameObject copy = new GameObject(parent == null ? g.name + "(Clone)" : g.name);
			copy.tag = g.tag;
			copy.layer = g.layer;
			copy.activeSelf = g.activeSelf;
			copy.transform.parent = parent;
			copy.transform.localPos = g.transform.localPos;
			copy.transform.localRot = g.transform.localRot;
			map[g] = copy;
			map[g.transform] = copy.transform;
			foreach (Component c in g.components.Skip(1)){
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in g.transform.children) copyTree(child.gameObject, copy.transform, map);
			return copy;
		}
	}
}
