// Stand-in for Unity's 2D colliders and Physics2D point queries: boxes and circles in world space by the transform's position and scale.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A collider's shape is placed by its transform's position and lossy scale; rotation is ignored.</summary>
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;

        /// <summary>The shape's centre in the transform's local units.</summary>
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        /// <summary>False for a disabled collider or one on an inactive GameObject, as they are out of the physics world.</summary>
        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && Contains(point);

        internal abstract bool Contains(Vector2 point);

        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 position = transform.position;
                return new Vector2(position.x + m_Offset.x * scale.x, position.y + m_Offset.y * scale.y);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = WorldCenter;
            return Math.Abs(point.x - center.x) <= Math.Abs(m_Size.x * scale.x) / 2f
                && Math.Abs(point.y - center.y) <= Math.Abs(m_Size.y * scale.y) / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        /// <summary>In local units; scaled by the larger of the transform's x and y scale.</summary>
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            float worldRadius = m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return Vector2.Distance(point, WorldCenter) <= worldRadius;
        }
    }

    public static class Physics2D
    {
        /// <summary>The enabled colliders on active GameObjects of the loaded scenes that contain the point, by increasing z.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();
    }
}
