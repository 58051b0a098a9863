/*
 * Builds the credits text from localized strings in Awake and puts it into a single cell
 * instantiated under this object. Two sections are read by key pattern: publisher entries
 * credits01_1 to credits01_5 and developer entries credits02_1 to credits02_6. Each entry is a
 * header, a blank line, then its names wrapped in a color tag. The developer section is preceded
 * by the credits02_0 header.
 */
using System;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using Slider = UnityEngine.UI.Slider;

namespace RescueTeam.Credits
{
    public class Credits : MonoBehaviour
    {
        [SerializeField] private GameObject _creditCell;

        /// <summary>
        /// Both loops start at 1 and stop before their count, so 6 reads indices 1 to 5 and 7 reads
        /// indices 1 to 6.
        /// </summary>
        private int creditCountPublisher = 6;
        private int creditCountDevelopers = 7;

        private void Awake()
        {

            // Interpolating null yields an empty string, so the built text begins with a newline.
            string stringBuilded = null;
            
            for (int i = 1; i < creditCountPublisher; i++)
            {
                string header = SceneSingleton<Belmera.Common.Localization.LocalizationManager>.Instance.GetString("credits01_" + i + "_headers");
                // Literal backslash-n sequences in the localized names become real line breaks
                // before the names are wrapped in the color tag.
                string creditorsName = $"<color=#3f6289>{SceneSingleton<Belmera.Common.Localization.LocalizationManager>.Instance.GetString("credits01_" + i + "_names").Replace("\\n", "\n")}</color>";
                stringBuilded = $"{stringBuilded}" + Environment.NewLine + $"{header}" + Environment.NewLine + Environment.NewLine + $"{creditorsName}" + Environment.NewLine;
            }
            
            stringBuilded = stringBuilded + Environment.NewLine + SceneSingleton<Belmera.Common.Localization.LocalizationManager>.Instance.GetString("credits02_0_headers") + Environment.NewLine;

            for (int i = 1; i < creditCountDevelopers; i++)
            {
                
                string header = SceneSingleton<Belmera.Common.Localization.LocalizationManager>.Instance.GetString("credits02_" + i + "_headers");
                string creditorsName = $"<color=#3f6289>{SceneSingleton<Belmera.Common.Localization.LocalizationManager>.Instance.GetString("credits02_" + i + "_names").Replace("\\n", "\n")}</color>";
                stringBuilded = $"{stringBuilded}" + Environment.NewLine + $"{header}" + Environment.NewLine + Environment.NewLine + $"{creditorsName}" +Environment.NewLine;   
            }
            
            var creadCell = Instantiate(_creditCell);
            // The color tags render only if this Text component has rich text enabled.
            creadCell.GetComponent<Text>().text = stringBuilded;
            creadCell.transform.SetParent(gameObject.transform,false);
        }
    }
}
