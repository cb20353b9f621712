// Part of the stand-in for the Unity engine: the Android Java bridge. There is no Java VM here: every call does
// nothing and returns the default value (a Java object comes back as another such object that does nothing), so no
// purchase, ad or native dialog ever answers. Only the device facts
// that the game's own Java plug-in reports (its version name and the device language) answer, from DeviceFacts.
using System;
using System.Collections.Generic;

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

		public void CallStatic(string methodName, params object[] args)
		{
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
			if (DeviceFacts.TryGetValue(methodName, out fact) && fact is ReturnType)
				return (ReturnType)fact;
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
