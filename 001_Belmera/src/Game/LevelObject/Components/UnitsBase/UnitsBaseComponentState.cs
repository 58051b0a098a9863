/*
 * Serializable state with no fields beyond its state type.
 */
using System;

namespace Belmera.Game.LevelObject.Components.UnitsBase {

[Serializable]
public class UnitsBaseComponentState : BaseComponentState<UnitsBaseStateType> {

}

}
