using UnityEngine;

namespace Belmera.Utils
{
	/// <summary>
	/// Draws a float field in the editor as a radius around the point held by the named field.
	/// </summary>
	public class RadiusAttribute : PropertyAttribute
	{
		public string CenterFieldName
		{
			get;
		}

		public RadiusAttribute(string centerFieldName)
		{
			CenterFieldName = centerFieldName;
		}
	}
}
