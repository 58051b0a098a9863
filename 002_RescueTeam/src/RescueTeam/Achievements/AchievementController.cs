/*
 * Application-wide singleton that loads the achievement list from the resource named Achievements
 * during init. It first stops every achievement so each one restarts cleanly. It then copies saved
 * completion and count from the active profile by matching names, and starts them all. Destroying
 * the controller stops them again.
 */
using RescueTeam.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RescueTeam.Achievements
{
    public class AchievementController : ApplicationSingleton<AchievementController>
    {
        public Achievements Achievements { get; private set; }

        protected override void Init()
        {
            LoadAchievements();
        }

        public void LoadAchievements()
        {
            // If the asset is missing, the method returns with Achievements null, which the null
            // check in OnDestroy allows for.
            Achievements = Resources.Load("Achievements") as Achievements;

            if (Achievements == null)
                return;

            Achievements.AchievementList.ForEach(achievement => achievement.StopListen());

            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentAchievements() != null)
            {
                foreach (var info in SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().GetCurrentAchievements())
                {
                    foreach (var achieve in Achievements.AchievementList)
                    {
                        if (achieve.Name != info.Name) continue;
                        achieve.IsComplete = info.IsCompleted;
                        achieve.CurrentCount = info.CurrentCount;
                    }
                }
            }
            Achievements.AchievementList.ForEach(achievement => achievement.StartListen());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Achievements?.AchievementList.ForEach(achievement => achievement.StopListen());
        }
    }
}
