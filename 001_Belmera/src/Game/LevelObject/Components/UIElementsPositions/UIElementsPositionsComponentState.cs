/*
 * Serializable state listing UI element placement entries; UIElementsPositionsComponent indexes
 * them by prefab when this state activates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UIElementsPositions {

[Serializable]
public class UIElementsPositionsComponentState : BaseComponentState<UIElementsPositionsComponentStateType> {

    [SerializeField]
    private List<UIElementPosition> _elementsPositions;

    public List<UIElementPosition> ElementsPositions => _elementsPositions;
}

}
