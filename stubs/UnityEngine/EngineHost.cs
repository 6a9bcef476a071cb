// Stand-in for the Unity engine: the small host-facing part that Unity itself would be (not Unity API).
// A host registers scenes by name, steps frames and delivers taps, drags, keys and typed text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public readonly Coroutine handle = new Coroutine();
			public object wait;
			public float due;
			public int frame;
		}

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static string pendingScene;
		internal static bool building;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static List<Routine> routines = new List<Routine>();
		static int frame;

		public static readonly List<Exception> Errors = new List<Exception>();
		public const float FrameTime = 1f / 30f;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static IEnumerable<string> SceneNames { get { return scenes.Keys; } }

		// The text file that keeps PlayerPrefs (null: in memory only).
		public static void UsePrefs(string path) { PlayerPrefs.Open(path); }

		// Takes an object built for a scene out of it: it is an asset, only its instances take part.
		public static GameObject Prefab(GameObject go)
		{
			go.isPrefab = true;
			roots.Remove(go);
			return go;
		}

		public static void LoadScene(string name)
		{
			pendingScene = name;
			ApplyPendingScene();
		}

		// Destroys every object without their messages, and stops the clock's coroutines: a fresh engine.
		public static void Reset()
		{
			foreach (GameObject go in roots.ToList())
				foreach (GameObject g in go.transform.Walk()) MarkDestroyed(g);
			roots.Clear();
			destroyQueue.Clear();
			routines.Clear();
			pendingScene = null;
			Input.keysDown.Clear();
			GUI.typed = null;
			Errors.Clear();
		}

		public static void Step(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			List<MonoBehaviour> all = Behaviours().ToList();
			foreach (MonoBehaviour mb in all)
				if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start", null); }
			// FixedUpdate runs exactly once per Step whatever deltaTime is, unlike Unity, which
			// runs it on its own fixed timestep, zero or several times a frame.
			foreach (MonoBehaviour mb in all) if (Live(mb)) Call(mb, "FixedUpdate", null);
			foreach (MonoBehaviour mb in all) if (Live(mb) && mb.started) Call(mb, "Update", null);
			RunRoutines(false);
			// OnGUI is called once per Step here; Unity calls it once for each GUI event, usually
			// more than once a frame.
			foreach (MonoBehaviour mb in Behaviours().ToList()) if (Live(mb)) Call(mb, "OnGUI", null);
			RunRoutines(true);
			ProcessDestroys();
			ApplyPendingScene();
			Input.keysDown.Clear();
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += FrameTime) Step(FrameTime);
		}

		// The mouse goes to the object (at an offset from it); the first object up its hierarchy with mouse handlers gets the messages.
		public static bool Tap(GameObject go, Vector3 offset)
		{
			GameObject target = MouseTarget(go);
			if (target == null) return false;
			Input.mousePosition = go.transform.position + offset;
			target.SendMessage("OnMouseDown");
			Step(FrameTime);
			if (target != null) target.SendMessage("OnMouseUp");
			Step(FrameTime);
			return true;
		}

		public static bool Drag(GameObject go, Vector3 to)
		{
			GameObject target = MouseTarget(go);
			if (target == null) return false;
			Vector3 from = go.transform.position;
			Input.mousePosition = from;
			target.SendMessage("OnMouseDown");
			Step(FrameTime);
			for (int i = 1; i <= 5 && target != null; i++)
			{
				Input.mousePosition = from + (to - from) * (i / 5f);
				target.SendMessage("OnMouseDrag");
				Step(FrameTime);
			}
			if (target != null) target.SendMessage("OnMouseUp");
			Step(FrameTime);
			return true;
		}

		public static void Key(KeyCode key)
		{
			Input.keysDown.Add(key);
			Step(FrameTime);
		}

		public static void Type(string text)
		{
			GUI.typed = text;
			Step(FrameTime);
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours().ToList()) Call(mb, "OnApplicationPause", paused);
			Step(FrameTime);
		}

		public static GameObject MouseTarget(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return null;
			for (Transform t = go.transform; t != null; t = t.parent)
				if (t.gameObject.components.OfType<MonoBehaviour>().Any(mb =>
					FindMessage(mb.GetType(), "OnMouseDown") != null || FindMessage(mb.GetType(), "OnMouseUp") != null))
					return t.gameObject;
			return null;
		}

		// Active objects in the scene, depth first, in the order they were made.
		public static IEnumerable<GameObject> Objects()
		{
			foreach (GameObject root in roots.ToList())
				foreach (GameObject go in root.transform.Walk())
					if (go.activeInHierarchy) yield return go;
		}

		// The index-th active object of that name ("Row" finds "Row(Clone)" too).
		public static GameObject Find(string name, int index)
		{
			return Objects().Where(go => go.name == name || go.name == name + "(Clone)").Skip(index).FirstOrDefault();
		}

		public static T FindFirst<T>() where T : Component
		{
			return Objects().SelectMany(go => go.components.OfType<T>()).FirstOrDefault();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return Objects().SelectMany(go => go.components.OfType<MonoBehaviour>().ToList());
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		internal static void Awaken(GameObject go)
		{
			if (building) return;
			foreach (GameObject g in go.transform.Walk().ToList())
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (!g.activeInHierarchy || mb.destroyed) continue;
					if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
					if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable", null);
				}
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (GameObject g in go.transform.Walk().ToList())
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					routines.RemoveAll(r => r.owner == mb);
					if (mb.awoken) Call(mb, "OnDisable", null);
				}
		}

		// Messages by name, declared at any level of the class chain (private too); the most derived wins.
		static MethodInfo FindMessage(Type type, string name)
		{
			lock (messages)
			{
				if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				return messages[(type, name)] = found;
			}
		}

		internal static void Call(MonoBehaviour mb, string name, object argument)
		{
			MethodInfo method = FindMessage(mb.GetType(), name);
			if (method == null || mb.destroyed) return;
			try
			{
				method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		static void Report(Exception e)
		{
			Errors.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
		{
			var routine = new Routine { owner = owner };
			routine.stack.Push(body);
			Advance(routine);
			if (!routine.handle.done) routines.Add(routine);
			return routine.handle;
		}

		static void Advance(Routine r)
		{
			while (true)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); r.handle.done = true; return; }
				if (!more)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { r.handle.done = true; return; }
					continue;
				}
				if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wait = top.Current;
				r.frame = frame;
				if (r.wait is WaitForSeconds w) r.due = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Routine r, bool endOfFrame)
		{
			switch (r.wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= r.due;
				case WWW www: return !endOfFrame && www.isDone;
				case Coroutine c: return !endOfFrame && c.done;
				default: return !endOfFrame && frame > r.frame;
			}
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Routine r in routines.ToList())
			{
				if (r.handle.done || !routines.Contains(r)) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
				if (!Ready(r, endOfFrame)) continue;
				Advance(r);
				if (r.handle.done) routines.Remove(r);
			}
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (obj.destroyed) continue;
				if (obj is GameObject go) DestroyNow(go);
				else if (obj is Component c)
				{
					if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
					c.go.components.Remove(c);
					c.destroyed = true;
					routines.RemoveAll(r => r.owner == c);
				}
			}
		}

		static void DestroyNow(GameObject go)
		{
			foreach (GameObject g in go.transform.Walk().ToList())
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
					if (mb.awoken) Call(mb, "OnDestroy", null);
			Transform parent = go.transform.parent;
			if (parent != null) parent.children.Remove(go.transform);
			roots.Remove(go);
			foreach (GameObject g in go.transform.Walk().ToList()) MarkDestroyed(g);
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			routines.RemoveAll(r => r.owner.go == g);
		}

		// Every object not kept by DontDestroyOnLoad goes, then the scene the host registered is built.
		static void ApplyPendingScene()
		{
			while (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				foreach (GameObject go in roots.ToList())
					if (!go.keepOnLoad && !go.destroyed) DestroyNow(go);
				ProcessDestroys();
				if (!scenes.TryGetValue(name, out Action build))
				{
					Debug.Log("Scene '" + name + "' couldn't be loaded: it is not registered");
					continue;
				}
				Application.loadedLevelName = name;
				List<GameObject> before = roots.ToList();
				building = true;
				try { build(); }
				finally { building = false; }
				foreach (GameObject go in roots.Except(before).ToList()) Awaken(go);
			}
		}
	}
}
