/*
 * Keeps the renderers under this object drawn in screen-height order, so that objects lower on
 * screen draw over higher ones. Awake collects every child renderer, including inactive ones, and
 * applies the configured sorting layer. It then subscribes to runner, passenger and tween events
 * from the scene event manager and sorts once. After that, the order is recomputed only when one
 * of those events targets this same game object. OnDestroy removes the three handlers.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Passenger;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Tween;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Belmera.Game.Sorting
{
    public class SimpleYSorter : MonoBehaviour
    {
        [SerializeField]
        [SortingLayerSelection]
        // ReSharper disable once InconsistentNaming
        private string _sortingLayer;

        /// <summary>
        /// Local offset that is rotated by the object's rotation and added to its position; the
        /// height of the resulting point decides the sorting order.
        /// </summary>
        [SerializeField]
        [DraggablePoint(true, 0.1f)]
        private Vector3 _sortingPoint;

        private List<Renderer> _renderers;

        private void Awake()
        {
            // Filled only here, so renderers added under this object later are neither layered nor
            // sorted.
            _renderers = GetComponentsInChildren<Renderer>(true).ToList();
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<PassengerComponentEvent>(OnPassengerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<TweenComponentEvent>(OnTweenEvent);
            SetSortingLayer();
            UpdateSorting();
        }

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TweenComponentEvent>(OnTweenEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<PassengerComponentEvent>(OnPassengerEvent);
        }

        private void OnPassengerEvent(PassengerComponentEvent passengerComponentEvent)
        {
            // Events for other objects are ignored, and so are passenger events other than a move.
            if ((passengerComponentEvent.Target.gameObject != gameObject) ||
                (passengerComponentEvent.EventSubtype != PassengerComponentEventType.PassengerMoved))
            {
                return;
            }
            UpdateSorting();
        }

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            if ((runnerComponentEvent.Target.gameObject != gameObject) ||
                (runnerComponentEvent.EventSubtype != RunnerComponentEventType.Moved))
            {
                return;
            }
            UpdateSorting();
        }

        private void OnTweenEvent(TweenComponentEvent tweenComponentEvent)
        {
            if ((tweenComponentEvent.Target.gameObject != gameObject) ||
                (tweenComponentEvent.EventSubtype != TweenComponentEventType.TweenComplete))
            {
                return;
            }
            UpdateSorting();
        }

        private void SetSortingLayer()
        {
            foreach (var renderer in _renderers)
            {
                renderer.sortingLayerName = _sortingLayer;
            }
        }

        private void UpdateSorting()
        {
            for (var i = 0; i < _renderers.Count; i++)
            {
                // Worked example: a sorting point at world y = 1.234 gives round(-123.4) = -123,
                // so the first renderer gets -123 and the second -122. A lower y yields a higher
                // order, which is drawn on top. Adding the index keeps sibling renderers in a
                // fixed order among themselves.
                _renderers[i].sortingOrder = Mathf.RoundToInt((transform.rotation * _sortingPoint + transform.position).y * -100) + i;
            }
        }
    }
}
