using UnityEngine;

namespace Belmera.Utils
{
	public static class GeometryUtils
	{
		/// <summary>
		/// The point of the segment from linePoint1 to linePoint2 closest to point.
		/// </summary>
		public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
		{
			var segment = linePoint2 - linePoint1;
			var lengthSquared = Vector3.Dot(segment, segment);
			if (lengthSquared == 0f)
			{
				return linePoint1;
			}

			var t = Mathf.Clamp01(Vector3.Dot(point - linePoint1, segment) / lengthSquared);
			return linePoint1 + segment * t;
		}
	}
}
