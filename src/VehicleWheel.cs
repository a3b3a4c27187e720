/*
 * Makes a vehicle wheel's visible mesh follow a Unity WheelCollider, and swaps the wheel's ground
 * settings when trigger proxies report entering or leaving a VehicleGroundSurface trigger.
 * UpdatePosition reads the current surfaceSettings to spin the mesh and drive the particles.
 * Coroutines shrink and restore the collider radius for hiccups, slide the mesh into a breakdown
 * pose, or move the collider centre. After Deactivate, trigger events, SetSurfaceSettings and
 * SetMotorTorque are ignored. After SetBreakDown starts, UpdatePosition stops moving the mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VacuumShaders.TerrainToMesh;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	public sealed class VehicleWheel : MonoBehaviour, ITriggerProxyTarget
	{
		#region Properties
		#region Inspector

		#region Settings
		[Header("Settings")]
		[SerializeField] private float steerAngle = 90;
		/// <summary>
		/// hiccupOffset is the radius HiccupOn shrinks the collider to, and hiccupSpeed is roughly
		/// how many seconds each radius change takes.
		/// </summary>
		[SerializeField] private float hiccupOffset = 0f;
		[SerializeField] private float hiccupSpeed = 0.05f;
		[SerializeField] private float hiccupBreakForce = 60000f;
		[SerializeField] private Vector3 breakDownPosition;
		[SerializeField] private Vector3 breakDownRotation;
		#endregion
		#region Events
		[Header("Events")]
		[SerializeField] private UnityEvent onHiccup;
		[SerializeField] private UnityEvent onHiccupFinished;
		#endregion
		#region References
		[Header("References")]
		[SerializeField] private WheelCollider wheelCollider;
		[SerializeField] private GameObject meshNormal;
		[SerializeField] private GameObject meshBroken;
		[SerializeField] private GameObject meshUpgrade;
		[SerializeField] private GameObject hiccupCollider;
		[SerializeField] private Transform helper;
		[SerializeField] private Transform meshPosition;
		[SerializeField] private Transform meshRotation;
		[SerializeField] private VehicleMotorWheelParticles particles;
		#endregion

		#endregion
		#region Private definition
		/// <summary>
		/// Holds either the settings of the last surface entered or defaultSurfaceSettings.
		/// UpdatePosition reads it, and it is passed to the particles on every change.
		/// </summary>
		private GroundSurfaceSettings surfaceSettings;
		#endregion
		#region Public definition
		#endregion
		#region Internal definition
		GroundSurfaceSettings defaultSurfaceSettings = new GroundSurfaceSettings(1f, 1f, false);
		WheelHit groundHit;
		GameObject lastGround;
		Vector3 _tempPos;
		Quaternion _tempQuat;
		#endregion
		#region Constants
		/// <summary>
		/// A quarter turn about Z, applied to the collider pose when UpdatePosition ignores the
		/// surface.
		/// </summary>
		private readonly Quaternion _90degQuat = Quaternion.Euler(0f, 0f, 90f);
		#endregion
		#region Hidden
		private VehicleGroundSurface surface;
		private float wheelRot = 0f;
		private float _tempWheelRot = 0;
		private bool deactivated;
		/// <summary>
		/// Captured in Awake so that HiccupOff has a radius to return to.
		/// </summary>
		private float startRadius;
		private bool isBrokenDown;
		/// <summary>
		/// A handle stays set after its coroutine finishes. A repeated OnHiccup call in the same
		/// direction therefore does nothing until the opposite direction is requested.
		/// </summary>
		private Coroutine hiccupOnRoutine;
		private Coroutine hiccupOffRoutine;
		#endregion
		#endregion
		private void Awake()
		{
			wheelCollider.steerAngle = steerAngle;
			startRadius = wheelCollider.radius;
		}
		private void Start()
		{
			ResetSurfaceSetting();
		}
		public void Deactivate()
		{
			deactivated = true;
		}
		public void OnTriggerEnterProxy(Collider collider)
		{
			if (deactivated)
				return;

			if (collider.isTrigger == false)
				return;

			// The surface component is looked up on the trigger's parent. A trigger whose parent
			// has none is ignored.
			surface = collider.transform.parent.GetComponent<VehicleGroundSurface>();

			if (surface != null)
			{
				SetSurfaceSettings(surface.GetSetting());
			}
		}
		public void OnTriggerExitProxy(Collider collider)
		{
			if (deactivated)
				return;

			if (collider.isTrigger == false)
				return;

			// Leaving any surface trigger restores the defaults, whatever other surface triggers
			// still overlap the wheel.
			surface = collider.transform.parent.GetComponent<VehicleGroundSurface>();
			if (surface != null)
			{
				ResetSurfaceSetting();
			}
		}
		public WheelCollider GetWheelCollider()
		{
			return wheelCollider;
		}
		public Transform GetHelper()
		{
			return helper;
		}
		public GroundSurfaceSettings GetSurfaceSettings()
		{
			return surfaceSettings;
		}
		/// <summary>
		/// Copies the collider's world position to the mesh. The mesh rotation is built by adding a
		/// spin about Y to meshRotation's current rotation, so the spin accumulates from call to
		/// call. With ignoreSurface true, the collider's own rotation turned 90 degrees about Z is
		/// used instead.
		/// </summary>
		public void UpdatePosition(bool ignoreSurface = false)
		{
			if (isBrokenDown)
				return;

			wheelCollider.GetWorldPose(out _tempPos, out _tempQuat);

			wheelRot = wheelCollider.rpm * surfaceSettings.GetWheelRotation();
			particles.UpdateRPM(wheelRot);

			_tempWheelRot = 1f;

			if (ignoreSurface == false)
			{
				bool rotationSpecialCondition = false;
				// Off asphalt, while the engine's push force is above zero, the spin per call is
				// fixed rather than taken from rpm. For example, a rotation factor of 0.5 and a
				// push of 1 give 0.5 * 2 * 1 = 1 degree, and the particles receive 10.
				if (surfaceSettings.GetGroundType() != GroundTypeVehicle.Asphalt)
				{
					float pushForce = API.Vehicle.modules.motor.GetButtonEngine().GetPushForce();
					if (pushForce > 0f)
					{
						_tempWheelRot = surfaceSettings.GetWheelRotation();

						wheelRot = _tempWheelRot * 2f * pushForce;
						particles.UpdateRPM(wheelRot * 10);

						_tempQuat = meshRotation.rotation * Quaternion.Euler(0f, wheelRot, 0f);
						rotationSpecialCondition = true;
					}
				}

				if (rotationSpecialCondition == false)
				{
					// rpm / 60 * 360 is degrees per second, and multiplying by deltaTime gives
					// this frame's step. For example, 60 rpm at a deltaTime of 0.02 turns the mesh
					// 7.2 degrees. _tempWheelRot is 1 on this path.
					_tempQuat = meshRotation.rotation * Quaternion.Euler(0f, wheelCollider.rpm / 60f * 360f * Time.deltaTime * _tempWheelRot, 0f);
				}
			}
			else
			{
				_tempQuat *= _90degQuat;
			}

			// When one transform carries both position and rotation, a single call sets both.
			if (meshPosition == meshRotation)
			{
				meshPosition.SetPositionAndRotation(_tempPos, _tempQuat);
			}
			else
			{
				meshPosition.position = _tempPos;
				meshRotation.rotation = _tempQuat;
			}
		}
		public float GetWheelRot()
		{
			return wheelRot;
		}
		public void SetSurfaceSettings(GroundSurfaceSettings settings)
		{
			if (deactivated)
				return;

			surfaceSettings = settings;

			particles.SetSubsoil(surfaceSettings);
		}
		public void ResetSurfaceSetting()
		{
			surfaceSettings = defaultSurfaceSettings;
			particles.SetSubsoil(surfaceSettings);
		}
		public void SetMotorTorque(float torque)
		{
			if (deactivated)
				return;

			wheelCollider.motorTorque = torque;
		}
		public float GetBreakTorque()
		{
			return wheelCollider.brakeTorque;
		}
		public void SetBreakTorque(float torque)
		{
			wheelCollider.brakeTorque = torque;
		}
		public VehicleMotorWheelParticles GetParticleSystem()
		{
			return particles;
		}
		/// <summary>
		/// SetNormal, SetBroken and SetUpgrade each show exactly one mesh. Only the broken state
		/// turns the hiccup collider on, and IsBroken relies on that.
		/// </summary>
		public void SetNormal()
		{
			meshNormal.SetActive(true);
			meshBroken.SetActive(false);
			hiccupCollider.SetActive(false);
			meshUpgrade.SetActive(false);
		}
		public void SetBroken()
		{
			meshNormal.SetActive(false);
			meshBroken.SetActive(true);
			hiccupCollider.SetActive(true);
			meshUpgrade.SetActive(false);
		}
		public bool IsBroken()
		{
			return hiccupCollider.activeSelf;
		}
		public void SetUpgrade()
		{
			meshNormal.SetActive(false);
			meshBroken.SetActive(false);
			hiccupCollider.SetActive(false);
			meshUpgrade.SetActive(true);
		}
		/// <summary>
		/// Passing true shows all three meshes at once. The hiccup collider is left as it is.
		/// </summary>
		public void HideMeshes(bool state)
		{
			meshNormal.SetActive(state);
			meshBroken.SetActive(state);
			meshUpgrade.SetActive(state);
		}
		/// <summary>
		/// Sets isBrokenDown, which nothing here clears, and blends the mesh's local pose once per
		/// fixed step. For example, a time of 2 with a fixed step of 0.02 gives about 100 steps.
		/// The last step lands just short of t = 1.
		/// </summary>
		public IEnumerator SetBreakDown(float time)
		{
			isBrokenDown = true;

			Vector3 startPos = meshPosition.localPosition;
			Quaternion startRot = meshPosition.localRotation;
			Quaternion endRot = Quaternion.Euler(breakDownRotation);

			for (float t = 0; t < 1f; t += Time.deltaTime / time)
			{
				meshPosition.localPosition = Vector3.Lerp(startPos, breakDownPosition, t);
				meshPosition.localRotation = Quaternion.Lerp(startRot, endRot, t);
				yield return Waiter.waitForFixedUpdate;
			}
		}
		public void OnHiccup(bool state)
		{
			// While the wheel turns backwards the requested direction is swapped, so true restores
			// the radius and false shrinks it.
			if (wheelCollider.rpm < 0f)
				state = !state;

			if (state)
			{
				if (hiccupOnRoutine != null)
					return;

				if (hiccupOffRoutine != null)
					StopCoroutine(hiccupOffRoutine);

				hiccupOffRoutine = null;
				hiccupOnRoutine = StartCoroutine(HiccupOn());
			}
			else
			{
				if (hiccupOffRoutine != null)
					return;

				if (hiccupOnRoutine != null)
					StopCoroutine(hiccupOnRoutine);

				hiccupOnRoutine = null;
				hiccupOffRoutine = StartCoroutine(HiccupOff());
			}
		}
		IEnumerator HiccupOn()
		{
			float start = wheelCollider.radius;
			float end = hiccupOffset;

			// The event is raised only when it has listeners assigned in the inspector, so
			// listeners added from code alone are not called.
			if (onHiccup.GetPersistentEventCount() > 0)
				onHiccup.Invoke();

			for (float t = 0; t < 1f; t += Time.deltaTime / hiccupSpeed)
			{
				wheelCollider.radius = Mathf.Lerp(start, end, t);

				// Both vehicle ends get the hiccup drag on every step of the shrink, not only
				// once.
				API.Vehicle.GetFront().SetDrag(hiccupBreakForce);
				API.Vehicle.GetBack().SetDrag(hiccupBreakForce);
				yield return Waiter.waitForFixedUpdate;
			}
		}
		IEnumerator HiccupOff()
		{
			float start = wheelCollider.radius;
			float end = startRadius;

			if (onHiccupFinished.GetPersistentEventCount() > 0)
				onHiccupFinished.Invoke();

			for (float t = 0; t < 1f; t += Time.deltaTime / hiccupSpeed)
			{
				wheelCollider.radius = Mathf.Lerp(start, end, t);

				yield return Waiter.waitForFixedUpdate;
			}
		}
		/// <summary>
		/// Blends the collider centre to the target over about time seconds, one step per fixed
		/// update. It must be started as a coroutine.
		/// </summary>
		public IEnumerator SetCenter(Vector3 center, float time)
		{
			Vector3 start = wheelCollider.center;

			for (float t = 0; t < 1f; t += Time.deltaTime / time)
			{
				wheelCollider.center = Vector3.Lerp(start, center, t);
				yield return Waiter.waitForFixedUpdate;
			}
		}
		public Quaternion GetBrokenWheelRotation()
		{
			return meshBroken.transform.rotation;
		}
	}
}
