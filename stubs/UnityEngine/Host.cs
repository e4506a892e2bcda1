// Stand-in for the host's part, which Unity itself plays: the scene, the frame loop, coroutines,
// the input a player gives, level loading through scene builders registered by name, and the
// physics step. It is not a Unity class; the start and the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		public struct Drawing
		{
			public Rect rect;
			public Texture texture;
			public Color color;
			public GUIStyle style;
		}

		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Drawing> drawn = new List<Drawing>(), buttons = new List<Drawing>();
		internal static List<string> log = new List<string>();
		internal static string pendingLevel;
		internal static AsyncOperation pendingLoad;
		internal static bool quit;
		internal static Vector2? click;
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int frame;
		static double fixedTime;

		/// <summary>Textures drawn by the last frame's OnGUI, in screen rects.</summary>
		public static IReadOnlyList<Drawing> Drawn { get { return drawn; } }
		/// <summary>Buttons shown by the last frame's OnGUI, in screen rects with their styles.</summary>
		public static IReadOnlyList<Drawing> Buttons { get { return buttons; } }
		public static IReadOnlyList<string> Log { get { return log; } }
		public static bool QuitRequested { get { return quit; } }

		/// <summary>Empties the scene and sets time, input and screen back to their start.</summary>
		public static void Reset()
		{
			foreach (var g in scene.ToArray())
				DestroyNow(g);
			scene.Clear();
			levels.Clear();
			coroutines.Clear();
			destroys.Clear();
			log.Clear();
			drawn.Clear();
			buttons.Clear();
			pendingLevel = null;
			pendingLoad = null;
			quit = false;
			click = null;
			frame = 0;
			fixedTime = 0;
			Input.held.Clear();
			Input.heldBefore.Clear();
			Input.mousePosition = Vector3.zero;
			Time.timeScale = 1;
			Time.scaledTime = Time.realTime = Time.frameDelta = 0;
			Screen.width = 1280;
			Screen.height = 720;
			AudioListener.volume = 1;
			Random.rng = new System.Random(1);
			Physics.Reset();
			Application.loadedLevelName = null;
		}

		public static void RegisterLevel(string name, Action build) { levels[name] = build; }

		/// <summary>Builds the named level at once, as the engine does with the first one.</summary>
		public static void Load(string name)
		{
			Application.loadedLevelName = name;
			levels[name]();
		}

		/// <summary>Takes an object and its children out of the scene, to be cloned as a prefab.</summary>
		public static GameObject Prefab(GameObject root)
		{
			root.inScene = false;
			scene.Remove(root);
			foreach (var child in root.transform.children)
				Prefab(child.gameObject);
			return root;
		}

		public static void Hold(string button) { Input.held.Add(button); }
		public static void Release(string button) { Input.held.Remove(button); }

		/// <summary>A click at a screen point (pixels, y up from the bottom), seen by the next frame's OnGUI.</summary>
		public static void Click(Vector2 point)
		{
			Input.mousePosition = new Vector3(point.x, point.y, 0);
			click = point;
		}

		/// <summary>Clicks the centre of the button last drawn with this style.</summary>
		public static void Click(GUIStyle style)
		{
			var r = buttons.FindLast(b => b.style == style).rect;
			Click(new Vector2(r.center.x, Screen.height - r.center.y));
		}

		/// <summary>Puts the mouse over a world point, as the main camera sees it.</summary>
		public static void MouseAt(Vector3 world)
		{
			var cam = Camera.main;
			var local = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
			float tan = (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
			Input.mousePosition = new Vector3((local.x / local.z / tan / aspect + 1) * Screen.width / 2, (local.y / local.z / tan + 1) * Screen.height / 2, 0);
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += 0.02f)
				Frame(0.02f);
		}

		/// <summary>One frame: starts, the fixed steps due, Update, coroutines, LateUpdate, rendering, OnGUI for each GUI event, then destroys and a pending level load.</summary>
		public static void Frame(float dt)
		{
			frame++;
			Time.frameDelta = dt;
			Time.realTime += dt;
			Time.scaledTime += dt * Time.timeScale;
			RunStarts();
			fixedTime += dt * Time.timeScale;
			while (fixedTime >= Time.fixedDeltaTime - 1e-5) {
				fixedTime -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				RunStarts();
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			StepCoroutines();
			Broadcast("LateUpdate");
			Broadcast("OnRenderObject");
			drawn.Clear();
			buttons.Clear();
			// OnGUI runs once for each GUI event, as in Unity: a layout, the click if there is one, and a repaint.
			foreach (var type in click.HasValue ? new[] { EventType.Layout, EventType.MouseUp, EventType.Repaint } : new[] { EventType.Layout, EventType.Repaint }) {
				GUI.Reset();
				Event.current.type = type;
				Broadcast("OnGUI");
			}
			click = null;
			for (int i = 0; i < destroys.Count; i++)
				if (destroys[i].Value <= Time.time) {
					DestroyNow(destroys[i].Key);
					destroys.RemoveAt(i--);
				}
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				foreach (var g in scene.ToArray())
					if (!Root(g).kept)
						DestroyNow(g);
				Load(level);
				if (pendingLoad != null)
					pendingLoad.isDone = true;
				pendingLoad = null;
			}
			Input.heldBefore = new HashSet<string>(Input.held);
		}

		static GameObject Root(GameObject g)
		{
			var t = g.transform;
			while (t.parent != null)
				t = t.parent;
			return t.gameObject;
		}

		/// <summary>The components of a type on active scene objects, as a list that changes to the scene leave alone.</summary>
		internal static List<T> Live<T>() where T : Component
		{
			var list = new List<T>();
			foreach (var g in scene)
				if (g.live)
					list.AddRange(g.GetComponents<T>());
			return list;
		}

		static void RunStarts()
		{
			foreach (var b in Live<MonoBehaviour>())
				if (b.enabled && !b.started) {
					b.started = true;
					Call(b, "Start", null);
				}
		}

		static void Broadcast(string message)
		{
			foreach (var b in Live<MonoBehaviour>())
				if (b.enabled && b.started && b.gameObject.live)
					Call(b, message, null);
		}

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour && !c.awoken && c.gameObject.live) {
				c.awoken = true;
				Call(c, "Awake", null);
			}
		}

		static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m))
				return m;
			// The most derived declaration wins, private ones included, as in Unity.
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var candidate in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) {
						m = candidate;
						break;
					}
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a script's message method; false when it has none.</summary>
		internal static bool Call(Component c, string name, object value)
		{
			var m = Method(c.GetType(), name);
			if (m == null)
				return false;
			var parameters = m.GetParameters();
			object[] args = null;
			if (parameters.Length == 1)
				args = new[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) };
			object result = null;
			try {
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			if (result is IEnumerator)
				StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = frame;
			if (!co.routine.MoveNext()) {
				co.done = true;
				return;
			}
			var wait = co.routine.Current as WaitForSeconds;
			co.waitFor = wait != null ? (object)(Time.time + wait.seconds) : co.routine.Current;
		}

		static void StepCoroutines()
		{
			foreach (var co in coroutines.ToArray()) {
				if (co.owner.destroyed || !co.owner.gameObject.live)
					co.done = true;
				if (co.done) {
					coroutines.Remove(co);
					continue;
				}
				if (co.lastFrame == frame)
					continue;
				object w = co.waitFor;
				bool ready = w is float ? Time.time >= (float)w
					: w is Coroutine ? ((Coroutine)w).done
					: w is AsyncOperation ? ((AsyncOperation)w).isDone
					: true;
				if (ready)
					Advance(co);
			}
		}

		internal static void Destroy(Object o, float t)
		{
			if (!ReferenceEquals(o, null))
				destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		static void DestroyNow(Object o)
		{
			var g = o as GameObject;
			if (g != null) {
				foreach (var child in g.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (var c in g.components)
					c.destroyed = true;
				if (g.transform.parent != null)
					g.transform.parent.children.Remove(g.transform);
				scene.Remove(g);
			}
			else if (o is Component)
				((Component)o).gameObject.components.Remove((Component)o);
			o.destroyed = true;
		}

		internal static void Keep(Object o)
		{
			Root(o is GameObject ? (GameObject)o : ((Component)o).gameObject).kept = true;
		}

		internal static Object[] Find(Type type, bool includeInactive)
		{
			var list = new List<Object>();
			foreach (var g in scene)
				if (!g.destroyed && (includeInactive || g.active))
					foreach (var c in g.components)
						if (type.IsInstanceOfType(c) && !c.destroyed)
							list.Add(c);
			var result = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(result);
			return result;
		}

		/// <summary>Clones an object with its children and components; references inside the copy point at the copy, as in Unity.</summary>
		internal static Object Instantiate(Object original)
		{
			if (original is Material)
				return ((Material)original).Clone();
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(source, map, null);
			clone.name = source.name + "(Clone)";
			foreach (var copy in map.Values)
				if (copy is Component && !(copy is Transform))
					Remap((Component)copy, map);
			foreach (var copy in map.Values)
				if (copy is Component)
					Awake((Component)copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, Transform parent)
		{
			var g = new GameObject(source.name) { tag = source.tag };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.parent = parent;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			foreach (var c in source.components)
				if (!(c is Transform) && !c.destroyed) {
					var copy = (Component)c.ShallowCopy();
					copy.gameObject = g;
					copy.awoken = copy.started = false;
					g.components.Add(copy);
					map[c] = copy;
				}
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, map, g.transform);
			g.active = source.active;
			return g;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is Renderer)
				((Renderer)c).instanced = false;
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					object v = f.GetValue(c);
					Object mapped;
					if (v is Object && map.TryGetValue((Object)v, out mapped))
						f.SetValue(c, mapped);
					else if (v is Array) {
						var a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++)
							if (a.GetValue(i) is Object && map.TryGetValue((Object)a.GetValue(i), out mapped))
								a.SetValue(mapped, i);
						f.SetValue(c, a);
					}
					else if (v is IList) {
						var list = (IList)Activator.CreateInstance(v.GetType());
						foreach (var item in (IList)v)
							list.Add(item is Object && map.ContainsKey((Object)item) ? map[(Object)item] : item);
						f.SetValue(c, list);
					}
				}
		}
	}
}
