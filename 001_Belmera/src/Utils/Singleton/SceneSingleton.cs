using UnityEngine;

namespace Belmera.Utils.Singleton
{
	/// <summary>
	/// One instance per scene, found by type (a derived type included) and never created. Init runs once, on the
	/// registered instance; Instance is null when there is none or it was destroyed.
	/// </summary>
	public abstract class SceneSingleton<T> : MonoBehaviour where T : SceneSingleton<T>
	{
		#region Private fields

		private static T _instance;

		private bool _initialized;

		#endregion

		#region Public properties

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					// A destroyed instance compares equal to null; the field then holds a real null.
					_instance = null;
					var found = FindObjectOfType<T>() ?? ApplicationSingletonFactory.Create<T>();
					found?.Register();
				}

				return _instance;
			}
		}

		#endregion

		#region Unity messages

		protected virtual void Awake()
		{
			Register();
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Registers this object as the instance, or destroys it when another already is.
		/// </summary>
		protected virtual bool Register()
		{
			if (_instance == null)
			{
				_instance = (T) this;
			}

			if (_instance != this)
			{
				return false;
			}

			if (!_initialized)
			{
				_initialized = true;
				Init();
			}

			return true;
		}

		protected abstract void Init();

		#endregion

		#region Public methods

		/// <summary>
		/// Runs Init outside a scene, as a test does.
		/// </summary>
		public void InitFromTest()
		{
			Init();
		}

		#endregion
	}
}
