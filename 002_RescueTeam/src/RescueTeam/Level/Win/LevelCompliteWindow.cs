/*
 * Runs the level-complete sequence. It starts when the level completes or when a comics window
 * event arrives, depending on whether comics are shown before the level. It launches fireworks,
 * opens the win window and waits for the window animation to finish a pass. Then it computes
 * score, coins and stars, stores them in the active profile and animates them. During play it adds
 * up the positive increases of every resource value, and that total feeds the score. The closing
 * count-up pauses the level and saves the profile.
 */
using DG.Tweening;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Level.Win
{
    public class LevelCompliteWindow : SceneSingleton<LevelCompliteWindow>
    {
        [SerializeField]
        private GameObject _winWinow;
        [SerializeField]
		private GameObject _fireWorkPrefab;
        [SerializeField]
		private Transform _fireworkParent;
		[SerializeField]
		private Text _scoreText;
        [SerializeField]
		private Text _timeText;
        [SerializeField]
		private Text _resourcesText;
        [SerializeField]
		private Text _goldText;
        [SerializeField]
        private GameObject _starParticle;
        [SerializeField]
        private List<Image> stars;

        /// <summary>
        /// Number of fireworks LevelWin spawns, 0.25 s apart, so the burst lasts about five seconds
        /// before the window opens.
        /// </summary>
        private int _fireworkCount = 20;
        private Coroutine _scoreCounter;
		private int _score = 0;
        private int _resources = 0;
        private int _gold = 0;
        /// <summary>
        /// Sum of positive resource increases during the level; it becomes _resources when GetScore
        /// runs.
        /// </summary>
        private int _takedResourcesCount = 0; 
        /// <summary>
        /// Set by GetScore; it ends the polling loop in CheckForAnimationEnd, and LevelWin skips
        /// starting that loop when it is already set.
        /// </summary>
        private bool _scoreGetted = false;
        /// <summary>
        /// Index of the star whose tween just finished; the chain in OnStarTweenComplete advances
        /// it until it reaches GetLevelStar().
        /// </summary>
        private int _currentCountStar = 0;

        private CachablePrefab _fireworkCachable;
		/// <summary>
		/// Pool of firework instances; LevelWin reuses any inactive entry before requesting a new
		/// one from PrefabsCache.
		/// </summary>
		private List<CachablePrefab> _spawnedFirework;
        private Coroutine _winWindowOpenCoroutine;
        private Coroutine _levelWinCoroutine;

        private RescueTeamLevelConfig _rescueTeamLevelConfig;

        private float _levelTime = 0;

        /// <summary>
        /// Last seen count per resource, used as the baseline for the next delta.
        /// </summary>
        private Dictionary<Resource, float> _lastResourceValue;


        /// <summary>
        /// Seeds the resource baselines from the level config, so events that arrive later are
        /// measured against the starting counts. Duplicate resources in OnLevelResources would make
        /// Dictionary.Add throw.
        /// </summary>
        protected override void Init()
		{
            _lastResourceValue = new Dictionary<Resource, float>();
            _spawnedFirework = new List<CachablePrefab>();

			_fireworkCachable = _fireWorkPrefab.GetComponent<CachablePrefab>();
			_spawnedFirework.Add(_fireworkCachable);

            EventManager.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
            EventManager.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
            EventManager.Instance.AddEventListener<WindowEvent>(OnWindowEvent);

            _score = 0;
            _resources = 0;

            _gold = 0;

            _rescueTeamLevelConfig = (RescueTeamLevelConfig)Belmera.Game.Level.Level.Instance.LevelConfig;

            foreach (var resource in _rescueTeamLevelConfig.OnLevelResources)
            {
                _lastResourceValue.Add(resource.Resource, resource.Count);
            }
            
            if (_levelWinCoroutine != null)
            {
                StopCoroutine(_levelWinCoroutine);
            }
        }

        private void DrawStar()
        {
            if(GetLevelStar() < 1)
            {
                return;
            }
            
            // Only the first star is started here; each later star is started from
            // OnStarTweenComplete.
            Sequence sq = GetStarTween(stars[0]);

            stars[0].gameObject.SetActive(true);

            // Runs the tween independently of Time.timeScale, so it still plays if the game is
            // slowed or stopped.
            sq.SetUpdate(true);
            sq.Play();
        }

        private Sequence GetStarTween(Image star)
        {
            Sequence sq = DOTween.Sequence();
            sq.timeScale = 1;

            // Resets the scale so the pop starts from 1, then grows to 2 and settles at 1.1 over
            // 0.4 s.
            star.transform.localScale = new Vector3(1, 1, 1);
            sq.Append(star.transform.DOScale(2, 0.2f));
            sq.Append(star.transform.DOScale(1.1f, 0.2f));
            sq.onComplete += OnStarTweenComplete;

            return sq;
        }

        private void OnStarTweenComplete()
        {
            // Bursts the particle on the star that just finished, then moves on. For 3 stars: star
            // 0 ends (count 1) and starts star 1, which ends (count 2) and starts star 2, which
            // ends (count 3) and stops the chain. Later sequences run independently of time scale
            // because ShowScore set the DOTween default before DrawStar.
            _starParticle.transform.position = stars[_currentCountStar].gameObject.transform.position;

            _starParticle.SetActive(true);

            _currentCountStar++;

            StartCoroutine(StopStarParticle());

            if (_currentCountStar >= GetLevelStar())
            {
                return;
            }

            stars[_currentCountStar].gameObject.SetActive(true);
            Sequence sq = GetStarTween(stars[_currentCountStar]);
            sq.Play();
            
        }

        private IEnumerator StopStarParticle()
        {
            yield return new WaitForSeconds(0.1f);

            _starParticle.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Restores the global DOTween default that ShowScore changed, so tweens created after
            // this object is gone use scaled time again.
            DOTween.defaultTimeScaleIndependent = false;
            StopCoroutine(LevelWin());
            // Null-conditional because the event manager may already be destroyed during scene
            // teardown.
            EventManager.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
            EventManager.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
            EventManager.Instance?.RemoveEventListener<WindowEvent>(OnWindowEvent);
        }

        private void OnLevelEvent(LevelEvent levelEvent)
        {
            if(levelEvent.EventSubtype != Belmera.Game.Level.LevelEventType.LevelComplete)
            {
				return;
            }

            // When comics are shown before the level, the win starts here. Otherwise OnWindowEvent
            // starts it once a comics window event arrives.
            if (Dialog.DialogController.Instance.ShowDialogAtEnd)
            {
                return;
            }

            if (!ComicsController.Instance.IsShowBeforeLevel())
            {
                return;
            }

            _levelWinCoroutine = StartCoroutine(LevelWin());
        }

        private void OnWindowEvent(WindowEvent windowEvent)
        {
            if(!(windowEvent.Target is ComicsController) || ComicsController.Instance.IsShowBeforeLevel())
            {
                return;
            }

            _levelWinCoroutine = StartCoroutine(LevelWin());
        }

        public void StartLevelWin()
        {
            _levelWinCoroutine = StartCoroutine(LevelWin());
        }

        private void OnResourceValueEvent(ResourceValueEvent resourceValueEvent)
        {
            if(resourceValueEvent.EventSubtype != ResourceValueEventType.ResourceValueChanged)
            {
                return;
            }

            // A resource not seen before is recorded at its current count, so its first event adds
            // 0.
            if (_lastResourceValue.ContainsKey(resourceValueEvent.Target.Resource))
            {
                _takedResourcesCount += GetResourceValueDelta(resourceValueEvent.Target);
                return;
            }

            _lastResourceValue.Add(resourceValueEvent.Target.Resource, resourceValueEvent.Target.Count);
            _takedResourcesCount += GetResourceValueDelta(resourceValueEvent.Target);
        }

        /// <summary>
        /// Only increases count. With a baseline of 5, a count of 8 adds 3; a drop to 6 adds 0; a
        /// rise to 9 adds 3 again. Fractions are truncated, so 2.7 adds 2.
        /// </summary>
        private int GetResourceValueDelta(ResourceValue resourceValue)
        {
            float delta = resourceValue.Count - _lastResourceValue[resourceValue.Resource];

            if (delta <= 0)
            {
                delta = 0;
            }

            _lastResourceValue[resourceValue.Resource] = resourceValue.Count;

            return (int)delta;
        }

        private void GetScore()
        {
            _scoreGetted = true;

            // Truncated to whole seconds; GetLevelStar reads this field, so it must be set before
            // stars are computed.
            _levelTime = (int)Belmera.Game.Level.Level.Instance.CurrentLevelTime;
            _resources = _takedResourcesCount;

            var star = GetLevelStar();
            // Seconds left under OneStarTime, floored at 0. Normal mode example: OneStarTime 120,
            // time 90 and 7 resources give 7*10 + 30*100 = 3070.
            var fastTime = _rescueTeamLevelConfig.OneStarTime - _levelTime;

            if (fastTime <= 0)
            {
                fastTime = 0;
            }

            // Relax mode fixes 3 stars and 300 gold, and the score counts only resources.
            if(Profiles.ProfileManager.Instance.GetActiveProfile<Profiles.PlayerProfile>().Mode == Profiles.ModeType.Relax)
            {
                _gold = 300;
                star = 3;
                _score = _resources * 10;
            }
            else
            {
                _gold = GetLevelStar() * 100;
                _score = _resources * 10 + (int) fastTime * 100;
            }

            Profiles.LevelResult result = new Profiles.LevelResult()
            {
                Time = _levelTime,
                LevelNumber = GlobalMap.StoryLineManager.Instance.GetLevelNumber(),
                CountPlayed = 1,
                Score = _score,
                Coins = _gold,
                Star = star
            };
            
            Profiles.ProfileManager.Instance.GetActiveProfile<Profiles.PlayerProfile>().AddLevelResult(result);
        }

        private int GetLevelStar()
        {
            if (Profiles.ProfileManager.Instance.GetActiveProfile<Profiles.PlayerProfile>().Mode == Profiles.ModeType.Relax)
            {
                return 3;
            }

            // Thresholds are strict and checked from fastest down. With ThreeStarTime 60 and
            // TwoStarTime 90: 45 s gives 3, 75 s gives 2 and 90 s gives 1.
            if (_levelTime < _rescueTeamLevelConfig.ThreeStarTime)
            {
                return 3;
            }
            else if(_levelTime < _rescueTeamLevelConfig.TwoStarTime)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        private void ShowScore()
        {
            if(GlobalMap.StoryLineManager.Instance != null)
            {
                var levelNumber = GlobalMap.StoryLineManager.Instance.GetLevelNumber();

                // The Played event is sent only when a story line manager exists.
                EventManager.Instance.DispatchEvent(new RescueTeamLevelEvent(RescueTeamLevelEventType.Played, GetLevelStar(), levelNumber));
            }

            // Makes tweens created from now on ignore time scale, which covers the star sequences
            // started later in the chain.
            DOTween.defaultTimeScaleIndependent = true;

            DrawStar();

           _scoreCounter = StartCoroutine(Cr_ScoreCounter());
        }

		private IEnumerator LevelWin()
		{
			RectTransform rt = GetComponent<RectTransform>();

			float waiting = 0.25f;
            float fixSpawn = 100f;

			WaitForSeconds wait = new WaitForSeconds(waiting);

			GameObject firework = null;

            TooltipUI.Instance.CloseTooltip();

            for (int i = 0; i < _fireworkCount; i++)
			{
				// Picks a random point in this rect, kept 100 units in from each edge; a width of
				// 1000 gives x between -400 and 400.
				Vector3 spawnPosition = new Vector2(Random.Range(-rt.rect.width / 2 + fixSpawn, rt.rect.width / 2 - fixSpawn),
                                                 Random.Range(-rt.rect.height / 2 + fixSpawn, rt.rect.height / 2 - fixSpawn));
				yield return wait;
				
				firework = null;
				for (int l = 0; l < _spawnedFirework.Count; l++)
				{
					if (!_spawnedFirework[l].gameObject.activeSelf)
					{
						firework = _spawnedFirework[l].gameObject;
						firework.SetActive(true);
						break;
					}
				}

				if(firework == null)
				{
					firework = PrefabsCache.Instance.GetCachedInstanceForPrefab(_fireworkCachable, null);

					_spawnedFirework.Add(firework.GetComponent<CachablePrefab>());
				}

				// worldPositionStays false keeps the new parent's layout space, so the
				// anchoredPosition below is relative to _fireworkParent.
				firework.transform.SetParent(_fireworkParent, false);
				firework.transform.GetComponent<RectTransform>().anchoredPosition = spawnPosition;
				firework.GetComponent<WinFirework>().Spawn();
			}

            _winWinow.SetActive(true);
            _winWinow.GetComponent<Animator>().Play("WinWindow");

            // Skips the animation watch if the score was already taken, so a second LevelWin run
            // does not record the result again.
            if (!_scoreGetted)
            {
                _winWindowOpenCoroutine = StartCoroutine(CheckForAnimationEnd());
            }
		}

        private IEnumerator CheckForAnimationEnd()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();

            float modulo = 0;

            Animator winWindowAnimator = _winWinow.GetComponent<Animator>();
            _scoreGetted = false;

            while (!_scoreGetted)
            {
                yield return wait;

                AnimatorStateInfo animatorStateInfo = winWindowAnimator.GetCurrentAnimatorStateInfo(0);

                // Detects the first frame after normalizedTime passes a whole-number boundary
                // beyond 1. Example: 0.98 then 1.02 gives a fraction of 0.02, which is below 0.98,
                // so the score is taken just after the first full pass. Polling stops once
                // GetScore sets _scoreGetted.
                float newModulo = animatorStateInfo.normalizedTime % 1f;

                if (animatorStateInfo.normalizedTime > 1 && newModulo < modulo)
                {
                    GetScore();
                    ShowScore();
                }

                modulo = newModulo;
            }
        }

		private IEnumerator Cr_ScoreCounter()
		{
            WaitForSeconds wait = new WaitForSeconds(0.01f);
			int counter = 0;

            
			// 51 steps (0 to 50) step each value from 0 to its final value, with at least a frame
			// per step. Lerp yields floats, so a score of 3070 at step 25 shows 1535, and 7
			// resources at step 1 show 0.14.
			while (counter <= 50)
			{
				yield return wait;
				_scoreText.text = Mathf.Lerp(0, _score, counter / 50f).ToString();

                _timeText.text = string.Format("{0}", ConvertToMinute(Mathf.Lerp(0, _levelTime, counter / 50f)));

				_resourcesText.text = Mathf.Lerp(0, _resources, counter / 50f).ToString();
                _goldText.text = Mathf.Lerp(0, _gold, counter / 50f).ToString();
				
                counter++;
			}

			StopCoroutine(_scoreCounter);
            // Only after the count-up finishes is the level paused and the profile, holding the
            // result from GetScore, saved.
            Belmera.Game.Level.Level.Instance.Paused = true;
            Profiles.ProfileManager.Instance.Save();
        }

        private string ConvertToMinute(float time)
        {
            string seconds;
            // Truncates to whole seconds and pads seconds under 10: 75.9 gives 1:15 and 5 gives
            // 0:05.
            int sec = (int)time % 60;
            int min = (int)time / 60;

            if (sec < 10)
            {
                seconds = "0" + sec;
            }
            else
            {
                seconds = sec == 0 ? "00" : sec.ToString();
            }

            return min + ":" + seconds;
        }
    }
}
