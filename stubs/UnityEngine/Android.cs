// Part of the stand-in for the Unity engine: the Android Java bridge. There is no Java VM here: every call does
// nothing and returns the default value (a Java object comes back as another such object that does nothing), so no
// ad ever answers and no purchase is ever paid. Only the device facts
// that the game's own Java plug-in reports (its version name and the device language) answer, from DeviceFacts,
// and its album path, a folder "Album" in the game's state folder. Its native dialogs (showDialogBox,
// showMessageBox) are printed, and the host answers their positive button with AnswerDialog.
// The game's billing plug-in (its Java class iabWrapper, made with the store's key and the name of the object it
// answers) is a plain stand-in for a store where nothing has been bought and nothing is for sale: it answers that
// object by message in the next frame, as the Java side does, in the JSON the game reads: setup finished, an
// inventory and a product query with no products and no purchases, and every purchase not bought (item
// unavailable). It never answers a purchase as paid.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// The object that the billing plug-in answers; null for any other Java object.
		string m_sBillingListener;

		public AndroidJavaObject(string className, params object[] args)
		{
			if (className != null && className.EndsWith(".iabWrapper"))
			{
				m_sBillingListener = (string)args[1];
				EngineHost.UnitySendMessage(m_sBillingListener, "jcbOnIabSetupFinishedListener", "{\"ret\":\"true\"}");
			}
		}

		const string NoInventory = "{\"ret\":\"true\",\"inventory\":{\"sku\":[],\"purchase\":[]}}";

		public void Call(string methodName, params object[] args)
		{
			if (m_sBillingListener == null)
				return;
			if (methodName == "queryInventory")
				EngineHost.UnitySendMessage(m_sBillingListener, "jcbOnQueryInventoryFinished", NoInventory);
			else if (methodName == "queryProducts")
				EngineHost.UnitySendMessage(m_sBillingListener, "jcbOnQueryProductFinished", NoInventory);
			else if (methodName == "purchase")    // product id, count, sponsor; response code 4: item unavailable
				EngineHost.UnitySendMessage(m_sBillingListener, "jcbOnIabPurchaseFinished",
					"{\"ret\":false,\"productID\":\"" + args[0] + "\",\"responseCode\":4,\"purchaseJs\":\"\",\"sign\":\"\"}");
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
