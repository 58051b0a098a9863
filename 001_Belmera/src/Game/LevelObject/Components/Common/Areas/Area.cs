/*
 * One circular area: a center offset local to the owning object, and a radius measured from that
 * center.
 */
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    [System.Serializable]
    public class Area
    {
        [SerializeField]
        [DraggablePoint(true, 0.1f)]
        private Vector3 _areaCenter;
        [SerializeField]
        [Radius("_areaCenter")]
        private float _areaRadius;

        public Vector3 AreaCenter => _areaCenter;
        public float AreaRadius => _areaRadius;
    }
}
