using UnityEngine;

namespace Belmera.Utils
{
	public static class GUIExtend
	{
		/// <summary>
		/// A label with an outline: the text drawn in the outline style one pixel off on each side, then on top.
		/// </summary>
		public static void LabelOutlined(Rect position, string text, GUIStyle style = null, GUIStyle outlineStyle = null)
		{
			style = style ?? new GUIStyle();
			outlineStyle = outlineStyle ?? new GUIStyle { normal = new GUIStyleState { textColor = Color.black } };

			for (var dx = -1; dx <= 1; dx += 2)
			{
				for (var dy = -1; dy <= 1; dy += 2)
				{
					GUI.Label(new Rect(position.x + dx, position.y + dy, position.width, position.height), text, outlineStyle);
				}
			}

			GUI.Label(position, text, style);
		}
	}
}
