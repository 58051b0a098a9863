using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using Guide = RescueTeam.Guide.Guide;

namespace RescueTeam.Guide

{
    /// <summary>
    /// Creates one enabled cell per regular-level guide listed in GuideUI.
    /// </summary>
    public class GridGuide : MonoBehaviour
    {
        [SerializeField] private GameObject _guidCell;
        private List<GameObject> _gridLevel;

        private void Start()
        {
            GenerateGridLevel();
        }

        public void GenerateGridLevel()
        {
            _gridLevel = new List<GameObject>();
            var levelResult = SceneSingleton<GuideUI>.Instance.LevelGuides;
            foreach (var level in levelResult)
            {
                var guideInstance = Instantiate(_guidCell);
                
                guideInstance.transform.SetParent(gameObject.transform, false);
                guideInstance.GetComponent<GuideCell>().GuideInfo = level;
                guideInstance.SetActive(true);

                // Adds the template rather than the new instance, so this list never holds the
                // spawned cells.
                _gridLevel.Add(_guidCell);
            }
        }
    }
}
