using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.Resources
{
	/// <summary>
	/// A kind of worker. A worker of this kind can take a task that needs it, or one of the kinds it stands in for.
	/// </summary>
	[CreateAssetMenu(menuName = "Belmera/Resource/New worker resource")]
	public class WorkerResource : Resource
	{
		[SerializeField]
		private List<WorkerResource> _canActAs = new List<WorkerResource>();

		public bool CanActAS(WorkerResource workerResource)
		{
			return workerResource != null && (workerResource == this || _canActAs.Contains(workerResource));
		}
	}
}
