/*
 * A component that looks up and keeps its object's SpriteRenderer on Awake.
 */
using UnityEngine;

namespace RescueTeam.Level
{
    public class BonusTrailRenderer : MonoBehaviour
    {
        private SpriteRenderer _spriteRenderer;
        
        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
