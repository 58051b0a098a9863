/*
 * Memoizes Animator.StringToHash results in two parallel lists, where a string's index in Strings
 * is its hash's index in Hashes; lookups are linear searches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Utils.Cache
{
  public static class AnimatorStringsHashesCache
  {
    private static readonly List<string> Strings = new List<string>();
    private static readonly List<int> Hashes = new List<int>();

    public static int GetStringHash(string animatorString)
    {
      if (Strings.Contains(animatorString))
      {
        return Hashes[Strings.IndexOf(animatorString)];
      }

      // Both lists grow together, which keeps their indexes aligned.
      Strings.Add(animatorString);
      Hashes.Add(Animator.StringToHash(animatorString));

      return Hashes[Strings.IndexOf(animatorString)];
    }
  }
}
