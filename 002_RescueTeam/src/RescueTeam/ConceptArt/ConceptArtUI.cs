/*
 * Shows one concept-art thumbnail and reports each toggle change to the scene's
 * ConceptArtController, which uses Toggle.isOn to add or remove this entry.
 */
using UnityEngine.UI;
using UnityEngine;
using Belmera.Utils.Singleton;

namespace RescueTeam.ConceptArt
{
    public class ConceptArtUI : MonoBehaviour
    {
        [SerializeField] private Image _image;
        public Toggle Toggle;
        [HideInInspector] public string ArtName;

        public void Init(Sprite sprite, string name)
        {
            _image.sprite = sprite;
            ArtName = name;
            Toggle.onValueChanged.AddListener(value => {
                SceneSingleton<ConceptArtController>.Instance.SelectedArt(this);
            });
        }
    }
}
