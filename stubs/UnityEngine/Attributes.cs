// Part of the stand-in for the Unity engine: the attributes the scripts put on their classes and fields.
// RequireComponent is honoured by GameObject.AddComponent; the others only mark editor behaviour.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
