/*
 * Keeps player profiles as binary files in a per-user folder. The folder holds one index file with
 * the name list and active name, plus one "<name>.profile" file per player. Init builds the folder
 * path, loads the index, reconciles it with the profile files on disk and loads the active
 * profile. SetActiveProfile saves the outgoing profile before switching, and Save, also run on
 * quit, writes the active profile and then the index. A file that fails to deserialize is deleted
 * and reported through PlayerCorrupted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RescueTeam.Achievements;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Profiles
{
    public class ProfileManager : ApplicationSingleton<ProfileManager>
    {
        private sealed class VersionDeserializationBinder : SerializationBinder
        {
            /// <summary>
            /// Looks the name up in the executing assembly first and falls back to the assembly
            /// recorded in the stream, so types still resolve when the recorded assembly name
            /// differs. Types that are unresolved or not allowed stop deserialization with a
            /// SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(typeName))
                    return null;

                var toType = Type.GetType(string.Format("{0}, {1}", typeName, Assembly.GetExecutingAssembly().FullName))
                             ?? Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

                if (toType == null || !IsAllowedType(toType))
                    throw new SerializationException(string.Format("Type {0} is not expected in a profile file.", typeName));

                return toType;
            }

            /// <summary>
            /// Applied recursively. Arrays are judged by element type. Primitives, enums, string,
            /// decimal, DateTime and TimeSpan pass, as does any non-delegate type from this
            /// assembly. Generic types from the core library's System.Collections.Generic pass when
            /// every type argument passes, so List&lt;string&gt; is accepted.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type.IsArray)
                    return IsAllowedType(type.GetElementType());

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                    type == typeof(DateTime) || type == typeof(TimeSpan))
                    return true;

                if (type.Assembly == Assembly.GetExecutingAssembly())
                    return !typeof(Delegate).IsAssignableFrom(type);

                if (type.IsGenericType && type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic")
                    return type.GetGenericArguments().All(IsAllowedType);

                return false;
            }
        }

        private string _profilesPath;
        private string _profileCollectionPath;
        private ProfileCollection _profileCollection;
        /// <summary>
        /// Null until a profile is created or loaded. Save and GetActiveProfile then do nothing or
        /// return null.
        /// </summary>
        private PlayerProfile _activeProfile;

        public string ProfilesPath
        {
            get
            {
                return _profilesPath;
            }
        }

        public string ActiveProfileName
        {
            get
            {
                return _profileCollection.ActiveProfileName;
            }
        }

        /// <summary>
        /// Set when a profile file fails to load or the active name has no file. Nothing in this
        /// class clears it.
        /// </summary>
        public bool PlayerCorrupted
        {
            get;
            set;
        }

        /// <summary>
        /// The folder is a fixed chain of subfolders under the user's application-data folder and
        /// is created if absent. The index file's path must be set before LoadProfileCollection
        /// reads it.
        /// </summary>
        protected override void Init()
        {
            var stores = "CE";

            _profilesPath = Path.Combine
            (
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine
                (
                    "DalvetraEntertainment", Path.Combine
                    (
                        "TaldaRex", Path.Combine
                        (
                            "RescueTeam8", stores
                        )
                    )
                )
            );

            if (!Directory.Exists(_profilesPath))
                Directory.CreateDirectory(_profilesPath);

            _profileCollectionPath = Path.Combine(_profilesPath, "profiles.dat");

            LoadProfileCollection();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// Writes the active profile first, which is skipped when there is none, then the name
        /// index.
        /// </summary>
        public void Save()
        {
            SaveActiveProfile();
            SaveProfileCollection();
        }

        public List<string> GetProfileNames()
        {
            return _profileCollection.ProfileNames;
        }

        /// <summary>
        /// Saves the outgoing profile before switching. The active name must be stored before
        /// LoadActiveProfile, which reads it. An unknown name gets a fresh TPlayerProfile in memory
        /// only; its file appears on the next save.
        /// </summary>
        public void SetActiveProfile<TPlayerProfile>(string profileName) where TPlayerProfile : PlayerProfile, new()
        {
            if (_activeProfile != null)
            {
                SaveActiveProfile();
            }

            _profileCollection.ActiveProfileName = profileName;

            if (!_profileCollection.ProfileNames.Contains(profileName))
            {
                _activeProfile = new TPlayerProfile { PlayerName = profileName };
                _profileCollection.ProfileNames.Add(_activeProfile.PlayerName);
            }
            else
            {
                LoadActiveProfile();
            }

            SceneSingleton<AchievementController>.Instance.LoadAchievements();
        }

        /// <summary>
        /// The "as" cast yields null when no profile is active or the active one is not a
        /// TPlayerProfile.
        /// </summary>
        public TPlayerProfile GetActiveProfile<TPlayerProfile>() where TPlayerProfile : PlayerProfile
        {
            return _activeProfile as TPlayerProfile;
        }

        /// <summary>
        /// Deleting the active profile drops it from memory without saving. The active name falls
        /// back to null when no other names remain.
        /// </summary>
        public void DeleteProfile(string profileName)
        {
            if (_profileCollection.ActiveProfileName == profileName)
            {
                // Picks the first other name, so the replacement is never the profile being deleted.
                _profileCollection.ActiveProfileName = _profileCollection.ProfileNames.FirstOrDefault(p => p != profileName);
                _activeProfile = null;
            }

            _profileCollection.ProfileNames.Remove(profileName);

            File.Delete(Path.Combine(_profilesPath, string.Format("{0}.profile", profileName)));
        }

        /// <summary>
        /// File.Open sits outside the try, so a missing file throws to the caller instead of
        /// reaching the corruption handling. The callers shown check the name against the list
        /// first.
        /// </summary>
        private void LoadActiveProfile()
        {
            var path = Path.Combine(_profilesPath, string.Format("{0}.profile", _profileCollection.ActiveProfileName));
            var fileStream = File.Open(path, FileMode.Open);
            try
            {
                var binaryFormatter = new BinaryFormatter {Binder = new VersionDeserializationBinder()};
                _activeProfile = binaryFormatter.Deserialize(fileStream) as PlayerProfile;
                fileStream.Close();

                // The name comes from the index, not the stored field, and SaveActiveProfile uses
                // PlayerName to name the file.
                _activeProfile.PlayerName = _profileCollection.ActiveProfileName;
            }
            catch (Exception)
            {
                fileStream.Close();
                File.Delete(path);
                _profileCollection.ProfileNames.Remove(_profileCollection.ActiveProfileName);
                PlayerCorrupted = true;
                SceneSingleton<EventManager>.Instance.DispatchEvent(new PlayerEvent(PlayerEventType.Corrupted, this));
                return;
            }

            SceneSingleton<AchievementController>.Instance.LoadAchievements();
        }

        private void SaveActiveProfile()
        {
            if (_activeProfile == null)
            {
                return;
            }

            // FileMode.Create replaces any existing file with this name.
            var fileStream = File.Open(Path.Combine(_profilesPath, string.Format("{0}.profile", _activeProfile.PlayerName)), FileMode.Create);

            var binaryFormatter = new BinaryFormatter {Binder = new VersionDeserializationBinder()};
            binaryFormatter.Serialize(fileStream, _activeProfile);
            fileStream.Close();
        }

        /// <summary>
        /// Exceptions while writing are caught and discarded, so Save gets no signal of a failed
        /// write.
        /// </summary>
        private void SaveProfileCollection()
        {
            try
            {
                var fileStream = File.Open(_profileCollectionPath, FileMode.Create);

                var binaryFormatter = new BinaryFormatter {Binder = new VersionDeserializationBinder()};
                binaryFormatter.Serialize(fileStream, _profileCollection);
                fileStream.Close();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// When the index loads, it is reconciled with the folder. For example, if the index lists
        /// alpha and beta and the folder holds beta.profile and gamma.profile, the list becomes
        /// beta, gamma. A fresh index skips this reconciliation.
        /// </summary>
        private void LoadProfileCollection()
        {
            if (!Directory.Exists(_profilesPath))
            {
                Directory.CreateDirectory(_profilesPath);
            }
            else if (File.Exists(_profileCollectionPath))
            {
                var fileStream = File.Open(_profileCollectionPath, FileMode.Open);
                try
                {
                    var binaryFormatter = new BinaryFormatter {Binder = new VersionDeserializationBinder()};
                    _profileCollection = binaryFormatter.Deserialize(fileStream) as ProfileCollection;
                    fileStream.Close();
                }
                catch (Exception)
                {
                    // The corrupt index is deleted and _profileCollection stays null, so an empty
                    // collection is created below.
                    fileStream.Close();
                    File.Delete(_profileCollectionPath);
                }
            }

            if (_profileCollection == null)
            {
                _profileCollection = new ProfileCollection();
            }
            else
            {
                // The match is on the lower-cased path ending in "profile", and names are the file
                // names without extension.
                var profileFiles = Directory.GetFiles(_profilesPath, "*.*").Where(file => file.ToLower().EndsWith("profile")).Select(Path.GetFileNameWithoutExtension).ToList();

                _profileCollection.ProfileNames.RemoveAll(p => !profileFiles.Contains(p));

                _profileCollection.ProfileNames.AddRange(profileFiles.Where(p => !_profileCollection.ProfileNames.Contains(p)));

                // An active name with no file is kept, but nothing is loaded and the corruption
                // flag is raised.
                if (!string.IsNullOrEmpty(_profileCollection.ActiveProfileName) && !_profileCollection.ProfileNames.Contains(_profileCollection.ActiveProfileName))
                {
                    PlayerCorrupted = true;
                    return;
                }
            }

            if (!string.IsNullOrEmpty(_profileCollection.ActiveProfileName))
            {
                LoadActiveProfile();
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the current list.
        /// </summary>
        public bool CheckExistNameProfile(string nameText)
        {
            return _profileCollection.ProfileNames.Contains(nameText);
        }
    }
}
