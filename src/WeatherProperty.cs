/*
 * Base for weather components. Trigger either applies a property at once through Init with
 * noTransition true, or runs Process as a coroutine on the Weather. Process first calls Init,
 * which is where a subclass builds config. It then runs the transition through Waiter.Loop at the
 * chosen sampling rate. Unless loopFrequency is None, it then calls Loop repeatedly while the
 * Weather stays enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	[Serializable]
	public abstract class WeatherProperty : MonoBehaviour
	{
		#region Properties
		[Range(0, 180)] [SerializeField] protected float transitionTimeMin = 0f;
		[Range(0, 180)] [SerializeField] protected float transitionTimeMax = 0f;
		[SerializeField] protected TransitionFrequency transitionSampling;
		[SerializeField] protected AnimationCurve transitionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		protected Waiter.Config config;
		public LoopFrequency loopFrequency;
		public float waitForSeconds = 1f;
		
		#endregion
		public void Trigger(Weather weather, bool noTransition)
		{
			if (noTransition == true)
			{
				Init(weather, true);
				return;
			}

			weather.StartCoroutine(Process(weather));
		}
		public abstract void Init(Weather weather, bool noTransition = false);
		public virtual void Loop(Weather weather) { }
		public static void EditorWarning(string title, string msg, string ok, UnityEngine.Object pingObject = null)
		{
		}
		private IEnumerator Process(Weather weather)
		{
			Init(weather);
			// The outer coroutine is hosted by the Weather, but this transition is started on this
			// component, so it follows this object's lifetime.
			yield return StartCoroutine(StartTransition(config));

			if (loopFrequency == LoopFrequency.None)
			{
				yield break;
			}

			YieldInstruction loop = GetLoop(loopFrequency);

			// Checked after each wait, so the loop ends at the first pass after the Weather is
			// disabled.
			while (weather.enabled == true)
			{
				Loop(weather);
				yield return loop;
			}
		}

		protected IEnumerator StartTransition(Waiter.Config config)
		{
			// A sampling value with no case here waits for nothing, and the transition ends at
			// once.
			switch (transitionSampling)
			{
				case TransitionFrequency.Fps10:
					config.fps = 10;
					yield return Waiter.Loop(Waiter.Mode.WaitForFPS, config);
					break;
				case TransitionFrequency.Fps30:
					config.fps = 30;
					yield return Waiter.Loop(Waiter.Mode.WaitForFPS, config);
					break;
				case TransitionFrequency.Fps60:
					config.fps = 60;
					yield return Waiter.Loop(Waiter.Mode.WaitForFPS, config);
					break;
				case TransitionFrequency.FixedUpdate:
					yield return Waiter.Loop(Waiter.Mode.WaitForFixedUpdate, config);
					break;
				case TransitionFrequency.Update:
					yield return Waiter.Loop(Waiter.Mode.WaitForUpdate, config);
					break;
			}
		}
		/// <summary>
		/// Update yields null, which waits one frame. The three Fps options all yield a zero-second
		/// wait. None is handled before this call is made.
		/// </summary>
		private YieldInstruction GetLoop(LoopFrequency frequency)
		{
			switch (frequency)
			{
				case LoopFrequency.FixedUpdate:
					return Waiter.waitForFixedUpdate;
				case LoopFrequency.Update:
					return null;
				case LoopFrequency.Seconds:
					return new WaitForSeconds(waitForSeconds);
				case LoopFrequency.Fps10:
					return new WaitForSeconds(0);
				case LoopFrequency.Fps30:
					return new WaitForSeconds(0);
				case LoopFrequency.Fps60:
					return new WaitForSeconds
						(0f);
				default:
					throw new ArgumentException("parameter can't be null", nameof(frequency));
			}
		}
	}
}
