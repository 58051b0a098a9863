/*
 * Asset holding the ordered levels of one story line; an entry's position plus one is its level
 * number.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RescueTeam.Level.GlobalMap
{
    [CreateAssetMenu(menuName = "GlobalMap/StoryLine", fileName = "StoryLine")]
    public class StoryLine : ScriptableObject
    {
        [SerializeField] List<LevelInfo> _storyLineList;

        public List<LevelInfo> StoryLineList => _storyLineList;
    }
}
