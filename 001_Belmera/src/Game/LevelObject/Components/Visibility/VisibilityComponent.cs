/*
 * Keeps the set of visibility areas that currently cover the object, fed by
 * VisibilityAreaComponent through AddArea and RemoveArea, and recomputes visibility after each
 * change. Activating a state empties the set, and the value is recomputed once activation
 * completes. Until a state exists, changes only update the set. The object starts as visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.VisibilityArea;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Visibility {

/// <summary>
/// Visible unless it is covered only by Hide areas. Visible and Hidden events are sent only when the
/// computed value changes.
/// </summary>
public class VisibilityComponent : BaseComponent<VisibilityComponentState, VisibilityComponentStateType>,
    IComponentAffectedByArea {

    private bool _visible;
    private HashSet<VisibilityAreaComponent> _visibilityAreas;

    public bool Visible => _visible;
    /// <summary>
    /// The point that area checks test against, taken from this transform's position.
    /// </summary>
    public Vector3 AffectedPoint => transform.position;

    protected override void Awake() {
        base.Awake();
        _visibilityAreas = new HashSet<VisibilityAreaComponent>();
        _visible = true;
    }

    protected override void ActivateCurrentState() {
        // Areas registered under a previous state stop counting until they are added again.
        _visibilityAreas.Clear();
    }

    protected override void OnActivationComplete() {
        RefreshVisibility();
    }

    protected override void DeactivateCurrentState() {
    }

    public void AddArea(VisibilityAreaComponent visibilityAreaComponent) {
        _visibilityAreas.Add(visibilityAreaComponent);
        RefreshVisibility();
    }

    public void RemoveArea(VisibilityAreaComponent visibilityAreaComponent) {
        _visibilityAreas.Remove(visibilityAreaComponent);
        RefreshVisibility();
    }

    private void RefreshVisibility() {
        if (CurrentState == null) {
            return;
        }

        bool visible;
        switch (CurrentState.StateType) {
            case VisibilityComponentStateType.HiddenIfFullyInInvisibleAreas: {
                // Example: one Hide and one Show area give visible, two Hide areas give hidden,
                // and no areas give visible.
                visible = _visibilityAreas.Count == 0 || _visibilityAreas.Any(area =>
                    area.VisibilityAreaEffect == VisibilityAreaEffect.Show);
                break;
            }
            default:
                // Only the HiddenIfFullyInInvisibleAreas state type is handled. Adding a new state
                // type needs a case here.
                throw new ArgumentOutOfRangeException();
        }

        // Comparing with the stored value stops repeated adds of the same area from sending
        // duplicate events.
        if (_visible == visible) {
            return;
        }

        _visible = visible;
        EventManager.Instance?.DispatchEvent(new VisibilityComponentEvent(
            _visible ? VisibilityComponentEventType.Visible : VisibilityComponentEventType.Hidden, this));
    }
}

}
