/*
 * Scrolls the map horizontally every frame by a direction set from buttons, and hides the left or
 * right button animator near each end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Map
{
    public class GlobalMapScroll : MonoBehaviour
    {
        [SerializeField]  private ScrollRect scrollRect;
        [SerializeField]  private Animator _leftButton;
        [SerializeField]  private Animator _rightButton;
        private float scrollDir;

        private void Awake()
        {
            // Time.timeScale is global, so this affects every object once this map object awakes.
            Time.timeScale = 1;
        }
        
        public void ScrollMap(float dir)
        {
            // The value is added once per frame as it is, not scaled by time; 0 stops the
            // scrolling.
            scrollDir = dir;
            
            // Pulls the position back inside the range Update accepts, so scrolling can resume
            // after it has run past an end.
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition, 0.001f, 0.999f);
        }
        
        private void Update()
        {
            // Once the position leaves 0 to 1, scrolling stops until ScrollMap clamps it back.
            if (scrollRect.horizontalNormalizedPosition >= 0 && scrollRect.horizontalNormalizedPosition <= 1)
            {
                scrollRect.horizontalNormalizedPosition += scrollDir;

                CheckButtons(scrollRect.horizontalNormalizedPosition);
            }
        }

        private void CheckButtons(float position)
        {
            // Buttons hide within 0.01 of either end.
            if (position <= 0.01)
            {
                _leftButton.SetBool("Hide", true);
            }
            else
            {
                _leftButton.SetBool("Hide", false);
            }
            
            if (position >= 0.99)
            {
                _rightButton.SetBool("Hide", true);
            }
            else
            {
                _rightButton.SetBool("Hide", false);
            }
        }
    }
}
