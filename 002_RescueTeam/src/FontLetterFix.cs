/*
 * Editor context-menu action that rebuilds a font's glyph table, adding _fixAdvance to the advance
 * of one letter and copying the index, uv and vert rectangles of every glyph into fresh
 * CharacterInfo entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FontLetterFix : MonoBehaviour
{
    [SerializeField] private Font _font;
    [SerializeField] private int _fixAdvance;
    [SerializeField] private string _letter;

    [ContextMenu("ChangeLetterAdvance")]
    public void ChangeLetterAdvance()
    {
        var oldCharactersList = new List<CharacterInfo>();
        var newCharactersList = new List<CharacterInfo>();

        oldCharactersList = _font.characterInfo.ToList();

        foreach (var character in _font.characterInfo)
        {
            var newCharacter = new CharacterInfo();

            // Only the first character of _letter is compared with each glyph's index. For
            // example, an advance of 12 with _fixAdvance 3 becomes 15, and a negative offset
            // narrows the letter.
            if (character.index == _letter[0])
            {
                newCharacter.advance = character.advance + _fixAdvance;
            }
            else
            {
                newCharacter.advance = character.advance;
            }

            newCharacter.index = character.index;
            newCharacter.uv.x = character.uv.x;
            newCharacter.uv.y = character.uv.y;
            newCharacter.uv.width = character.uv.width;
            newCharacter.uv.height = character.uv.height;
            newCharacter.vert.x = character.vert.x;
            newCharacter.vert.y = character.vert.y;
            newCharacter.vert.width = character.vert.width;
            newCharacter.vert.height = character.vert.height;

            newCharactersList.Add(newCharacter);
        }

        // The font changes only through this assignment of a whole new array. CharacterInfo fields
        // not copied above keep their defaults in the new entries.
        _font.characterInfo = newCharactersList.ToArray();
    }
}
