// Part of the stand-in for Unity (not Unity's code): scene loading and Resources. A scene is the build
// action the host registered under its name (Engine.RegisterScene), standing in for the scene asset.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public static class SceneManager
    {
        // Progress rises over three frames to 0.9 and waits there until allowSceneActivation; the
        // next frame the scene is built and the operation is done. An unknown name gives null.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneName == null || !Scenes.Registered.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
                return null;
            }
            var op = new AsyncOperation { m_SceneName = sceneName, m_Mode = mode };
            Scenes.Queue.Add(op);
            return op;
        }

        // Destroys that scene's objects on the next frame its turn comes.
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = Scenes.Loaded.FindLast(s => s.Name == sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation { m_Unload = scene };
            Scenes.Queue.Add(op);
            return op;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Has no completed event and no priority, unlike Unity's AsyncOperation, so a caller here can
    /// only watch isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_SceneName;
        internal LoadSceneMode m_Mode;
        internal SceneData m_Unload;
        internal int m_Steps;
        internal bool m_Done;
        internal float m_Progress;

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal int m_Frame;
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        private static readonly List<(ResourceRequest request, Type type, string path)> s_Pending = new List<(ResourceRequest, Type, string)>();

        // Done a frame later, with the asset registered under path if it is a T, else null.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { m_Frame = Time.frameCount };
            s_Pending.Add((request, typeof(T), path));
            return request;
        }

        internal static void Advance()
        {
            foreach (var entry in s_Pending.ToArray())
            {
                if (entry.request.m_Frame >= Time.frameCount) continue;
                s_Pending.Remove(entry);
                Registered.TryGetValue(entry.path ?? "", out var asset);
                entry.request.m_Asset = entry.type.IsInstanceOfType(asset) ? asset : null;
                entry.request.m_Progress = 1f;
                entry.request.m_Done = true;
            }
        }

        internal static void Reset() => s_Pending.Clear();
    }

    internal sealed class SceneData
    {
        internal string Name;
        internal SceneData(string name) { Name = name; }
    }

    internal static class Scenes
    {
        internal static readonly Dictionary<string, Action> Registered = new Dictionary<string, Action>();
        internal static readonly SceneData DontDestroy = new SceneData("DontDestroyOnLoad");
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        // Scene operations complete one at a time, in the order they were started.
        internal static readonly List<AsyncOperation> Queue = new List<AsyncOperation>();
        internal static SceneData Active;
        internal static SceneData Building;

        static Scenes() => Reset();

        // New objects belong to the scene being built, otherwise to the active scene.
        internal static SceneData Current => Building ?? Active;

        internal static void Reset()
        {
            Queue.Clear();
            Loaded.Clear();
            Active = new SceneData("");
            Loaded.Add(Active);
            Building = null;
            Resources.Reset();
        }

        internal static void Advance()
        {
            bool first = true;
            foreach (var op in Queue.ToArray())
            {
                bool ready = op.m_Unload != null || op.m_Steps >= 3;
                if (op.m_Steps < 3)
                {
                    op.m_Steps++;
                    op.m_Progress = op.m_Steps == 3 ? 0.9f : 0.3f * op.m_Steps; // exactly 0.9 at the top, as scripts compare >= 0.9f
                }
                if (!first || !ready || !op.allowSceneActivation)
                {
                    first = false;
                    continue;
                }
                Queue.Remove(op);
                if (op.m_Unload != null) Unload(op.m_Unload);
                else Load(op.m_SceneName, op.m_Mode);
                op.m_Progress = 1f;
                op.m_Done = true;
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in Loaded.ToArray()) DestroyObjectsOf(scene);
                Loaded.Clear();
            }
            var loaded = new SceneData(name);
            Loaded.Add(loaded);
            if (mode == LoadSceneMode.Single) Active = loaded;
            var outer = Building;
            Building = loaded;
            try
            {
                Registered[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Building = outer;
            }
        }

        private static void Unload(SceneData scene)
        {
            DestroyObjectsOf(scene);
            Loaded.Remove(scene);
            if (Active == scene) Active = Loaded.Count > 0 ? Loaded[0] : new SceneData("");
        }

        private static void DestroyObjectsOf(SceneData scene)
        {
            foreach (var go in GameObject.Live.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && go.m_Scene == scene) Lifecycle.DestroyNow(go);
        }
    }
}
