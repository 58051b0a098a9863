/*
 * Fills this object with one guide cell per level guide from the scene's GuideUI when it starts.
 * Each cell is instantiated from the template and parented without keeping world position.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using Guide = RescueTeam.Guide.Guide;

namespace RescueTeam.Guide

{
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
            var guides = SceneSingleton<GuideUI>.Instance.LevelGuides;
            foreach (var guide in guides)
            {
                var guideInstance = Instantiate(_guidCell);
                
                guideInstance.transform.SetParent(gameObject.transform, false);
                // Assigned before SetActive(true) because, with an inactive template,
                // GuideCell.OnEnable reads GuideInfo at the moment of activation.
                guideInstance.GetComponent<GuideCell>().GuideInfo = guide;
                guideInstance.SetActive(true);

                _gridLevel.Add(_guidCell);
            }
        }
    }
}
