// The start: plays the Unity host's part for the game. It sets the engine stand-in going, creates the
// script objects of each scene the code loads (only the game's own scripts, under the names and tags the
// code looks them up by; no art), then runs frames while reading commands from standard input. The prefabs the
// code loads are the host's too: the login panels, the in-fight shop and HP bar, the billing object and the
// fight's record, built from the game's own scripts, and blank placeholders for the models.
//
//   dotnet run --project example [-- persistentDataFolder]
//
// Commands: frames N | click X Y | nclick NAME [MESSAGE [SENDER]] | key KEYCODE | type TEXT | stick X Y [FRAMES] | ls | scene | load SCENE | dialog | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The object NGUI has selected (the last one pressed); it gets the typed text, as NGUI's camera sends it.
	static GameObject s_selected;

	static void Main(string[] args)
	{
		string sDataPath = args.Length > 0 ? args[0]
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameExample");
		EngineHost.Init(Path.Combine(AppContext.BaseDirectory, "Resources"), sDataPath, 1024, 768);
		Setup();

		// The first scene, as the game starts: OBBLoader (expansion check), then PredloadPage (table patch and
		// version check), then LogoPage.
		Application.LoadLevel("OBBLoader");

		string sLine;
		while ((sLine = Console.ReadLine()) != null)
		{
			if (!RunCommand(sLine.Trim()))
				return;
		}
		// No more input: run the game for a while (20 s), then quit.
		RunFrames(600);
		Quit();
	}

	// Frames at the device's pace (30 a second), so that web replies and the game's real-time fades keep step
	// with the game time.
	static void RunFrames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineHost.RunFrame();
			System.Threading.Thread.Sleep(33);
		}
	}

	static bool RunCommand(string sLine)
	{
		string[] words = sLine.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		string sArg = words.Length > 1 ? words[1] : string.Empty;
		string[] args = sArg.Split(' ', StringSplitOptions.RemoveEmptyEntries);

		switch (words[0])
		{
		case "frames":
			RunFrames(args.Length > 0 ? int.Parse(args[0]) : 1);
			break;
		case "click":
			// Pressed in the next frame, released in the one after. A tap on this Android build reaches the
			// game as a mouse click and as a touch (bottom-left origin) in the same two frames.
			Vector2 vTap = new Vector2(float.Parse(args[0]), float.Parse(args[1]));
			Vector2 vTouch = new Vector2(vTap.x, Screen.height - vTap.y);
			Input.QueueClick(vTap);
			Input.SetTouches(new Touch[] { new Touch { position = vTouch, phase = TouchPhase.Began } });
			EngineHost.RunFrame();
			Input.SetTouches(new Touch[] { new Touch { position = vTouch, phase = TouchPhase.Ended } });
			EngineHost.RunFrame();
			break;
		case "nclick":
			// NGUI's OnClick to the object (pressing it selects it, as NGUI does). A second word names another
			// message, as the scene's button message components send to their target ("nclick LoginPage
			// OnStartGame"); a third names the button they send it from ("nclick MainMenu OnClick Shop"). A name
			// with a space, plain or in quotes ("nclick "UI Root" TakeScreenShot"), takes words until it names an object.
			List<string> parts = new List<string>(args);
			while (parts.Count > 1 && Find(parts[0].Trim('"')) == null)
			{
				parts[0] += " " + parts[1];
				parts.RemoveAt(1);
			}
			args = parts.ConvertAll(sPart => sPart.Trim('"')).ToArray();
			GameObject go = Find(args[0]);
			GameObject sender = args.Length > 2 ? Find(args[2]) : null;
			if (go == null)
				Console.WriteLine("no live object " + args[0]);
			else if (sender != null)
				go.SendMessage(args[1], sender, SendMessageOptions.DontRequireReceiver);
			else if (args.Length > 1)
				go.SendMessage(args[1], SendMessageOptions.DontRequireReceiver);
			else
			{
				if (s_selected != go)
				{
					if (s_selected != null)
						s_selected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					s_selected = go;
					go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
				}
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			EngineHost.RunFrame();
			break;
		case "dialog":
			// The positive button of the native dialog on screen (the Java plug-in answers CBPositiveClick).
			if (!AndroidJavaObject.AnswerDialog())
				Console.WriteLine("no native dialog");
			EngineHost.RunFrame();
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), args[0], true);
			Input.SetKey(key, true);
			EngineHost.RunFrame();
			Input.SetKey(key, false);
			EngineHost.RunFrame();
			break;
		case "type":
			// To the focused IMGUI text field and to the selected NGUI input; "\n" is Enter (submits the input).
			sArg = sArg.Replace("\\n", "\n");
			Input.QueueText(sArg);
			if (s_selected != null)
				s_selected.SendMessage("OnInput", sArg, SendMessageOptions.DontRequireReceiver);
			EngineHost.RunFrame();
			break;
		case "stick":
			// The fight's stick as a touch works it: pressed, dragged X right and Y up (in pixels, as far as its
			// radius), held for FRAMES frames (default 30), then let go.
			GameObject stick = Find("hud_Joystick_button");
			if (stick == null)
			{
				Console.WriteLine("no live object hud_Joystick_button");
				break;
			}
			stick.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			stick.SendMessage("OnDrag", new Vector2(float.Parse(args[0]), float.Parse(args[1])), SendMessageOptions.DontRequireReceiver);
			RunFrames(args.Length > 2 ? int.Parse(args[2]) : 30);
			stick.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			EngineHost.RunFrame();
			break;
		case "ls":
			foreach (GameObject obj in SceneObjects())
				PrintObject(obj);
			foreach (string sText in EngineHost.GUITexts)
				Console.WriteLine("GUI \"" + sText + "\"");
			break;
		case "scene":
			Console.WriteLine(Application.loadedLevelName);
			break;
		case "load":
			// A scene opened directly, as the engine opens the scene it is started on (no loading page).
			Application.LoadLevel(args[0]);
			EngineHost.RunFrame();
			break;
		case "quit":
			Quit();
			return false;
		default:
			Console.WriteLine("commands: frames N | click X Y | nclick NAME [MESSAGE [SENDER]] | key KEYCODE | type TEXT | stick X Y [FRAMES] | ls | scene | load SCENE | dialog | quit");
			break;
		}
		return true;
	}

	static void Quit()
	{
		// OnApplicationQuit to every script, then PlayerPrefs are saved.
		EngineHost.Quit();
	}

	// The live objects of the scene, without the parts of the prefabs the host built.
	static List<GameObject> SceneObjects()
	{
		List<GameObject> live = new List<GameObject>(EngineHost.LiveObjects);
		HashSet<GameObject> roots = new HashSet<GameObject>(live);
		return live.FindAll(go => roots.Contains(go.transform.root.gameObject));
	}

	// The newest active scene object of the name (a panel's copy rather than one left from before), or
	// the object at a path ("Login(Clone)/3Account").
	static GameObject Find(string name)
	{
		if (name.Contains('/'))
			return GameObject.Find(name);
		return SceneObjects().FindLast(go => go.name == name && go.active);
	}

	static void PrintObject(GameObject go)
	{
		string sLine = (go.transform.parent != null ? go.transform.parent.name + "/" : string.Empty) + go.name;
		if (go.tag != "Untagged")
			sLine += " [" + go.tag + "]";
		if (!go.active)
			sLine += " (inactive)";
		foreach (Component c in go.GetComponents(typeof(Component)))
		{
			if (c is Transform)
				continue;
			sLine += " " + c.GetType().Name;
			UILabel label = c as UILabel;
			if (label != null)
				sLine += "=\"" + label.text + "\"";
			UIFilledSprite gauge = c as UIFilledSprite;
			if (gauge != null)
				sLine += " fill " + gauge.fillAmount;
			KUILabel kuiLabel = c as KUILabel;
			if (kuiLabel != null)
				sLine += "=\"" + kuiLabel.m_strCaption + "\"";
		}
		if (go.GetComponent<CharacterController>() != null)
			sLine += string.Format(" at ({0:0.0}, {1:0.0})", go.transform.position.x, go.transform.position.z);
		Console.WriteLine(sLine);
	}
}
