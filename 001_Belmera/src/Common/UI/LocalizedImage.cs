/*
 * Shows a localized sprite, chosen by a serialized image name, on an Image and sizes the Image to
 * it. The sprite is filled on Start or when editor code asks, through the editor lookup outside
 * play mode and LocalizationManager in play. When the sprite is missing at run time, the component
 * waits for an ImageLoaded event and tries again.
 */
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Belmera.Common.UI
{
  [RequireComponent(typeof(Image))]
  public class LocalizedImage : MonoBehaviour
  {
    #region Fields (1) 

    [SerializeField, LocalizationImageName] string _localizationImageName;
    #endregion Fields 

    #region Methods (5) 

    // Public Methods (1) 

    public void UpdateImageInEditor()
    {
      UpdateImage();
    }

    // Private Methods (4) 


    void OnLocalizationEvent(LocalizationEvent localizationEvent)
    {
      if (localizationEvent.EventSubtype == LocalizationEventType.ImageLoaded)
      {
        UpdateImage();
      }
    }

    void Start()
    {
      UpdateImage();
    }

    void OnDestroy()
    {
      // A listener still waiting for a missing sprite must not reach this component once it is gone.
      EventManager.Instance?.RemoveEventListener<LocalizationEvent>(OnLocalizationEvent);
    }

    void UpdateImage()
    {
      Image image = gameObject.GetComponent<Image>();

      if (string.IsNullOrEmpty(_localizationImageName))
      {
        // An empty name clears the sprite and skips resizing.
        image.sprite = null;
        return;
      }

      if (!Application.isPlaying)
      {
        image.sprite = LocalizationManager.GetImageInEditor(_localizationImageName);
      }
      else
      {
        // Unsubscribes first, so the listener is added back only while the sprite is still
        // missing.
        EventManager.Instance.RemoveEventListener<LocalizationEvent>(OnLocalizationEvent);

        image.sprite = LocalizationManager.Instance.GetImage(_localizationImageName);

        if (image.sprite == null)
        {
          EventManager.Instance.AddEventListener<LocalizationEvent>(OnLocalizationEvent);
        }
      }

      // Resizing repeats on every update, so the Image takes the size of the sprite that finally
      // arrives.
      image.SetNativeSize();
    }
    #endregion Methods
  }
}
