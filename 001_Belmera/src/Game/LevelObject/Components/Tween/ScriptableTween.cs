/*
 * Asset base class; subclasses build the DOTween sequence a tween component plays.
 */
using DG.Tweening;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tween {

public abstract class ScriptableTween : ScriptableObject {

    public abstract Sequence GetTweenSequenceFor(TweenComponent tweenComponent);
}

}
