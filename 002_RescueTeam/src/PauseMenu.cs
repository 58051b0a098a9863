/*
 * Keeps a private flag for whether the pause menu is open, cleared to false in Awake, and exposes
 * OpenPauseMenu as a public entry point.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Resources;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;

public class PauseMenu : MonoBehaviour
{
    private bool _pauseMenuOpen;


    private void Awake()
    {
        _pauseMenuOpen = false;
    }

    // EVENTS START

    public void OpenPauseMenu()
    {
    }
}
