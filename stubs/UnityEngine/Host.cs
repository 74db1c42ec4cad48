// Stand-in for the Unity engine (host program; plain stand-in): the frame loop, lifecycle calls,
// scene loading and the callback queue. Every public member of Host is host only (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal class PendingInvoke
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double due;
			internal int frame;
		}

		private class Posted
		{
			internal Action callback;
			internal double due;
			internal int frame;
		}

		private const double Epsilon = 1e-6;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		private static readonly List<Posted> posted = new List<Posted>();
		private static readonly List<string> reports = new List<string>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static double now;
		internal static float delta;
		internal static int frameCount;
		internal static string dataPath;
		private static bool inFrame;
		private static string pendingScene;

		static Host()
		{
			NewWorld(null);
		}

		/// <summary>host only: the scene last loaded through SceneManager.LoadScene.</summary>
		public static string CurrentScene { get; private set; }

		/// <summary>host only: what Application.internetReachability reports.</summary>
		public static bool Online { get; set; }

		/// <summary>host only: set by Application.Quit (and by killing the own process).</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>host only: an inactive DontDestroyOnLoad parent; objects under it are prefabs.</summary>
		public static Transform PrefabRoot { get; private set; }

		/// <summary>
		/// host only: a new empty world (no callbacks), time 0, a fresh persistentDataPath with empty
		/// PlayerPrefs unless dataPath names a folder to reuse (a restart on the same device), online,
		/// and every static delegate field of the stand-ins set to null.
		/// </summary>
		public static void Reset(string dataPath = null)
		{
			foreach (Type type in typeof(Host).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral)
					{
						f.SetValue(null, null);
					}
				}
			}
			NewWorld(dataPath);
		}

		private static void NewWorld(string path)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			lock (posted)
			{
				posted.Clear();
			}
			lock (reports)
			{
				reports.Clear();
			}
			scenes.Clear();
			pressed.Clear();
			keysDown.Clear();
			now = 0;
			delta = 0;
			frameCount = 0;
			inFrame = false;
			pendingScene = null;
			CurrentScene = string.Empty;
			Online = true;
			QuitRequested = false;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			dataPath = path ?? Path.Combine(Path.GetTempPath(), "unity-stand-in-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			PlayerPrefs.Load();
			GameObject root = new GameObject("PrefabRoot");
			root.activeSelf = false;
			root.dontDestroyOnLoad = true;
			PrefabRoot = root.transform;
		}

		/// <summary>
		/// host only: one frame: time advances, due posted callbacks run, then Start, Update, due
		/// Invokes and coroutines; a scene asked for during the frame loads at its end.
		/// </summary>
		public static void Step(float deltaTime = 0.05f)
		{
			LoadPendingScene();
			inFrame = true;
			try
			{
				frameCount++;
				now += deltaTime;
				delta = deltaTime;
				keysDown = pressed;
				pressed = new HashSet<KeyCode>();
				foreach (Posted p in TakeDuePosted())
				{
					p.callback();
				}
				List<MonoBehaviour> behaviours = LiveBehaviours();
				foreach (MonoBehaviour b in behaviours)
				{
					if (b.live && !b.started)
					{
						b.started = true;
						if (Call(b, "Start") is IEnumerator routine)
						{
							b.StartCoroutine(routine);
						}
					}
				}
				foreach (MonoBehaviour b in behaviours)
				{
					if (b.live && b.started)
					{
						Call(b, "Update");
					}
				}
				foreach (PendingInvoke i in invokes.ToArray())
				{
					if (i.frame < frameCount && now + Epsilon >= i.due && invokes.Remove(i) && !i.owner.destroyed)
					{
						Call(i.owner, i.method);
					}
				}
				foreach (Coroutine c in coroutines.ToArray())
				{
					if (!c.done && c.frame < frameCount && now + Epsilon >= c.resumeAt && (c.waitFor == null || c.waitFor.done))
					{
						Advance(c);
					}
				}
				coroutines.RemoveAll(c => c.done);
			}
			finally
			{
				keysDown = new HashSet<KeyCode>();
				inFrame = false;
			}
			LoadPendingScene();
		}

		/// <summary>host only: steps frames until that many seconds of game time have passed.</summary>
		public static void Wait(float seconds, float deltaTime = 0.05f)
		{
			double end = now + seconds;
			while (now + Epsilon < end)
			{
				Step((float)Math.Min(deltaTime, end - now));
			}
		}

		/// <summary>host only: Input.GetKeyDown(key) is true during the next Step.</summary>
		public static void PressKey(KeyCode key) => pressed.Add(key);

		/// <summary>host only: the builder that lays out a scene's objects when it is loaded.</summary>
		public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

		/// <summary>host only: runs callback on a later frame, at least delay seconds from now (thread-safe).</summary>
		public static void Post(Action callback, float delay = 0f)
		{
			lock (posted)
			{
				posted.Add(new Posted { callback = callback, due = now + delay, frame = frameCount });
			}
		}

		private static readonly Dictionary<(Type, string), object> devices = new Dictionary<(Type, string), object>();

		/// <summary>
		/// host only: a stand-in's records that belong to the device, one per persistentDataPath, so
		/// they are kept across a restart on the same device (Reset(path)) and a new world starts empty.
		/// </summary>
		public static T Device<T>() where T : class, new()
		{
			object state;
			if (!devices.TryGetValue((typeof(T), Application.persistentDataPath), out state))
			{
				state = new T();
				devices[(typeof(T), Application.persistentDataPath)] = state;
			}
			return (T)state;
		}

		/// <summary>host only: one line saying what a stand-in did (thread-safe).</summary>
		public static void Report(string line)
		{
			lock (reports)
			{
				reports.Add(line);
			}
		}

		/// <summary>host only: the lines reported since the last call.</summary>
		public static List<string> TakeReports()
		{
			lock (reports)
			{
				List<string> taken = new List<string>(reports);
				reports.Clear();
				return taken;
			}
		}

		private static List<Posted> TakeDuePosted()
		{
			lock (posted)
			{
				List<Posted> due = posted.FindAll(p => p.frame < frameCount && now + Epsilon >= p.due);
				posted.RemoveAll(due.Contains);
				return due;
			}
		}

		internal static void RequestScene(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			}
			pendingScene = name;
		}

		private static void LoadPendingScene()
		{
			string name = pendingScene;
			if (name == null || inFrame)
			{
				return;
			}
			pendingScene = null;
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
				{
					DestroyGameObject(go);
				}
			}
			CurrentScene = name;
			scenes[name]();
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour b && b.live)
					{
						found.Add(b);
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Brings a component's lifecycle in line with its object: Awake once active, OnEnable/OnDisable
		/// as it goes live or stops; leaving an inactive object stops its coroutines.
		/// </summary>
		internal static void Sync(Component c)
		{
			if (!(c is MonoBehaviour b) || b.destroyed)
			{
				return;
			}
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			bool shouldLive = b.gameObject.activeInHierarchy && b.enabledFlag && !b.destroyed;
			if (shouldLive && !b.live)
			{
				b.live = true;
				Call(b, "OnEnable");
			}
			else if (!shouldLive && b.live)
			{
				b.live = false;
				Call(b, "OnDisable");
			}
			if (!b.gameObject.activeInHierarchy)
			{
				b.StopAllCoroutines();
			}
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Sync(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				SyncTree(child.gameObject);
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
			{
				DestroyGameObject(child.gameObject);
			}
			foreach (Component c in go.components.ToArray())
			{
				DestroyComponent(c, false);
			}
			go.transform.Attach(null);
			go.transform.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		internal static void DestroyComponent(Component c, bool detach)
		{
			if (c is MonoBehaviour b)
			{
				if (b.live)
				{
					b.live = false;
					Call(b, "OnDisable");
				}
				b.StopAllCoroutines();
				b.CancelInvoke();
				if (b.awoken)
				{
					Call(b, "OnDestroy");
				}
			}
			c.destroyed = true;
			if (detach)
			{
				c.gameObject.components.Remove(c);
			}
		}

		internal static void Advance(Coroutine c)
		{
			c.frame = frameCount;
			c.resumeAt = 0;
			c.waitFor = null;
			if (c.owner.destroyed || !c.routine.MoveNext())
			{
				c.done = true;
				foreach (Coroutine parent in coroutines.FindAll(p => p.waitFor == c && !p.done))
				{
					Advance(parent);
				}
				return;
			}
			object current = c.routine.Current;
			if (current is WaitForSeconds wait)
			{
				c.resumeAt = now + wait.seconds;
			}
			else if (current is Coroutine inner)
			{
				c.waitFor = inner;
			}
			else if (current is IEnumerator nested)
			{
				c.waitFor = c.owner.StartCoroutine(nested);
			}
		}

		/// <summary>
		/// The parameterless instance method of that name declared nearest to the type (private too), or null.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (methods)
			{
				if (!methods.TryGetValue((type, name), out MethodInfo found))
				{
					for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					}
					methods[(type, name)] = found;
				}
				return found;
			}
		}

		private static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			return m == null ? null : m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
