using UnityEngine;

namespace Belmera.Utils
{
	/// <summary>
	/// Shows a serialized field in the editor without letting it be edited.
	/// </summary>
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}
}
