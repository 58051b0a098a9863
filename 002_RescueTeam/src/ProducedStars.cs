/*
 * Shows a star effect at a producer's exit point each time an ObjectProducerEvent reports that
 * something was produced. On the first Produced event from a producer, it checks that the producer
 * has a UI element position entry for the star prefab and a waypoint component. It then caches the
 * producer's first waypoint position in a dictionary, and later events reuse that position. Stars
 * come from the scene's PrefabsCache and go back to it through WorkStars.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Common.Waypoints;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer.Waypoint;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Звёзды для точки выхода юнитов.
/// </summary>
public class ProducedStars : MonoBehaviour
{
    [SerializeField]
    private GameObject _starPrefab;

    /// <summary>
    /// CachablePrefab component of _starPrefab, read in Awake; PrefabsCache uses it to hand out
    /// star instances.
    /// </summary>
    private CachablePrefab _cachableStar;

    /// <summary>
    /// Maps each producer to the world position of its first waypoint; filled once per producer and
    /// cleared on destroy.
    /// </summary>
    private Dictionary<ObjectProducerComponent, Vector3> _objectProducers;

    #region Unity methods

    private void Awake()
    {
        // объекты порождающие юнитов
        _objectProducers = new Dictionary<ObjectProducerComponent, Vector3>();

        SceneSingleton<EventManager>.Instance.AddEventListener<ObjectProducerEvent>(OnObjectProduce);

        _cachableStar = _starPrefab.GetComponent<CachablePrefab>();
    }

    private void OnDestroy()
    {
        var eventManager = SceneSingleton<EventManager>.Instance;
        if (eventManager != null)
            eventManager.RemoveEventListener<ObjectProducerEvent>(OnObjectProduce);
        _objectProducers.Clear();
    }

    #endregion Unity methods

    #region Cache Event Handlers

    private void OnObjectProduce(ObjectProducerEvent producerEvent)
    {
        if (producerEvent.EventSubtype != ObjectProducerEventType.Produced)
            return;

        var objectProducer = producerEvent.Target;
        // если объект произволит в первый раз, то сохраняем его, как объут-произодитель, и его точку выхода
        if (!_objectProducers.ContainsKey(objectProducer))
        {
            // проверяем наличие иконки
            // провереям наличие вейпоинта
            // добавляем объект произодитель в список
            var levelObjectUIElementsPositionsComponent = producerEvent.Target.GetComponent<UIElementsPositionsComponent>();
            // When any of these checks fails, nothing is cached, so the same checks run again on
            // the producer's next Produced event.
            if (levelObjectUIElementsPositionsComponent == null)
                return;

            // The star entry only decides whether this producer gets stars; the star is placed at
            // the waypoint, not at the entry's offset.
            var uiElementPosition = levelObjectUIElementsPositionsComponent.GetUIElementPositionFor(_starPrefab);
            if (uiElementPosition == null)
                return;

            var objectProducerWaypointComponent = objectProducer.GetComponent<ObjectProducerWaypointComponent>();
            if (objectProducerWaypointComponent == null)
                return;

            var waypointsEnumerator = objectProducerWaypointComponent.Waypoints.GetEnumerator();
            waypointsEnumerator.MoveNext();

            var waypointPosition = waypointsEnumerator.Current.Position;
            _objectProducers.Add(objectProducer, waypointPosition);
        }

        ShowStarsForObjectProducer(objectProducer);
    }

    private void ShowStarsForObjectProducer(ObjectProducerComponent objectProducer)
    {
        var effectObject = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_cachableStar);
        effectObject.GetComponent<WorkStars>().Show();
        // Show has already started the emission and release timers before the star is moved to the
        // cached waypoint position.
        effectObject.transform.position = _objectProducers[objectProducer];
    }

    #endregion Cache Event Handlers
}
