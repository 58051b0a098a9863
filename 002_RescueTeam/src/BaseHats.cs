/*
 * Keeps one hat image under this object for each unit standing on a base. Init must run first: it
 * stores the base component and sprite, resolves the cachable prefab and creates the list. ShowHat
 * then compares the base's unit count with the hats spawned so far. It takes missing hats from the
 * scene prefab cache and hands surplus ones back to it.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class BaseHats : MonoBehaviour
{
    [SerializeField]
    private GameObject _hatPrefab;

    private CachablePrefab _cachableHatPrefab;

    private List<GameObject> _spawnedHats;

    private Sprite _hatSprite;

    private UnitsBaseComponent _unitsBaseComponent;

    private Transform _parentTransform;

    public UnitsBaseComponent UnitsBaseComponent => _unitsBaseComponent;

    public void Init(UnitsBaseComponent unitBaseComponent, Sprite hatSprite)
    { 
        _hatSprite = hatSprite;
        _unitsBaseComponent = unitBaseComponent;
        _cachableHatPrefab = _hatPrefab.GetComponent<CachablePrefab>();
        _spawnedHats = new List<GameObject>();
        _parentTransform = GetComponent<Transform>();
    }

    public void ShowHat()
    {
        var unitsOnBaseCount = _unitsBaseComponent.UnitsOnBaseCount;
        if (unitsOnBaseCount > _spawnedHats.Count)
        {
            // Starts at the current count so only the missing hats are added; with 2 spawned and 5
            // on the base, three are fetched.
            for (int i = _spawnedHats.Count; i < unitsOnBaseCount; i++)
            {
                var hat = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_cachableHatPrefab);
                hat.GetComponent<Image>().sprite = _hatSprite;
                // Passing false keeps the hat's local layout instead of its world position.
                hat.transform.SetParent(_parentTransform, false);
                _spawnedHats.Add(hat);
            }
        }
        else
        {
            // Equal counts give zero here, so nothing is freed.
            var amountOfExtra = _spawnedHats.Count - unitsOnBaseCount;
            for (int i = 0; i < amountOfExtra; i++)
            {
                SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(_spawnedHats[0].GetComponent<CachablePrefab>());
                _spawnedHats.Remove(_spawnedHats[0]);
            }
        }
        
    }
}
