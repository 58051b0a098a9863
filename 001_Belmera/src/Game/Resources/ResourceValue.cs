/*
 * Serializable pair of a resource asset and a floating-point count, editable in the Unity
 * inspector.
 */
using System;
using UnityEngine;

namespace Belmera.Game.Resources
{
	[Serializable]
	public class ResourceValue
	{
		[SerializeField] private Resource _resource;
		[SerializeField] private float _count;

		public Resource Resource
		{
			get => _resource;
			set => _resource = value;
		}

		public float Count
		{
			get => _count;
			set => _count = value;
		}
	}
}
