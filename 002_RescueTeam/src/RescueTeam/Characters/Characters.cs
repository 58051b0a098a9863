/*
 * Scene singleton for a character gallery. Start creates ten icon entries under this object, each
 * with its icon and a localized name from keys personage0 to personage9. Selecting an entry or
 * stepping left or right sets an index, and that index picks the large image, name and description
 * shown.
 */
using System.Collections.Generic;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Characters
{
    public class Characters : SceneSingleton<Characters>
    {

        [SerializeField]
        private GameObject _characterIcon;

        [SerializeField]
        private Image _image;
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Text _descr;

        [SerializeField]
        private List<Sprite> _icons;
        [SerializeField]
        private List<Sprite> _images;

        private string _iconBigKey = "persimage";
        private string _descriptionKey = "persdesctext";
        private string _personageName = "personage";

        private int currentIndex;

        private List<GameObject> _characters;

        protected override void Init()
        {
        }

        private void Start()
        {
            _characters = new List<GameObject>();
            // The count is fixed at ten, so _icons needs at least ten sprites.
            for (int i = 0; i < 10; i++)
            {
                var charObject = Instantiate(_characterIcon);
                charObject.transform.SetParent(gameObject.transform, false);
                charObject.GetComponent<Image>().sprite = _icons[i];
                charObject.GetComponentInChildren<Text>().text = SceneSingleton<LocalizationManager>.Instance.GetString(_personageName + i);
                _characters.Add(charObject);
                charObject.SetActive(true);
            }
        }

        public void LoadCharacterDescr(GameObject character)
        {
            currentIndex = _characters.IndexOf(character);
            SetCharacterDescr();
        }

        public void GetCharacter(int diff)
        {
            currentIndex += diff;
            // Wraps around: with ten entries, stepping +1 from 9 gives 0 and stepping -1 from 0
            // gives 9.
            if (currentIndex > _characters.Count - 1) currentIndex = 0;
            else if (currentIndex < 0) currentIndex = _characters.Count - 1;
            SetCharacterDescr();
        }

        private void SetCharacterDescr()
        {
            _image.sprite = _images[currentIndex];
            _name.text = SceneSingleton<LocalizationManager>.Instance.GetString(_personageName + currentIndex);
            // Each literal backslash-n sequence in the localized text becomes a blank line.
            _descr.text = SceneSingleton<LocalizationManager>.Instance.GetString(_descriptionKey + currentIndex).Replace("\\n", "\n\n");
        }
    }
}
