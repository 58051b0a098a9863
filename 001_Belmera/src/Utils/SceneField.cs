using System;
using UnityEngine;

namespace Belmera.Utils
{
	/// <summary>
	/// A serialized reference to a scene, used where a scene name is expected.
	/// </summary>
	[Serializable]
	public class SceneField
	{
		[SerializeField]
		private string _sceneName;

		public string SceneName => _sceneName;

		public static implicit operator string(SceneField sceneField)
		{
			return sceneField?._sceneName;
		}
	}
}
