/*
 * Empty asset type; triggers compare resources by reference to these assets.
 */
using UnityEngine;

namespace Belmera.Game.Resources
{
	[CreateAssetMenu(menuName = "Belmera/Resource/New resource")]
	public class Resource : ScriptableObject
	{
	}
}
