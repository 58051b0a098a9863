/*
 * Keeps a repair icon over level objects whose UI element positions list the icon prefab, driven
 * by two events. On a StateChanged event for an untracked object, it places an icon from
 * PrefabsCache and stores it. For a tracked object, it removes the icon once the object no longer
 * lists the prefab. In between, WorkWaypointComponentEvent updates set the icon animator's "Show"
 * flag by whether the object's work waypoint is blocked. Icon lookups go through the dictionary,
 * so an object must be stored before ShowIcon or HideIcon is called for it.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// На уровне - иконки обозначающие возможность починить руины
/// </summary>
public class SearchRuinsIcons : MonoBehaviour
{
    [SerializeField]
    private GameObject _searchRuinsIcon;

    /// <summary>
    /// Maps each level object to its icon instance. An entry exists from the StateChanged event
    /// that created the icon until the one that finds the prefab no longer listed.
    /// </summary>
    private Dictionary<LevelObject,GameObject> _objectsWithIcon;

    #region Unity methods

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnStateChanged);
        SceneSingleton<EventManager>.Instance.AddEventListener<WorkWaypointComponentEvent>(OnWaypointChanged);

        _objectsWithIcon= new Dictionary<LevelObject, GameObject>();
    }

    #endregion Unity methods

    #region Cache Event Handlers

    private void OnWaypointChanged(WorkWaypointComponentEvent workWaypointComponentEvent)
    {
        // Waypoint changes on objects without an icon are ignored, since ShowIcon and HideIcon
        // index the dictionary directly.
        if(_objectsWithIcon.ContainsKey(workWaypointComponentEvent.Target.LevelObject))
            CheckLevelObjectOnBlocked(workWaypointComponentEvent.Target.LevelObject);
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;
        if (eventManager != null)
            eventManager.RemoveEventListener<LevelObjectEvent>(OnStateChanged);

        var eventManager2 = SceneSingleton<EventManager>.Instance;
        if(eventManager2 != null)
            eventManager2.RemoveEventListener<WorkWaypointComponentEvent>(OnWaypointChanged);
        _objectsWithIcon.Clear();
    }

    private void OnStateChanged(LevelObjectEvent levelObjectEvent)
    {
        if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged)
            return;

        if (_objectsWithIcon.ContainsKey(levelObjectEvent.Target))
        {
            // A tracked object is only checked for removal here; its Show flag is left as it was.
            CheckLevelObjectCurrentState(levelObjectEvent.Target);
            return;
        }

        var levelObject = levelObjectEvent.Target;
        if (levelObject == null)
            return;
        var uiElementsPositionsComponent = levelObject.GetComponent<UIElementsPositionsComponent>();
        if (uiElementsPositionsComponent == null)
            return;
        var uiElementPosition = uiElementsPositionsComponent.GetUIElementPositionFor(_searchRuinsIcon);
        if (uiElementPosition == null)
            return;
        var iconInstance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(uiElementPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
        iconInstance.transform.position = levelObjectEvent.Target.transform.rotation * uiElementPosition.ElementPosition + levelObjectEvent.Target.transform.position;
        iconInstance.transform.localScale = uiElementPosition.ElementScale;

        // Stored before the blocked check because ShowIcon and HideIcon read the instance back
        // from the dictionary.
        _objectsWithIcon.Add(levelObjectEvent.Target, iconInstance.gameObject);
        CheckLevelObjectOnBlocked(levelObject);
    }

    private void CheckLevelObjectCurrentState(LevelObject levelObject)
    {
        if (_objectsWithIcon.ContainsKey(levelObject) && levelObject.GetComponent<UIElementsPositionsComponent>().GetUIElementPositionFor(_searchRuinsIcon)==null)
        {
            var prefabsCache = SceneSingleton<PrefabsCache>.Instance;
            if (prefabsCache != null)
                prefabsCache.FreeCachedInstance(_objectsWithIcon[levelObject].GetComponent<CachablePrefab>());
            HideIcon(levelObject);
            // HideIcon runs before Remove because it reads the icon from the dictionary.
            _objectsWithIcon.Remove(levelObject);
        }
    }

    private void CheckLevelObjectOnBlocked(LevelObject levelObject)
    {
        var workWayPoint = levelObject.GetComponent<WorkWaypointComponent>();
        // Without a WorkWaypointComponent the Show flag is never set, so the icon stays in its
        // animator's default state.
        if (workWayPoint == null)
            return;

        var blocked = workWayPoint.Blocked;

        if (!blocked)
        {
            ShowIcon(levelObject);
        }
        else
        {
            HideIcon(levelObject);
        }
    }

    private void ShowIcon(LevelObject levelObject)
    {
        var animator = _objectsWithIcon[levelObject].GetComponent<Animator>();
        animator.SetBool("Show", true);
    }

    private void HideIcon(LevelObject levelObject)
    {
        var animator = _objectsWithIcon[levelObject].GetComponent<Animator>();
        animator.SetBool("Show", false);
    }

    #endregion Cache Event Handlers
}
