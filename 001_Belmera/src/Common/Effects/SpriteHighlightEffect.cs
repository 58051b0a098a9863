/*
 * Raises and lowers a "_Highlight" float on the sprite's material. While the flag set by
 * StartEffect is on, a coroutine adds 0.02 per frame until the value reaches 1.25; after
 * CancelEffect it subtracts 0.02 per frame until the value is back at 1. Frames run only while the
 * component is enabled.
 */
using System.Collections;
using UnityEngine;

namespace Belmera.Common.Effects
{
    public class SpriteHighlightEffect : MonoBehaviour
    {
        private float _currentHighlightRate;
        private bool _isRunning;

        private Material _material;
        private SpriteRenderer _renderer;
        private Coroutine _effectCoroutine;

        public void StartEffect()
        {
            _isRunning = true;
        }

        public void CancelEffect()
        {
            _isRunning = false;
        }

        private void Awake()
        {
            _currentHighlightRate = 1;
            
            _renderer = GetComponent<SpriteRenderer>();
            // Renderer.material gives this renderer its own material instance, so the highlight
            // changes only this sprite.
            _material = _renderer.material;
        }

        private void OnEnable()
        {
            _effectCoroutine = StartCoroutine(UpdateEffect());
        }

        private void OnDisable ()
        {
            StopCoroutine(_effectCoroutine);
        }
        
        private IEnumerator UpdateEffect()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                
                if (_isRunning)
                {
                    if (_currentHighlightRate < 1.25f)
                    {
                        // Example: starting from 1, thirteen steps take the value to about 1.26,
                        // the first value that is not below 1.25.
                        _currentHighlightRate += 0.02f;
                        _material.SetFloat("_Highlight", _currentHighlightRate);
                    }
                    continue;    
                }

                // Float steps may stop the value just below 1 rather than at exactly 1.
                if (_currentHighlightRate <= 1f)
                {
                    continue;
                }

                _currentHighlightRate -= 0.02f;
                _material.SetFloat("_Highlight", _currentHighlightRate);
            }
        }
    }
}
