/*
 * Describes a read-only, countable collection of string tags that can be compared for equality
 * with another tag collection and queried against any string sequence.
 */
using System.Collections.Generic;

namespace Belmera.Utils.Tags
{
	public interface ITagCollection : System.IEquatable<ITagCollection>, IReadOnlyCollection<string>, System.Collections.IEnumerable
	{
		bool					Contains(IEnumerable<string> tagCollection);
		bool					HasIntersection(IEnumerable<string> tagCollection);
		IEnumerable<string>		GetIntersection(IEnumerable<string> tagCollection);
		IEnumerable<string>		GetUnion(IEnumerable<string> tagCollection);
	}
}
