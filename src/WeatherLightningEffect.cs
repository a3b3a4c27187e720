/*
 * While switched on, draws a jagged arc with a LineRenderer from this object towards target. It
 * rebuilds the arc on a fixed-update countdown, stepping with jittered directions until close to
 * the target and then snapping the last point onto it. When switched off, each fixed step hides
 * the line and collapses it to one point.
 */
using UnityEngine;
using Alvitec.Toolset;
 
namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Effects/Weather Lightning Effect")]
	public sealed class WeatherLightningEffect : MonoBehaviour
	{
		#region Properties
		public GameObject target;
		public float arcLength = 1f;
		public float arcVariation = 1f;
		public float inaccuracy = 0.5f;
		public int frequency = 5;

		private LineRenderer lineRend;
		private Vector3 _fwd;
		private Vector3 _lastPoint;
		private Vector3 _calcVec;
		private int _frequencyCounter;
		private int _i;
		private bool _isOn;
		#endregion
		private void Start()
		{
			lineRend = GetComponent<LineRenderer>();
			lineRend.positionCount = 1;
			lineRend.enabled = false;
		}
		public void SetActive(bool state)
		{
			_isOn = state;
			lineRend.enabled = state;
		}
		public void SetTarget(GameObject target)
		{
			this.target = target;
		}
		private void FixedUpdate()
		{
			if (_isOn == false)
			{
				lineRend.enabled = false;
				lineRend.positionCount = 1;
				return;
			}

			// A new shape is drawn once every frequency + 1 fixed steps. For example, a frequency
			// of 5 redraws on every sixth call.
			if (_frequencyCounter > 0)
			{
				_frequencyCounter--;
				return;
			}

			_frequencyCounter = frequency;

			_i = 1;
			_lastPoint = transform.position;

			lineRend.SetPosition(0, transform.position);
			// New points are added while MathTool.Sqrt2 of the squared distance to the target is
			// above 4.
			while (MathTool.Sqrt2((target.transform.position - _lastPoint).sqrMagnitude) > 4)
			{
				lineRend.positionCount = _i + 1;
				
				_fwd = target.transform.position - _lastPoint;
				_fwd = MathTool.Normalize(_fwd);

				/*			Randomize direction			*/
				_fwd = Randomize(_fwd, inaccuracy);

				/*			Add some more distance			*/
				_fwd *= Random.Range(arcLength * arcVariation, arcLength);

				/*			Add origin 					*/
				_fwd += _lastPoint;
				lineRend.SetPosition(_i, _fwd);
				_i++;
				_lastPoint = _fwd;
			}

			// The final point always sits exactly on the target.
			lineRend.positionCount = _i + 1;
			lineRend.SetPosition(_i, target.transform.position);
		}

		/// <summary>
		/// Adds a random offset of up to ±devation on each axis to the direction and normalises it
		/// again. With an inaccuracy of 0.5, each axis shifts by up to half a unit before
		/// normalising.
		/// </summary>
		private Vector3 Randomize(Vector3 newVector, float devation)
		{
			_calcVec.x = Random.Range(-1f, 1f);
			_calcVec.y = Random.Range(-1f, 1f);
			_calcVec.z = Random.Range(-1f, 1f);
			_calcVec *= devation;

			newVector += _calcVec;
			newVector = MathTool.Normalize(newVector);

			return newVector;
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, 2);
		}
	}
}
