/*
 * Keeps tags as a serialized string list and answers set questions about it for ITagCollection
 * users. Equality is a count check plus containment, and the hash combines tag hashes with XOR so
 * that list order does not change it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belmera.Utils.Tags
{
	/// <summary>
	/// A serialized set of tags. Contains needs every given tag; HasIntersection needs one in common, so an empty
	/// set never matches.
	/// </summary>
	[Serializable]
	public class TagCollection : ITagCollection
	{
		#region Inspector fields

		[SerializeField]
		private List<string> _tags = new List<string>();

		#endregion

		#region Constructors

		public TagCollection()
		{
		}

		public TagCollection(IEnumerable<string> tags)
		{
			// Duplicates are dropped here; a list filled by serialization is kept as stored.
			_tags = tags.Distinct().ToList();
		}

		#endregion

		#region ITagCollection

		public int Count => _tags.Count;

		public bool Contains(IEnumerable<string> tagCollection)
		{
			// Every given tag must be present, so an empty argument returns true.
			return tagCollection.All(_tags.Contains);
		}

		public bool HasIntersection(IEnumerable<string> tagCollection)
		{
			// An empty argument or an empty collection returns false.
			return tagCollection.Any(_tags.Contains);
		}

		public IEnumerable<string> GetIntersection(IEnumerable<string> tagCollection)
		{
			return _tags.Intersect(tagCollection);
		}

		public IEnumerable<string> GetUnion(IEnumerable<string> tagCollection)
		{
			return _tags.Union(tagCollection);
		}

		public bool Equals(ITagCollection other)
		{
			// Example: {a, b} equals {b, a} but not {a}.
			return other != null && Count == other.Count && Contains(other);
		}

		public IEnumerator<string> GetEnumerator()
		{
			return _tags.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		public override bool Equals(object obj)
		{
			return Equals(obj as ITagCollection);
		}

		public override int GetHashCode()
		{
			// XOR does not depend on order, so {a, b} and {b, a} hash alike, as Equals requires.
			return _tags.Aggregate(0, (hash, tag) => hash ^ tag.GetHashCode());
		}
	}
}
