/*
 * Fills a Text component with the string for its serialized key whenever the component is enabled
 * or editor code asks. It reads through the editor lookup outside play mode and through
 * LocalizationManager in play, and unlike the image components it does not wait for later loading
 * events.
 */
using System;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Belmera.Common.UI
{
  [RequireComponent(typeof(Text))]
  public class LocalizedText : MonoBehaviour
  {
    #region Fields (1) 

    [SerializeField, LocalizationKey] string _localizationKey;
    #endregion Fields 

    #region Methods (4) 

    // Public Methods (1) 

    public void UpdateTextInEditor()
    {
      UpdateText();
    }
    
    // Private Methods (3) 

    void OnEnable()
    {
      UpdateText();
    }

    void UpdateText()
    {
      Text text = gameObject.GetComponent<Text>();

      if (string.IsNullOrEmpty(_localizationKey))
      {
        text.text = "";
        return;
      }

      string newText = (!Application.isPlaying) ? LocalizationManager.GetStringInEditor(_localizationKey) : LocalizationManager.Instance.GetString(_localizationKey);

      if (!string.Equals(newText, ""))
      {
        text.text = newText;

        if (text.text != null)
        {
          // Turns the two characters backslash and n from stored strings into a real line break;
          // for example, "A\nB" stored literally shows on two lines.
          text.text = text.text.Replace("\\n", "\n");
        }
      }
      else
      {
        text.text = "";
      }
    }
    #endregion Methods 
  }
}
