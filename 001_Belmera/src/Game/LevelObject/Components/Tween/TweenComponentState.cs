/*
 * Serializable state holding the tween asset that TweenComponent asks for a sequence on
 * activation.
 */
using System;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tween {

[Serializable]
public class TweenComponentState : BaseComponentState<TweenComponentStateType> {

    [SerializeField]
    private ScriptableTween _scriptableTween;

    public ScriptableTween ScriptableTween => _scriptableTween;
}

}
