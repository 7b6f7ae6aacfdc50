// Stand-in for UnityEngine (Unity cannot be had here): Debug (to standard error) and the inspector attributes.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// The context argument is ignored here, while Unity uses it to highlight the object.
		/// </summary>
		public static void Log(object message, Object context = null) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message, Object context = null) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message, Object context = null) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception, Object context = null) { Console.Error.WriteLine("Exception: " + exception); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}
}
