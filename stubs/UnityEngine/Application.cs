// Part of the stand-in for the Unity engine: Application. Loading a level destroys the objects not kept by
// DontDestroyOnLoad and asks the host (EngineHost.SceneCreator) to create the new scene's objects; a load asked
// for during a frame happens at the end of that frame, as in Unity.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public sealed class Application
	{
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }

		// The host's folder for saved data (EngineHost.Init); dataPath is a folder inside it, so that paths the
		// game builds as dataPath + "/../file" stay in the host's folder.
		public static string persistentDataPath { get { return EngineHost.s_sPersistentDataPath; } }
		public static string dataPath { get { return System.IO.Path.Combine(EngineHost.s_sPersistentDataPath, "Data"); } }

		public static string loadedLevelName { get { return EngineHost.s_sLoadedLevelName; } }

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name)
		{
			EngineHost.RequestLevel(name, null);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.RequestLevel(levelName, op);
			return op;
		}
	}
}
