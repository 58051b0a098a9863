/*
 * Calls the static FitScreen once from Start, so adding this component to a scene runs it when the
 * scene starts.
 */
using UnityEngine;

namespace Belmera.Common
{
  public class ScreenSizeFitter : MonoBehaviour
  {
    #region Methods (2)

    // Public Methods (1) 

    public static void FitScreen()
    {
    }

    void Start()
    {
      FitScreen();
    }
    #endregion Methods
  }
}
