/*
 * Provides methods that UnityEvents in scenes can call to end the demo, start the credits or
 * intro, restart the game or toggle input, each by forwarding to the API singletons.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The linking of Unity Events to logic
    /// </summary>
    [AddComponentMenu("FarLoneSails/Control/Logic Control")]
    public sealed class LogicControl : MonoBehaviour
    {
        public void EndDemo()
        {
            API.UIManager.GetPauseScreen().Restart();
        }

        public void StartCredits()
        {
            API.UIManager.GetCreditsScreen().StartScreenProcessing();
        }

        public void StartIntro()
        {
            API.UIManager.GetScreenIntro().Init();
        }

        public void End()
        {
            API.SceneManager.RestartGame(false);
        }

        public void EnableInput (bool state)
        {
            InputHandler.SetEnable(state);
        }
    }
}
