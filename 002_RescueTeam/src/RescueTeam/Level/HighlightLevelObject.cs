/*
 * Moves and rescales this object to highlight a level object with the given sprite. The child
 * SpriteRenderer is looked up on first use and reused afterwards.
 */
using UnityEngine;

namespace RescueTeam.Level
{
    public class HighlightLevelObject : MonoBehaviour
    {
        private SpriteRenderer _spriteRenderer;
        
        public void ShowHighlight(Sprite sprite, Vector3 position, Vector3 scale)
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            }
            _spriteRenderer.sprite = sprite;
            transform.position = position;
            transform.localScale = scale;
        }
    }
}
