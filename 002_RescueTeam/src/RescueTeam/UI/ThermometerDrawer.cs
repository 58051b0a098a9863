/*
 * Follows one tagged level object with an on-screen gauge. When such an object is enabled, a fresh
 * icon is spawned at its position and a producer-event listener is attached. When that same object
 * is disabled, the icon is hidden and the listener is removed. Each Produced event from a
 * tag-sharing producer becomes a fill step through the subclass's SetTemperature. The subclass's
 * CheckWarningValue then decides whether the warning line was crossed, and crossing it plays a
 * sound and flies the icon to a warning point and back.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RescueTeam.Common;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

#endregion

namespace RescueTeam.UI
{
    public abstract class ThermometerDrawer : MonoBehaviour
    {
        [SerializeField]
        protected Resource _resource;
        [SerializeField]
        private Transform _warningPoint;
        [SerializeField]
        private TagCollection _tags;
        [SerializeField]
        protected Thermometer _thermometer;
        
        [SerializeField]
        private AudioData _fly;
        
        [SerializeField]
        protected AudioData _stopSound;
        
        [SerializeField]
        protected AudioData _startSound;
        
        /// <summary>
        /// The spawned gauge instance stays null until the first tagged object is enabled, which
        /// the producer handler checks before doing anything.
        /// </summary>
        protected GameObject _thermometerIcon;

        /// <summary>
        /// Fill accumulated since the gauge was spawned, in bar units: each event adds count /
        /// WorkTime.
        /// </summary>
        protected float _progress;
        
        /// <summary>
        /// Warning state after the previous event, so the fly-out fires only on the step that first
        /// crosses the line.
        /// </summary>
        protected bool _reachedWarningValue;

        protected LevelObject _levelObject;

        /// <summary>
        /// Sound latches: each cue plays once and is re-armed when the opposite cue plays or a
        /// subclass clears it.
        /// </summary>
        protected bool isPlayedStopSound = false;
        protected bool isPlayedStartSound = false;

        private void Awake()
        {
            // This listener lives as long as the drawer does; producer events are subscribed only
            // while a gauge is shown.
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            _reachedWarningValue = false;
        }
        
        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            Destroy(_thermometerIcon);
        }
        
        private void OnLevelObjectEvent(LevelObjectEvent baseEvent)
        {
            // Only enable and disable events of objects whose tags the thermometer's tags contain
            // matter here, so the switch's default branch is never reached.
            if ((baseEvent.EventSubtype != LevelObjectEventType.Enabled &&
                 baseEvent.EventSubtype != LevelObjectEventType.Disabled) ||
                !_thermometer.Tags.Contains(baseEvent.Target.TagCollection))
            {
                return;
            }

            switch (baseEvent.EventSubtype)
            {
                case LevelObjectEventType.Enabled:
                    // Each enable replaces the icon with a new one and subscribes the producer
                    // listener once.
                    InstantiateThermometer(_thermometer.ThermometerPrefab, baseEvent.Target);
                    _levelObject = baseEvent.Target;
                    break;
                case LevelObjectEventType.Disabled:
                    // Only the followed object's disable hides the gauge; another tagged object,
                    // such as a pooled spare never enabled, has no icon here.
                    if (baseEvent.Target == _levelObject)
                    {
                        DisableThermometer();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DisableThermometer()
        {
            _thermometerIcon.SetActive(false);
            // The icon is hidden rather than destroyed, and a later enable destroys it before
            // spawning another.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueProducerComponentEvent>(OnResourceValueProducerEvent);
        }

        private void InstantiateThermometer(GameObject thermometerPrefab, LevelObject levelObject)
        {
            // Drops the previous icon, if any, so at most one gauge exists.
            Destroy(_thermometerIcon);
            _thermometerIcon = Instantiate(thermometerPrefab);
            // Passing false for worldPositionStays keeps the prefab's local layout under this
            // drawer; the next line then places the icon over the followed object in world space.
            _thermometerIcon.transform.SetParent(transform, false);
            _thermometerIcon.transform.position = levelObject.transform.position;
            // The start fill is whatever the prefab's bar shows on spawn, and subclasses measure
            // all later fills from it.
            _thermometer.StartTemperature = _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress;

            // Removing first keeps a single subscription even when several enables arrive without
            // a disable in between.
            SceneSingleton<EventManager>.Instance.RemoveEventListener<ResourceValueProducerComponentEvent>(OnResourceValueProducerEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueProducerComponentEvent>(OnResourceValueProducerEvent);
        }
        
        private void OnResourceValueProducerEvent(ResourceValueProducerComponentEvent baseEvent)
        {
            if (_thermometerIcon == null)
            {
                return;
            }

            // HasIntersection is looser than the Contains test used for enable events, so a
            // producer sharing any one tag drives the gauge.
            if (baseEvent.EventSubtype != ResourceValueProducerComponentEventType.Produced ||
                !_thermometer.Tags.HasIntersection(baseEvent.Target.LevelObject.TagCollection))
            {
                return;
            }

            // Before the level starts, production is not shown; instead the level's count of the
            // tracked resource is lowered by int.MaxValue.
            if (!SceneSingleton<Belmera.Game.Level.Level>.Instance.Started)
            {
                SceneSingleton<Belmera.Game.Level.Level>.Instance.ModifyResourceCount(_resource, -int.MaxValue);
                return;
            }
            
            SetTemperature(baseEvent.Target);
            
            // Rising edge only: false on the last event and true now plays the fly sound and
            // starts the animation. Staying true does nothing until the value drops back and
            // crosses again.
            if ((CheckWarningValue() && !_reachedWarningValue))
            {
                SceneSingleton<AudioManager>.Instance?.PlaySound(_fly);
                StartCoroutine(MoveThermometer());
            }

            _reachedWarningValue = CheckWarningValue();
        }

        /// <summary>
        /// Returns the Count of the first entry for the tracked resource, or 0 when the list has
        /// none, so unrelated producers add nothing.
        /// </summary>
        protected float GetResourceTemperature(List<ResourceValue> targetResourceValues)
        {
            foreach (var resourceValue in targetResourceValues)
            {
                if (_resource != resourceValue.Resource)
                {
                    continue;
                }

                return resourceValue.Count;
            }

            return 0f;
        }

        /// <summary>
        /// Flies the icon to the warning point, holds it for 3 seconds, then returns it to where it
        /// started, taking one step every 0.01 s.
        /// </summary>
        private IEnumerator MoveThermometer()
        {
            var sourcePosition = _thermometerIcon.transform.position;
            var sourceScale = _thermometerIcon.transform.localScale;
            var targetScale = new Vector3(1.5f, 1.5f, 1.5f);

            while (Vector3.Distance(_thermometerIcon.transform.position, _warningPoint.position) > 0.1f)
            {
                MoveTowards(_warningPoint.position, targetScale);
                yield return new WaitForSeconds(0.01f);
            }

            yield return new WaitForSeconds(3f);

            while (Vector3.Distance(_thermometerIcon.transform.position, sourcePosition) > 0.1f)
            {
                MoveTowards(sourcePosition, sourceScale);
                yield return new WaitForSeconds(0.01f);
            }
        }

        private void MoveTowards(Vector3 targetPosition, Vector3 targetScale)
        {
            // Each step moves at most 1 world unit and halves the remaining scale gap, e.g. 1 →
            // 1.25 → 1.375 toward 1.5.
            _thermometerIcon.transform.position = Vector3.MoveTowards(_thermometerIcon.transform.position, targetPosition, 1f);
            _thermometerIcon.transform.localScale = Vector3.Lerp(_thermometerIcon.transform.localScale, targetScale, 0.5f);
        }

        protected abstract bool CheckWarningValue();

        /// <summary>
        /// Default fill: each event adds the tracked resource's count divided by WorkTime, e.g.
        /// a count of 2 with WorkTime 20 adds 0.1.
        /// </summary>
        protected virtual void SetTemperature(ResourceValueProducerComponent resourceValueProducerComponent)
        {
            _progress += GetResourceTemperature(resourceValueProducerComponent.ResourceValues) / _thermometer.WorkTime;
            // Upward direction: the bar equals start plus progress, so a start of 0.1 and progress
            // of 0.3 show 0.4.
            _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress = _thermometer.StartTemperature + _progress;

            // The start sound plays once, until something clears the latch.
            if (isPlayedStartSound)
            {
                return;
            }

            SceneSingleton<AudioManager>.Instance?.PlaySound(_startSound);
            isPlayedStartSound = true;
        }
    }

    /// <summary>
    /// Inspector settings for one gauge: the prefab to spawn, the tags to follow, and the warning
    /// and work-time values the drawers divide by. StartTemperature is set at runtime from the
    /// spawned icon.
    /// </summary>
    [Serializable]
    public class Thermometer
    {
        [SerializeField]
        private GameObject _thermometerPrefab;
        [SerializeField]
        private TagCollection _tags;
        [SerializeField]
        private float _warningValue;
        [SerializeField]
        private float _workTime;

        private float _startTemperature;
        
        public GameObject ThermometerPrefab => _thermometerPrefab;

        public float WarningValue => _warningValue;

        /// <summary>
        /// WorkTime is the divisor for every fill step and warning threshold, so a value of zero
        /// makes them infinite or NaN.
        /// </summary>
        public float WorkTime => _workTime;

        public TagCollection Tags => _tags;

        /// <summary>
        /// This value is rewritten on every spawn, so it reflects the most recently created icon.
        /// </summary>
        public float StartTemperature
        {
            get => _startTemperature;
            set => _startTemperature = value;
        }
    }
}
