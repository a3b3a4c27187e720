/*
 * Gives scene objects and UnityEvents a component to call for the control hints, forwarding each
 * request and its show-or-hide flag to the UX screen held by the UI manager.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [AddComponentMenu("FarLoneSails/Control/UI Control")]
    public sealed class UIControl : MonoBehaviour
    {
        #region UX
        public void ShowHelpWalk(bool state)
        {
            API.UIManager.GetUXScreen().ShowHelpWalk(state);
        }

        public void ShowHelpJump(bool state)
        {
            API.UIManager.GetUXScreen().ShowHelpJump(state);
        }

        public void ShowHelpInteract(bool state)
        {
            API.UIManager.GetUXScreen().ShowHelpInteract(state);
        }

        public void ShowHelpZoomIn(bool state)
        {
            API.UIManager.GetUXScreen().ShowHelpZoomIn(state);
        }
        #endregion
    }
}
