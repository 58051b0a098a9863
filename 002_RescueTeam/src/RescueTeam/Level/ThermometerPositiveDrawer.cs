/*
 * Fills the gauge upward only while the producing object is the one the drawer follows. Events
 * from any other tag-sharing producer empty the tracked resource, reset the bar to zero and play
 * the stop sound once. The warning triggers once the bar reaches WarningValue / WorkTime, an
 * absolute level that ignores the start fill.
 */
#region

using RescueTeam.Common;
using RescueTeam.UI;
using Belmera.Common.Audio;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Utils.Singleton;

#endregion

namespace RescueTeam.Level
{
    public class ThermometerPositiveDrawer : ThermometerDrawer
    {
        protected override bool CheckWarningValue() => _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress >= _thermometer.WarningValue / _thermometer.WorkTime;

        protected override void SetTemperature(ResourceValueProducerComponent resourceValueProducerComponent)
        {
            // The producer check in the base class only needs a shared tag, so other objects'
            // events can reach this branch.
            if (_levelObject != resourceValueProducerComponent.LevelObject)
            {
                SceneSingleton<Belmera.Game.Level.Level>.Instance.ModifyResourceCount(_resource, -int.MaxValue);
                _thermometerIcon.GetComponent<ProgressBar>().NormalizedProgress = 0f;
                _progress = 0f;
                
                // The stop sound is latched, so repeated foreign events stay silent until a
                // followed-object event clears the latch.
                if (isPlayedStopSound)
                {
                    return;
                }
                
                SceneSingleton<AudioManager>.Instance?.PlaySound(_stopSound);
                isPlayedStopSound = true;
                isPlayedStartSound = false;
                return;
            }
            
            base.SetTemperature(resourceValueProducerComponent);
            isPlayedStopSound = false;
            
            if (isPlayedStartSound)
            {
                return;
            }

            SceneSingleton<AudioManager>.Instance?.PlaySound(_startSound);
            isPlayedStartSound = true;
        }
    }
}
