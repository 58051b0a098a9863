// Stand-in for UnityEngine.Time and UnityEngine.SceneManagement: simulated time advanced by the frame loop, and scene loading
// that destroys what isn't kept, makes the new scene active and lets the host build its objects.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0 ? 0 : value;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            // Unity caps deltaTime at Time.maximumDeltaTime. Here the step is used uncapped.
            deltaTime = step * _timeScale;
            unscaledTime += step;
            time += deltaTime;
        }

        internal static void Reset()
        {
            _timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string SceneName;

        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal const int AssetHandle = -1;
        internal const int DontDestroyOnLoadHandle = -2;

        internal readonly int handle;

        internal Scene(int handle) => this.handle = handle;

        public string name => SceneManager.NameOf(handle);

        public override string ToString() => name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        static readonly List<AsyncOperation> _loading = new List<AsyncOperation>();
        static int _active, _next;

        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() => Reset();

        internal static Scene DontDestroyOnLoadScene => new Scene(Scene.DontDestroyOnLoadHandle);

        internal static string NameOf(int handle) =>
            handle == Scene.DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : _names.TryGetValue(handle, out string n) ? n : "";

        public static Scene GetActiveScene() => new Scene(_active);

        /// <summary>Loads the scene at the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        /// <summary>
        /// LoadScene goes through this queue too, so it finishes only on the fourth Process call
        /// (progress 0.3, 0.6, 0.9, then the swap). Unity finishes LoadScene in the next frame.
        /// Every load here replaces the scene as Single mode.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation { SceneName = sceneName };
            _loading.Add(operation);
            return operation;
        }

        /// <summary>Run once a frame: loading takes a few frames, holds at 0.9 until activation is allowed, then swaps scenes.</summary>
        internal static void Process()
        {
            if (_loading.Count == 0) return;
            AsyncOperation operation = _loading[0];
            if (operation.progress < 0.9f)
            {
                operation.progress = Mathf.Min(0.9f, operation.progress + 0.3f);
                return;
            }
            if (!operation.allowSceneActivation) return;
            _loading.RemoveAt(0);
            Load(operation.SceneName);
            operation.progress = 1f;
            operation.isDone = true;
        }

        static void Load(string sceneName)
        {
            Scene previous = GetActiveScene();
            Runtime.DestroyScenes(true);
            _names.Remove(_active);
            _active = ++_next;
            _names[_active] = sceneName;
            Engine.SceneBuilder?.Invoke(sceneName);
            activeSceneChanged?.Invoke(previous, GetActiveScene());
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _names.Clear();
            _loading.Clear();
            _active = _next = 1;
            _names[_active] = "";
            activeSceneChanged = null;
            sceneLoaded = null;
        }
    }
}
