/*
 * Places a poacher icon from the prefab cache over level objects after their state changes. Each
 * StateChanged event starts a coroutine that runs at frame end. If the object already has an icon,
 * the coroutine frees it when the layout gives no position. It then places an icon when the
 * object's layout has a position for the poacher prefab. The dictionary of shown icons is the
 * state shared between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

public class PoacherIcon : MonoBehaviour
{
    [SerializeField] private GameObject _poacherIcon;
    /// <summary>
    /// Maps each level object to the cached icon instance shown over it.
    /// </summary>
    private Dictionary<LevelObject, GameObject> _objectsWithIcon;

    private void Awake()
    {
        EventManager.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon = new Dictionary<LevelObject, GameObject>();
    }

    private void OnDestroy()
    {
        EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        _objectsWithIcon.Clear();
    }

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        // Every state change starts a coroutine, whether or not the object has an icon.
        if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged)
        {
            return;
        }
        StartCoroutine(ShowIcon(levelObjectEvent.Target));
    }

    private IEnumerator ShowIcon(LevelObject levelObject)
    {
        // Waiting to frame end lets the object's layout reflect the new state before it is read.
        yield return new WaitForEndOfFrame();

        if (_objectsWithIcon.ContainsKey(levelObject))
        {
            CheckLevelObjectNewState(levelObject);
        }

        // Runs after the removal check, and returns early when the layout has no position for
        // _poacherIcon.
        SetPoacherIcon(levelObject);

    }

    private void CheckLevelObjectNewState(LevelObject levelObject)
    {
        // Asks the layout about the shown instance rather than the _poacherIcon prefab; a non-null
        // position keeps the icon.
        if (levelObject.GetComponent<UIElementsPositionsComponent>().GetUIElementPositionFor(_objectsWithIcon[levelObject]) != null)
        {
            return;
        }
        PrefabsCache.Instance?.FreeCachedInstance(_objectsWithIcon[levelObject].GetComponent<CachablePrefab>());

        _objectsWithIcon.Remove(levelObject);
    }

    private void SetPoacherIcon(LevelObject levelObject)
    {
        UIElementPosition uiElementsPosition = levelObject.GetComponent<UIElementsPositionsComponent>()?.GetUIElementPositionFor(_poacherIcon);

        if (uiElementsPosition == null)
        {
            return;
        }

        var elementInstance = PrefabsCache.Instance.GetCachedInstanceForPrefab(uiElementsPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
        // The offset is rotated by the object's rotation and added to its position.
        elementInstance.transform.position = levelObject.transform.rotation * uiElementsPosition.ElementPosition + levelObject.transform.position;
        elementInstance.transform.localScale = uiElementsPosition.ElementScale;
        _objectsWithIcon.Add(levelObject, elementInstance.gameObject);
    }
}
