/*
 * Drains the gauge downward. The bar shows StartTemperature minus the accumulated progress, so
 * produced counts lower it and negative counts raise it. A start sound plays when the bar begins
 * to fall and a stop sound when it begins to rise, each once per change of direction. The warning
 * fires once the bar has sunk WarningValue / WorkTime below its start.
 */
#region

using RescueTeam.Common;
using RescueTeam.UI;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Utils.Singleton;

#endregion

namespace RescueTeam.Level
{
    public class ThermometerNegativeDrawer : ThermometerDrawer
    {
        /// <summary>
        /// With a start of 1, WarningValue 5 and WorkTime 20, the warning holds at a bar of 0.75 or
        /// lower.
        /// </summary>
        protected override bool CheckWarningValue() => _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress <= _thermometer.StartTemperature - _thermometer.WarningValue / _thermometer.WorkTime;

        protected override void SetTemperature(ResourceValueProducerComponent resourceValueProducerComponent)
        {
            // A full bar with no positive count is treated as idle: the resource is emptied,
            // progress is reset, and the bar is left as it is.
            if (_thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress == 1f &&
                GetResourceTemperature(resourceValueProducerComponent.ResourceValues) <= 0f)
            {
                SceneSingleton<Belmera.Game.Level.Level>.Instance.ModifyResourceCount(_resource, -int.MaxValue);
                _progress = 0f;
                return;
            }

            _progress += GetResourceTemperature(resourceValueProducerComponent.ResourceValues) / _thermometer.WorkTime;
            
            // The new value must lie more than 0.01 under the current bar to count as falling. For
            // example, with a bar of 0.8 and progress going from 0.2 to 0.3, the new value 0.7 is
            // below 0.79.
            if (!isPlayedStartSound && _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress >
                _thermometer.StartTemperature - _progress + 0.01f)
            {
                SceneSingleton<AudioManager>.Instance?.PlaySound(_startSound);
                isPlayedStartSound = true;
                isPlayedStopSound = false;
            }

            // A new value above the current bar means a negative count raised it.
            if (!isPlayedStopSound &&
                _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress <
                _thermometer.StartTemperature - _progress)
            {
                SceneSingleton<AudioManager>.Instance?.PlaySound(_stopSound);
                isPlayedStartSound = false;
                isPlayedStopSound = true;
            }
            _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress = _thermometer.StartTemperature - _progress;
        }
    }
}
