/*
 * Shows upgrade-level star markers over level objects and rebuilds them whenever an object reports
 * a state change. The event handler only starts a coroutine. After the frame ends, that coroutine
 * returns any stars already recorded for the object to the shared prefab cache, drops the object's
 * entry, then places fresh stars from the object's UI element positions. The dictionary is the
 * only record of which cached instances belong to which object, so freeing and re-placing both
 * have to go through it.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

public class BuildingsUpgradeLevel : MonoBehaviour
{
    [SerializeField] private List<GameObject> _upgradeStarPrefab;
    /// <summary>
    /// Holds, per level object, the star instances taken from the cache; an object has an entry
    /// only while at least one star is placed on it.
    /// </summary>
    private Dictionary<LevelObject, List<GameObject>> _isnstantiatedStars;
    
    #region UnityMethods

    private void Awake()
    {
        _isnstantiatedStars = new Dictionary<LevelObject, List<GameObject>>();
        
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnStateChanged);
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;

        if (eventManager != null)
            eventManager.RemoveEventListener<LevelObjectEvent>(OnStateChanged);
        
        _isnstantiatedStars.Clear();
    }

    #endregion

    private void OnStateChanged(LevelObjectEvent levelObjectEvent)
    {
        if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged)
            return;
        
        StartCoroutine(Cr_Delay(levelObjectEvent.Target));
    }

    private IEnumerator Cr_Delay(LevelObject levelObject)
    {
        // Waiting to frame end lets other listeners of the same StateChanged event act first, so
        // the position lookup below sees the object after the change.
        yield return new WaitForEndOfFrame();
        
        if (_isnstantiatedStars.ContainsKey(levelObject))
        {
            ClearShowedLevelObjectStars(levelObject);
        }
        
        SetStarIcon(levelObject);
    }

    private void SetStarIcon(LevelObject levelObject)
    {
        UIElementsPositionsComponent uiElementsPositionsComponent = levelObject.GetComponent<UIElementsPositionsComponent>();
        
        if (uiElementsPositionsComponent == null)
            return;
        
        foreach (GameObject starPrefab in _upgradeStarPrefab)
        {
            // The lookup key is the list prefab, but what gets instanced from the cache is the
            // entry's ElementPrefab.
            UIElementPosition uiElementPosition = uiElementsPositionsComponent.GetUIElementPositionFor(starPrefab);
            
            if (uiElementPosition == null)
                continue;
            
            CachablePrefab star = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(uiElementPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
            // The offset is rotated into the object's frame and added to its position: an
            // unrotated object at (2, 0, 0) with offset (0, 1, 0) puts the star at (2, 1, 0).
            star.transform.position = levelObject.transform.rotation * uiElementPosition.ElementPosition + levelObject.transform.position;
            star.transform.localScale = uiElementPosition.ElementScale;
            
            if (_isnstantiatedStars.ContainsKey(levelObject))
            {
                _isnstantiatedStars[levelObject].Add(star.gameObject);
            }
            else
            {
                List<GameObject> starList = new List<GameObject>() {star.gameObject};
                _isnstantiatedStars.Add(levelObject, starList);
            }
        }
    }

    private void ClearShowedLevelObjectStars(LevelObject levelObject)
    {
        foreach (GameObject starInstantiate in _isnstantiatedStars[levelObject])
        {
            SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(starInstantiate.GetComponent<CachablePrefab>());
        }
        
        // Removing the entry, rather than emptying its list, lets the next SetStarIcon start a new
        // list and leaves no entry for objects that end up with no stars.
        _isnstantiatedStars.Remove(levelObject);
    }
}
