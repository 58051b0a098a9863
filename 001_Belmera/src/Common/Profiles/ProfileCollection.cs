using System;
using System.Collections.Generic;

namespace Belmera.Common.Profiles
{
  [Serializable]
  public class ProfileCollection
  {
    #region Fields

    private int _activeProfileIndex;
    private readonly List<PlayerProfile> _profiles;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileCollection"/> class.
    /// </summary>
    public ProfileCollection()
    {
      _profiles = new List<PlayerProfile>();
    }
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Adds the new profile.
    /// </summary>
    /// <param name="newProfile">The new profile.</param>
    public void AddNewProfile(PlayerProfile newProfile)
    {
      // The added profile becomes the active one, since its index equals the old count.
      _activeProfileIndex = _profiles.Count;

      _profiles.Add(newProfile);
    }

    public void DeleteCurrentProfile()
    {
      // Refuses to delete when one or no profile exists, so at least one profile remains once any
      // is added.
      if (_profiles.Count <= 1)
      {
        return;
      }

      _profiles.RemoveAt(_activeProfileIndex);
      // The previous profile becomes active, clamped to 0: deleting index 0 of three leaves index
      // 0 active.
      --_activeProfileIndex;

      if ( _activeProfileIndex < 0 )
      {
        _activeProfileIndex = 0;
      }
    }

    /// <summary>
    /// Gets the current profile.
    /// </summary>
    /// <returns>PlayerProfile.</returns>
    public PlayerProfile GetCurrentProfile()
    {
      // Returns null when there are no profiles.
      if (_profiles.Count <= 0)
      {
        return null;
      }

      return _profiles[_activeProfileIndex];
    }

    /// <summary>
    /// Sets the index of the active profile.
    /// </summary>
    /// <param name="index">The index.</param>
    public void SetActiveProfileIndex(int index)
    {
      // The index is stored unchecked; GetCurrentProfile expects it to be within range.
      _activeProfileIndex = index;
    }

    public int GetActiveProfileIndex()
    {
      return _activeProfileIndex;
    }
    #endregion Methods
  }
}
