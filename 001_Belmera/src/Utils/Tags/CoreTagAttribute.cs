using UnityEngine;

namespace Belmera.Utils.Tags
{
	/// <summary>
	/// Marks a tag collection field that the editor fills from the core tag list.
	/// </summary>
	public class CoreTagAttribute : PropertyAttribute
	{
	}
}
