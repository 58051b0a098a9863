/*
 * Serializable record of one shop entry, identified only by its key.
 */
using System;

namespace RescueTeam.Profiles
{
	[Serializable]
	public class ShopProfile
	{
		private string _shopKey;

		public ShopProfile()
		{
		}

		public string ShopKey
		{
			get { return _shopKey; }
			set { _shopKey = value; }
		}
	}
}
