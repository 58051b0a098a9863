/*
 * Serializable resource amount that also stores an integer limit for the resource.
 */
using System;
using UnityEngine;

namespace Belmera.Game.Resources
{
	[Serializable]
	public class LimitedResourceValue : ResourceValue
	{
		[SerializeField] private int _resourceLimit;

		public int ResourceLimit
		{
			get => _resourceLimit;
			set => _resourceLimit = value;
		}
	}
}
