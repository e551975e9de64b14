// Stand-in for UnityEngine.SceneManagement: scenes that the start registers, loaded single or additive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public bool IsValid() => handle != 0;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.objects.Where(o => !o.destroyed && o.scene.handle == h && o.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static List<(string name, Action build)> registered = new List<(string, Action)>();
        internal static List<Scene> loaded = new List<Scene>();
        static readonly Scene keptScene = new Scene { handle = -1, name = "DontDestroyOnLoad" };
        static Scene active, building;
        static int handles;
        static int? pendingSingle;
        static List<(int index, AsyncOperation op, int frame)> pendingAdditive = new List<(int, AsyncOperation, int)>();

        internal static Scene Target => building.IsValid() ? building : active;
        internal static Scene Kept => keptScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            registered.Clear(); loaded.Clear(); pendingAdditive.Clear();
            pendingSingle = null; active = default; building = default; sceneLoaded = null;
        }

        static int IndexOf(string name)
        {
            int i = registered.FindIndex(s => s.name == name);
            if (i < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        /// <summary>Single: at the end of the frame every object not kept on load is destroyed, then the scene is built.</summary>
        public static void LoadScene(int sceneBuildIndex) => pendingSingle = sceneBuildIndex;
        public static void LoadScene(string sceneName) => pendingSingle = IndexOf(sceneName);

        /// <summary>Additive only, as the room loader uses it: the scene is built on a later frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // The mode is not read: the scene is always built as additive on a later frame, even
            // for Single, unlike Unity, where Single replaces the loaded scenes.
            pendingAdditive.Add((IndexOf(sceneName), op, Engine.frame));
            return op;
        }

        internal static void EndOfFrame()
        {
            foreach (var p in pendingAdditive.Where(p => p.frame < Engine.frame).ToList())
            {
                pendingAdditive.Remove(p);
                Build(p.index, LoadSceneMode.Additive);
                p.op.isDone = true;
            }
            if (pendingSingle is int index)
            {
                pendingSingle = null;
                foreach (var root in Engine.objects.Where(o => !o.destroyed && o.transform.parent == null && !o.keepOnLoad).ToList())
                    Engine.DestroyTree(root);
                Engine.EndOfFrame();
                loaded.Clear();
                pendingAdditive.Clear();
                Build(index, LoadSceneMode.Single);
            }
        }

        static void Build(int index, LoadSceneMode mode)
        {
            var scene = new Scene { handle = ++handles, name = registered[index].name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            building = scene;
            Engine.defer++;
            try { registered[index].build(); }
            finally { Engine.defer--; building = default; }
            Host.Print($"[scene] loaded {scene.name}" + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            foreach (var root in scene.GetRootGameObjects()) Engine.Refresh(root);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
