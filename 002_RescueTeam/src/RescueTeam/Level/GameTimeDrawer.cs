/*
 * Drains two star-time meters as level time passes and plays an alarm as each one runs out. The
 * three-star meter empties over ThreeStarTime. After that the two-star meter empties over the gap
 * between TwoStarTime and ThreeStarTime. When it reaches zero, a second alarm plays and the drawer
 * disables itself. In Relax mode the object is disabled on Awake, so its Update does not run.
 */
using RescueTeam.Profiles;
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using Belmera.Game.Level;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level
{
    public class GameTimeDrawer : MonoBehaviour
    {
        [SerializeField] 
        private AudioData _alarm;
        [SerializeField]
        private Image _meterThreeStar;
        [SerializeField]
        private Image _meterTwoStar;

        /// <summary>
        /// The length of the second phase. With ThreeStarTime 60 and TwoStarTime 90 it is 30.
        /// </summary>
        private float _twoStar;
        private RescueTeamLevelConfig _levelConfig;
        private bool _threeStarPlayed;
        private bool _oneStarPlayed;
        private float _remainingTime;
        
        private void Awake()
        {
            if(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().Mode == ModeType.Relax)
            {
                // Deactivating does not stop the rest of Awake, so the config is still read.
                gameObject.SetActive(false);
            }

            _levelConfig = Belmera.Game.Level.Level.Instance.LevelConfig as RescueTeamLevelConfig;
            _twoStar = Mathf.Abs(_levelConfig.TwoStarTime - _levelConfig.ThreeStarTime);
        }

        private void Update()
        {
            if (Belmera.Game.Level.Level.Instance.Paused)
            {
                return;
            }

            if(Belmera.Game.Level.Level.Instance.CurrentLevelTime < _levelConfig.ThreeStarTime)
            {
                float time = _levelConfig.ThreeStarTime - Belmera.Game.Level.Level.Instance.CurrentLevelTime;
                // With ThreeStarTime 60 and a level time of 15, the fill is 45 / 60 = 0.75.
                _remainingTime = time / _levelConfig.ThreeStarTime;
                _meterThreeStar.fillAmount = _remainingTime;
            }


            // Once the two-star meter is empty, this branch no longer runs.
            if (_meterTwoStar.fillAmount != 0 && Belmera.Game.Level.Level.Instance.CurrentLevelTime > _levelConfig.ThreeStarTime)
            {
                // With the numbers above and a level time of 75, the result is 30 - 15 = 15, which
                // gives a fill of 0.5. Image.fillAmount clamps negative values to 0, which is what
                // triggers the second alarm.
                float newTwoStar = _twoStar - (Belmera.Game.Level.Level.Instance.CurrentLevelTime - _levelConfig.ThreeStarTime);

                if(!_threeStarPlayed)
                {
                    _meterThreeStar.fillAmount = 0;
                    SceneSingleton<AudioManager>.Instance.PlaySound(_alarm);
                    _threeStarPlayed = true;
                }
                _remainingTime = newTwoStar / _twoStar;
                _meterTwoStar.fillAmount = _remainingTime;

                if(_meterTwoStar.fillAmount == 0 && !_oneStarPlayed)
                {
                    SceneSingleton<AudioManager>.Instance.PlaySound(_alarm);
                    _oneStarPlayed= true;
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
