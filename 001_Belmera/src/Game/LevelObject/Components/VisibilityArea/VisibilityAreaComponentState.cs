/*
 * Serializable area state that adds the effect VisibilityComponent checks for Show when this area
 * covers it.
 */
using System;
using Belmera.Game.LevelObject.Components.Common.Areas;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.VisibilityArea {

[Serializable]
public class VisibilityAreaComponentState : AbstractAreaComponentState {

    [SerializeField]
    private VisibilityAreaEffect _visibilityAreaEffect;

    public VisibilityAreaEffect VisibilityAreaEffect => _visibilityAreaEffect;
}

}
