/*
 * Plays a short firework burst over an object when a queued task completes. The handler filters
 * for TaskComplete and finds the firework's position on the task target through its
 * UIElementsPositionsComponent. It then hands that position to a coroutine that spawns six cached
 * firework instances, half a second apart, under this object.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ConstructionCompleteDrawer : MonoBehaviour
{
    #region UnityEvents
    
    [SerializeField] private GameObject _fireworkPrefab;
    
    #endregion

    #region UnityMethods

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskInQueueEvent);
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;

        if (eventManager == null)
            return;

        eventManager.RemoveEventListener<TaskInQueueEvent>(OnTaskInQueueEvent);
    }

    #endregion

    #region EventHandlers

    private void OnTaskInQueueEvent(TaskInQueueEvent taskInQueueEvent)
    {
        if (taskInQueueEvent.EventSubtype != TaskManagerEventType.TaskComplete)
            return;

        // The object is reached through Target.Target; a target without a positions component, or
        // without an entry for the firework prefab, gets no firework.
        UIElementsPositionsComponent uiElementsPositionsComponent = taskInQueueEvent.Target.Target.GetComponent<UIElementsPositionsComponent>();
        
        if (uiElementsPositionsComponent == null)
            return;

        UIElementPosition elementPosition = uiElementsPositionsComponent.GetUIElementPositionFor(_fireworkPrefab);
        
        if (elementPosition == null)
            return;
        
        StartCoroutine(Cr_ShowFirework(taskInQueueEvent,elementPosition));
    }

    private IEnumerator Cr_ShowFirework(TaskInQueueEvent taskInQueueEvent, UIElementPosition elementPosition)
    {
        // Six spawns with a 0.5 second wait after each keep the coroutine running about three
        // seconds.
        for (int i = 0; i < 6; i++)
        {
            CachablePrefab fireworkInstance = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(elementPosition.ElementPrefab.GetComponent<CachablePrefab>()).GetComponent<CachablePrefab>();
            fireworkInstance.transform.SetParent(transform);
            // Each spawn is jittered around the rotated offset by up to 0.3 sideways and 0.1 to
            // 0.5 upward, so the bursts don't land on the same spot.
            fireworkInstance.transform.position = taskInQueueEvent.Target.Target.transform.rotation * elementPosition.ElementPosition + taskInQueueEvent.Target.Target.transform.position + new Vector3(Random.Range(-0.3f,0.3f), Random.Range(0.1f,0.5f),0);
            // The stored scale is divided by 100, so an entry scale of (100, 100, 100) gives the
            // instance a local scale of (1, 1, 1).
            fireworkInstance.transform.localScale = elementPosition.ElementScale/100;
            fireworkInstance.GetComponent<WinFirework>().Spawn();
            
            yield return new WaitForSeconds(0.5f);
        }
    }

    #endregion
}
