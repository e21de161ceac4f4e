// Stand-in for the Unity engine (UnityEngine): the host side of the engine for the start (play/) and
// the tests: the scene's objects, the frame loop in Unity's order, activation and destruction
// messages, levels, resources and placing components as a scene load does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Plays the part of the Unity player: holds the scene and runs its frames.</summary>
	public static partial class UnityHost
	{
		static readonly List<GameObject> ms_Scene = new List<GameObject>();
		static int ms_nSceneOrder;
		static readonly List<MonoBehaviour> ms_PendingStart = new List<MonoBehaviour>();
		static readonly List<Object> ms_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> ms_TimedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> ms_Levels = new Dictionary<string, Action>();
		static string ms_sPendingLevel;
		static bool ms_bInFrame;
		static float ms_fFixedTime;

		// ---- host API ----

		/// <summary>Destroys every object at once (with OnDisable/OnDestroy), forgets levels and resources, resets time and the services (the plugins' state too).</summary>
		public static void Reset()
		{
			ms_bInFrame = false;
			ms_sPendingLevel = null;
			// OnDestroy may create objects (a singleton asked for again); those go in the next pass.
			for (int nPass = 0; nPass < 10 && ms_Scene.Count > 0; nPass++)
				foreach (GameObject go in ms_Scene.ToArray())
					if (go && go.transform.parent == null) DestroyNow(go);
			ms_Scene.Clear();
			ms_PendingStart.Clear();
			ms_DestroyQueue.Clear();
			ms_TimedDestroy.Clear();
			ms_Levels.Clear();
			Resources.ms_Assets.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			Physics.ClearTriggers();
			Animation.Clear();
			ms_fFixedTime = 0f;
			Time.Reset();
			ResetState();
			Common.PluginDispatcher.ResetPlugins();
		}

		/// <summary>What Application.LoadLevel(name) builds: the objects the scene holds.</summary>
		public static void RegisterLevel(string name, Action build) { ms_Levels[name] = build; }

		/// <summary>What Resources.Load(path) returns.</summary>
		public static void RegisterResource(string path, Object asset) { Resources.ms_Assets[path] = asset; }

		/// <summary>A GameObject that is an asset outside the scene: its components get no messages; Instantiate gives a live copy.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		/// <summary>Adds a component as a loaded scene holds it: unset serialized fields filled as Unity's
		/// loader does (placeholder child objects for object references), then init, then Awake/OnEnable.</summary>
		public static T Place<T>(GameObject go, Action<T> init = null) where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			List<Component> placeholders = new List<Component>();
			int nChildren = go.transform.m_Children.Count;
			SceneCopy.Fill(c, go, 0, placeholders);
			List<Transform> made = go.transform.m_Children.GetRange(nChildren, go.transform.m_Children.Count - nChildren);
			if (init != null) init(c);
			// A placeholder whose field init has set otherwise is not part of the scene.
			foreach (Transform child in made)
				if (!SceneCopy.References(c, child.gameObject, 0))
				{
					placeholders.RemoveAll(p => Tree(child.gameObject).Contains(p.m_GameObject));
					DestroyNow(child.gameObject);
				}
			foreach (Component p in placeholders) ComponentAdded(p);
			ComponentAdded(c);
			return c;
		}

		/// <summary>The device pauses or resumes the app: OnApplicationPause to every active object.</summary>
		public static void SetPaused(bool bPause)
		{
			foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
				if (go) go.SendMessage("OnApplicationPause", bPause, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Whether downloads (WWW) are running: on a device, frames take real time meanwhile.</summary>
		public static bool DownloadsPending { get { return WWW.AnyPending; } }

		/// <summary>The app quits: OnApplicationQuit to every active object.</summary>
		public static void SendQuit()
		{
			foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
				if (go) go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Runs n frames of dt seconds each (unscaled).</summary>
		public static void RunFrames(int n, float dt = 1f / 30f)
		{
			for (int i = 0; i < n; i++) Frame(dt);
		}

		/// <summary>Runs frames of dt seconds until the given real seconds have passed.</summary>
		public static void RunSeconds(float seconds, float dt = 1f / 30f)
		{
			RunFrames((int)Math.Ceiling(seconds / dt - 1e-4), dt);
		}

		// ---- the frame ----

		static void Frame(float dt)
		{
			ms_bInFrame = true;
			try
			{
				Input.NextFrame();
				Time.frameCount++;
				Time.unscaledDeltaTime = dt;
				Time.deltaTime = dt * Time.timeScale;
				Time.time += Time.deltaTime;
				Time.realtimeSinceStartup += dt;

				RunStarts();
				float fFrameDelta = Time.deltaTime;
				while (Time.fixedDeltaTime > 0f && ms_fFixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
				{
					ms_fFixedTime += Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					CallAll("FixedUpdate");
					Physics.StepTriggers();
				}
				Time.deltaTime = fFrameDelta;
				RunStarts();
				CallAll("Update");
				Animation.StepAll();
				Coroutines.Step();
				Invokes.Step();
				CallAll("LateUpdate");
				Coroutines.EndOfFrame();
				ProcessDestroys();
			}
			finally
			{
				ms_bInFrame = false;
			}
			if (ms_sPendingLevel != null)
			{
				string sLevel = ms_sPendingLevel;
				ms_sPendingLevel = null;
				DoLoadLevel(sLevel);
			}
		}

		/// <summary>Start for each script that is awake, enabled and active and has not started yet.</summary>
		static void RunStarts()
		{
			for (int nPass = 0; nPass < 10 && ms_PendingStart.Count > 0; nPass++)
			{
				MonoBehaviour[] pending = ms_PendingStart.ToArray();
				ms_PendingStart.Clear();
				bool bStarted = false;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.m_bDestroyed || mb.m_bStarted) continue;
					if (!mb.enabled || !mb.gameObject.activeInHierarchy) { ms_PendingStart.Add(mb); continue; }
					mb.m_bStarted = true;
					bStarted = true;
					IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
					if (routine != null) Coroutines.Start(mb, routine, null);
				}
				if (!bStarted) break;
			}
		}

		/// <summary>Calls a per-frame message on every started, enabled script of the active objects.</summary>
		static void CallAll(string sMessage)
		{
			foreach (GameObject go in ms_Scene.ToArray())
			{
				if (go.m_bDestroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_bDestroyed || !mb.m_bStarted || !mb.enabled || !go.activeInHierarchy) continue;
					var m = Messages.Find(mb.GetType(), sMessage, 0);
					if (m != null) Messages.Invoke(m, mb, null);
				}
			}
		}

		// ---- scene bookkeeping (called by GameObject, Transform, Behaviour) ----

		internal static List<GameObject> SceneObjects() { return ms_Scene; }

		internal static void AddToScene(GameObject go)
		{
			go.m_nSceneOrder = ++ms_nSceneOrder;
			ms_Scene.Add(go);
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, tree);
		}

		static List<GameObject> Tree(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			return tree;
		}

		/// <summary>Registers a freshly cloned hierarchy, then Awake/OnEnable on its active parts.</summary>
		internal static void AddTreeToScene(GameObject root)
		{
			List<GameObject> tree = Tree(root);
			foreach (GameObject go in tree) AddToScene(go);
			foreach (GameObject go in tree)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray()) Wake(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (!c.m_GameObject.m_bAsset && c.m_GameObject.activeInHierarchy) Wake(c);
		}

		/// <summary>Awake (once) then OnEnable, for a component of an active scene object.</summary>
		static void Wake(Component c)
		{
			if (c.m_bDestroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (!c.m_bAwoken)
			{
				c.m_bAwoken = true;
				if (mb != null)
				{
					ms_PendingStart.Add(mb);
					Messages.Call(mb, "Awake");
				}
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.m_bEnableSent && !c.m_bDestroyed && c.m_GameObject.activeInHierarchy)
			{
				c.m_bEnableSent = true;
				if (mb != null) Messages.Call(mb, "OnEnable");
				Animation a = c as Animation;
				if (a != null && a.playAutomatically) a.Play();
			}
		}

		static void Disable(Component c)
		{
			if (!c.m_bEnableSent) return;
			c.m_bEnableSent = false;
			if (c is MonoBehaviour) Messages.Call(c, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool bActive)
		{
			if (go.m_bAsset) return;
			foreach (GameObject g in Tree(go))
				foreach (Component c in g.m_Components.ToArray())
				{
					if (bActive)
					{
						if (g.activeInHierarchy) Wake(c);
					}
					else
					{
						Disable(c);
						if (c is MonoBehaviour) Coroutines.Stop((MonoBehaviour)c, x => true);
					}
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			GameObject go = b.m_GameObject;
			if (go == null || go.m_bAsset || !b.m_bAwoken || b.m_bDestroyed || !go.activeInHierarchy) return;
			if (b.enabled) Wake(b);
			else Disable(b);
		}

		/// <summary>After a parent change: a hierarchy put under a prefab becomes an asset (and back),
		/// and activation messages follow the new activeInHierarchy.</summary>
		internal static void ParentChanged(Transform t, bool bWasActive)
		{
			GameObject go = t.gameObject;
			bool bAsset = t.parent != null ? t.parent.gameObject.m_bAsset : go.m_bAsset;
			if (bAsset != go.m_bAsset)
			{
				foreach (GameObject g in Tree(go))
				{
					g.m_bAsset = bAsset;
					if (bAsset) ms_Scene.Remove(g);
					else AddToScene(g);
				}
				if (!bAsset && go.activeInHierarchy) ActiveChanged(go, true);
				return;
			}
			bool bActive = go.activeInHierarchy;
			if (bActive != bWasActive) ActiveChanged(go, bActive);
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t > 0f) ms_TimedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!obj.m_bDestroyQueued)
			{
				obj.m_bDestroyQueued = true;
				ms_DestroyQueue.Add(obj);
			}
		}

		static void ProcessDestroys()
		{
			foreach (var timed in ms_TimedDestroy.ToArray())
				if (Time.time >= timed.Value)
				{
					ms_TimedDestroy.Remove(timed);
					QueueDestroy(timed.Key, 0f);
				}
			while (ms_DestroyQueue.Count > 0)
			{
				Object[] queue = ms_DestroyQueue.ToArray();
				ms_DestroyQueue.Clear();
				foreach (Object obj in queue) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_bDestroyed) return;
			if (obj is GameObject) DestroyGameObject((GameObject)obj);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component) DestroyComponent((Component)obj);
			else obj.m_bDestroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> tree = Tree(go);
			if (!go.m_bAsset)
			{
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray()) Release(c);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c.m_bAwoken && c is MonoBehaviour && !c.m_bDestroyed) Messages.Call(c, "OnDestroy");
			}
			go.transform.DetachRaw();
			foreach (GameObject g in tree)
			{
				g.m_bDestroyed = true;
				foreach (Component c in g.m_Components) c.m_bDestroyed = true;
			}
			ms_Scene.RemoveAll(g => g.m_bDestroyed);
		}

		static void DestroyComponent(Component c)
		{
			if (!c.m_GameObject.m_bAsset)
			{
				Release(c);
				if (c.m_bAwoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_bDestroyed = true;
		}

		/// <summary>OnDisable, and the end of its coroutines and Invoke timers.</summary>
		static void Release(Component c)
		{
			Disable(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			Coroutines.Stop(mb, x => true);
			Invokes.Cancel(mb, null);
		}

		// ---- levels ----

		/// <summary>Application.LoadLevel: at the end of the current frame, or at once between frames.</summary>
		internal static void LoadLevel(string name)
		{
			if (ms_bInFrame) ms_sPendingLevel = name;
			else DoLoadLevel(name);
		}

		static void DoLoadLevel(string name)
		{
			Action build;
			if (name == null || !ms_Levels.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in ms_Scene.ToArray())
				if (!go.m_bDestroyed && go.transform.parent == null && !go.m_bDontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) == 0)
					DestroyNow(go);
			Application.loadedLevelName = name;
			Time.levelLoadTime = Time.time;
			build();
		}
	}
}
