/*
 * Asset holding the ordered list of achievement assets that the controller loads and iterates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RescueTeam.Achievements
{

    [CreateAssetMenu(menuName = "Achievement/Achievements", fileName = "Achievements")]
    public class Achievements : ScriptableObject
    {

        [SerializeField]
        private List<Achievement> _achievements;

        public List<Achievement> AchievementList { get { return _achievements; } }

    }
}
