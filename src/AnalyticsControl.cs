/*
 * Forwards each call to the manager reached through API.AnalyticManager, so scene objects such as
 * UnityEvents can drive session, section, button, crane and sail tracking without a direct
 * reference to it.
 */
using UnityEngine;



namespace Alvitec.FarLoneSails
{
    [AddComponentMenu("FarLoneSails/Control/Analytics Control")]
    public sealed class AnalyticsControl : MonoBehaviour
    {
        public void StartSession()
        {
            API.AnalyticManager.StartSession();
        }


        public void StopSession()
        {
            API.AnalyticManager.StopSession();
        }


        public void OnReachedSection(string name)
        {
            API.AnalyticManager.OnReachedSection(name);
        }


        /// <summary>
        /// The name given here becomes the prefix of the counted event's action.
        /// </summary>
        public void OnButtonHit(string button)
        {
            API.AnalyticManager.OnButtonHit(button);
        }


        public void ArrivedCrane()
        {
            API.AnalyticManager.ArrivedCrane();
        }


        public void SailInstalled()
        {
            API.AnalyticManager.SailInstalled();
        }
    }
}
