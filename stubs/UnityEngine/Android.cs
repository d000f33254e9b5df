// Stand-in of Unity 4's Android Java bridge (not a Java VM): a Java class name resolves to the C#
// stand-in of the same full name in this assembly (an unknown class throws, as on a device), and
// static members are called by name. Proxies are called back by method name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public readonly string javaClass;
		public AndroidJavaObject(string className, params object[] args) { javaClass = className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly Type standIn;

		public AndroidJavaClass(string className) : base(className)
		{
			standIn = typeof(AndroidJavaClass).Assembly.GetType(className);
			if (standIn == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		object Call(string methodName, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo m = standIn.GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + javaClass + "." + methodName);
			try { return m.Invoke(null, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Call(methodName, args); }
		public T GetStatic<T>(string fieldName)
		{
			FieldInfo f = standIn.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (f == null) throw new Exception("java.lang.NoSuchFieldError: " + javaClass + "." + fieldName);
			return (T)f.GetValue(null);
		}
	}

	/// <summary>A C# object that the Java side calls back by the interface's method names.</summary>
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			MethodInfo m = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			if (m == null) throw new Exception("No such proxy method: " + javaInterface + "." + methodName);
			try { m.Invoke(this, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			return null;
		}
	}
}
