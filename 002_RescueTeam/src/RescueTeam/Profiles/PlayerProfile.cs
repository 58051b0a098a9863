/*
 * Holds one player's saved progress and settings, split by game mode. The current Mode picks an
 * array slot ((int)Mode) or a dictionary key for every per-mode getter and setter, so callers set
 * Mode first and then use the parameterless Get, Set and Is methods. The class is [Serializable]
 * and BinaryFormatter writes and reads it whole. Level results feed running coin and star totals:
 * AddLevelResult stores a first result for a level or merges a replay into the existing entry. The
 * totals grow by a first result's full amounts and afterwards only by improvements.
 */
using System;
using System.Collections.Generic;
using RescueTeam.Level.GlobalMap;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Profiles
{
    [Serializable]
    public class PlayerProfile
    {
        private string _playerName;
        private bool _fullscreen = true;
        private bool _systemCursor;
        private float _soundVolume;
        private bool _tutorial = true;
        /// <summary>
        /// Per-mode flag arrays like this one and the two below have no initializer and start null.
        /// Each is created with three false slots by its Is... method.
        /// </summary>
        private bool[] _isShowMapTooltip;
        private float _musicVolume;
        private bool[] _playedPrologue;
        private bool[] _isShowCollectorMessage;
        /// <summary>
        /// Three slots, so (int)_mode must be 0 to 2. Every mode starts at level 1.
        /// </summary>
        private int[] _lastPlayedLevel = {1, 1, 1};
        private int[] _lastPlayedCollectorLevel = {1, 1, 1};
        /// <summary>
        /// A mode with no key here reads as 0 through GetCurrentCoins and GetCurrentStar.
        /// </summary>
        private Dictionary<ModeType, int> _countOfStars = new Dictionary<ModeType, int>();
        private Dictionary<ModeType, int> _countOfCoins = new Dictionary<ModeType, int>();
        /// <summary>
        /// Regular and collector results are kept in separate lists per mode. AddLevelResult picks
        /// one of them on each call.
        /// </summary>
        private Dictionary<ModeType, List<LevelResult>> _levelResults = new Dictionary<ModeType, List<LevelResult>>();
        private Dictionary<ModeType, List<LevelResult>> _levelCollectorResults = new Dictionary<ModeType, List<LevelResult>>();
        /// <summary>
        /// These three start null and are created on demand by their Add methods.
        /// </summary>
        private Dictionary<ModeType, List<AchievementProfile>> _achievements;
        private Dictionary<ModeType, List<ShopProfile>> _shopProfiles;
        private Dictionary<ModeType, List<ParkProfile>> _parkProfiles;
        private ModeType _mode;

        /// <summary>
        /// Both volumes start at full (1). Without these assignments the float fields would stay 0.
        /// </summary>
        public PlayerProfile()
        {
            _fullscreen = true;
            _systemCursor = false;
            _soundVolume = 1f;
            _musicVolume = 1f;
        }

        public int[] LastPlayedLevel
        {
            get { return _lastPlayedLevel; }
            set { _lastPlayedLevel = value; }
        }

        public bool[] IsShowCollectorMessage
        {
            get { return _isShowCollectorMessage; }
            set { _isShowCollectorMessage = value; }
        }

        /// <summary>
        /// Creates the three-flag array on first call, so a new profile reads false for every mode.
        /// </summary>
        public bool IsPlayedCollectorMessage()
        {
            if (_isShowCollectorMessage == null)
                _isShowCollectorMessage = new[] {false, false, false};

            var modeNum = (int)_mode;
            return _isShowCollectorMessage[modeNum];
        }

        /// <summary>
        /// Indexes the array directly. It exists only after IsPlayedCollectorMessage has run or the
        /// IsShowCollectorMessage setter has assigned one.
        /// </summary>
        public void SetPlayedCollectorMessage()
        {
            var modeNum = (int)_mode;
            _isShowCollectorMessage[modeNum] = true;
        }


        public bool[] PlayedPrologue
        {
            get { return _playedPrologue;}
            set { _playedPrologue = value;}
        }

        public bool IsPlayedPrologue()
        {
            if (_playedPrologue == null)
                _playedPrologue = new[] { false, false, false };

            var modeNum = (int) _mode;
            return _playedPrologue[modeNum];
        }

        /// <summary>
        /// Reads the same flags as IsShowMapTooltip and creates them on first call.
        /// </summary>
        public bool IsPlayedShopTooltip()
        {
            if (_isShowMapTooltip == null)
                _isShowMapTooltip = new[] { false, false, false };

            var modeNum = (int)_mode;
            return _isShowMapTooltip[modeNum];
        }

        /// <summary>
        /// Writes slot (int)_mode. For example, a mode value of 1 stores into the second slot and
        /// leaves the other modes' levels unchanged.
        /// </summary>
        public void SetLastCollectorPlayedLevel(int level)
        {
            var modeNum = (int)_mode;
            _lastPlayedCollectorLevel[modeNum] = level;
        }
        public int GetLastCollectorPlayedLevel()
        {
            var modeNum = (int)_mode;
            return _lastPlayedCollectorLevel[modeNum];
        }

        public void SetLastPlayedLevel(int level)
        {
            var modeNum = (int)_mode;
            _lastPlayedLevel[modeNum] = level;
        }

        public int GetLastPlayedLevel()
        {
            var modeNum = (int)_mode;
            return _lastPlayedLevel[modeNum];
        }

        /// <summary>
        /// CountStar below returns and replaces this same dictionary.
        /// </summary>
        public Dictionary<ModeType, int> CountOfStars
        {
            get { return _countOfStars; }
            set { _countOfStars = value; }
        }

        public int[] LastPlayedCollectorLevel
        {
            get { return _lastPlayedCollectorLevel; }
            set { _lastPlayedCollectorLevel = value; }
        }

        /// <summary>
        /// Needs the array that IsPlayedShopTooltip creates, so that call or the IsShowMapTooltip
        /// setter must come first.
        /// </summary>
        public void SetPlayedShopTooltip()
        {
            var modeNum = (int)_mode;
            _isShowMapTooltip[modeNum] = true;
        }

        /// <summary>
        /// Needs the array that IsPlayedPrologue creates, or one assigned through PlayedPrologue.
        /// </summary>
        public void SetPlayedPrologue()
        {
            var modeNum = (int)_mode;
            _playedPrologue[modeNum] = true;
        }

        public string PlayerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }

        public bool Tutorial
        {
            get { return _tutorial; }
            set { _tutorial = value; }
        }

        public bool[] IsShowMapTooltip
        {
            get { return _isShowMapTooltip; }
            set { _isShowMapTooltip = value; }
        }

        public bool Fullscreen
        {
            get { return _fullscreen; }
            // Assigning applies the mode to the screen at once through FullScreenOn.
            // BinaryFormatter restores the backing field directly, so loading a profile does not
            // apply it.
            set
            {
                _fullscreen = value; 
                FullScreenOn();
            }
        }

        public bool SystemCursor
        {
            get { return _systemCursor; }
            set { _systemCursor = value; }
        }

        public float SoundVolume
        {
            get { return _soundVolume; }
            set { _soundVolume = value; }
        }

        public float MusicVolume
        {
            get { return _musicVolume; }
            set { _musicVolume = value; }
        }

        public Dictionary<ModeType, List<LevelResult>> LevelResults
        {
            get { return _levelResults; }
            set { _levelResults = value; }
        }

        /// <summary>
        /// An empty dictionary reads back as null, so callers get null until AddAchievementProfile
        /// has stored at least one entry. After that they get the live dictionary.
        /// </summary>
        public Dictionary<ModeType, List<AchievementProfile>> Achievements
        {
            get
            {
                if (_achievements == null)
                    _achievements = new Dictionary<ModeType, List<AchievementProfile>>();

                return _achievements.Count == 0 ? null : _achievements;
            }
            set { _achievements = value; }
        }

        public Dictionary<ModeType, List<ShopProfile>> ShopProfiles
        {
            get { return _shopProfiles; }
            set { _shopProfiles = value; }
        }

        public Dictionary<ModeType, List<ParkProfile>> ParkProfiles
        {
            get { return _parkProfiles; }
            set { _parkProfiles = value; }
        }

        public Dictionary<ModeType, int> CountStar
        {
            get { return _countOfStars; }
            set { _countOfStars = value; }
        }

        public Dictionary<ModeType, int> CountOfCoins
        {
            get { return _countOfCoins; }
            set { _countOfCoins = value; }
        }

        public Dictionary<ModeType, List<LevelResult>> LevelCollectorResults
        {
            get { return _levelCollectorResults; }
            set { _levelCollectorResults = value; }
        }

        /// <summary>
        /// Appends without checking the name. Repeated calls therefore leave duplicates, and
        /// GetAchievementProfile returns the first of them.
        /// </summary>
        public void AddAchievementProfile(string name, int currentCount, bool isComplete)
        {
            if (_achievements == null)
                _achievements = new Dictionary<ModeType, List<AchievementProfile>>();

            if (!_achievements.ContainsKey(_mode))
                _achievements.Add(_mode, new List<AchievementProfile>());

            _achievements[_mode].Add(new AchievementProfile
            {
                Name = name,
                CurrentCount = currentCount,
                IsCompleted = isComplete
            });
        }

        /// <summary>
        /// Returns null when the current mode has no regular results yet. Otherwise it returns the
        /// stored list itself, so changes to it change the profile.
        /// </summary>
        public List<LevelResult> GetCurrentLevelResult()
        {
            if (!_levelResults.ContainsKey(_mode))
                return null;

            return _levelResults == null ? null : _levelResults[_mode];
        }

        /// <summary>
        /// Same lookup as GetCurrentLevelResult, but over the collector results.
        /// </summary>
        public List<LevelResult> GetCurrentLevelCollectorResult()
        {
            if (!_levelCollectorResults.ContainsKey(_mode))
                return null;

            return _levelCollectorResults == null ? null : _levelCollectorResults[_mode];
        }


        /// <summary>
        /// Changing the mode only redirects every per-mode member to another slot and key. No data
        /// is moved or copied between modes.
        /// </summary>
        public ModeType Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        /// <summary>
        /// Example: with _countOfCoins = {mode A: 12} and _mode = B, this returns 0. With _mode = A
        /// it returns 12.
        /// </summary>
        public int GetCurrentCoins()
        {
            if (_countOfCoins == null)
                _countOfCoins = new Dictionary<ModeType, int>();

            return !_countOfCoins.ContainsKey(_mode) ? 0 : _countOfCoins[_mode];
        }

        /// <summary>
        /// The dictionary indexer adds the key or overwrites it, so this replaces the total rather
        /// than adding to it.
        /// </summary>
        public void SetCurrentStar(int star)
        {
            _countOfStars[_mode] = star;
        }

        public void SetCurrentCoins(int coins)
        {
            _countOfCoins[_mode] = coins;
        }

        public int GetCurrentStar()
        {
            if (_countOfStars == null)
                _countOfStars = new Dictionary<ModeType, int>();

            return !_countOfStars.ContainsKey(_mode) ? 0 : _countOfStars[_mode];
        }

        /// <summary>
        /// Returns null when there is no dictionary or no entry for the current mode.
        /// </summary>
        public List<AchievementProfile> GetCurrentAchievements()
        {
            if (_achievements == null)
                return null;

            return !_achievements.ContainsKey(_mode) ? null : _achievements == null ? null : _achievements[_mode];
        }

        /// <summary>
        /// Linear search of the current mode's list. It uses an exact string match and returns the
        /// first hit.
        /// </summary>
        public AchievementProfile GetAchievementProfile(string name)
        {
            if (_achievements == null)
            {
                return null;
            }

            if (!_achievements.ContainsKey(_mode)) return null;

            var achieve = _achievements[_mode];
            foreach (var a in achieve)
            {
                if (a.Name == name)
                {
                    return a;
                }
            }

            return null;
        }

        /// <summary>
        /// The lookup also inserts an empty list for a missing mode, although it still returns null
        /// in that case. With no dictionary at all it returns null and creates nothing.
        /// </summary>
        public ShopProfile GetShopProfile(string name)
        {
            if (_shopProfiles == null)
            {
                return null;
            }

            if (!_shopProfiles.ContainsKey(_mode))
                _shopProfiles.Add(_mode, new List<ShopProfile>());

            var shops = _shopProfiles[_mode];
            foreach (var a in shops)
            {
                if (a.ShopKey == name)
                {
                    return a;
                }
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetShopProfile, matching on ParkKey.
        /// </summary>
        public ParkProfile GetParkProfile(string name)
        {
            if (_parkProfiles == null)
            {
                return null;
            }

            if (!_parkProfiles.ContainsKey(_mode))
                _parkProfiles.Add(_mode, new List<ParkProfile>());

            var parks = _parkProfiles[_mode];
            foreach (var a in parks)
            {
                if (a.ParkKey == name)
                {
                    return a;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the number of park entries in the current mode, or 0 when none are recorded.
        /// </summary>
        public int GetCurrentcountParkProfile()
        {
            if (_parkProfiles == null || !_parkProfiles.ContainsKey(_mode))
                return 0;

            return _parkProfiles?[_mode].Count ?? 0;
        }

        /// <summary>
        /// Creates the dictionary and the mode list as needed. Keys are not checked for duplicates.
        /// </summary>
        public void AddShopProfile(string shopElementNameKey)
        {
            if (_shopProfiles == null)
                _shopProfiles = new Dictionary<ModeType, List<ShopProfile>>();

            if (!_shopProfiles.ContainsKey(_mode))
                _shopProfiles.Add(_mode, new List<ShopProfile>());

            _shopProfiles[_mode].Add(new ShopProfile { ShopKey = shopElementNameKey });
        }

        public void AddParkProfile(string parkBuildingNameKey)
        {
            if (_parkProfiles == null)
                _parkProfiles = new Dictionary<ModeType, List<ParkProfile>>();

            if (!_parkProfiles.ContainsKey(_mode))
                _parkProfiles.Add(_mode, new List<ParkProfile>());

            _parkProfiles[_mode].Add(new ParkProfile { ParkKey = parkBuildingNameKey});
        }

        /// <summary>
        /// Ensures both lists exist for the current mode so that either index below succeeds.
        /// </summary>
        public void AddLevelResult(LevelResult levelResult)
        {
            if (!_levelResults.ContainsKey(_mode))
                _levelResults.Add(_mode, new List<LevelResult>());

            if (!_levelCollectorResults.ContainsKey(_mode))
                _levelCollectorResults.Add(_mode, new List<LevelResult>());

            // StoryLineManager decides the target: collector levels go to the collector list, all
            // others to the regular list.
            var levelResults = SceneSingleton<StoryLineManager>.Instance.IsCollectorLevel ? _levelCollectorResults[_mode] : _levelResults[_mode];

            AddLevelResult(levelResult, levelResults);
        }

        /// <summary>
        /// Unlike AddLevelResult, this creates no keys and does not merge by level number. The
        /// mode's collector list and both total keys must already exist, and every call adds the
        /// full coins and stars again.
        /// </summary>
        public void AddLevelResultToCollector(LevelResult levelResult)
        {
            _levelCollectorResults[_mode].Add(levelResult);
            _countOfCoins[_mode] += levelResult.Coins;
            _countOfStars[_mode] += levelResult.Star;
        }

        /// <summary>
        /// Example: if the list already holds level 3 and a new level-3 result arrives, the entry
        /// is replaced by the merged result and the totals change only inside UpdateLevelResult. A
        /// result for a level not yet listed is appended, and its coins and stars are added in
        /// full.
        /// </summary>
        private void AddLevelResult(LevelResult levelResult, List<LevelResult> levelResults)
        {
            for (var i = 0; i < levelResults.Count; i++)
            {
                if (levelResults[i].LevelNumber != levelResult.LevelNumber)
                    continue;

                levelResults[i] = UpdateLevelResult(levelResults[i], levelResult);
                return;
            }

            levelResults.Add(levelResult);

            // Missing total keys start at 0 so the += steps below cannot fail on an absent key.
            if (!_countOfCoins.ContainsKey(_mode))
                _countOfCoins.Add(_mode, 0);

            if (!_countOfStars.ContainsKey(_mode))
                _countOfStars.Add(_mode, 0);

            _countOfCoins[_mode] += levelResult.Coins;
            _countOfStars[_mode] += levelResult.Star;
        }

        /// <summary>
        /// Example: old Coins 3 and new Coins 5 raise the coin total by 2 and store 5. Old Star 2
        /// and new Star 1 leave the star total alone and store 2. Only gains reach the totals, so
        /// replaying a level never lowers them.
        /// </summary>
        private LevelResult UpdateLevelResult(LevelResult oldResult, LevelResult newResult)
        {
            if (oldResult.Coins < newResult.Coins)
                _countOfCoins[_mode] += newResult.Coins - oldResult.Coins;

            if (oldResult.Star < newResult.Star)
                _countOfStars[_mode] += newResult.Star - oldResult.Star;

            // CountPlayed comes from the old entry plus one, ignoring newResult's count. Scores,
            // coins and stars keep the larger value, and times keep the smaller, so old Time 40
            // and new 35 give 35.
            return new LevelResult
            {
                LevelNumber = oldResult.LevelNumber,

                CountPlayed = oldResult.CountPlayed + 1,

                Score = oldResult.Score > newResult.Score ? oldResult.Score : newResult.Score,
                BestScore = oldResult.BestScore > newResult.BestScore ? oldResult.BestScore : newResult.BestScore,

                Time = oldResult.Time > newResult.Time ? newResult.Time : oldResult.Time,
                BestTime = oldResult.BestTime > newResult.BestTime ? newResult.BestTime : oldResult.BestTime,

                Coins = oldResult.Coins > newResult.Coins ? oldResult.Coins : newResult.Coins,
                Star = oldResult.Star > newResult.Star ? oldResult.Star : newResult.Star
            };
        }

        /// <summary>
        /// Applies _fullscreen to the screen. When it is true, the resolution is set to the
        /// display's current resolution; when false, sizing is handed to ScreensizeManager.
        /// </summary>
        public void FullScreenOn()
        {
            Screen.fullScreen = _fullscreen;
            if (_fullscreen)
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            }
            else
            {
                ScreensizeManager.CheckScreenSize();
            }
        }
    }
}
