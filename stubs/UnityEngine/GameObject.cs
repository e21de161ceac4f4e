// Stand-in for the Unity engine (UnityEngine): GameObject, a named holder of components in the
// transform hierarchy, with activation (OnEnable/OnDisable, late Awake), Find and the Unity 4 shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An object in the scene (or a prefab asset): a transform and its components.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal bool m_bAsset;					// a prefab: outside the scene, its components get no messages
		internal bool m_bDontDestroyOnLoad;
		internal int m_nSceneOrder;				// creation order, for the frame loop
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Transform.m_bAwoken = true;
			m_Components.Add(m_Transform);
			UnityHost.AddToScene(this);
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>A GameObject for a clone or a prefab, registered by the caller.</summary>
		internal GameObject(string name, bool bAsset)
		{
			this.name = name;
			m_bAsset = bAsset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Transform.m_bAwoken = true;
			m_Components.Add(m_Transform);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and reports an
		/// error for a value outside that range.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any string is compared as it stands, so an undefined tag just gives false here; Unity
		/// reports an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string sTag) { return tag == sTag; }

		// ---- activation ----

		public bool activeSelf { get { return m_bActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.m_GameObject.m_bActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value) return;
			bool bWasActive = activeInHierarchy;
			m_bActiveSelf = value;
			bool bIsActive = activeInHierarchy;
			if (bWasActive != bIsActive) UnityHost.ActiveChanged(this, bIsActive);
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			UnityHost.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_bDestroyed) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(type, found, false, true);
			return found.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<Component> found = new List<Component>();
			Collect(typeof(T), found, false, true);
			return ToArray<T>(found);
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(typeof(T), found, true, includeInactive);
			return ToArray<T>(found);
		}

		void Collect(Type type, List<Component> found, bool bChildren, bool bIncludeInactive)
		{
			if (!bIncludeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_bDestroyed) found.Add(c);
			if (!bChildren) return;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.Collect(type, found, true, bIncludeInactive);
		}

		static T[] ToArray<T>(List<Component> found)
		{
			T[] arr = new T[found.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)found[i];
			return arr;
		}

		// Unity 4 shortcuts: the component of that type on this GameObject.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool bReceived = false;
			if (activeInHierarchy && !m_bAsset)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_bDestroyed)
						bReceived |= Messages.SendWithValue(c, methodName, value);
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

		/// <summary>
		/// The options argument is ignored in this stub. Each object down the hierarchy gets the
		/// message with DontRequireReceiver, so nothing is logged when no component receives it.
		/// With RequireReceiver, Unity reports the missing receiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		// ---- find ----

		/// <summary>The first active GameObject with this name, or along a path ("a/b", "/root/b").</summary>
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in UnityHost.SceneObjects())
					if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool bRooted = name.StartsWith("/");
			string sPath = bRooted ? name.Substring(1) : name;
			int nSlash = sPath.IndexOf('/');
			string sFirst = nSlash < 0 ? sPath : sPath.Substring(0, nSlash);
			foreach (GameObject go in UnityHost.SceneObjects())
			{
				if (go.name != sFirst || (bRooted && go.transform.parent != null)) continue;
				Transform t = nSlash < 0 ? go.transform : go.transform.Find(sPath.Substring(nSlash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
