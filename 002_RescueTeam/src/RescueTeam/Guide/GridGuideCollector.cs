/*
 * Fills this object with one guide cell per collector-level guide from the scene's GuideUI when it
 * starts. Each cell is instantiated from the template and parented without keeping world position.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using Guide = RescueTeam.Guide.Guide;

namespace RescueTeam.Guide

{
    public class GridGuideCollector : MonoBehaviour
    {
        [SerializeField] private GameObject _guidCell;
        private List<GameObject> _gridCollectorLevel;

        private void Start()
        {
            GenerateGridCollectorLevel();
        }

        public void GenerateGridCollectorLevel()
        {
            _gridCollectorLevel = new List<GameObject>();
            var guides = SceneSingleton<GuideUI>.Instance.CollectorLevelGuides;
            foreach (var guide in guides)
            {
                var guideInstance = Instantiate(_guidCell);
                
                guideInstance.transform.SetParent(gameObject.transform, false);
                // Assigned before SetActive(true) because, with an inactive template,
                // GuideCell.OnEnable reads GuideInfo at the moment of activation.
                guideInstance.GetComponent<GuideCell>().GuideInfo = guide;
                guideInstance.SetActive(true);

                _gridCollectorLevel.Add(_guidCell);
            }
        }
    }
}
