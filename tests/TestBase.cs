using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common.Audio;
using Belmera.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RescueTeam.Tests
{
    /// <summary>
    /// Each test starts from an empty stand-in world, with the player's files in a folder of its own; a test whose run
    /// logged an error or an exception fails (the stand-in logs what a Unity message throws). Builds scene objects as a
    /// scene would hold them.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "rescueteam-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Errors and exceptions logged so far; a test that expects one clears it.</summary>
        protected readonly List<string> Errors = new List<string>();

        protected TestBase()
        {
            Engine.Reset();
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            var errors = Errors.ToList();
            Engine.Reset();
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        /// <summary>A new active object holding one component of T.</summary>
        protected static T Make<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

        public static T Asset<T>(string name = null) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name ?? typeof(T).Name;
            return asset;
        }

        /// <summary>An inactive object holding the components; activate it once its fields are set, as a loaded scene does.</summary>
        protected static GameObject Inactive(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        protected static T Child<T>(GameObject parent, string name = null) where T : Component
        {
            var child = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        protected static T Set<T>(T target, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields) Engine.Set(target, field, value);
            return target;
        }

        /// <summary>Adds T to go with its fields set before it wakes, as a loaded scene does.</summary>
        protected static T On<T>(GameObject go, params (string Field, object Value)[] fields) where T : Component
        {
            go.SetActive(false);
            var component = Set(go.AddComponent<T>(), fields);
            go.SetActive(true);
            return component;
        }

        /// <summary>A UI object holding T with its fields set before it wakes.</summary>
        protected static T Ui<T>(params (string Field, object Value)[] fields) where T : Component => On<T>(new GameObject(typeof(T).Name, typeof(RectTransform)), fields);

        /// <summary>Clicks a button or toggle as the pointer does.</summary>
        protected static void Press(Component target) => ((IPointerClickHandler)target).OnPointerClick(new PointerEventData(null));

        protected static SceneField SceneName(string name) => Engine.Set(new SceneField(), "_sceneName", name);

        /// <summary>A blank sprite 4 pixels wide and height pixels high.</summary>
        protected static Sprite Picture(string name = null, int height = 4)
        {
            var sprite = Sprite.Create(new Texture2D(4, height), new Rect(0, 0, 4, height), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        protected static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(1000 * seconds), 1, 1000, false);

        /// <summary>A sound of that length and base volume; played once when loopDelay is negative, else again after loopDelay.</summary>
        protected static AudioData Sound(string name, float seconds = 1f, float volume = 1f, float loopDelay = -1f) =>
            Set(Asset<AudioData>(name), ("_sound", Clip(name, seconds)), ("_volume", volume), ("_loopDelay", loopDelay));
    }
}
