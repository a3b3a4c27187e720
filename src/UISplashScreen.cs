/*
 * Shows a developer logo, then a publisher logo, while the game scene loads additively in the
 * background, then hands over to the loaded game and unloads the scene at build index 0. Two
 * coroutines coordinate through three flags. Loading starts once the first logo has faded in, the
 * remaining logos wait until loading is done, and the loaded scenes are activated only after the
 * logos finish or a key press skips them. On the macOS player, loading starts without waiting for
 * the logo, and a loading panel is shown until it completes, before any logo appears.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alvitec.FarLoneSails
{
    public sealed class UISplashScreen : MonoBehaviour
    {
        #region Variables
        [Header("Settings")]
        [SerializeField] private float timeBeforeFade = 1f;
        [SerializeField] private float timeAfterFade = 1f;
        [SerializeField] private float fadeIn = 1f;
        [SerializeField] private float fadeOut = 1f;
        [SerializeField] private float timeBetween = 1f;
        [SerializeField] private AnimationCurve fadeCurve = default;
        [SerializeField] private int loadBuildIndex = 1;

        [Header("References")]
        [SerializeField] private CanvasGroup loadingPanel = default;
        [SerializeField] private CanvasGroup logosDeveloper = default;
        [SerializeField] private CanvasGroup logosPublisher = default;

        private Coroutine fadeRoutine;
        private bool firstLogoShown = false;
        private bool fadeDone = false;
        private bool gameLoadDone = false;
        AsyncOperation op;
        #endregion

        private void Awake()
        {
            // The cursor stays hidden for the whole splash, because this component never shows it
            // again.
            Cursor.visible = false;
        }

        /// <summary>
        /// Start the two routines.
        /// One fades the splashscreen out gently.
        /// The other loads the game asynchronously.
        /// </summary>
        private void Start()
        {
            StartCoroutine(LoadLogic());
            fadeRoutine = StartCoroutine(FadeToLogic());
        }

        /// <summary>
        /// Loads the game asynchronously
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator LoadLogic()
        {
            yield return new WaitForSeconds(timeBeforeFade);

            // On other platforms, loading is held back until the first logo has fully faded in.
            if (Application.platform != RuntimePlatform.OSXPlayer)
            {
                while (!firstLogoShown)
                {
                    yield return null;
                }
            }

            Application.backgroundLoadingPriority = ThreadPriority.Low;

            op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(loadBuildIndex, LoadSceneMode.Additive);
            // With activation disabled, Unity holds the operation at progress 0.9; allowing
            // activation at that point is what lets isDone become true.
            op.allowSceneActivation = false;

            while (!op.isDone)
            {
                if (op.progress >= 0.9f)
                {
                    op.allowSceneActivation = true;
                }
                yield return null;
            }

            yield return null;

            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(loadBuildIndex));

            yield return null;

            // Scenes loaded by LoadGame are held inactive while the logos may still be showing;
            // they are activated below only once fadeDone is set.
            API.SceneManager.SetDontActivateAdditiveScenes(true);
            yield return StartCoroutine(API.SceneManager.LoadGame(true));
            gameLoadDone = true;

            //While the logo is still showing
            while (!fadeDone)
            {
                yield return null;
            }

            // Time stays frozen while the held scenes activate and finish loading, and is restored
            // only after every open scene reports loaded.
            Time.timeScale = 0;
            API.SceneManager.ActivateAwaitingScenes();
            API.SceneManager.SetDontActivateAdditiveScenes(false);

            GC.Collect();

            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                while (!UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).isLoaded)
                {
                    yield return null;
                }
            }

            yield return null;

            Time.timeScale = 1;

            op = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(0);
            op.allowSceneActivation = false;
        }

        /// <summary>
        /// Fades the splashscreen gently.
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator FadeToLogic()
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                loadingPanel.alpha = 1;

                while (!gameLoadDone)
                {
                    yield return null;
                }

                loadingPanel.alpha = 0;
            }

            yield return new WaitForSeconds(timeBeforeFade);
            // t runs from 0 to 1 over fadeIn seconds and alpha follows fadeCurve; the fade-outs
            // below evaluate the curve at 1 - t.
            for (float t = 0; t < 1; t += (Time.deltaTime / fadeIn))
            {
                logosDeveloper.alpha = fadeCurve.Evaluate(t);
                yield return null;
            }

            firstLogoShown = true;

            //Wait for the game to finish load, so that the name of the developer is visible for an average amount of time.
            //If the game loaded to fast, it will wait the return yield from the for loop.
            while (!gameLoadDone)
            {
                yield return null;
            }

            yield return new WaitForSeconds(timeBetween);
            for (float t = 0; t < 1; t += (Time.deltaTime / fadeOut))
            {
                logosDeveloper.alpha = fadeCurve.Evaluate(1 - t);
                yield return null;
            }

            yield return new WaitForSeconds(timeBetween);
            for (float t = 0; t < 1; t += (Time.deltaTime / fadeIn))
            {
                logosPublisher.alpha = fadeCurve.Evaluate(t);
                yield return null;
            }

            yield return new WaitForSeconds(timeBetween);
            for (float t = 0; t < 1; t += (Time.deltaTime / fadeOut))
            {
                logosPublisher.alpha = fadeCurve.Evaluate(1 - t);
                yield return null;
            }

            yield return new WaitForSeconds(timeAfterFade);
            // Setting fadeDone here releases LoadLogic's final stage; the StopCoroutine call
            // inside targets this same routine, which is ending anyway.
            SkipLogos();
        }

        private void SkipLogos()
        {
            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
            }

            // Setting firstLogoShown lets a skip made before the first logo finishes still release
            // the load.
            firstLogoShown = true;
            logosPublisher.alpha = 0;
            logosDeveloper.alpha = 0;
            fadeDone = true;
        }

        /// <summary>
        /// If the player presses any key, then skip the loading logo.
        /// </summary>
        private void Update()
        {
            if (UnityEngine.Input.anyKeyDown)
            {
                // Once fadeDone is set, key presses are ignored.
                if (!fadeDone)
                {
                    SkipLogos();
                }
            }
        }
    }
}
