/*
 * Serializable entry pairing a UI element prefab with the position and scale to use for it; the
 * position field carries a DraggablePoint attribute.
 */
using System;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UIElementsPositions {

[Serializable]
public class UIElementPosition {
    [SerializeField]
    private GameObject _elementPrefab;

    [SerializeField]
    [DraggablePoint(true, 0.1f)]
    private Vector3 _elementPosition;

    [SerializeField]
    private Vector3 _elementScale;

    public GameObject ElementPrefab => _elementPrefab;
    public Vector3 ElementPosition => _elementPosition;
    public Vector3 ElementScale => _elementScale;
}

}
