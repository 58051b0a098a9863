/*
 * Serializable list of known profile names plus the active name, saved as the profiles index file.
 */
using System;
using System.Collections.Generic;

namespace RescueTeam.Profiles
{
	[Serializable]
	public class ProfileCollection
	{
		private string _activeProfileName;
		private List<string> _profileNames;

		public ProfileCollection()
		{
			_profileNames = new List<string>();
		}

		public string ActiveProfileName
		{
			get { return _activeProfileName; }
			set { _activeProfileName = value; }
		}

		/// <summary>
		/// No setter: the list is edited in place.
		/// </summary>
		public List<string> ProfileNames
		{
			get { return _profileNames; }
		}
	}
}
