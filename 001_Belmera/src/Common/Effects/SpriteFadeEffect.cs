/*
 * Cross-fades a SpriteRenderer whenever its sprite changes: a child renderer made in Awake keeps
 * showing the previous sprite and fades out while the original's alpha rises. A coroutine started
 * in OnEnable compares the current sprite with the last one seen, at the end of each frame; a
 * change resets progress to 0, and later frames add frame time until it reaches 1, when the child
 * is hidden. OnDisable stops the coroutine, sets the original's colour to white and hides the
 * child.
 */
using System.Collections;
using UnityEngine;

namespace Belmera.Common.Effects
{
    public class SpriteFadeEffect : MonoBehaviour
    {
        private SpriteRenderer _originalRenderer;
        private SpriteRenderer _effectRenderer;

        private Sprite _targetSprite;

        private float _transitionProgress;

        private Animator _animator;

        private Coroutine _effectCoroutine;

        private void Awake()
        {
            _animator = GetComponentInParent<Animator>();
            _originalRenderer = GetComponent<SpriteRenderer>();
            // Starting at 1 means no fade runs until the first sprite change.
            _transitionProgress = 1;
            
            // The child starts inactive and copies the original's sorting layer and order so it
            // draws in the same place in the sorting.
            var fadeEffectGameObject = new GameObject("FadeEffect");
            fadeEffectGameObject.transform.SetParent(transform, false);
            fadeEffectGameObject.transform.position = transform.position;
            fadeEffectGameObject.SetActive(false);
            
            _effectRenderer = fadeEffectGameObject.AddComponent<SpriteRenderer>();
            _effectRenderer.sortingLayerName = _originalRenderer.sortingLayerName;
            _effectRenderer.sortingOrder = _originalRenderer.sortingOrder;
        }

        private void OnEnable ()
        {
            _effectRenderer.gameObject.SetActive(false);
            // Sets the current sprite as the baseline, so the sprite present on enable does not
            // count as a change.
            _effectRenderer.sprite = _originalRenderer.sprite;
            _targetSprite = _originalRenderer.sprite;
            _effectCoroutine = StartCoroutine(UpdateEffect());
        }

        private void OnDisable ()
        {
            StopCoroutine(_effectCoroutine);
            _originalRenderer.color = Color.white;
            _effectRenderer.gameObject.SetActive(false);
        }

        private IEnumerator UpdateEffect()
        {
            var wait = new WaitForEndOfFrame();
            while (true)
            {
                yield return wait;
                
                var isSpriteChanged = false;

                if (_targetSprite != _originalRenderer.sprite)
                {
                    // Example: when the sprite goes from A to B, the child shows A and B becomes
                    // the sprite to compare against; a change during a fade restarts progress at
                    // 0.
                    _effectRenderer.sprite = _targetSprite;
                    _targetSprite = _originalRenderer.sprite;
                    _effectRenderer.gameObject.SetActive(true);
                    isSpriteChanged = true;
                    _transitionProgress = 0;
                }

                // No fade runs while progress is at 1; a fade takes one second.
                if (_transitionProgress >= 1)
                {
                    continue;
                }

                _transitionProgress = Mathf.Min(1, _transitionProgress + Time.deltaTime);

                // Copied on every fade frame so the child follows any sorting order change on the
                // original.
                _effectRenderer.sortingOrder = _originalRenderer.sortingOrder;

                var renderColor = _originalRenderer.color;
                // Example: at progress 0.25 the original is drawn at alpha 0.25 and the child at
                // 0.75.
                renderColor.a = _transitionProgress;
                _originalRenderer.color = renderColor;

                renderColor = _effectRenderer.color;
                renderColor.a = 1f - _transitionProgress;
                _effectRenderer.color = renderColor;

                // On the frame of a change the hide step is skipped, so the child stays visible
                // even if one long frame took progress to 1.
                if (isSpriteChanged)
                {
                    continue;
                }
                    
                if (_transitionProgress >= 1)
                {
                    _effectRenderer.gameObject.SetActive(false);
                }
            }
        }
    }
}
