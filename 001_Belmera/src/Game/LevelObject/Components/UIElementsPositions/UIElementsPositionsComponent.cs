/*
 * Builds a prefab-to-entry lookup when a state activates and clears it on deactivation, so
 * GetUIElementPositionFor answers only from the active state's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UIElementsPositions {

[DisallowMultipleComponent]
public class UIElementsPositionsComponent :BaseComponent<UIElementsPositionsComponentState,UIElementsPositionsComponentStateType> {
    
    private Dictionary<GameObject, UIElementPosition> _activeElementPositions;

    protected override void Awake() {
        base.Awake();
        _activeElementPositions = new Dictionary<GameObject, UIElementPosition>();
    }

    protected override void ActivateCurrentState() {
        foreach (UIElementPosition elementPosition in CurrentState.ElementsPositions) {
            // Dictionary.Add throws on a repeated or null prefab, so each prefab may appear at
            // most once per state.
            _activeElementPositions.Add(elementPosition.ElementPrefab, elementPosition);
        }
    }

    protected override void OnActivationComplete() {
    }

    protected override void DeactivateCurrentState() {
        _activeElementPositions.Clear();
    }

    public UIElementPosition GetUIElementPositionFor(GameObject elementPrefab) {
        // An unknown prefab yields null rather than an exception, so callers must check the
        // result.
        if (_activeElementPositions.ContainsKey(elementPrefab)) {
            return _activeElementPositions[elementPrefab];
        }

        return null;
    }
}

}
