/*
 * Keeps one application-wide set of player profiles and stores it as a binary file named
 * player.dat under the user's ApplicationData folder. Load must run before anything else: it reads
 * the file once, through a binder that accepts only the profile types, and it falls back to a new
 * collection that it saves at once when the file is missing, unreadable or of another type. The
 * static methods then forward to the loaded collection on the single instance, and Save writes the
 * whole collection back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Profiles
{
  public class ProfileManager : ApplicationSingleton<ProfileManager>
  {
    #region Fields (2)

    /// <summary>
    /// Stays null until Load runs, and every static method dereferences it, so calling them before
    /// Load throws NullReferenceException.
    /// </summary>
    private ProfileCollection _profiles;
    /// <summary>
    /// Folder name under ApplicationData, set only by Load and reused by Save, so Save needs an
    /// earlier Load.
    /// </summary>
    private string _storePath;

    #endregion Fields

    #region Methods (5)

    // Public Methods (2)


    /// <summary>
    /// Adds the new profile.
    /// </summary>
    /// <param name="newProfile">The new profile.</param>
    public static void AddNewProfile(PlayerProfile newProfile)
    {
      // Each static method goes through Instance, so every caller works on the same shared
      // collection.
      Instance._profiles.AddNewProfile(newProfile);
    }

    /// <summary>
    /// Sets the active profile index.
    /// </summary>
    /// <param name="index">The index.</param>
    public static void SetActiveProfileIndex(int index)
    {
      Instance._profiles.SetActiveProfileIndex(index);
    }

    public static int GetActiveProfileIndex()
    {
      return Instance._profiles.GetActiveProfileIndex();
    }

    public static void DeleteCurrentProfile()
    {
      Instance._profiles.DeleteCurrentProfile();
    }

    /// <summary>
    /// Gets the current profile.
    /// </summary>
    /// <returns>PlayerProfile.</returns>
    public static PlayerProfile GetCurrentProfile()
    {
      return Instance._profiles.GetCurrentProfile();
    }


    // Protected Methods (2)


    /// <summary>
    /// Initializes this instance.
    /// </summary>
    protected override void Init()
    {
    }

    /// <summary>
    /// Saves this instance.
    /// </summary>
    public void Save()
    {
      try
      {
        // Same path that Load reads; FileMode.Create replaces any existing file completely.
        var filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _storePath), "player.dat");
        Stream stream = File.Open(filePath, FileMode.Create);
        try
        {
          var bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
          {
            Binder = new VersionDeserializationBinder()
          };
          bFormatter.Serialize(stream, _profiles);
        }
        finally
        {
          stream.Close();
        }
      }
      catch (UnauthorizedAccessException)
      {
        // Only access-denied errors are caught here; other IO errors reach the caller.
        Debug.LogError("Profile save error: access denied");
      }
    }

    /// <summary>
    /// Loads the specified store path.
    /// </summary>
    /// <param name="storePath">The store path.</param>
    public void Load(string storePath)
    {
      // Runs only once per instance: after a collection exists, later calls return, even with a
      // different storePath.
      if (_profiles != null)
      {
        return;
      }

      _storePath = storePath;

      var directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _storePath);
      var filePath = Path.Combine(directoryPath, "player.dat");

      // A missing file skips reading, and a new collection is created below.
      if (File.Exists(filePath))
      {
        try
        {
          Stream stream = File.Open(filePath, FileMode.Open);
          try
          {
            var bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()
            {
              Binder = new VersionDeserializationBinder()
            };

            // The as cast gives null when the root object is some other allowed type, and the null
            // check below treats that like a missing file.
            _profiles = bFormatter.Deserialize(stream) as ProfileCollection;

            stream.Close();
          }
          catch (SerializationException)
          {
            // Fall back to building new profile
            stream.Close();
            // Deleting unreadable data, such as a type the binder rejects, lets a fresh collection
            // be saved in its place.
            File.Delete(filePath);
          }
          finally
          {
            stream.Close();
          }
        }
        catch (IOException)
        {
          // An IO error leaves _profiles null, so a new collection is still built and Save tries
          // to write over the file.
          Debug.LogError("Profile IO Error");
        }
      }

      if (_profiles != null)
      {
        return;
      }

      // Created before Save because File.Open with FileMode.Create does not create missing
      // folders.
      if (!Directory.Exists(directoryPath))
      {
        Directory.CreateDirectory(directoryPath);
      }

      _profiles = new ProfileCollection();
      Save();
    }
    #endregion Methods

    #region Nested Classes

    /// <summary>
    /// Maps each type name read from profile data to one of the four listed types and throws for
    /// anything else. Names are compared with assembly qualifiers removed, and the assemblyName
    /// argument is only checked for emptiness.
    /// </summary>
    public sealed class VersionDeserializationBinder : SerializationBinder
    {
      private static readonly Type[] ProfileTypes =
      {
        typeof(ProfileCollection),
        typeof(PlayerProfile),
        typeof(List<PlayerProfile>),
        typeof(PlayerProfile[])
      };

      #region Methods

      public override Type BindToType(string assemblyName, string typeName)
      {
        // A SerializationException here is caught by Load, which then deletes the file.
        if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(typeName))
        {
          throw new SerializationException("Missing type name in profile data.");
        }

        // Applied to both sides, so the generic argument inside List`1 is compared without its
        // assembly part.
        string baseName = StripAssemblyNames(typeName);

        foreach (Type profileType in ProfileTypes)
        {
          // Ordinal comparison, so case must match exactly.
          if (string.Equals(StripAssemblyNames(profileType.FullName), baseName, StringComparison.Ordinal))
          {
            return profileType;
          }
        }

        // Any type outside the list aborts the whole deserialization.
        throw new SerializationException($"Unexpected type in profile data: {typeName}");
      }

      /// <summary>
      /// A plain name with no generic arguments has no comma, so it comes back unchanged.
      /// </summary>
      private static string StripAssemblyNames(string typeName)
      {
        // Removes assembly qualifiers inside generic arguments:
        // "List`1[[Belmera.Common.Profiles.PlayerProfile, SomeAssembly]]" becomes
        // "List`1[[Belmera.Common.Profiles.PlayerProfile]]".
        return Regex.Replace(typeName, @",[^\[\]]*\]", "]");
      }
      #endregion Methods
    }
    #endregion Nested Classes
  }
}
