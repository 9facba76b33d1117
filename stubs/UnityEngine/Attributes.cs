// Stand-in for UnityEngine's attributes (engine not available here); RuntimeInitializeOnLoadMethod is called by the host.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity also has AfterAssembliesLoaded, BeforeSplashScreen and SubsystemRegistration, which
	/// this stub lacks.
	/// </summary>
	public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType;

		public RuntimeInitializeOnLoadMethodAttribute()
		{
		}

		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
		{
			this.loadType = loadType;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type[] types;

		public RequireComponent(Type type)
		{
			types = new[] { type };
		}

		public RequireComponent(Type type, Type type2)
		{
			types = new[] { type, type2 };
		}
	}
}
