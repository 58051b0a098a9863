/*
 * Places a star icon on each enabled level object that has a UI element position entry for the
 * star prefab, and frees the icon when that object is disabled. Icons come from PrefabsCache and
 * are tracked per object in a dictionary, which is how a Disabled event finds the icon to return.
 * Each new icon's animation speed drops as more icons are tracked.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// На уровне - звездочки для объектов-ресурсов, которые можно достать
/// </summary>
public class ResourceStars : MonoBehaviour
{
    [SerializeField]
    private GameObject _starPrefab;

    /// <summary>
    /// Maps each level object to the icon instance placed on it; only objects with a star entry
    /// appear here.
    /// </summary>
    private Dictionary<LevelObject, GameObject> _objectsWithIcon;

    private bool stopPlay;

    #region Unity methods

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon = new Dictionary<LevelObject, GameObject>();
        stopPlay = false;
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;
        if (eventManager != null)
            eventManager.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        stopPlay = true;
    }

    #endregion Unity methods

    #region Cache Event Handlers

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        switch (levelObjectEvent.EventSubtype)
        {
            case LevelObjectEventType.Enabled:
                {
                    GetResourceObjects(levelObjectEvent.Target);
                }
                break;

            case LevelObjectEventType.Disabled:
                {
                    if (!_objectsWithIcon.Keys.Contains(levelObjectEvent.Target))
                        return;
                    DisableStar(levelObjectEvent.Target);
                }
                break;
        }
    }

    private void GetResourceObjects(LevelObject levelObject)
    {
        var uiElementsPositionsComponent = levelObject.GetComponent<UIElementsPositionsComponent>();

        var uiElementPosition = uiElementsPositionsComponent?.GetUIElementPositionFor(_starPrefab);
        if (uiElementPosition == null)
            return;
        var iconInstance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(uiElementPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
        // The offset is in the object's local axes: it is rotated by the object's rotation, not
        // scaled, then added to its position. For example, a 90° turn about Y maps offset (1,0,0)
        // to (0,0,-1).
        iconInstance.transform.position = levelObject.transform.rotation * uiElementPosition.ElementPosition + levelObject.transform.position;
        iconInstance.transform.localScale = uiElementPosition.ElementScale;

        var animator = iconInstance.gameObject.GetComponent<Animator>();
        // Dictionary.Add throws if this object already has an icon, so a second Enabled event
        // without a Disabled in between fails here.
        _objectsWithIcon.Add(levelObject, iconInstance.gameObject);
        // Speed is 1 divided by the number of tracked icons after this add: the first icon plays
        // at 1, the third at about 0.33. Icons placed earlier keep the speed they were given.
        animator.SetFloat("Speed", 1.0f / (float)_objectsWithIcon.Count);
    }

    private void DisableStar(LevelObject levelObject)
    {
        if (_objectsWithIcon[levelObject] == null)
            return;
        var prefabsCache = SceneSingleton<PrefabsCache>.Instance;
        prefabsCache?.FreeCachedInstance(_objectsWithIcon[levelObject].GetComponent<CachablePrefab>());
        _objectsWithIcon.Remove(levelObject);
    }

    #endregion Cache Event Handlers
}
