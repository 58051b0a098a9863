using System;

namespace Belmera.Common.Profiles
{
  [Serializable]
  public class PlayerProfile
  {
    /// <summary>
    /// BinaryFormatter stores these private fields by name, so renaming or retyping one stops
    /// existing saves from loading.
    /// </summary>
    private string _playerName;
    private bool _fullscreen;
    private bool _systemCursor;

    private float _soundVolume;
    private float _musicVolume;

    public string PlayerName
    {
      get => _playerName;
      set => _playerName = value;
    }

    public bool Fullscreen
    {
      get => _fullscreen;
      set => _fullscreen = value;
    }

    public bool SystemCursor
    {
      get => _systemCursor;
      set => _systemCursor = value;
    }

    public float SoundVolume
    {
      get => _soundVolume;
      set => _soundVolume = value;
    }

    public float MusicVolume
    {
      get => _musicVolume;
      set => _musicVolume = value;
    }
  }
}
