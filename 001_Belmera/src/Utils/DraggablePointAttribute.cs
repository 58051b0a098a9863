/*
 * Inspector attribute recording a local-space flag and a size for a point, defaulting to world
 * space and 0.1.
 */
using UnityEngine;

namespace Belmera.Utils
{
	public class DraggablePointAttribute : PropertyAttribute
	{
		#region Inspector fields

		// Local space
		public bool Local
		{
			get;
		}

		public float Size
		{
			get;
		}

		#endregion

		#region Constructors

		public DraggablePointAttribute(bool local = false, float size = 0.1f)
		{
			Local = local;
			Size = size;
		}

		#endregion
	}
}
