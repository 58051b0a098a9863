/*
 * Per-state settings for AudioComponent: the sounds started when this state activates, returned as
 * the same list instance the field holds.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Audio;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Belmera.Game.LevelObject.Components.AudioComponent
{
	[Serializable]
	public class AudioComponentState : BaseComponentState<AudioComponentStateType>
	{
        #region Serialized fields

		[SerializeField] private List<AudioData> _audioDataList;

		#endregion

		#region Getters

		public List<AudioData> AudioDataList => _audioDataList;

		#endregion
	}
}
