/*
 * Asset that ties a level config to its guide images and derives the level number and kind from
 * the config's name.
 */
using Belmera.Game.Level;
using UnityEngine;

namespace RescueTeam.Guide
{
	[CreateAssetMenu(menuName = "Guides/Guide", fileName = "Guide")]
	public class Guide : ScriptableObject
	{
		[SerializeField] private Sprite _levelImage;
		[SerializeField] private Sprite _previewImage;
		[SerializeField] private LevelConfig _levelConfig;

		public int LevelNumber
		{
			get
			{
				// Parses the two characters at positions 5 and 6, so "Level03Collector" gives 3.
				// Shorter names or non-digits at those positions throw.
				return int.Parse(_levelConfig.name.Substring(5, 2));
			}
		}
		
		public string LevelPrefix
		{
			get
			{
				// Everything from position 7 on, so "Level03Collector" gives "Collector".
				// GuideCell compares this against "Collector".
				return _levelConfig.name.Substring(7);
			}
		}

		public Sprite LevelImage
		{
			get
			{
				return _levelImage;
			}
		}

		public Sprite PreviewImage
		{
			get
			{
				return _previewImage;
			}
		}

		public LevelConfig LeveConfig
		{
			get
			{
				return _levelConfig;
			}
		}
	}
}
