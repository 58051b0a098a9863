/*
 * Narrows the base blocked-path hint to clicks on level objects whose work waypoint is blocked,
 * and drops clicks that an active arrow tutorial doesn't point at. Each accepted click stops the
 * previous hint coroutine and clears its points before a new one starts, so one hint plays at a
 * time.
 */
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Game.LevelObject.Components.Work.Waypoint;
using Belmera.Utils.Singleton;

namespace RescueTeam.UI
{
    public class BlockedPathDrawerRT : Belmera.Game.UI.BlockedPathDrawer
    {
        #region Events handlers

        protected override void OnLevelMouseEventHandler(Belmera.Game.Level.LevelMouseEvent levelMouseEvent)
        {
            // Only a click on a level object starts the hint; all other mouse events are
            // ignored.
            if (levelMouseEvent.EventSubtype != Belmera.Game.Level.LevelMouseEventType.MouseDown)
                return;

            LevelObject levelObject = levelMouseEvent.Target as LevelObject;
            if (levelObject == null)
                return;

            // While an arrow tutorial is running, only objects sharing at least one tag with the
            // tutorial's Tag react; another tutorial type, or no tutorial at all, lets every
            // object through.
            if (SceneSingleton<TutorialController>.Instance.CurrentTutorial != null && 
                SceneSingleton<TutorialController>.Instance.CurrentTutorial.TutorialType == Level.Tutorial.LevelTutorial.TypeOftutorial.WithArrow && 
                !SceneSingleton<TutorialController>.Instance.CurrentTutorial.Tag.HasIntersection(levelObject.TagCollection))
                return;
            
            WorkWaypointComponent waypointComponent = levelObject.GetComponent<WorkWaypointComponent>();

            if (waypointComponent == null || !waypointComponent.Blocked)
                return;

            VisibilityComponent visibilityComponent = levelObject.GetComponent<VisibilityComponent>();
            
            // Objects without a visibility component count as visible; only one that has the
            // component and reports hidden is skipped.
            if (visibilityComponent != null && !visibilityComponent.Visible)
                return;
            
            if (_pointsCoroutine != null)
                StopCoroutine(_pointsCoroutine);

            ClearPoints();
            _pointsCoroutine = StartCoroutine(ShowPoints(levelObject));
        }

        #endregion
    }
}
