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

    private Dictionary<LevelObject, GameObject> _objectsWithIcon;

    #region Unity events

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon = new Dictionary<LevelObject, GameObject>();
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
                
                CheckLevelObjectNewState(levelObjectEvent.Target);
                break;
        }
    }

    #endregion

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
            
            // The map keeps one icon per object, so when several icon prefabs match the same
            // object only the last one found is tracked and later freed.
            if (!_objectsWithIcon.Keys.Contains(levelObject))
                _objectsWithIcon.Add(levelObject, icon.gameObject);
            else
                _objectsWithIcon[levelObject] = icon.gameObject;
        }
    }

    private void CheckLevelObjectNewState(LevelObject levelObject)
    {
        // The lookup uses the placed icon instance rather than its prefab, and when it still
        // resolves to a position the icon is left in place.
        if (levelObject.GetComponent<UIElementsPositionsComponent>().GetUIElementPositionFor(_objectsWithIcon[levelObject]) != null) 
            return;

        // The old icon goes back to the cache before the markers are rebuilt, so a repeated change
        // cannot leave two icons on one object.
        SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(_objectsWithIcon[levelObject].GetComponent<CachablePrefab>());
        GetAnimalsIcon(levelObject);
    }
}
