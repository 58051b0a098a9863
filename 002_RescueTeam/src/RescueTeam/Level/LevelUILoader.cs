/*
 * Creates this level's UI and collects level objects tagged Darkness or Cloud. Awake runs before
 * Start and builds the empty list and the two-name tag set. Start instantiates the UI prefab as a
 * child of this object and points its Canvas at the main camera. GetGameObjectForDeactivate reads
 * the scene's Level singleton and keeps each object whose tags share a name with that set.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.LevelObject;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace RescueTeam.Level
{
    public class LevelUILoader : MonoBehaviour
    {
        [SerializeField] private GameObject _prefabForUI;
        
        private TagCollection _tags;
        
        private GameObject _levelUI;
        private List<GameObject> _gameObjectsForDeactivate;

        private void Start()
        {
            var levelUI = Instantiate(_prefabForUI);
            _levelUI = levelUI;
            levelUI.transform.SetParent(this.transform);
            // The prefab's root must carry a Canvas, or GetComponent returns null here and the
            // assignment throws.
            levelUI.GetComponent<Canvas>().worldCamera = Camera.main;
        }

        private void Awake()
        {
            _gameObjectsForDeactivate = new List<GameObject>();

            List<string> names = new List<string> { "Darkness", "Cloud"};
            _tags = new TagCollection(names);
        }

        private void GetGameObjectForDeactivate()
        {
            List<LevelObject> levelObjects = SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelObjects.ToList();
            
            // Each call appends without clearing the list, so a second call adds the same objects
            // again.
            foreach (var levelObject in levelObjects)
            {
                if (!levelObject.TagCollection.HasIntersection(_tags)) continue;
                
                _gameObjectsForDeactivate.Add(levelObject.gameObject);
            }
        }
    }
}
