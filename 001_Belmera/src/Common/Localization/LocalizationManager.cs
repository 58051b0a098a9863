/*
 * Loads a localized string table and images from StreamingAssets/Localization, using the folder
 * for the system language, otherwise Russian, otherwise Default. At run time Init parses the table
 * once into _currentLocale, dispatches StringsLoaded while playing, then starts a coroutine that
 * loads each image and dispatches ImageLoaded for each one; GetString and GetImage read
 * _currentLocale. The static editor methods share their own cache, loadedLocale, which
 * CheckLocaleInEditor fills on first use. Both paths parse through LoadLocale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Localization
{
    [ExecuteInEditMode]
    public class LocalizationManager : ApplicationSingleton<LocalizationManager>
    {
        private const string LocalizationPath = "Localization";

        /// <summary>
        /// Stays null when no locale.csv is found, so GetString then returns keys unchanged and
        /// GetImage returns null.
        /// </summary>
        private Locale _currentLocale;

        protected override void Init ()
        {
            // With no locale, Init returns before dispatching any event or loading any image.
            var locale = LoadLocale();
            if (locale == null)
            {
                return;
            }
            _currentLocale = locale.Item2;

            // Dispatched once the strings are in place, so listeners can read them; only while
            // playing, which keeps edit-mode loads from reaching the event manager.
            if (Application.isPlaying)
            {
                EventManager.Instance.DispatchEvent(new LocalizationEvent(LocalizationEventType.StringsLoaded));
            }

            // Images are files in the chosen folder whose names end in png, jpg or jpeg in any
            // letter case; only file names are kept, and the loaders rebuild each path from the
            // language.
            var files = Directory.GetFiles(locale.Item1, "*.*");
            var images = files
                .Where(file => file.ToLower().EndsWith("png") || file.ToLower().EndsWith("jpg") || file.ToLower().EndsWith("jpeg"))
                .Select(Path.GetFileName).ToList();
            StartCoroutine(LoadImages(images));
        }

        /// <summary>
        /// Returns the chosen folder and its parsed locale, or null when that folder has no
        /// locale.csv; once a folder exists no other folder is tried, so a Russian folder without a
        /// csv gives null even if Default has one.
        /// </summary>
        private static Tuple<string, Locale> LoadLocale ()
        {
            var systemLanguage = Application.systemLanguage;

            var localizationPath = Path.Combine(Application.streamingAssetsPath, LocalizationPath);
            string languagePath;
            SystemLanguage loadedLanguage;
            if (Directory.Exists(Path.Combine(localizationPath, systemLanguage.ToString())))
            {
                languagePath = Path.Combine(localizationPath, systemLanguage.ToString());
                loadedLanguage = systemLanguage;
            }
            else if (Directory.Exists(Path.Combine(localizationPath, SystemLanguage.Russian.ToString())))
            {
                languagePath = Path.Combine(localizationPath, SystemLanguage.Russian.ToString());
                loadedLanguage = SystemLanguage.Russian;
            }
            else
            {
                languagePath = Path.Combine(localizationPath, "Default");
                // Unknown stands for the Default folder; both image loaders turn it back into
                // "Default".
                loadedLanguage = SystemLanguage.Unknown;
            }

            var localePath = Path.Combine(languagePath, "locale.csv");

            if (!File.Exists(localePath))
            {
                return null;
            }

            var localeLines = File.ReadAllLines(localePath);

            var duplicates = "";
            var stringsDictionary = new Dictionary<string, string>();

            foreach (var localeString in localeLines)
            {
                // Each line is key;value and any later fields are dropped: "menu.play;Play;note"
                // stores key "menu.play" with value "Play", and a value is cut at its first
                // semicolon.
                var parsedString = localeString.Split(';');

                // Lines with no semicolon, blank lines included, and lines with an empty key are
                // skipped.
                if (parsedString.Length <= 1 || parsedString[0] == "")
                {
                    continue;
                }

                // A repeated key keeps its first value; the repeated names are collected for a
                // single error log.
                if (stringsDictionary.ContainsKey(parsedString[0]))
                {
                    duplicates += parsedString[0];
                    duplicates += "; ";
                    continue;
                }
                
                stringsDictionary.Add(parsedString[0], parsedString[1]);
            }

            if (duplicates.Length > 0)
            {
                Debug.LogError("Duplicates found: " + duplicates);
            }

            return new Tuple<string, Locale>(languagePath, new Locale(loadedLanguage, stringsDictionary));
        }

        /// <summary>
        /// Case-sensitive substring match on keys, returning at most 15 in the dictionary's
        /// enumeration order.
        /// </summary>
        public static List<string> GetKeysList(string partOfKey)
        {
            CheckLocaleInEditor();
            return loadedLocale.Strings.Keys.ToList().Where(key => key.Contains(partOfKey)).Take(15).ToList();
        }

        public static List<string> GetImagesList(string partOfName)
        {
            CheckLocaleInEditor();
            return loadedLocale.Images.Keys.ToList().Where(imageName => imageName.Contains(partOfName)).Take(15).ToList();
        }

        /// <summary>
        /// Editor cache, separate from _currentLocale; once set it is never loaded again by this
        /// class.
        /// </summary>
        private static Locale loadedLocale;

        /// <summary>
        /// Returns an empty string for an empty or unknown key, unlike GetString, which returns the
        /// key.
        /// </summary>
        public static string GetStringInEditor(string key)
        {
            CheckLocaleInEditor();
            
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }

            if (loadedLocale.Strings.ContainsKey(key))
            {
                return loadedLocale.Strings[key];
            }

            return "";
        }

        /// <summary>
        /// Returns null for an empty or unknown image name, and otherwise the sprite in the editor
        /// cache.
        /// </summary>
        public static Sprite GetImageInEditor(string imageName)
        {
            CheckLocaleInEditor();

            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }

            if (loadedLocale.Images.ContainsKey(imageName))
            {
                return loadedLocale.Images[imageName];
            }

            return null;
        }

        /// <summary>
        /// Loads the locale and all its images into the editor cache once. Later calls return at
        /// once. Without a locale.csv the cache holds an empty locale.
        /// </summary>
        private static void CheckLocaleInEditor()
        {
            if (loadedLocale != null)
            {
                return;
            }
            
            var locale = LoadLocale();
            if (locale == null)
            {
                loadedLocale = new Locale(SystemLanguage.Unknown, new Dictionary<string, string>());
                return;
            }
            loadedLocale = locale.Item2;
            var files = Directory.GetFiles(locale.Item1, "*.*");
            var images = files
                .Where(file => file.ToLower().EndsWith("png") || file.ToLower().EndsWith("jpg") || file.ToLower().EndsWith("jpeg"))
                .Select(Path.GetFileName).ToList();
            LoadImagesInEditor(images);
        }

        /// <summary>
        /// Editor counterpart of LoadImages, done in one call with no coroutine; each sprite covers
        /// the whole texture with its pivot at the bottom-left corner.
        /// </summary>
        private static void LoadImagesInEditor(IEnumerable<string> imageNames)
        {
            foreach (var imageName in imageNames)
            {
                if (loadedLocale.Images.ContainsKey(imageName))
                {
                    continue;
                }
                    
                // Unknown is the language LoadLocale gives the Default folder, so it maps back to
                // that folder name here.
                var language = loadedLocale.Language.ToString() == "Unknown" ? "Default" : loadedLocale.Language.ToString();
                var filePath = Path.Combine(Application.streamingAssetsPath, "Localization/" + language + "/" + imageName);
                var texture = new WWW("file://" + filePath).texture;

                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                if (!loadedLocale.Images.ContainsKey(imageName))
                {
                    loadedLocale.Images.Add(imageName, sprite);
                }
            }              
        }
        
        /// <summary>
        /// Loads images one after another, yielding on each WWW request until it is done, and
        /// dispatches ImageLoaded after each image added; names already in the locale are skipped
        /// and raise no event.
        /// </summary>
        private IEnumerator LoadImages(IEnumerable<string> imageNames)
        {
            foreach (var imageName in imageNames)
            {
                if (_currentLocale.Images.ContainsKey(imageName))
                {
                    continue;
                }
                
                var language = _currentLocale.Language.ToString() == "Unknown" ? "Default" : _currentLocale.Language.ToString();
                var filePath = Path.Combine(Application.streamingAssetsPath, "Localization/" + language + "/" + imageName);
                var localFile = new WWW("file://" + filePath);

                yield return localFile;

                // LoadImageIntoTexture resizes this 1x1 texture to the image's own size, so the
                // sprite rect below uses the real dimensions.
                var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                localFile.LoadImageIntoTexture(texture);
                
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                // Checked again after the wait so that Add does not throw if the name was added
                // while the file loaded.
                if (!_currentLocale.Images.ContainsKey(imageName))
                {
                    _currentLocale.Images.Add(imageName, sprite);
                }
                
                EventManager.Instance.DispatchEvent(new LocalizationEvent(LocalizationEventType.ImageLoaded));
            }
        }

        /// <summary>
        /// Images arrive over several frames after Init, so an early call can return null;
        /// ImageLoaded events tell callers when to ask again.
        /// </summary>
        public Sprite GetImage(string imageName)
        {
            if (_currentLocale != null && _currentLocale.Images.ContainsKey(imageName))
            {
                return _currentLocale.Images[imageName];    
            }
            return null;
        }

        /// <summary>
        /// Falls back to the key itself: an unknown "menu.play" returns "menu.play", and a null or
        /// empty key is returned as it is.
        /// </summary>
        public string GetString(string key)
        {
            if (_currentLocale == null || string.IsNullOrEmpty(key) || !_currentLocale.Strings.ContainsKey(key))
            {
                return key;
            }

            return _currentLocale.Strings[key];             
        }
    }
}
