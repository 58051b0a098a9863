/*
 * Every 0.1 s in play mode, renumbers the sorting order of the renderers of all registered parts.
 * RefreshSorting works on a copy of the list and repeatedly takes the smallest remaining part by
 * CompareTo, so earlier parts draw behind later ones. Inactive parts are used up without getting
 * numbers. Example: A with two renderers, then B with one, gives orders 0, 1 and 2.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Sorting
{
	public class SortingLayerSelection : PropertyAttribute
	{
	}

	public class Sorter : SceneSingleton<Sorter>
	{
		private Coroutine _updateCoroutine;
		private List<SortablePart> _sortableParts;

		protected override void Init()
		{
			_sortableParts = new List<SortablePart>();
			// In edit mode the list exists but no coroutine runs.
			if (!Application.isPlaying)
				return;
			_updateCoroutine = StartCoroutine(SortLevelObjects());
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_updateCoroutine != null)
				StopCoroutine(_updateCoroutine);
		}

		public void AddSortablePart(SortablePart sortablePart)
		{
			if (_sortableParts.Contains(sortablePart))
				return;
			_sortableParts.Add(sortablePart);
		}

		public void RemoveSortablePart(SortablePart sortablePart)
		{
			if (!_sortableParts.Contains(sortablePart))
				return;
			_sortableParts.Remove(sortablePart);
		}

		private IEnumerator SortLevelObjects()
		{
			var wait = new WaitForSeconds(0.1f);
			while (true)
			{
				RefreshSorting();
				yield return wait;
			}
			// ReSharper disable once IteratorNeverReturns
		}

		private void RefreshSorting()
		{
			var sortableObjects = new List<SortablePart>(_sortableParts);
			var sortingOrder = 0;
			while (sortableObjects.Count > 0)
			{
				var farPart = sortableObjects[0];
				foreach (var part in sortableObjects)
				{
					if (part.CompareTo(farPart) < 0)
						farPart = part;
				}
				

				if (farPart.isActiveAndEnabled)
				{
					foreach (var renderer in farPart.AffectedRenderers)
					{
						renderer.sortingOrder = sortingOrder;
						sortingOrder++;
					}
				}

				sortableObjects.Remove(farPart);
			}
		}
	}
}
