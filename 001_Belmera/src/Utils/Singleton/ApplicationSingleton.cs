using UnityEngine;

namespace Belmera.Utils.Singleton
{
	/// <summary>
	/// One instance for the whole application: made on first use when no scene holds one, kept across scene loads,
	/// and a later copy in a loaded scene destroys itself.
	/// </summary>
	public abstract class ApplicationSingleton<T> : SceneSingleton<T> where T : ApplicationSingleton<T>
	{
		protected override bool Register()
		{
			if (!base.Register())
			{
				Destroy(this);
				return false;
			}

			DontDestroyOnLoad(gameObject);
			return true;
		}
	}

	internal static class ApplicationSingletonFactory
	{
		/// <summary>
		/// A new object holding T when T is an application singleton; scene singletons are never created.
		/// </summary>
		internal static T Create<T>() where T : SceneSingleton<T>
		{
			if (!Application.isPlaying || !IsApplicationSingleton(typeof(T)))
			{
				return null;
			}

			// Awake registers the new component.
			return new GameObject(typeof(T).Name).AddComponent<T>();
		}

		private static bool IsApplicationSingleton(System.Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ApplicationSingleton<>))
				{
					return true;
				}
			}

			return false;
		}
	}
}
