// Part of the stand-in for the Unity engine: the Android Java bridge. There is no Java VM here: every call does
// nothing and returns the default value (a Java object comes back as another such object that does nothing), so no
// purchase or ad ever answers. Only the device facts
// that the game's own Java plug-in reports (its version name and the device language) answer, from DeviceFacts,
// and its album path, a folder "Album" in the game's state folder. Its native dialogs (showDialogBox,
// showMessageBox) are printed, and the host answers their positive button with AnswerDialog.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Nothing<ReturnType>();
		}

		// The native dialog open now: the object that hears its positive button (none for a message box) and
		// the button's text.
		static bool s_bDialogOpen;
		static string s_sDialogListener, s_sDialogPositive;

		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "showDialogBox")         // listener, title, text, positive and negative buttons
				ShowDialog((string)args[0], args[1], args[2], (string)args[3], args[4]);
			else if (methodName == "showMessageBox")   // title, text, and one button that closes it
				ShowDialog(null, args[0], args[1], "OK", null);
		}

		static void ShowDialog(string listener, object title, object text, string positive, object negative)
		{
			Console.WriteLine("Native dialog: \"" + title + "\" \"" + text + "\" [" + positive + "]" + (negative != null ? " [" + negative + "]" : ""));
			s_bDialogOpen = true;
			s_sDialogListener = listener;
			s_sDialogPositive = positive;
		}

		// The user presses the open native dialog's positive button: it closes, and a two-button dialog sends
		// CBPositiveClick to its listener. False when no dialog is open.
		public static bool AnswerDialog()
		{
			if (!s_bDialogOpen)
				return false;
			s_bDialogOpen = false;
			GameObject listener = s_sDialogListener != null ? GameObject.Find(s_sDialogListener) : null;
			if (listener != null)
				listener.SendMessage("CBPositiveClick", s_sDialogPositive);
			return true;
		}

		// What the device reports, by static method name; the host may change them.
		public static readonly Dictionary<string, object> DeviceFacts = new Dictionary<string, object>
		{
			{ "getVersionName", "1.0.0" },
			{ "getDeviceLanguage", "en" },
		};

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object fact;
			if (DeviceFacts.TryGetValue(methodName, out fact))
				return fact is ReturnType ? (ReturnType)fact : Nothing<ReturnType>();
			if (methodName == "getAlbumPath" && typeof(ReturnType) == typeof(string))
				return (ReturnType)(object)Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Album")).FullName;
			return Nothing<ReturnType>();
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return Nothing<FieldType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Nothing<FieldType>();
		}

		static T Nothing<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
