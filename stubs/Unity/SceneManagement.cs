// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are named containers
// of game objects; engine scenes are not written. A plain stand-in, not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene load or unload that progresses over frames; a load holds at 0.9 while activation is
    /// not allowed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private readonly System.Action _finish;

        internal AsyncOperation(System.Action finish)
        {
            _finish = finish;
            allowSceneActivation = true;
            EngineLoop.Add(this);
        }

        public event Action<AsyncOperation> completed;

        public bool allowSceneActivation { get; set; }

        public float progress { get; private set; }

        public bool isDone { get; private set; }

        internal void Step()
        {
            // Progress rises by a fixed 0.3 per engine step and stops at 0.9, so a load finishes
            // on its third step at the earliest. In Unity, progress follows the actual loading
            // work.
            progress = Math.Min(0.9f, progress + 0.3f);
            if (progress >= 0.9f && allowSceneActivation)
            {
                _finish();
                progress = 1f;
                isDone = true;
                completed?.Invoke(this);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public string Name;
        public bool Loaded;
    }

    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name
        {
            get { return _data?.Name; }
        }

        public bool isLoaded
        {
            get { return _data != null && _data.Loaded; }
        }

        public bool IsValid()
        {
            return _data != null;
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> _scenes = new List<SceneData>();

        internal static readonly SceneData DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };

        internal static SceneData ActiveSceneData { get; private set; }

        public static Scene CreateScene(string sceneName)
        {
            var data = new SceneData { Name = sceneName, Loaded = true };
            _scenes.Add(data);
            ActiveSceneData = ActiveSceneData ?? data;
            return new Scene(data);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveSceneData);
        }

        public static Scene GetSceneByName(string sceneName)
        {
            return new Scene(_scenes.Find(s => s.Name == sceneName));
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = _scenes.Find(s => s.Name == scene.name);
            if (data == null)
            {
                return false;
            }
            ActiveSceneData = data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData old in _scenes.ToArray())
                    {
                        Unload(old);
                    }
                }
                Scene scene = CreateScene(sceneName);
                // This stub logs every scene load and unload, which Unity does not do. The client
                // tests look for these lines in the player output.
                Debug.Log("Scene loaded: " + sceneName);
                if (mode == LoadSceneMode.Single)
                {
                    SetActiveScene(scene);
                }
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData data = _scenes.Find(s => s.Name == sceneName);
            return new AsyncOperation(() => Unload(data));
        }

        private static void Unload(SceneData data)
        {
            if (data == null)
            {
                return;
            }
            GameObject found;
            while ((found = EngineLoop.FindObject(o => o.Scene == data && o.transform.parent == null)) != null)
            {
                Object.Destroy(found);
            }
            data.Loaded = false;
            _scenes.Remove(data);
            Debug.Log("Scene unloaded: " + data.Name);
            if (ActiveSceneData == data)
            {
                ActiveSceneData = _scenes.Count > 0 ? _scenes[0] : null;
            }
        }
    }
}
