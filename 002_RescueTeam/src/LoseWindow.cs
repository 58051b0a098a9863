/*
 * On LevelFailed, pauses the level and sets the lose text from the key matched to the level's lose
 * trigger. It then opens the lose window through AnimationWindow.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using RescueTeam;
using UnityEngine;
using UnityEngine.UI;

public class LoseWindow : MonoBehaviour
{
    [SerializeField] private GameObject _loseWindow;
    [SerializeField] private Text _loseText;
    [SerializeField] private List<LoseTriggerKeys> _loseTriggerKeys;

    private void Awake()
    {
        EventManager.Instance.AddEventListener<LevelEvent>(ShowLoseMenu);
    }

    private void OnDestroy()
    {
        EventManager.Instance?.RemoveEventListener<LevelEvent>(ShowLoseMenu);
    }

    private void ShowLoseMenu(LevelEvent levelEvent)
    {
        if (levelEvent.EventSubtype != LevelEventType.LevelFailed)
        {
            return;
        }

        // Pauses the level before the window opens.
        Level.Instance.Paused = true;

        var key = GetKey();
        _loseText.text = LocalizationManager.Instance.GetString(key);

        AnimationWindow.Instance.Open(_loseWindow);
    }

    /// <summary>
    /// Compares only the first lose condition of the level config with each configured trigger by
    /// reference. It expects at least one condition and returns null when no trigger matches.
    /// </summary>
    private string GetKey()
    {
        var conditionsLevel = Level.Instance.LevelConfig.LooseConditions.ToList();
        var levelCondition = conditionsLevel[0];

        foreach (var loseTrigger in _loseTriggerKeys)
        {
            if (loseTrigger.Trigger == levelCondition.Trigger)
            {
               return loseTrigger.Key;
            }
        }

        return null;
    }
}
