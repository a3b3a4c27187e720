/*
 * Rain weather property whose inspector holds an on/off flag, a density and a noise value. Its
 * Init and Loop bodies are empty.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Properties/Weather Property Rain")]
	public sealed class WeatherPropertyRain : WeatherProperty
	{
		#region Properties
		public bool rain;
		public float rainDensity;
		public float rainNoise;
		#endregion

		#region Constructors/Destructors
		#endregion

		#region Main methods
		/// <summary>
		/// Leaves config as it is, so a transitioned Trigger passes the base transition whatever
		/// config already holds.
		/// </summary>
		public override void Init(Weather weather, bool noTransition = false)
		{

		}

		public override void Loop(Weather weather)
		{

		}
		#endregion
	}
}
