/*
 * Shows a repair icon over a level object when a state change gives it a layout position for one
 * of the listed UI prefabs. Resource and work waypoint events refresh every shown icon with the
 * current task availability and waypoint Blocked flag. A later state change frees the icon once
 * the layout no longer has a position for the shown prefab. The dictionary of shown icons ties
 * these handlers together.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

public class LevelObjectUiElements : MonoBehaviour
{
    /// <summary>
    /// Candidate icon prefabs, searched in list order, so an earlier entry wins when a layout has
    /// positions for several.
    /// </summary>
    [SerializeField] private List<GameObject> _UIElements;

    /// <summary>
    /// Maps each level object to the RepairIconUI on its shown cached instance.
    /// </summary>
    private Dictionary<LevelObject, RepairIconUI> _levelObjectsWithShowedElements;

    private void Awake()
    {
        _levelObjectsWithShowedElements = new Dictionary<LevelObject, RepairIconUI>();

        EventManager.Instance.AddEventListener<LevelObjectEvent>(OnStateChanged);
        EventManager.Instance.AddEventListener<ResourceValueEvent>(OnResourceChange);
        EventManager.Instance.AddEventListener<WorkWaypointComponentEvent>(OnWorkWaypointComponentEvent);
    }

    private void OnDestroy()
    {
        _levelObjectsWithShowedElements.Clear();
        _UIElements.Clear();

        EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnStateChanged);
        EventManager.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceChange);
        EventManager.Instance?.RemoveEventListener<WorkWaypointComponentEvent>(OnWorkWaypointComponentEvent);
    }

    private void OnWorkWaypointComponentEvent(WorkWaypointComponentEvent workWaypointComponentEvent)
    {
        CheckLevelObjects();
    }

    private void OnResourceChange(ResourceValueEvent resourceValueEvent)
    {
        CheckLevelObjects();
    }

    /// <summary>
    /// Any resource or work waypoint event refreshes all shown icons, whatever the event's content.
    /// </summary>
    private void CheckLevelObjects()
    {
        if (_levelObjectsWithShowedElements.Count == 0)
        {
            return;
        }
        var levelObjectsWithShowedElementsList = _levelObjectsWithShowedElements.Keys.ToList();

        foreach (var levelObject in levelObjectsWithShowedElementsList)
        {
            // Destroyed Unity objects compare equal to null and are skipped, and their entries
            // stay in the dictionary.
            if (levelObject == null)
            {
                continue;
            }
            _levelObjectsWithShowedElements[levelObject].UpdateIcon(CheckTaskAvailable(levelObject), CheckRoadAvailable(levelObject));

        }
    }

    private void OnStateChanged(LevelObjectEvent levelObjectEvent)
    {
        if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged)
        {
            return;
        }

        // An object that already shows an icon is only checked for removal, so this path never
        // swaps one icon for another.
        if (_levelObjectsWithShowedElements.ContainsKey(levelObjectEvent.Target))
        {
            CheckShowedElementsStateChanged(levelObjectEvent.Target);
            return;
        }

        var levelObjectUiElementsPosition = levelObjectEvent.Target.GetComponent<UIElementsPositionsComponent>();
        if (levelObjectUiElementsPosition == null)
        {
            return;
        }
        
        UIElementPosition uiElementPosition = null;
        // Keeps the first non-null position, following the order of _UIElements.
        foreach (var uiElement in _UIElements)
        {
            uiElementPosition = levelObjectUiElementsPosition.GetUIElementPositionFor(uiElement);
            if (uiElementPosition != null)
            {
                break;
            }
        }

        if (uiElementPosition == null)
        {
            return;
        }
        
        var elementInstance = PrefabsCache.Instance.GetCachedInstanceForPrefab(uiElementPosition.ElementPrefab.GetComponent<CachablePrefab>())
            .GetComponent<CachablePrefab>();
        // The offset is rotated by the target's rotation before being added to its position, so
        // the icon follows the object's facing.
        elementInstance.transform.position = levelObjectEvent.Target.transform.rotation * uiElementPosition.ElementPosition + levelObjectEvent.Target.transform.position;
        elementInstance.transform.localScale = uiElementPosition.ElementScale;
        // Init runs before the first UpdateIcon call on the reused cached instance.
        elementInstance.GetComponent<RepairIconUI>().Init();
        elementInstance.GetComponent<RepairIconUI>().UpdateIcon(CheckTaskAvailable(levelObjectEvent.Target), CheckRoadAvailable(levelObjectEvent.Target));
        _levelObjectsWithShowedElements.Add(levelObjectEvent.Target, elementInstance.GetComponent<RepairIconUI>());
    }

    private void CheckShowedElementsStateChanged(LevelObject levelObject)
    {
        // Finds the listed prefab whose PrefabId matches the shown instance's, so the layout is
        // asked about that same prefab.
        var iconPrefab = _UIElements.Find(ui => ui.GetComponent<CachablePrefab>().PrefabId == _levelObjectsWithShowedElements[levelObject].CachablePrefab.PrefabId);
        if (levelObject.GetComponent<UIElementsPositionsComponent>().GetUIElementPositionFor(iconPrefab) == null)
        {
            PrefabsCache.Instance?.FreeCachedInstance(_levelObjectsWithShowedElements[levelObject].CachablePrefab);
            _levelObjectsWithShowedElements.Remove(levelObject);
        }
    }
    
    private bool CheckRoadAvailable(LevelObject levelObject)
    {
        var waypointComonent = levelObject.GetComponent<WorkWaypointComponent>();
        // Returns the waypoint component's Blocked flag as it is.
        return waypointComonent.Blocked;
    }

    private bool CheckTaskAvailable(LevelObject levelObject)
    {
        var tasks = levelObject.CurrentState.Tasks;

        if (Level.Instance == null)
        {
            return false;
        }

        // Returns true only when every task is available, so an empty task list gives true.
        foreach (var task in tasks)
        {
            if (!task.IsTaskAvailable())
            {
                return false;
            }
        }
        return true;
    }
}
