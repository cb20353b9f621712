// Part of the stand-in for the Unity engine: the Android Java bridge. There is no Java VM here: every call does
// nothing and returns the default value, so no purchase, ad or native dialog ever answers.
using System;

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
			return default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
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
