using System.Collections.Generic;

namespace Belmera.Utils
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// A sequence holding only this item.
		/// </summary>
		public static IEnumerable<T> Yield<T>(this T item)
		{
			yield return item;
		}
	}
}
