/*
 * Inspector entry that decides whether a level object falls under a bonus. It matches when the
 * object's tag collection contains the tags of a reference level object and the object's current
 * state name is in the selected states list. The reference component is looked up from the
 * assigned GameObject on first use and cached for later calls.
 */
using System;
using System.Linq;
using Belmera.Game.LevelObject;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses
{
    [Serializable]
    public class AffectedLevelObject
    {
        #region Serialized fields

        [SerializeField] private GameObject _targetGameObject;
        [SerializeField, StatesListSelector(nameof(_targetGameObject))] private LevelObjectStatesList _levelObjectStatesList;

        #endregion

        private LevelObject.LevelObject _targetLevelObject;

        #region Public methods

        public bool IsLevelObjectAffected(LevelObject.LevelObject levelObject)
        {
            if (_targetLevelObject == null)
            {
                _targetLevelObject = _targetGameObject.GetComponent<LevelObject.LevelObject>();
            }

            return levelObject.TagCollection.Contains(_targetLevelObject.TagCollection) &&
                   _levelObjectStatesList.Contains(levelObject.CurrentStateName);
        }

        #endregion
    }
}
