/*
 * Serializable record holding one key, exposed as ParkKey.
 */
using System;

namespace RescueTeam.Profiles
{
    [Serializable]
    public class ParkProfile
    {
        private string _buildingKey;

        public string ParkKey { get => _buildingKey; set => _buildingKey = value; }
    }
}
