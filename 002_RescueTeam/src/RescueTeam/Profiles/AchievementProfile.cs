/*
 * Serializable progress record for one achievement: its name, the count reached so far, and
 * whether it is completed. The properties simply read and write the fields.
 */
using System;

namespace RescueTeam.Profiles
{
    [Serializable]
    public class AchievementProfile
    {
        private string _name;
        private int _currentCount;
        private bool _isCompleted;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int CurrentCount
        {
            get { return _currentCount; }
            set { _currentCount = value; }
        }
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set { _isCompleted = value; }
        }

    }
}
