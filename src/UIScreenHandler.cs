/*
 * Steps through an ordered list of subscreens. Starting shows the panel, registers this handler as
 * listener on every subscreen and activates the first one. Each notification activates the next
 * subscreen, or raises the end event after the last one. At least one subscreen is required.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
public class UIScreenHandler : MonoBehaviour, UIScreenElementListener
	{
		[SerializeField] private GameObject panel;

		#region Fields
		#region Serialized
		[Header("Screen References")]
		[SerializeField] private List<UIScreenElement> subScreens;


		[Header("Events")]
		[SerializeField] private UnityEvent onStartScreen;

		[SerializeField] private UnityEvent onSubScreenChange;
		[SerializeField] private UnityEvent onScreenEnd;
		#endregion
		private int currentSubscreen;
		#endregion

		public void StartScreenProcessing()
		{
			currentSubscreen = 0;
			panel.SetActive(true);

			for(int i = 0; i < subScreens.Count; i++) {
				subScreens[i].AddListener(this);
			}

			subScreens[currentSubscreen].Activate();
			onStartScreen.Invoke();
		}

		public void Notify(UIScreenElement element)
		{
			// Advances on any notification, whichever element sent it.
			currentSubscreen++;

			if(currentSubscreen < subScreens.Count) {
				subScreens[currentSubscreen].Activate();
				onSubScreenChange.Invoke();
			}
			else {
				onScreenEnd.Invoke();
			}
		}
	}
}
