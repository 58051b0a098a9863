/*
 * Plays one configured clip when the pointer enters this UI element and another when it is
 * clicked; nothing plays when the scene has no audio manager.
 */
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RescueTeam.Sounds
{
    public class SoundsButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
    {
        public AudioData _mouseEnter;
        public AudioData _mouseClick;

        public void OnPointerEnter(PointerEventData eventData)
        {
            SceneSingleton<AudioManager>.Instance?.PlaySound(_mouseEnter);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SceneSingleton<AudioManager>.Instance?.PlaySound(_mouseClick);
        }
    }
}
