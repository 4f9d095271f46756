// Stand-in for the Unity engine: the driver that plays the host (not Unity API).
// It holds the one world, steps frames in Unity's order, loads levels through the scene builders a host
// registers, and keeps what a run may look at (errors, GUI draws, sounds, Android calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class EngineHost {
		internal sealed class Invocation { internal MonoBehaviour owner; internal string method; internal float time; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly List<Action> frameEnd = new List<Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, KeyValuePair<int, Action>> levels = new Dictionary<string, KeyValuePair<int, Action>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<Component> pending;
		static object pendingLevel;
		internal static int frameCount;
		static float fixedTime;

		public static readonly List<Exception> Errors = new List<Exception>();
		public static readonly List<KeyValuePair<Rect, Texture>> Drawn = new List<KeyValuePair<Rect, Texture>>();
		public static readonly List<AudioClip> Played = new List<AudioClip>();
		public static readonly List<string> AndroidCalls = new List<string>();
		public static bool QuitRequested;
		public static int LoadedLevel = -1;
		public static string LoadedLevelName;

		public static void Reset() {
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear(); touches.Clear(); frameEnd.Clear();
			resources.Clear(); levels.Clear(); Errors.Clear(); Drawn.Clear(); Played.Clear(); AndroidCalls.Clear();
			Physics.pairs.Clear();
			pending = null; pendingLevel = null; QuitRequested = false; LoadedLevel = -1; LoadedLevelName = null;
			frameCount = 0; fixedTime = 0; Time.time = 0; Time.deltaTime = 0;
			Random.Seed(0);
			PlayerPrefs.DeleteAll();
		}

		public static void BuildScene(Action build) {
			List<Component> outer = pending;
			pending = new List<Component>();
			List<Component> made = pending;
			try { build(); } finally { pending = outer; }
			foreach (Component c in made) { c.pendingAwake = false; c.deserialized = true; Deserialized(c); }
			foreach (Component c in made) Wake(c);
		}

		public static GameObject Prefab(string name) {
			GameObject go = new GameObject(name);
			go.isPrefab = true;
			return go;
		}

		public static void RegisterLevel(int index, string name, Action build) {
			levels[name] = new KeyValuePair<int, Action>(index, build);
		}

		internal static void LoadLevel(object level) { pendingLevel = level; }

		public static void TouchDown(int fingerId, Vector2 position) {
			touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
		}
		public static void TouchMove(int fingerId, Vector2 position) {
			int i = touches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = touches[i];
			touch.deltaPosition = position - touch.position;
			touch.position = position;
			if (touch.phase != TouchPhase.Began) touch.phase = TouchPhase.Moved;
			touches[i] = touch;
		}
		public static void TouchUp(int fingerId) {
			int i = touches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = touches[i];
			touch.phase = TouchPhase.Ended;
			touches[i] = touch;
		}

		public static void Run(float seconds, float dt = 1f / 30f) {
			float end = Time.time + seconds - dt * 0.5f;
			while (Time.time < end && !QuitRequested) Step(dt);
		}

		public static void Step(float dt = 1f / 30f) {
			frameCount++;
			float frameTime = Time.time + dt;
			StartPass();
			// Unity caps a frame's time at Time.maximumDeltaTime, which also limits how many fixed
			// steps run; here dt is used whole, so a long frame runs every fixed step it spans.
			while (fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f) {
				fixedTime += Time.fixedDeltaTime;
				Time.time = fixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				StartPass();
				foreach (Component c in Live()) { if (Enabled(c)) Call(c, "FixedUpdate"); }
				foreach (Component c in Live()) c.EngineFixedUpdate(Time.fixedDeltaTime);
				Physics.StepTriggers();
				foreach (Coroutine co in coroutines.ToArray()) if (co.wait is WaitForFixedUpdate) Resume(co);
			}
			Time.time = frameTime;
			Time.deltaTime = dt;
			StartPass();
			foreach (Component c in Live()) { if (Enabled(c)) Call(c, "Update"); }
			foreach (Invocation inv in invokes.ToArray()) {
				if (inv.time > Time.time) continue;
				invokes.Remove(inv);
				if (inv.owner != null) Call(inv.owner, inv.method);
			}
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.startFrame == frameCount || co.wait is WaitForFixedUpdate) continue;
				if (co.wait is Coroutine inner && !inner.done) continue;
				if (co.wait is WaitForSeconds wait && Time.time < co.waitStart + wait.seconds) continue;
				Resume(co);
			}
			foreach (Component c in Live()) c.EngineUpdate(dt);
			foreach (Component c in Live()) { if (Enabled(c)) Call(c, "LateUpdate"); }
			Renderer.UpdateVisibility();
			Drawn.Clear();
			// Unity calls OnGUI at least twice a frame, for its Layout and Repaint events, and
			// again for input events; here it runs once a frame, after Drawn is cleared.
			foreach (Component c in Live()) { if (Enabled(c)) Call(c, "OnGUI"); }
			foreach (Action a in frameEnd.ToArray()) a();
			frameEnd.Clear();
			for (int i = touches.Count - 1; i >= 0; i--) {
				Touch t = touches[i];
				if (t.phase == TouchPhase.Ended) { touches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touches[i] = t;
			}
			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null) DoLoadLevel();
		}

		static void DoLoadLevel() {
			object level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(go);
			KeyValuePair<string, KeyValuePair<int, Action>> entry = levels.FirstOrDefault(l => level is int ? l.Value.Key == (int)level : l.Key == (string)level);
			LoadedLevel = entry.Key != null ? entry.Value.Key : level is int ? (int)level : -1;
			LoadedLevelName = entry.Key ?? level as string;
			if (entry.Key != null) BuildScene(entry.Value.Value);
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				foreach (Transform t in go.transform.SelfAndDescendants().ToArray()) {
					foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
			} else if (o is Component c) {
				DestroyComponent(c);
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}

		static void DestroyComponent(Component c) {
			if (c.awoken && c.go.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			return objects.Where(g => !g.isPrefab && !g.destroyed).ToArray();
		}

		static IEnumerable<Component> Live() {
			List<Component> live = new List<Component>();
			foreach (GameObject go in objects.ToArray()) {
				if (go.isPrefab || go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c.awoken && !c.destroyed) live.Add(c);
			}
			return live;
		}

		static bool Enabled(Component c) {
			return c.Live && c.started && (!(c is Behaviour) || ((Behaviour)c).enabled);
		}

		static void StartPass() {
			foreach (Component c in Live()) {
				if (c.started || !c.Live || (c is Behaviour && !((Behaviour)c).enabled)) continue;
				c.started = true;
				Call(c, "Start");
			}
		}

		internal static void Wake(Component c) {
			if (c.awoken || c.destroyed || c.go.isPrefab) return;
			if (pending != null) {
				if (!c.pendingAwake) { c.pendingAwake = true; pending.Add(c); }
				return;
			}
			if (!c.go.activeInHierarchy) return;
			c.awoken = true;
			if (!c.deserialized) { c.deserialized = true; Deserialized(c); }
			Call(c, "Awake");
			if (!(c is Behaviour) || ((Behaviour)c).enabled) Call(c, "OnEnable");
		}

		// as Unity's serializer leaves a scene object: no null arrays, lists, strings or serializable classes
		static void Deserialized(object obj) {
			foreach (FieldInfo f in Object.SerializedFields(obj.GetType())) {
				Type t = f.FieldType;
				object value = f.GetValue(obj);
				if (value == null) {
					if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t == typeof(string)) value = "";
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || IsSerializable(t)) value = Activator.CreateInstance(t);
					if (value != null) f.SetValue(obj, value);
				}
				if (value != null && IsSerializable(t)) Deserialized(value);
				if (value is Array items && IsSerializable(t.GetElementType())) foreach (object item in items) if (item != null) Deserialized(item);
			}
		}

		static bool IsSerializable(Type t) {
			return t.IsClass && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// calls a script method by name, as Unity does (private ones too); true when the component has it
		internal static bool Call(Component c, string method, object arg = null, bool hasArg = false) {
			MethodInfo m = FindMethod(c.GetType(), method);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { hasArg && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg)) ? arg : ps[0].ParameterType.IsValueType && arg == null ? Activator.CreateInstance(ps[0].ParameterType) : arg };
			try {
				object result = m.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
			} catch (TargetInvocationException e) {
				Report(e.InnerException, c.GetType().Name + "." + method);
			} catch (ArgumentException e) {
				Report(e, c.GetType().Name + "." + method);
			}
			return true;
		}

		static void Report(Exception e, string where) {
			Errors.Add(e);
			Console.Error.WriteLine(e.GetType().Name + " in " + where + ": " + e.Message);
		}

		static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod)
					.OrderByDescending(mi => mi.GetParameters().Length).FirstOrDefault();
			}
			return methods[key] = found;
		}

		internal static Type FindType(string className) {
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(className);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner, routine = routine, startFrame = frameCount };
			coroutines.Add(co);
			Resume(co);
			return co;
		}

		static void Resume(Coroutine co) {
			if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { Finish(co); return; }
			try {
				if (!co.routine.MoveNext()) { Finish(co); return; }
			} catch (Exception e) {
				Report(e, co.owner.GetType().Name + " coroutine");
				Finish(co);
				return;
			}
			co.wait = co.routine.Current is IEnumerator nested ? StartCoroutine(co.owner, nested) : co.routine.Current;
			co.waitStart = Time.time;
		}

		static void Finish(Coroutine co) {
			co.done = true;
			coroutines.Remove(co);
		}
	}
}
