using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

/// <summary>
/// Places animal markers over level objects from their layout component and keeps them in step with
/// object changes.
/// </summary>
public class AnimalsIcons : MonoBehaviour
{
    [SerializeField] private List<GameObject> _animalsIcons;

    private Dictionary<LevelObject, List<GameObject>> _objectsWithIcon;

    #region Unity events

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon = new Dictionary<LevelObject, List<GameObject>>();
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;
        if (eventManager != null)
            eventManager.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        
        if (_objectsWithIcon == null)
            return;
        
        _objectsWithIcon.Clear();
    }

    #endregion

    #region Events handlers

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        switch (levelObjectEvent.EventSubtype)
        {
            case LevelObjectEventType.Enabled:
                GetAnimalsIcon(levelObjectEvent.Target);
                break;
            
            case LevelObjectEventType.StateChanged:
                // Only objects that already carry an icon are rechecked; objects that gain a
                // matching layout later through a change event get no icon here.
                if (!_objectsWithIcon.Keys.Contains(levelObjectEvent.Target))
                    return;
                
                StartCoroutine(CheckLevelObjectNewStateAtFrameEnd(levelObjectEvent.Target));
                break;
        }
    }

    #endregion

    /// <summary>
    /// Waits to frame end so the object's layout component has taken the new state before it is
    /// read; it may hear the change after this drawer does.
    /// </summary>
    private IEnumerator CheckLevelObjectNewStateAtFrameEnd(LevelObject levelObject)
    {
        yield return new WaitForEndOfFrame();
        CheckLevelObjectNewState(levelObject);
    }

    private void GetAnimalsIcon(LevelObject levelObject)
    {
        foreach (GameObject animalIcon in _animalsIcons)
        {
            UIElementPosition uiElementPosition = levelObject.GetComponent<UIElementsPositionsComponent>()?.GetUIElementPositionFor(animalIcon);

            if (uiElementPosition == null)
                continue;
            
            CachablePrefab icon = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(uiElementPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
            // Marker offsets are stored in object space, so they are rotated by the object's
            // rotation before being added to its world position; turning a building moves its
            // markers with it.
            icon.transform.position = levelObject.transform.rotation * uiElementPosition.ElementPosition + levelObject.transform.position;
            icon.transform.localScale = uiElementPosition.ElementScale;
            
            // The map keeps every icon placed on the object, so when several icon prefabs match
            // the same object all of them are later freed.
            if (!_objectsWithIcon.Keys.Contains(levelObject))
                _objectsWithIcon.Add(levelObject, new List<GameObject> { icon.gameObject });
            else
                _objectsWithIcon[levelObject].Add(icon.gameObject);
        }
    }

    private void CheckLevelObjectNewState(LevelObject levelObject)
    {
        // The lookup uses the placed icon instances rather than their prefabs, and when one still
        // resolves to a position the icons are left in place.
        if (_objectsWithIcon[levelObject].Any(icon => levelObject.GetComponent<UIElementsPositionsComponent>().GetUIElementPositionFor(icon) != null)) 
            return;

        // The old icons go back to the cache and leave the object's list before the markers are
        // rebuilt, so a repeated change cannot leave two icons on one object nor free an icon now
        // used elsewhere.
        foreach (GameObject icon in _objectsWithIcon[levelObject])
            SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(icon.GetComponent<CachablePrefab>());
        _objectsWithIcon[levelObject].Clear();
        GetAnimalsIcon(levelObject);
    }
}
