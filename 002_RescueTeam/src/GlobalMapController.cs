/*
 * Drives a level-select map, either the main one or the collector one. Init reads saved results
 * from the active profile, shows the star and coin totals, fills each map level with its result,
 * opens the next level with a fresh result and picks the current level. When a scene switch
 * completes, the map scrolls to the current level, plays its open animation and refreshes every
 * highlight. LoadLevel passes the current level's scene to StoryLineManager and SceneSwitcher,
 * then saves its number as the last played level, which Init reads back next time.
 */
using System.Collections.Generic;
using DG.Tweening;
using RescueTeam.Level.GlobalMap;
using RescueTeam.Profiles;
using Belmera.Common;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GlobalMapController : SceneSingleton<GlobalMapController>
{
    [SerializeField] private ScrollRect _contentScrollRect;
    
    [SerializeField] private List<SceneField> _levelsWithComics;
    [SerializeField] private SceneField _comicsScene;
    [SerializeField] private List<GlobalMapLevel> _levels;
    [SerializeField] private List<Sprite> _starSprites;
    [SerializeField] private Text _starsCountText;
    [SerializeField] private Text _coinsCountText;
    
    [SerializeField] private bool _isCollectorMap;
    
    /// <summary>
    /// Level selected on the map; LoadLevel, SaveCurrentLevel and the scroll on scene switch all
    /// read it, and outside code can replace it through the setter or SetCurrentLevel.
    /// </summary>
    private GlobalMapLevel _currentLevel;

    public bool IsCollectorMap => _isCollectorMap;

    public GlobalMapLevel CurrentLevel { get => _currentLevel; set => _currentLevel = value; }
    public List<GlobalMapLevel> Levels => _levels;

    protected override void Init()
    {
        EventManager.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);

        PlayerProfile playerProfile = ProfileManager.Instance.GetActiveProfile<PlayerProfile>();
        // The result list is chosen by the active scene's name, while the level cap and last
        // played level below are chosen by _isCollectorMap.
        var levelResults = SceneManager.GetActiveScene().name == "MapGlobalScene"
            ? playerProfile.GetCurrentLevelResult()
            : playerProfile.GetCurrentLevelCollectorResult();
        LevelResult openLevelResult = new LevelResult();
        
        _starsCountText.text = playerProfile.GetCurrentStar().ToString();
        _coinsCountText.text = playerProfile.GetCurrentCoins().ToString();

        // With no saved results, only level 1 is opened and selected.
        if (levelResults == null)
        {
            openLevelResult.LevelNumber = 1;
            _levels[0].SetLevelInfo(openLevelResult);
            _currentLevel = _levels[0];
            return;
        }

        int i;

        for (i = 0; i < levelResults.Count; i++)
        {
            // Results beyond the number of map levels are skipped.
            if (i >= _levels.Count)
            {
                continue;
            }

            _levels[i].SetLevelInfo(levelResults[i]);
        }

        int lastLevel;
        int maxLevel;
        
        if (_isCollectorMap)
        {
            lastLevel = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetLastCollectorPlayedLevel();
            maxLevel = 20;
        }
        else
        {
            lastLevel = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetLastPlayedLevel();
            maxLevel = 50;
        }
        
        // Unless every level is done (50 main, 20 collector), the level after the last result is
        // opened; for example, 7 results open level 8 at index 7. After the loop, i equals
        // levelResults.Count, so the check below keeps that index in range.
        if (levelResults.Count != maxLevel)
        {
            openLevelResult.LevelNumber = levelResults.Count + 1;
            if (i < _levels.Count)
            {
                _levels[levelResults.Count].SetLevelInfo(openLevelResult);
            }
        }

        // Level numbers are 1-based. Example with 7 results: a last played level of 3 selects
        // _levels[2], while a last played level of 7 fails both tests and selects the newly opened
        // _levels[7].
        if (levelResults.Count > lastLevel || levelResults.Count == maxLevel)
        {
            _currentLevel = _levels[lastLevel - 1];
            return;
        }
        
        _currentLevel = _levels[levelResults.Count];
    }

    public void UpdateCoinsAndStar()
    {
        _starsCountText.text = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentStar().ToString();
        _coinsCountText.text = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentCoins().ToString();
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager eventManager = EventManager.Instance;
        
        if (eventManager == null)
        {
            return;
        }

        eventManager.RemoveEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
    }

    private void OnSceneSwitcherEvent(SceneSwitcherEvent sceneSwitcherEvent)
    {
        if (sceneSwitcherEvent.EventSubtype != SceneSwitcherEventType.SceneSwitchingComplete)
        {
            return;
        }

        float restrictionBarWidth = _contentScrollRect.GetComponent<RectTransform>().rect.width / 2;
        
        // The level's x plus half the view width, divided by the fixed 2816, becomes the
        // normalized scroll; for example, x 1000 with a width of 800 gives 1400/2816, about 0.497.
        _contentScrollRect.horizontalNormalizedPosition = (_currentLevel.gameObject.GetComponent<RectTransform>().anchoredPosition.x + restrictionBarWidth)/2816;
        _currentLevel.GetComponent<Animator>().Play("LevelOpenAnimation");
        
        UpdateHighlight();
    }

    public Sprite GetStarSprite(LevelResult levelResult)
    {
        // The star count is used as an index, so it must stay below the number of sprites.
        return _starSprites[levelResult.Star];
    }

    public void LoadLevel()
    {
        if (_currentLevel == null)
        {
            return;
        }
        
        // ComicsController picks its comics from StoryLineManager's CurrentScene in the next
        // scene.
        StoryLineManager.Instance.SetCurrentScene(_currentLevel.LevelInfo.Scene);

        SceneSwitcher.Instance.SwitchScene(_currentLevel.LevelInfo.Scene);

        SaveCurrentLevel();
    }

    public void SaveCurrentLevel()
    {
        // The number saved here is what Init reads back as lastLevel.
        if (_isCollectorMap)
        {
            ProfileManager.Instance.GetActiveProfile<PlayerProfile>()
                .SetLastCollectorPlayedLevel(_currentLevel.LevelResult.LevelNumber);    
        }
        else
        {
            ProfileManager.Instance.GetActiveProfile<PlayerProfile>()
                .SetLastPlayedLevel(_currentLevel.LevelResult.LevelNumber);
        }
    }
    
    public void UpdateHighlight()
    {
        foreach (GlobalMapLevel globalMapLevel in _levels)
        {
            globalMapLevel.UpdateSelectedLevel();
        }
    }

    public void SetCurrentLevel(GlobalMapLevel level)
    {
        _currentLevel = level;
    }
}
