using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide host, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the host's part for the tests: a copy of Resources/ whose server addresses point at a game server
// stand-in started in this process on a free loopback port, the engine started on it, and frames run.
public static class TestHost
{
	static GameServer.Server s_server;
	static string s_sResources;

	public static GameServer.Server Server { get { Start(); return s_server; } }

	// A fresh engine (no live objects, empty PlayerPrefs) on the shared data and server.
	public static void Start()
	{
		if (s_server == null)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			s_server = new GameServer.Server(port);
			s_server.Start();

			string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			s_sResources = Path.Combine(root, "Resources");
			CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), s_sResources);
			foreach (string name in new[] { "WebService.txt", "Platform.txt" })
			{
				File.WriteAllText(Path.Combine(s_sResources, name), "http://127.0.0.1:" + port + "/");
			}
		}
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "game-tests-data-" + Guid.NewGuid().ToString("N"));
		EngineHost.Init(s_sResources, data, 1024, 768);
		PlayerPrefs.DeleteAll();
		Program.Setup();
	}

	// The game quit and started again on the same device: PlayerPrefs and the saved files are kept.
	public static void Restart()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		EngineHost.Init(s_sResources, Application.persistentDataPath, 1024, 768);
		Program.Setup();
	}

	// Runs frames until the condition holds, giving the web requests real time to come back.
	public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) { return true; }
			EngineHost.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		return condition();
	}

	static void CopyFolder(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
		{
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		foreach (string dir in Directory.GetDirectories(from))
		{
			CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}
}
