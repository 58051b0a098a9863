using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Common.Localization
{
  public class Locale
  {
    public SystemLanguage Language { get; private set; }
    public Dictionary<string, string> Strings { get; private set; }
    public Dictionary<string, Sprite> Images { get; private set; }

    #region Constructors
    public Locale(SystemLanguage language, Dictionary<string, string> strings)
    {
      Language = language;
      // The dictionary is kept as passed in, not copied. Images starts empty and is filled later.
      Strings = strings;
      Images = new Dictionary<string, Sprite>();
    }
    #endregion Constructors
  }
}
