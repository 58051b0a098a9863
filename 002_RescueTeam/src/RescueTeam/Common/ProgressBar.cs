/*
 * Exposes a UI Image's fill amount as a progress value. For example, setting 0.5 fills half the
 * image, and Unity keeps the amount within 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Common
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField] private Image _filledImage;

        public float NormalizedProgress
        {
            get
            {
                return _filledImage.fillAmount;
            }
            set
            {
                _filledImage.fillAmount = value;
            }
        }
    }
}
