/*
 * Fires the "Show" trigger on this GameObject's Animator for every LevelUIEvent, whatever its
 * subtype, and unregisters the listener when destroyed.
 */
using RescueTeam.UI;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

public class StartTutorialHighlight : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();

        SceneSingleton<EventManager>.Instance.AddEventListener<LevelUIEvent>(OnLevelUIEvent);
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelUIEvent>(OnLevelUIEvent);
    }

    private void OnLevelUIEvent(LevelUIEvent levelUIEvent)
    {
        _animator.SetTrigger("Show");
    }
}
