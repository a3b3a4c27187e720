/*
 * Each physics step, probes below every wheel for a gap in the ground and can place that wheel's
 * helper collider across it. A downward ray from the wheel centre, shifted by centerOffset along
 * the front part's x velocity, checks for ground within radius plus groundRayExtention. If nothing
 * is hit, a rightward ray just below the wheel's bottom looks for a far edge within
 * maxHoleDistance. Outside the editor, debug drawing is turned off and the component can disable
 * itself.
 */
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	public sealed class VehicleMotorWheelsGroundDetection : MonoBehaviour
	{
		public LayerMask mask;

		public VehicleMotorWheels wheels;

		public float maxHoleDistance = 0.5f;

		public float groundRayExtention = 1f;

		public float rayExtention = 0.1f;

		public Vector3 centerOffset = new Vector3(0.2f, 0f, 0f);

		public bool placeHelpers = true;

		public bool disableInBuild = true;

		public bool logHoleWarning = true;

		public bool debug;

		public bool pauseEdior;

		private Vector3 notGroundedPos;

		private Quaternion notGroundedRot;

		private Vector3 endPos;

		private Vector3 _offset;

		private void Start()
		{
			if (!Application.isEditor)
			{
				debug = false;
				if (disableInBuild)
				{
					base.enabled = false;
				}
			}
		}

		private void FixedUpdate()
		{
			// The offset sign follows the front rigidbody's x velocity. Zero velocity counts as
			// negative.
			if (API.Vehicle.GetFront().rigidbody.velocity.x > 0f)
			{
				_offset = centerOffset;
			}
			else
			{
				_offset = -centerOffset;
			}
			CheckGround(wheels.GetFrontRight().GetWheelCollider(), wheels.GetFrontRight().GetHelper(), _offset);
			CheckGround(wheels.GetFrontLeft().GetWheelCollider(), wheels.GetFrontLeft().GetHelper(), _offset);
			CheckGround(wheels.GetBack().GetWheelCollider(), wheels.GetBack().GetHelper(), _offset);
		}

		private void CheckGround(WheelCollider wheel, Transform helper, Vector3 offset)
		{
			wheel.GetWorldPose(out notGroundedPos, out notGroundedRot);
			notGroundedPos += offset;
			// For example, with radius 0.5 and groundRayExtention 1, the down ray is 1.5 long.
			endPos = notGroundedPos + Vector3.down * (wheel.radius + groundRayExtention);
			if (debug)
			{
				Debug.DrawLine(notGroundedPos, endPos, Color.blue, Time.fixedDeltaTime);
			}
			if (Physics.Raycast(notGroundedPos, Vector3.down, wheel.radius + groundRayExtention, mask, QueryTriggerInteraction.Ignore))
			{
				return;
			}
			// Continuing the example with rayExtention 0.1, the side ray starts 1.5 - 0.9 = 0.6
			// below the centre, which is 0.1 below the wheel's bottom.
			endPos += Vector3.up * (groundRayExtention - rayExtention);
			if (debug)
			{
				DebugDraw.DrawMarker(endPos, 2f, Color.red, Time.fixedDeltaTime, true);
				Debug.DrawLine(endPos, endPos + Vector3.right * maxHoleDistance, Color.blue, Time.fixedDeltaTime);
			}
			// If no edge is hit within maxHoleDistance, the gap is left alone.
			if (!Physics.Raycast(endPos, Vector3.right, maxHoleDistance, mask, QueryTriggerInteraction.Ignore))
			{
				return;
			}
			if (debug)
			{
				DebugDraw.DrawMarker(endPos + Vector3.right * maxHoleDistance, 2f, Color.red, 5f, true);
			}
			if (Application.isEditor && logHoleWarning)
			{
				Debug.LogWarning("Found ground hole at position: " + (endPos + Vector3.right * maxHoleDistance));
				DebugDraw.DrawMarker(endPos + Vector3.right * maxHoleDistance, 5f, Color.red, 10f, true);
			}
			if (placeHelpers)
			{
				// The helper is moved under the vehicle root and centred halfway along the side
				// ray. With defaults it sits 0.25 right of endPos and is scaled to 0.7 wide, 0.2
				// tall and 2 deep, and its collider is enabled.
				helper.SetParent(API.Vehicle.transform);
				helper.position = endPos + Vector3.right * maxHoleDistance / 2f;
				helper.localScale = new Vector3(maxHoleDistance + centerOffset.x, rayExtention * 2f, 2f);
				helper.GetComponent<Collider>().enabled = true;
			}
			if (Application.isEditor && pauseEdior)
			{
				// Debug.Break pauses play mode in the editor.
				Debug.Break();
			}
		}
	}
}
