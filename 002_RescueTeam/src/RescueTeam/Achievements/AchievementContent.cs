/*
 * Builds one list entry per achievement each time the object is enabled, and destroys those
 * entries on disable. An entry shows the unlocked icon only when the active profile has a
 * completed record under that achievement's name. Otherwise, including when no record exists, it
 * shows the locked icon.
 */
using System.Collections.Generic;
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Achievements
{
    public class AchievementContent : MonoBehaviour
    {
        [SerializeField]
        private GameObject achievePrefab;

        private List<GameObject> _achievementsGameObject;

        public void OnEnable()
        {
            var achievements = SceneSingleton<AchievementController>.Instance.Achievements.AchievementList;
            _achievementsGameObject = new List<GameObject>();
            foreach (var achievement in achievements)
            {
                var sprite = achievement.IconLock;
                var achievementProfile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetAchievementProfile(achievement.Name);
                if (achievementProfile != null && achievementProfile.IsCompleted)
                {
                    sprite = achievement.IconUnlock;
                }
                // Entries are parented to this transform and tracked so that OnDisable can destroy
                // them.
                var achievementGO = Instantiate(achievePrefab, transform);
                _achievementsGameObject.Add(achievementGO);
                achievementGO.GetComponent<AchievementUI>().ShowAchievement(sprite, achievement.Name, achievement.Description);
            }
        }

        private void OnDisable()
        {
            _achievementsGameObject.ForEach(Destroy);
        }
    }
}
