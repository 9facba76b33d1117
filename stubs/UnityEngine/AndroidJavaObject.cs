// Stand-in for UnityEngine's AndroidJavaObject (engine and Android not available here): the Java class named is
// the plugin stand-in class of the same full name in this assembly; Call runs its method of that name.
using System;
using System.Reflection;

namespace UnityEngine
{
	public partial class AndroidJavaObject
	{
		readonly object instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			Type type = typeof(AndroidJavaObject).Assembly.GetType(className);
			if (type == null)
				throw new Exception("AndroidJavaObject: no class " + className);
			instance = Activator.CreateInstance(type, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			MethodInfo method = instance.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public);
			if (method == null)
				throw new Exception("AndroidJavaObject: no method " + methodName + " in " + instance.GetType().FullName);
			return (ReturnType)method.Invoke(instance, args);
		}
	}
}
