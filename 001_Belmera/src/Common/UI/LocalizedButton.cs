/*
 * Keeps a Button's highlighted, pressed and disabled sprites in the current language, looking each
 * one up by its serialized image name. Outside play mode it uses the editor lookup; in play it
 * asks LocalizationManager, and while any of the three sprites is missing it listens for
 * LocalizationEvent and repeats the lookup on each ImageLoaded event. It stays subscribed until
 * all three are found, and OnDestroy removes the listener.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Belmera.Common.UI
{
  [RequireComponent(typeof(Button))]
  public class LocalizedButton : MonoBehaviour
  {
    #region Fields (3) 

    [SerializeField, LocalizationImageName]
    string _localizationButtonPressedName;

    [SerializeField, LocalizationImageName]
    string _localizationButtonHighlightedName;

    [SerializeField, LocalizationImageName]
    string _localizationButtonDisableName;
    #endregion Fields 

    #region Methods (4) 


    void Start()
    {
      UpdateButton();
    }

    void OnDestroy()
    {
      // A listener still waiting for a missing sprite must not reach this component once it is gone.
      EventManager.Instance?.RemoveEventListener<LocalizationEvent>(OnLocalizationEvent);
    }

    void OnLocalizationEvent(LocalizationEvent localizationEvent)
    {
      if ( localizationEvent.EventSubtype == LocalizationEventType.ImageLoaded)
      {
        UpdateButton();
      }      
    }

    void UpdateButton()
    {
      Button button = GetComponent<Button>();
      // Forcing SpriteSwap makes the three sprites take effect even if the button was set up with
      // another transition.
      button.transition = Selectable.Transition.SpriteSwap;
      SpriteState spriteState = new SpriteState();
      // Starting from the button's current state leaves any sprite fields this component doesn't
      // set unchanged.
      spriteState = button.spriteState;

      if (!Application.isPlaying)
      {
        spriteState.highlightedSprite = LocalizationManager.GetImageInEditor(_localizationButtonHighlightedName);
        spriteState.pressedSprite = LocalizationManager.GetImageInEditor(_localizationButtonPressedName);
        spriteState.disabledSprite = LocalizationManager.GetImageInEditor(_localizationButtonDisableName);
      }
      else
      {    
        // Unsubscribes before the lookup, so the listener is added back only if a sprite is still
        // missing.
        EventManager.Instance.RemoveEventListener<LocalizationEvent>(OnLocalizationEvent);

        spriteState.highlightedSprite = LocalizationManager.Instance.GetImage(_localizationButtonHighlightedName);
        spriteState.pressedSprite = LocalizationManager.Instance.GetImage(_localizationButtonPressedName);
        spriteState.disabledSprite = LocalizationManager.Instance.GetImage(_localizationButtonDisableName); 

        // Sprites that were found are still assigned below; the full lookup of all three repeats
        // on the next ImageLoaded event.
        if (  spriteState.highlightedSprite == null ||
              spriteState.pressedSprite == null ||
              spriteState.disabledSprite == null)
        {
          EventManager.Instance.AddEventListener<LocalizationEvent>(OnLocalizationEvent);
        }
      }
      
      // SpriteState is a struct, so the edited copy takes effect only when it is assigned back.
      button.spriteState = spriteState;
    }
    #endregion Methods 
  }
}
