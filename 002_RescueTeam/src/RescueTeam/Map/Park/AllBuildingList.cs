/*
 * Holds a serialized list of building assets and hands callers that same list instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RescueTeam.Map.Park
{
    public class AllBuildingList : ScriptableObject
    {
        [SerializeField] List<BuildingInformation> _buildings;

        public List<BuildingInformation> Buildings
        {
            get { return _buildings; }
        }
    }
}
