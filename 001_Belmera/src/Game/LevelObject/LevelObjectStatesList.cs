/*
 * Serialized list of state names. Contains is an exact, case-sensitive match on the whole name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    [System.Serializable]
    public class LevelObjectStatesList
    {
        [SerializeField]
        private List<string> _levelObjectStateNames;

        public bool Contains(string value)
        {
            return _levelObjectStateNames.Contains(value);
        }
    }
}
