/*
 * Builds a paused DOTween sequence that flies an object to the nearest road waypoint while it
 * grows. The object starts at scale 0.32 and moves there in 1.2 seconds. Each child hops in place
 * twice at the same time.
 */
using Belmera.Game.LevelObject.Components.Tween;
using Belmera.Game.Road;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using DG.Tweening;
using UnityEngine;

namespace RescueTeam
{
    [CreateAssetMenu(menuName = "Belmera/Tween/ResourceTween", fileName = "ResourceTween")]
    public class ResourceTween : ScriptableTween
    {
        [SerializeField]
        private TagCollection _nearestWaypointTags;

        public override Sequence GetTweenSequenceFor(TweenComponent tweenComponent)
        {
            // An empty tag collection is passed as null rather than as an empty filter.
            var waypoint = SceneSingleton<Road>.Instance.GetNearestWaypoint(tweenComponent.transform.position, _nearestWaypointTags.Count > 0 ? _nearestWaypointTags : null);

            var seq = DOTween.Sequence();
            
            // Left paused so the caller decides when it plays.
            seq.Pause();

            tweenComponent.transform.localScale = new Vector3(0.32f, 0.32f, 0.32f); 
            seq.Append(tweenComponent.transform.DOMove(waypoint.Position, 1.2f));

            // At this point the sequence holds only the 1.2-second move, so the scale-up also
            // lasts 1.2 seconds. Each child's 1.0 plus 0.2-second jump pair matches it.
            seq.Insert(0, tweenComponent.transform.DOScale(1f, seq.Duration(true)));
            for (var i = 0; i < tweenComponent.transform.childCount; i++)
            {
                var child = tweenComponent.transform.GetChild(i);
                
                seq.Insert(0, child.DOLocalJump(Vector3.zero, 1.0f, 1, 1.0f).Append(child.DOLocalJump(Vector3.zero, 0.2f, 1, 0.2f)));
            }
            return seq;
        }
    }
}
