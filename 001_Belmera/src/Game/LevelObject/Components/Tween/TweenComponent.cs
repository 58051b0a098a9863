/*
 * When a state activates, plays the sequence built by that state's tween asset, dispatching
 * TweenStart once it begins and TweenComplete when it finishes; deactivation kills whatever is
 * still playing.
 */
using DG.Tweening;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.Tween {

public class TweenComponent : BaseComponent<TweenComponentState, TweenComponentStateType> {

    private Sequence _tweenSequence;

    protected override void ActivateCurrentState() {

        // A null state, or an asset that returns null, leaves nothing playing and sends no event.
        _tweenSequence = CurrentState?.ScriptableTween.GetTweenSequenceFor(this);
        
        if (_tweenSequence == null) {
           return; 
        }

        _tweenSequence.onComplete += OnTweenComplete;
        _tweenSequence.onKill += OnTweenKill;
        _tweenSequence.Play();
        
        EventManager.Instance.DispatchEvent(new TweenComponentEvent(TweenComponentEventType.TweenStart, this));
    }

    private void OnTweenKill() {
        // Clearing the reference lets DeactivateCurrentState skip the Kill call for a sequence
        // that is already gone.
        _tweenSequence = null;
    }

    private void OnTweenComplete() {
        EventManager.Instance.DispatchEvent(new TweenComponentEvent(TweenComponentEventType.TweenComplete, this));
    }

    protected override void OnActivationComplete() {
    }

    protected override void DeactivateCurrentState() {
        // Kill(false) stops without completing, so onComplete does not run and no TweenComplete is
        // sent.
        _tweenSequence?.Kill(false);
        _tweenSequence = null;
    }
}

}
