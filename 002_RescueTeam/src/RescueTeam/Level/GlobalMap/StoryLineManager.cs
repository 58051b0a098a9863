/*
 * Persistent manager that tracks which story line and scene are in play. When a scene switch
 * starts, it checks the active scene: the main map loads the StoryLine resource, the collector map
 * loads StoryLineCollector and sets collector mode, and any other scene keeps the previous story
 * line. The current scene comes from SetCurrentScene, and GetLevelNumber turns it into a 1-based
 * number by searching the story line. In debug builds, an on-screen menu toggled with L can unlock
 * levels or complete the running level's win conditions.
 */
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using RescueTeam.Profiles;
using Belmera.Game.Resources;

namespace RescueTeam.Level.GlobalMap
{
    public class StoryLineManager : ApplicationSingleton<StoryLineManager>
    {
        /// <summary>
        /// Read by SwitchingSceneMap to pick the map to return to; changed only when a switch
        /// starts from one of the two map scenes.
        /// </summary>
        public bool IsCollectorLevel {get; private set;}

        private StoryLine _storyLine;
        /// <summary>
        /// ReloadLevel reloads this scene and GetLevelNumber looks it up.
        /// </summary>
        private SceneField _currentScene;


        /// <summary>
        /// OnGUI can run several times per frame while GetKeyUp stays true. Comparing this stamp
        /// with Time.time lets a key release toggle the menu only once.
        /// </summary>
        float _lastKeyUpTime = 0;
        private bool _timingDebugShow;
        bool _debugMenuShow = false;

        public StoryLine StoryLine => _storyLine;

        public SceneField CurrentScene => _currentScene;

        protected override void Init()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
            
        }

        private void OnSceneSwitcherEvent(SceneSwitcherEvent baseEvent)
        {
            // Only the start of a switch is handled, while the active scene is still the one being
            // left.
            if (baseEvent.EventSubtype != SceneSwitcherEventType.SceneSwitchingStarted) 
                return;

            // Exact name comparison; both checks run, but at most one can match.
            if (SceneManager.GetActiveScene().name == "MapGlobalScene")
            {
                _storyLine = Resources.Load("StoryLine") as StoryLine;        
                IsCollectorLevel = false;
            }

            if (SceneManager.GetActiveScene().name == "CollectorMapGlobalScene")
            {
                _storyLine = Resources.Load("StoryLineCollector") as StoryLine;      
                IsCollectorLevel = true;
            }
        }

        /// <summary>
        /// Needs _storyLine loaded by an earlier switch from a map scene. Returns 0 when the
        /// current scene is not listed; for example, a scene at the third entry gives 3.
        /// </summary>
        public int GetLevelNumber()
        {
            foreach(LevelInfo lvlInfo in _storyLine.StoryLineList)
            {
                if (lvlInfo.Scene == _currentScene)
                {
                    return _storyLine.StoryLineList.IndexOf(lvlInfo) + 1;
                }
            }
            return 0;
        }

        public void SetCurrentScene(SceneField currentScene)
        {
            _currentScene = currentScene;
        }

        private void OnGUI()
        {
            if (!Debug.isDebugBuild)
                return;

            if (Input.GetKeyUp(KeyCode.L))
                if (_lastKeyUpTime < Time.time)
                {
                    _debugMenuShow = !_debugMenuShow;
                    _lastKeyUpTime = Time.time;
                }
            
            if (!_debugMenuShow)
                return;
           

            // Window id 1000 is pinned to the top-right 200 pixels; height 0 lets GUILayout size
            // it to its contents.
            GUILayout.Window(1000, new Rect(Screen.width - 200, 0, 200, 0), DrawDebugMenu, "Levels");
        }

        private void DrawDebugMenu(int id)
        {
            if (GUILayout.Button("open all main levels "))
            {
                // Numbers 1 to 50 map to Levels indices 0 to 49, so the controller must hold at
                // least 50 markers.
                for (int i = 1; i <= 50; i++)
                {
                    OpenLevel(i);
                }
            }
            if (GUILayout.Button("solves tasks"))
            {
                SolveTasks();
            }
            if (GUILayout.Button("Close"))
                _debugMenuShow = false;
        }
        

        private void SolveTasks()
        {
            // Each win condition is marked complete and a Complete event is dispatched for it,
            // which LevelGoalUI rows use to redraw.
            foreach (var condition in SceneSingleton<global::Belmera.Game.Level.Level>.Instance.LevelConfig.WinConditions)
            {
                condition.IsComplete = true;
                SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Complete, condition));            
            }
        }

        private void OpenLevel(int levelNumber)
        {
            // A 3-star result is stored in the active profile first; then the marker is unlocked,
            // given the result and made current.
            LevelResult result = new LevelResult(){Time = 0, LevelNumber = levelNumber, CountPlayed = 1, Score = 100, Coins = 300, Star = 3};
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().AddLevelResult(result);
            SceneSingleton<GlobalMapController>.Instance.Levels[levelNumber - 1].OpenLevel();
            SceneSingleton<GlobalMapController>.Instance.Levels[levelNumber - 1].SetLevelInfo(result);
            SceneSingleton<GlobalMapController>.Instance.CurrentLevel = SceneSingleton<GlobalMapController>.Instance.Levels[levelNumber - 1];
        }

        private void OpenLevelCollector(int levelNumber)
        {
            // Same steps as OpenLevel, but the result goes to the profile's collector list.
            LevelResult result = new LevelResult(){Time = 0, LevelNumber = levelNumber, CountPlayed = 1, Score = 100, Coins = 300, Star = 3};
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().AddLevelResultToCollector(result);
            SceneSingleton<GlobalMapController>.Instance.Levels[levelNumber - 1].OpenLevel();
            SceneSingleton<GlobalMapController>.Instance.Levels[levelNumber - 1].SetLevelInfo(result);
            SceneSingleton<GlobalMapController>.Instance.CurrentLevel = SceneSingleton<GlobalMapController>.Instance.Levels[levelNumber - 1];
        }
    }
}
