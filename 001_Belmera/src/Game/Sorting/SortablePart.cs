/*
 * Gives a sprite part a height-based ordering and a list of the renderers it owns, and registers
 * it with the scene Sorter while it is enabled. Awake keeps only child renderers on the
 * "LevelObjects" sorting layer whose nearest SortablePart ancestor is this one, so nested parts do
 * not claim each other's renderers. OnEnable adds the part to the Sorter, and OnDisable removes it
 * if a Sorter still exists.
 */
using Belmera.Utils.Singleton;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Belmera.Game.Sorting
{
    public class SortablePart : MonoBehaviour, IComparable<SortablePart>
    {
        [SerializeField]
        private List<Vector3> _corners;

        /// <summary>
        /// The setter only takes effect outside play mode; at runtime an assignment is silently
        /// ignored.
        /// </summary>
        public List<Vector3> Corners { get { return _corners; } set { if (!Application.isPlaying) { _corners = value; } } }

        /// <summary>
        /// Corners are read by index (left 0, up 1, down 2, right 3) and converted to world space,
        /// so the list needs at least four entries.
        /// </summary>
        private Vector3 LeftCorner => transform.TransformPoint(_corners[0]);
        private Vector3 DownCorner => transform.TransformPoint(_corners[2]);
        private Vector3 RightCorner => transform.TransformPoint(_corners[3]);
        private Vector3 UpCorner => transform.TransformPoint(_corners[1]);

        public List<Renderer> AffectedRenderers { get; private set; }
        public int CompareTo(SortablePart other)
        {
            if (this == other)
            {
                return 0;
            }
            // A part with a smaller y compares as greater, so an ascending sort puts higher parts
            // first. Two different parts with equal y both return -1.
            int isBelow = 1;
            if (transform.position.y < other.transform.position.y)
            {
                return isBelow;
            }
            return -1 * isBelow;
        }

        private void Awake()
        {
            AffectedRenderers = new List<Renderer>();
            foreach (var targetRenderer in GetComponentsInChildren<Renderer>(true))
            {
                if (targetRenderer.sortingLayerName != "LevelObjects" || (targetRenderer.gameObject.GetComponentInParent<SortablePart>() != this))
                {
                    continue;
                }
                AffectedRenderers.Add(targetRenderer);
            }
        }

        private void OnEnable()
        {
            SceneSingleton<Sorter>.Instance.AddSortablePart(this);
        }

        private void OnDisable()
        {
            if (SceneSingleton<Sorter>.Instance != null)
            {
                SceneSingleton<Sorter>.Instance.RemoveSortablePart(this);
            }
        }
    }
}
