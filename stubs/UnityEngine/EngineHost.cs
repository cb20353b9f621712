// Part of the stand-in for the Unity engine: the host API that drives it. The program (or a test) calls Init,
// sets SceneCreator and loads the first scene with Application.LoadLevel (so that the scene's objects are all
// there before their Awake), then runs frames. One frame: new behaviours' Start, the messages the Java side
// sent (UnitySendMessage), FixedUpdate, Update, the
// coroutines that are due, the animations (and their events), LateUpdate, OnGUI, WaitForEndOfFrame coroutines,
// the end-of-frame destroys and a level load asked for; then game time advances by 1/30 s.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Application.LoadLevel(name): after the old scene's objects (all but DontDestroyOnLoad) are destroyed,
		// this creates the objects of scene `name`; then OnLevelWasLoaded is sent.
		public static Action<string> SceneCreator;

		// What Application.platform reports. Android by default: the game is an Android build, and its Android
		// paths (billing, ads) go through the plug-in stand-ins: billing answers that nothing is paid, ads never answer.
		public static RuntimePlatform Platform = RuntimePlatform.Android;

		internal static List<GameObject> s_gameObjects = new List<GameObject>();
		static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		// Object name, method and text of each message the Java side sent since the last frame.
		static List<string[]> s_javaMessages = new List<string[]>();

		internal static string s_sPersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityEngineStandIn");
		internal static string s_sLoadedLevelName = "";
		static List<string> s_levelNames = new List<string>();
		static string s_sPendingLevel;
		static AsyncOperation s_pendingLoad;
		static bool s_bInFrame;
		internal static List<MonoBehaviour> s_sceneBehaviours;    // added while SceneCreator runs

		public static void Init(string resourcesFolder, string persistentDataPath, int screenWidth, int screenHeight)
		{
			s_sPersistentDataPath = Path.GetFullPath(persistentDataPath);
			Directory.CreateDirectory(s_sPersistentDataPath);
			Directory.CreateDirectory(Application.dataPath);
			Resources.Init(resourcesFolder);
			Screen.SetResolution(screenWidth, screenHeight, false);
			PlayerPrefs.Load();
			Time.Reset();
		}

		// A prefab of the game's art (what Resources.Load(path) gives as a GameObject), which isn't here: the host
		// builds it on the object returned. It stays outside the scene until the next Init.
		public static GameObject Prefab(string path)
		{
			GameObject go = new GameObject(Path.GetFileName(path), true);
			Resources.AddPrefab(path, go);
			return go;
		}

		public static IEnumerable<GameObject> LiveObjects
		{
			get { return s_gameObjects.ToArray(); }
		}

		// The texts that the last OnGUI pass drew in labels, boxes and buttons.
		public static IEnumerable<string> GUITexts
		{
			get { return GUI.s_lstTexts.ToArray(); }
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				RunFrame();
		}

		public static void RunFrame()
		{
			s_bInFrame = true;
			Time.BeginFrame();
			Input.BeginFrame();

			StartNewBehaviours();
			DeliverJavaMessages();
			if (Time.timeScale > 0f)
				SendToRunning("FixedUpdate");
			SendToRunning("Update");
			CoroutineScheduler.Resume(false);
			Animation.SyncAll();
			SendToRunning("LateUpdate");

			GUI.BeginOnGUIFrame();
			SendOnGUI();
			GUI.EndOnGUIFrame();

			CoroutineScheduler.Resume(true);
			DestroyDue();
			LoadPendingLevels();
			s_bInFrame = false;
			Time.EndFrame();
		}

		// A message from the Java side to the object of that name (UnityPlayer.UnitySendMessage): the engine sends
		// it in the next frame, with its text as the one argument.
		internal static void UnitySendMessage(string objectName, string methodName, string message)
		{
			s_javaMessages.Add(new string[] { objectName, methodName, message });
		}

		static void DeliverJavaMessages()
		{
			string[][] messages = s_javaMessages.ToArray();
			s_javaMessages.Clear();
			foreach (string[] message in messages)
			{
				GameObject go = GameObject.Find(message[0]);
				if (go != null)
					go.SendMessage(message[1], message[2]);
			}
		}

		// Destroys every live object and clears the scheduler and the clock (for tests).
		public static void Reset()
		{
			s_bInFrame = true;
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (!go.m_bDestroyed && go.transform.parent == null)
					go.DestroyNow();
			}
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_guiDepths.Clear();
			s_destroyQueue.Clear();
			s_javaMessages.Clear();
			CoroutineScheduler.Clear();
			Input.Reset();
			s_sPendingLevel = null;
			s_pendingLoad = null;
			s_sceneBehaviours = null;
			s_sLoadedLevelName = "";
			s_levelNames.Clear();
			s_bInFrame = false;
			Time.Reset();
		}

		// The application quits: OnApplicationQuit to every behaviour, then PlayerPrefs are saved.
		public static void Quit()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_bDestroyed && mb.m_bAwoken)
					mb.CallMessage("OnApplicationQuit", null);
			}
			PlayerPrefs.Save();
		}

		// ---- frame phases ----

		// Start for each behaviour before its first update; also for those that these Starts create.
		static void StartNewBehaviours()
		{
			bool bAny = true;
			while (bAny)
			{
				bAny = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!mb.m_bStarted && mb.IsRunning)
					{
						mb.m_bStarted = true;
						mb.CallMessage("Start", null);
						bAny = true;
					}
				}
			}
		}

		static void SendToRunning(string methodName)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_bStarted && mb.IsRunning)
					mb.CallMessage(methodName, null);
			}
		}

		// OnGUI in the order of the GUI.depth that each behaviour set in its last pass, lowest first (stable), so
		// that the GUI on top takes a click first, as in Unity; GUI.depth is 0 when each behaviour's pass begins.
		static Dictionary<MonoBehaviour, int> s_guiDepths = new Dictionary<MonoBehaviour, int>();

		static void SendOnGUI()
		{
			List<MonoBehaviour> running = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in s_behaviours)
			{
				if (mb.m_bStarted && mb.IsRunning)
					running.Add(mb);
			}
			int iDepth;
			Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
			foreach (MonoBehaviour mb in System.Linq.Enumerable.OrderBy(running, m => s_guiDepths.TryGetValue(m, out iDepth) ? iDepth : 0))
			{
				if (!mb.IsRunning)
					continue;
				GUI.depth = 0;
				if (mb.CallMessage("OnGUI", null))
					depths[mb] = GUI.depth;
			}
			s_guiDepths = depths;
		}

		static void DestroyDue()
		{
			bool bAny = true;
			while (bAny)
			{
				bAny = false;
				foreach (KeyValuePair<Object, float> entry in s_destroyQueue.ToArray())
				{
					if (entry.Value <= Time.time)
					{
						s_destroyQueue.Remove(entry);
						entry.Key.DestroyNow();
						bAny = true;
					}
				}
			}
		}

		// ---- level loading ----

		internal static void RequestLevel(string name, AsyncOperation op)
		{
			s_sPendingLevel = name;
			s_pendingLoad = op;
			if (!s_bInFrame)
				LoadPendingLevels();
		}

		static void LoadPendingLevels()
		{
			bool bWasInFrame = s_bInFrame;
			s_bInFrame = true;     // a load asked for while loading waits for the loop below
			while (s_sPendingLevel != null)
			{
				string name = s_sPendingLevel;
				AsyncOperation op = s_pendingLoad;
				s_sPendingLevel = null;
				s_pendingLoad = null;

				foreach (GameObject go in s_gameObjects.ToArray())
				{
					if (!go.m_bDestroyed && go.transform.parent == null && !go.m_bDontDestroyOnLoad)
						go.DestroyNow();
				}

				if (!s_levelNames.Contains(name))
					s_levelNames.Add(name);
				s_sLoadedLevelName = name;
				// As when Unity loads a scene: Awake and OnEnable once all the scene's objects exist.
				s_sceneBehaviours = new List<MonoBehaviour>();
				try
				{
					if (SceneCreator != null)
						SceneCreator(name);
				}
				finally
				{
					List<MonoBehaviour> created = s_sceneBehaviours;
					s_sceneBehaviours = null;
					foreach (MonoBehaviour mb in created)
					{
						if (!mb.m_bDestroyed && mb.gameObject.m_bActive)
							mb.Activate();
					}
				}

				int iLevel = s_levelNames.IndexOf(name);
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!mb.m_bDestroyed && mb.m_bAwoken && mb.gameObject.m_bActive)
						mb.CallMessage("OnLevelWasLoaded", iLevel);
				}
				if (op != null)
					op.isDone = true;
			}
			s_bInFrame = bWasInFrame;
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			s_gameObjects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			s_gameObjects.Remove(go);
		}

		internal static void Register(MonoBehaviour mb)
		{
			s_behaviours.Add(mb);
		}

		internal static void Unregister(MonoBehaviour mb)
		{
			s_behaviours.Remove(mb);
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
		}

		// The scene's GameObjects and components of the type (active ones only, or all), and the loaded assets.
		internal static Object[] FindSceneObjects(Type type, bool bActiveOnly, bool bIncludeAssets)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_gameObjects)
			{
				if (go.m_bDestroyed || (bActiveOnly && !go.m_bActive))
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			if (bIncludeAssets)
			{
				foreach (Object asset in Resources.LoadedAssets)
				{
					if (type.IsInstanceOfType(asset))
						found.Add(asset);
				}
			}
			Object[] array = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			found.CopyTo(array);
			return array;
		}
	}
}
