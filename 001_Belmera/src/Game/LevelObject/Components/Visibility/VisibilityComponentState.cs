/*
 * Serializable state with no fields; only its state type matters.
 */
using System;

namespace Belmera.Game.LevelObject.Components.Visibility {

[Serializable]
public class VisibilityComponentState : BaseComponentState<VisibilityComponentStateType> {
}

}
