using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RescueTeam.Tests
{
    /// <summary>
    /// Each test starts from an empty stand-in world, with the player's files in a folder of its own.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "rescueteam-tests", Guid.NewGuid().ToString("N"));

        protected TestBase()
        {
            Engine.Reset();
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
        }

        /// <summary>A new active object holding one component of T.</summary>
        protected static T Make<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

        protected static T Asset<T>(string name = null) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name ?? typeof(T).Name;
            return asset;
        }
    }
}
