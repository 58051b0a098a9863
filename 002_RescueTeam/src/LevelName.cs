/*
 * Fills a UI text once at start with the localized "LevelName" string, replacing every "%i" in it
 * with the current level number from StoryLineManager.
 */
using Belmera.Common.Localization;
using RescueTeam.Level.GlobalMap;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class LevelName : MonoBehaviour {

    [SerializeField]
    Text _levelNameText;

    public void Start()
    {
        string levelName = LocalizationManager.Instance.GetString("LevelName");

        levelName = levelName.Replace("%i", (StoryLineManager.Instance.GetLevelNumber()).ToString());

        this._levelNameText.text = levelName;
    }
}
