/*
 * Keeps visibility components in step with this area. After activation and after each area change,
 * components that have left the area remove it and every component still inside adds it.
 * Deactivation removes the area from every component it last affected. Activate and deactivate
 * events are dispatched around these steps.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.VisibilityArea {

public class VisibilityAreaComponent : AbstractAreaComponent<VisibilityAreaComponentState, VisibilityComponent> {

    /// <summary>
    /// Components this area was last added to, kept so that registrations can be undone later.
    /// </summary>
    private HashSet<VisibilityComponent> _lastAffectedComponents;

    public VisibilityAreaEffect VisibilityAreaEffect => CurrentState.VisibilityAreaEffect;

    public IEnumerable<Area> areas => CurrentState.Areas;

    protected override void Awake() {
        base.Awake();
        _lastAffectedComponents = new HashSet<VisibilityComponent>();
    }

    protected override void OnActivationComplete() {
        base.OnActivationComplete();
        UpdateAffectedObjects();
        EventManager.Instance.DispatchEvent(new VisibilityAreComponentEvent(VisibilityAreComponentEventType.Activate, this));
    }

    protected override void DeactivateCurrentState() {
        base.DeactivateCurrentState();
        foreach (VisibilityComponent component in _lastAffectedComponents) {
            component.RemoveArea(this);
        }
        EventManager.Instance?.DispatchEvent(new VisibilityAreComponentEvent(VisibilityAreComponentEventType.Diactivate, this));
    }

    protected override void OnAreasChanged() {
        base.OnAreasChanged();
        UpdateAffectedObjects();
    }

    private void UpdateAffectedObjects() {
        // After this line the set holds only the components that are no longer affected.
        _lastAffectedComponents.ExceptWith(AffectedComponents);

        foreach (VisibilityComponent component in _lastAffectedComponents) {
            component.RemoveArea(this);
        }

        _lastAffectedComponents.Clear();
        _lastAffectedComponents.UnionWith(AffectedComponents);

        foreach (VisibilityComponent component in _lastAffectedComponents) {
            // Components still inside get AddArea again; since VisibilityComponent stores areas in
            // a set and dispatches only on change, this just triggers a recompute.
            component.AddArea(this);
        }
    }
}

}
