/*
 * Plays a star effect on level objects that become enabled after the level has started and have a
 * UI element position entry for the star prefab. A LevelEvent with subtype LevelStarted sets a
 * flag; until then Enabled events are ignored, so objects enabled before the start get no star
 * here. Stars are not tracked: each one comes from PrefabsCache and returns to it through
 * WorkStars.
 */
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

/// <summary>
/// Звёзды для объектов-ресурсов спавнящихся на уровне позже.
/// </summary>
public class StarForSpawnedResources : MonoBehaviour
{
    [SerializeField]
    private GameObject _starPrefab;

    private CachablePrefab _cachableStar;

    /// <summary>
    /// False from Awake until the LevelStarted event, and never reset afterwards.
    /// </summary>
    private bool _levelStarted;

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);

        _cachableStar = _starPrefab.GetComponent<CachablePrefab>();

        _levelStarted = false;
    }

    private void OnLevelEvent(LevelEvent levelEvent)
    {
        if (levelEvent.EventSubtype != LevelEventType.LevelStarted)
            return;

        _levelStarted = true;
    }

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        if (!_levelStarted)
            return;

        if (levelObjectEvent.EventSubtype != LevelObjectEventType.Enabled)
            return;

        var levelObject = levelObjectEvent.Target;

        var levelObjectUIElementsPositionsComponent = levelObjectEvent.Target.GetComponent<UIElementsPositionsComponent>();
        if (levelObjectUIElementsPositionsComponent == null)
            return;

        // The entry only gates the star: its offset and scale are not applied, and the star sits
        // at the object's position.
        var uiElementPosition = levelObjectUIElementsPositionsComponent.GetUIElementPositionFor(_starPrefab);
        if (uiElementPosition == null)
            return;

        // Every qualifying Enabled event spawns a new star, so an object enabled again gets
        // another one.
        ShowStarsForLevelObject(levelObject);
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;
        if (eventManager != null)
            eventManager.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);

        var eventManager2 = SceneSingleton<EventManager>.Instance;
        if (eventManager2 != null)
            eventManager2.RemoveEventListener<LevelEvent>(OnLevelEvent);
    }

    private void ShowStarsForLevelObject(LevelObject levelObject)
    {
        var effectObject = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_cachableStar);
        effectObject.GetComponent<WorkStars>().Show();
        effectObject.transform.position = levelObject.transform.position;
    }
}
