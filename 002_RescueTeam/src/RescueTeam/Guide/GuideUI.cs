/*
 * Shows the guide panel for one level: its name, picture, resource counts, localized description,
 * the player's recorded time against the three-star time, and the stars earned. Init picks the
 * guide for the current storyline level from either the regular or the collector list, and
 * SetGuide fills every widget from that guide and the active profile's stored result.
 * _currentGuide is the state shared between the methods: SetGuide(int) and GetGuide step through a
 * list by an offset from the guide shown last. ConvertToMinute formats a time in seconds as m:ss.
 */
using System.Collections.Generic;
using Belmera.Common.Localization;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using RescueTeam.Level;
using RescueTeam.Level.GlobalMap;
using RescueTeam.Profiles;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Guide
{
    public class GuideUI : SceneSingleton<GuideUI>
    {
        [SerializeField]
        private List<Guide> _levelGuides;

        [SerializeField]
        private List<Guide> _collectorLevelGuides;

        [SerializeField]
        private Text _levelName;

        [SerializeField]
        private Image _levelImage;

        [SerializeField]
        private List<Text> resourceText;

        [SerializeField]
        private Text _description;

        [SerializeField]
        private Text _yourTime;

        [SerializeField]
        private Text _needTime;

        [SerializeField]
        private List<Image> _stars;

        /// <summary>
        /// When false, SetGuide ignores a guide that has no stored result. When true, such a guide
        /// is still shown, with the time 0:00 and no stars.
        /// </summary>
        [SerializeField]
        private bool _isLevelGuide;

        public List<Guide> LevelGuides { get { return _levelGuides; } }
        public List<Guide> CollectorLevelGuides { get { return _collectorLevelGuides; } }

        private Guide _currentGuide;

        /// <summary>
        /// Nothing is shown unless a storyline manager and its current scene exist. Level numbers
        /// start at 1, so level 3 reads index 2. A level number larger than the chosen list throws.
        /// </summary>
        protected override void Init()
        {
            if(StoryLineManager.Instance == null){
                return;
            }
            if(StoryLineManager.Instance.CurrentScene == null)
            {
                return;
            }
            if (StoryLineManager.Instance.IsCollectorLevel)
            {
                Guide guide = _collectorLevelGuides[StoryLineManager.Instance.GetLevelNumber() - 1];
                SetGuide(guide);
            }
            else
            {
                Guide guide = _levelGuides[StoryLineManager.Instance.GetLevelNumber() - 1];
                SetGuide(guide);
            }
        }

        /// <summary>
        /// A null guide returns with nothing changed. SetGuide(int) relies on this when no
        /// neighbouring guide exists.
        /// </summary>
        public void SetGuide(Guide guide)
        {
            if (guide == null)
            {
                return;
            }
            string time = null;
            LevelResult levelResult = null;
            // The "Collector" prefix selects the collector results. A result is read only when the
            // list holds at least LevelNumber entries: level 4 needs Count >= 4 and reads index 3.
            // A null list makes the comparison false, so the result stays null.
            if (guide.LevelPrefix == "Collector")
            {
                if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelCollectorResult()?.Count >= guide.LevelNumber)
                {
                    levelResult = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelCollectorResult()?[guide.LevelNumber - 1];
                }
            }
            else
            {
                if (ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult()?.Count >= guide.LevelNumber)
                {
                    levelResult = ProfileManager.Instance.GetActiveProfile<PlayerProfile>().GetCurrentLevelResult()?[guide.LevelNumber - 1];
                }
            }
            // Returning here also leaves _currentGuide unchanged, so navigation stays anchored to
            // the guide that is actually displayed.
            if (!_isLevelGuide && levelResult == null)
            {
                return;
            }
            if (levelResult == null)
            {
                time = "0:00";
            }
            _currentGuide = guide;


            string levelName = LocalizationManager.Instance.GetString("LevelName");
            // The "%i" placeholder in the localized title takes the level number.
            levelName = levelName.Replace("%i", guide.LevelNumber.ToString());
            _levelName.text = levelName;

            _levelImage.sprite = guide.LevelImage;
            // Assumes the level config lists at least as many resources as there are text fields.
            for (int i = 0; i < resourceText.Count; i++)
            {
                resourceText[i].text = guide.LeveConfig.OnLevelResources[i].Count.ToString();
            }

            // The key is built from the number and the prefix, so level 2 with the prefix
            // "Collector" reads "Guide2Collector". Literal backslash-n sequences in the text
            // become real line breaks.
            _description.text = LocalizationManager.Instance.GetString("Guide" + guide.LevelNumber + guide.LevelPrefix).Replace("\\n", System.Environment.NewLine);
            _yourTime.text = levelResult == null ? time : ConvertToMinute(levelResult.Time);
            // The guide's config must be a RescueTeamLevelConfig to give the three-star target.
            _needTime.text = ConvertToMinute((guide.LeveConfig as RescueTeamLevelConfig).ThreeStarTime);
            int star = (levelResult?.Star ?? 0);

            // All stars are hidden first, then the first star-count ones are shown. A star count
            // larger than _stars.Count would throw.
            foreach (Image image in _stars)
            {
                image.gameObject.SetActive(false);
            }
            for (int i = 0; i < star; i++)
            {
                _stars[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Both lists are tried. GetGuide returns null for a list that does not contain the current
        /// guide, or when the step goes past either end, and SetGuide ignores null.
        /// </summary>
        public void SetGuide(int increment)
        {
            SetGuide(GetGuide(_levelGuides, increment));
            SetGuide(GetGuide(_collectorLevelGuides, increment));
        }

        private Guide GetGuide(List<Guide> guides, int increment)
        {
            if (!guides.Contains(_currentGuide))
            {
                return null;
            }
            int currentIndex = guides.IndexOf(_currentGuide);
            // For example, index 0 with increment -1 gives -1, which is out of range and yields
            // null.
            int newIndex = currentIndex + increment;

            if (newIndex < 0 || newIndex >= guides.Count)
            {
                return null;
            }

            return guides[newIndex];
        }

        /// <summary>
        /// The time is truncated to whole seconds before splitting: 125.7 becomes 125, which gives
        /// 2 minutes and 5 seconds, shown as 2:05.
        /// </summary>
        private string ConvertToMinute(float time)
        {
            int secund = (int)time % 60;
            int minute = (int)time / 60;

            string secondText;
            if (secund < 10)
            {
                secondText = "0" + secund;
            }
            else if(secund == 0)
            {
                secondText = "00";
            }
            else
            {
                secondText = "" + secund;
            }

            return minute + ":" + secondText;
        }
    }
}
