using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Loads, unloads and restarts the game's scenes (additively, beside the core scene),
    /// and continues from the latest save point at startup.
    /// </summary>
    public sealed class SceneManager : MonoBehaviour
    {
        [Header("Build Indices")]
        [SerializeField]
        private int[] gameScenes = { 2 };

        private bool dontActivateAdditiveScenes = false;
        private bool lastSavePointLoadedFromStartup = false;
        private bool continueAfterActivation = false;
        private readonly List<AsyncOperation> awaitingScenes = new List<AsyncOperation>();
        private Coroutine restartRoutine;

        /// <summary>
        /// While set, the scenes LoadGame loads wait (loaded but not activated) until ActivateAwaitingScenes.
        /// </summary>
        public void SetDontActivateAdditiveScenes(bool state)
        {
            dontActivateAdditiveScenes = state;
        }

        /// <summary>
        /// Activates the scenes held back by SetDontActivateAdditiveScenes (and then continues from the save point if asked).
        /// </summary>
        public void ActivateAwaitingScenes()
        {
            List<AsyncOperation> ops = new List<AsyncOperation>(awaitingScenes);
            awaitingScenes.Clear();

            for (int i = 0; i < ops.Count; i++)
            {
                ops[i].allowSceneActivation = true;
            }

            if (continueAfterActivation)
            {
                continueAfterActivation = false;
                StartCoroutine(ContinueAfterLoading(ops));
            }
        }

        /// <summary>
        /// Loads the game's scenes additively; with continueFromSavePoint the latest save point is loaded
        /// once they are active (if one exists).
        /// </summary>
        public IEnumerator LoadGame(bool continueFromSavePoint)
        {
            List<AsyncOperation> ops = new List<AsyncOperation>();

            for (int i = 0; i < gameScenes.Length; i++)
            {
                if (UnitySceneManager.GetSceneByBuildIndex(gameScenes[i]).IsValid())
                {
                    continue;
                }

                AsyncOperation op = UnitySceneManager.LoadSceneAsync(gameScenes[i], LoadSceneMode.Additive);
                if (op == null)
                {
                    continue;
                }
                ops.Add(op);

                if (dontActivateAdditiveScenes)
                {
                    op.allowSceneActivation = false;
                    awaitingScenes.Add(op);
                }
            }

            if (dontActivateAdditiveScenes)
            {
                // Later loads queue behind the first held-back one (as in Unity): wait until it is ready
                while (ops.Count > 0 && ops[0].progress < 0.9f)
                {
                    yield return null;
                }
            }
            else
            {
                for (int i = 0; i < ops.Count; i++)
                {
                    while (!ops[i].isDone)
                    {
                        yield return null;
                    }
                }
            }

            if (continueFromSavePoint)
            {
                if (dontActivateAdditiveScenes)
                {
                    continueAfterActivation = true;
                }
                else
                {
                    yield return ContinueAfterLoading(ops);
                }
            }
        }

        /// <summary>
        /// Unloads the game's scenes and loads them again from the start.
        /// With clearSavePoints (the demo's idle restart) the save points are deleted first, so the next player starts fresh.
        /// </summary>
        public void RestartGame(bool clearSavePoints)
        {
            if (restartRoutine != null)
            {
                return;
            }
            restartRoutine = StartCoroutine(IRestartGame(clearSavePoints));
        }

        private IEnumerator IRestartGame(bool clearSavePoints)
        {
            Debug.Log("SceneManager: Restart game");

            if (clearSavePoints && API.SaveManager != null)
            {
                API.SaveManager.DeleteAllSavePoints();
            }

            yield return UnloadScenes();

            Time.timeScale = 1f;
            InputHandler.SetMenu(false);
            InputHandler.SetEnable(true);
            if (API.SoundManager != null)
            {
                API.SoundManager.SetMasterVolume(API.Settings.GetGeneralConfig().GetVolume());
            }

            yield return LoadGame(false);
            restartRoutine = null;
        }

        /// <summary>
        /// The pause menu's lab (a test level): this build has none.
        /// </summary>
        public void LoadLab()
        {
            Debug.LogWarning("SceneManager: no lab scene in this build");
        }

        /// <summary>True while the game's scenes are unloaded and loaded again.</summary>
        public bool IsRestarting()
        {
            return restartRoutine != null;
        }

        public bool IsLastSavePointLoadedFromStartup()
        {
            return lastSavePointLoadedFromStartup;
        }

        public void ResetLastSavePointLoadedFromStartup()
        {
            lastSavePointLoadedFromStartup = false;
        }

        /// <summary>
        /// Returns the loaded Unity scenes in load order (GetSceneAt order).
        /// </summary>
        public Scene[] GetActiveUnityScenes()
        {
            Scene[] scenes = new Scene[UnitySceneManager.sceneCount];
            for (int i = 0; i < scenes.Length; i++)
            {
                scenes[i] = UnitySceneManager.GetSceneAt(i);
            }
            return scenes;
        }

        /// <summary>
        /// Returns the position of the object's scene in the given scenes (the active scene's position if it is not among them).
        /// </summary>
        public int GetGameObjetctScenePosition(Scene[] scenes, GameObject go)
        {
            int active = 0;
            for (int i = 0; i < scenes.Length; i++)
            {
                if (scenes[i] == go.scene)
                {
                    return i;
                }
                if (scenes[i] == UnitySceneManager.GetActiveScene())
                {
                    active = i;
                }
            }
            return active;
        }

        /// <summary>
        /// Unloads the game's scenes that are loaded.
        /// </summary>
        private IEnumerator UnloadScenes()
        {
            List<int> loaded = new List<int>();
            for (int i = 0; i < UnitySceneManager.sceneCount; i++)
            {
                int index = UnitySceneManager.GetSceneAt(i).buildIndex;
                if (System.Array.IndexOf(gameScenes, index) >= 0)
                {
                    loaded.Add(index);
                }
            }

            List<AsyncOperation> ops = new List<AsyncOperation>();
            for (int i = 0; i < loaded.Count; i++)
            {
                ops.Add(UnitySceneManager.UnloadSceneAsync(loaded[i]));
            }

            for (int i = 0; i < ops.Count; i++)
            {
                while (ops[i] != null && !ops[i].isDone)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Waits until the scenes are active and have started, then loads the latest save point if there is one.
        /// </summary>
        private IEnumerator ContinueAfterLoading(List<AsyncOperation> ops)
        {
            for (int i = 0; i < ops.Count; i++)
            {
                while (!ops[i].isDone)
                {
                    yield return null;
                }
            }

            // At once (the new objects have run Awake and Start), so the world's start trigger, on the first physics step, finds the load running
            if (API.SaveManager == null)
            {
                yield break;
            }

            if (API.SaveManager.IsSavePointListDirty())
            {
                yield return API.SaveManager.LoadSavePoints();
            }

            if (API.SaveManager.GetLatestSavePointIndex() != -1)
            {
                Debug.Log("SceneManager: Continue from the latest save point");
                lastSavePointLoadedFromStartup = true;
                API.SaveManager.LoadLatestSavePoint();
            }
        }
    }
}
