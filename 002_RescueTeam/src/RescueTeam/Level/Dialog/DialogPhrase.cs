using System;
using UnityEngine;

namespace RescueTeam.Level.Dialog
{
    /*
     * This script contains information about the phrase that will be depicted on the screen:
     * the phrase image, phrase key, and phrase position.
     */
    [Serializable]
    public class DialogPhrase
    {
        /// <summary>
        /// Serialized data for one dialog phrase: portrait, localization key and text position.
        /// </summary>
        [SerializeField] private Sprite _dialogImage;
        [SerializeField] private string _dialogKey;
        [SerializeField] private TextPosition _PhrasePosition;
        
        /*
         * There are only two text positions.
         */
        public enum TextPosition
        {
            Centre,
            Lower
        }
       
        public Sprite DialogImage { get { return _dialogImage; } }
        public string DialogKey { get { return _dialogKey; } }
        public TextPosition PhrasePosition { get { return _PhrasePosition; } }
    }
}
