/*
 * Tests a number against a serialized threshold using the comparison chosen in the inspector.
 */
using System;
using UnityEngine;

namespace Belmera.Utils
{
	/// <summary>
	/// A serialized condition on a number: the value compared with a fixed one, for example "at least two".
	/// </summary>
	[Serializable]
	public class ValueComparer
	{
		#region Nested types

		public enum ComparisonType
		{
			Equal,
			NotEqual,
			Less,
			LessOrEqual,
			Greater,
			GreaterOrEqual
		}

		#endregion

		#region Inspector fields

		/// <summary>
		/// With the defaults GreaterOrEqual and 0, a new comparer accepts any non-negative value.
		/// </summary>
		[SerializeField]
		private ComparisonType _comparison = ComparisonType.GreaterOrEqual;

		[SerializeField]
		private float _value;

		#endregion

		#region Public properties

		public float Value => _value;

		#endregion

		#region Public methods

		public bool IsValidValue(float value)
		{
			switch (_comparison)
			{
				case ComparisonType.Equal:
					// Equal needs a difference below float.Epsilon, so value 2 matches a threshold
					// of 2 but 2.0001 does not.
					return Math.Abs(value - _value) < float.Epsilon;
				case ComparisonType.NotEqual:
					return Math.Abs(value - _value) >= float.Epsilon;
				case ComparisonType.Less:
					return value < _value;
				case ComparisonType.LessOrEqual:
					return value <= _value;
				case ComparisonType.Greater:
					return value > _value;
				case ComparisonType.GreaterOrEqual:
					return value >= _value;
				default:
					// Any value outside the six named members throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion
	}
}
