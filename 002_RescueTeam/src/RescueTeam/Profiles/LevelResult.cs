/*
 * Serializable per-level record whose setters keep best values: setting Score can raise BestScore,
 * setting Time can lower BestTime, and Star only ever rises.
 */
using System;

namespace RescueTeam.Profiles
{
    [Serializable]
    public class LevelResult
    {
        private int _levelNumber;
        private int _countPlayed;
        private float _score;
        private float _bestScore;
        private float _time;
        private float _bestTime;
        private int _coins;
        private int _star;

        public int LevelNumber { get => _levelNumber; set => _levelNumber = value; }
        public int CountPlayed { get => _countPlayed; set => _countPlayed = value; }

        public float Score
        {
            get { return _score; }
            set 
            { 
                _score = value;

                if(_score > _bestScore) _bestScore = _score;
            }
        }

        /// <summary>
        /// Setting BestScore directly skips the comparison in Score.
        /// </summary>
        public float BestScore { get => _bestScore; set => _bestScore = value; }

        public float Time
        {
            get { return _time; }
            set 
            { 
                _time = value;
                // A BestTime of 0 means none is recorded yet, so the first time becomes the best.
                // Example: 30 sets best 30, then 25 lowers it, and 40 leaves 25.
                if (_bestTime == 0) _bestTime = Time;
                if (_time < _bestTime) _bestTime = _time;
            }
        }
        public float BestTime { get => _bestTime; set => _bestTime = value; }
        public int Coins { get => _coins; set => _coins = value; }
        public int Star 
        { 
            get { return _star; } 
            set 
            { 
                // Lower values are ignored: from 2, setting 1 keeps 2.
                if (value > _star) _star = value; 
            } 
        }
    }
}
