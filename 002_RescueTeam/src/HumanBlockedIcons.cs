/*
 * Shows a "human blocked" icon from the prefab cache over level objects whose layout component has
 * a position for that icon, and gives the icon back when the position goes away. An Enabled event
 * places a new icon, replacing any icon the object already holds. A StateChanged event for an
 * object that has an icon starts a coroutine. At frame end the coroutine frees the icon if the
 * object's new state no longer has a position for it. The dictionary is the only shared state, and
 * both the event handler and the coroutine read it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

public class HumanBlockedIcons : MonoBehaviour
{
    [SerializeField] private GameObject _humanBlockedIcon;
    /// <summary>
    /// Maps each level object to the cached icon instance shown over it, with at most one entry per
    /// object.
    /// </summary>
    private Dictionary<LevelObject, GameObject> _objectsWithIcon;

    private void Awake()
    {
        EventManager.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon = new Dictionary<LevelObject, GameObject>();
    }

    private void OnDestroy()
    {
        // The ?. skips removal when the EventManager instance is already null.
        EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon.Clear();
    }

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        switch (levelObjectEvent.EventSubtype)
        {
            case LevelObjectEventType.Enabled:
                GetHumanBlockedObjects(levelObjectEvent.Target);
                break;

            case LevelObjectEventType.StateChanged:
                // State changes of objects without an icon are ignored, so icons are only ever
                // added on Enabled.
                if (!_objectsWithIcon.Keys.Contains(levelObjectEvent.Target))
                {
                    return;
                }
                StartCoroutine(CheckLevelObjectNewStateAtFrameEnd(levelObjectEvent.Target));
                break;
        }
    }

    /// <summary>
    /// Waits to frame end so the object's layout component has taken the new state before it is
    /// read; it may hear the change after this drawer does.
    /// </summary>
    private IEnumerator CheckLevelObjectNewStateAtFrameEnd(LevelObject levelObject)
    {
        yield return new WaitForEndOfFrame();

        // Checks again because the entry may have been removed between the event and the end of
        // the frame.
        if (_objectsWithIcon.ContainsKey(levelObject))
        {
            CheckLevelObjectNewState(levelObject);
        }
    }

    private void GetHumanBlockedObjects(LevelObject levelObject)
    {
        // An object enabled again while it still holds an icon gives that icon back first.
        if (_objectsWithIcon.ContainsKey(levelObject))
        {
            PrefabsCache.Instance?.FreeCachedInstance(_objectsWithIcon[levelObject].GetComponent<CachablePrefab>());
            _objectsWithIcon.Remove(levelObject);
        }

        // Null when the object has no UIElementsPositionsComponent or its current layout has no
        // slot for this icon prefab.
        UIElementPosition uiElementsPosition = levelObject.GetComponent<UIElementsPositionsComponent>()?.GetUIElementPositionFor(_humanBlockedIcon);
        if (uiElementsPosition == null)
        {
            return;
        }
        
        var elementInstance = PrefabsCache.Instance.GetCachedInstanceForPrefab(uiElementsPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
        // The offset is rotated by the object's rotation and then added to its position. For
        // example, offset (0,2,0) on an unrotated object at (5,0,3) puts the icon at (5,2,3).
        elementInstance.transform.position = levelObject.transform.rotation * uiElementsPosition.ElementPosition + levelObject.transform.position;
        elementInstance.transform.localScale = uiElementsPosition.ElementScale;
        var elementAnimator = elementInstance.gameObject.GetComponent<Animator>();
        if (elementInstance == null)
        {
            return;
        }
        
        _objectsWithIcon.Add(levelObject, elementInstance.gameObject);
        
        // Speed is the inverse of the icon count after adding, so the first icon plays at 1 and
        // the third at 1/3. Only the newest icon's animator is changed.
        elementAnimator.SetFloat("Speed", 1f / _objectsWithIcon.Count);
    }

    private void CheckLevelObjectNewState(LevelObject levelObject)
    {
        // The layout still has a slot for the icon, so it stays.
        if (levelObject.GetComponent<UIElementsPositionsComponent>().GetUIElementPositionFor(_humanBlockedIcon) != null)
        {
            return;
        }
        PrefabsCache.Instance?.FreeCachedInstance(_objectsWithIcon[levelObject].GetComponent<CachablePrefab>());
        _objectsWithIcon.Remove(levelObject);
    }
}
