/*
 * Base behaviour for a physics-driven vehicle section, plus the drag rule it uses. Each physics
 * step, a VehiclePart sets its animator speed from the motor speed and caps its velocity at the
 * motor's maximum. It also picks drag from API.Vehicle.GetVehicleAngle(), optionally steers its z
 * position and y rotation back toward zero, and advances its fake copy. Awake caches the rigidbody
 * and transform that every other method relies on. Front cover fading decides whether the inside
 * or outside animator receives the speed.
 */
using System;
using Alvitec.Toolset;
using Alvitec.RigidbodyParentSystem;
using ReordableList;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvitec.FarLoneSails
{
	[Serializable]
	public sealed class VehiclePartDragSetting
	{
		public float normalDrag = 0.25f;

		public float upAngle = 5f;

		public float upDrag = 0.35f;

		public float downAngle = -5f;

		public float downDrag = 0.1f;

		/// <summary>
		/// With defaults, angle 10 gives 0.35, -10 gives 0.1, and exactly 5 or -5 give 0.25,
		/// because both bounds are exclusive.
		/// </summary>
		public float GetDrag(float angle)
		{
			if (angle > upAngle)
			{
				return upDrag;
			}
			if (angle < downAngle)
			{
				return downDrag;
			}
			return normalDrag;
		}
	}

	public abstract class VehiclePart : MonoBehaviour, IChild, IEventSystemHandler
	{
		[Serializable]
		private class RendererReordableList : ReorderableArray<Renderer>
		{
		}

		[Header("Settings")]
		[SerializeField]
		private Vector4 animationSpeedMapper;

		[SerializeField]
		private VehiclePartDragSetting dragSetting;

		[SerializeField]
		protected bool manualLockPos;

		[SerializeField]
		private Vector3 manualLockThreshold;

		[SerializeField]
		private float manualLockSpeed = 10f;

		[Header("References")]
		[SerializeField]
		private MeshFader frontCoverFader;

		[SerializeField]
		private VehiclePartCopy fakeCopy;

		[SerializeField]
		[Reorderable]
		private RendererReordableList hideCoverMeshes;

		[SerializeField]
		private Animator insideAnimation;

		[SerializeField]
		private Animator outsideAnimation;

		private float _drag;

		/// <summary>
		/// These public fields hide the inherited Component members and are valid only after Awake.
		/// </summary>
		[HideInInspector]
		public Rigidbody rigidbody;

		[HideInInspector]
		public new Transform transform;

		private Vector3 tmpPos;

		private Quaternion tmpRot;

		private RigidbodyConstraints startConstraints;

		private void Awake()
		{
			rigidbody = GetComponent<Rigidbody>();
			transform = GetComponent<Transform>();
			// Stored so LockPosZAndRotY can restore the original constraints once the part is back
			// in range.
			startConstraints = rigidbody.constraints;
			fakeCopy.Create(base.gameObject);
		}

		public virtual void FixedUpdate()
		{
			if (API.Vehicle.IsReady())
			{
				SetAnimationSpeed(API.Vehicle.modules.motor.GetSpeed());
			}
			if (API.Vehicle.IsReady() && API.Vehicle.modules.motor.GetSpeed() > API.Vehicle.modules.motor.GetMaxSpeed())
			{
				// The velocity keeps its direction and gets a magnitude of max speed divided by
				// 3.6, the km/h to m/s factor.
				rigidbody.velocity = API.Vehicle.modules.motor.GetMaxSpeed() / 3.6f * MathTool.Normalize(rigidbody.velocity);
			}
			_drag = dragSetting.GetDrag(API.Vehicle.GetVehicleAngle());
			// Drag is written only when it changes.
			if (_drag != rigidbody.drag)
			{
				SetDrag(_drag);
			}
			if (manualLockPos)
			{
				LockPosZAndRotY();
			}
			fakeCopy.PhysicUpdate();
		}

		public virtual void Update()
		{
			fakeCopy.Update();
		}

		public void SetDrag(float drag)
		{
			rigidbody.drag = drag;
		}

		private void HandleIceGround()
		{
		}

		private void LockPosZAndRotY()
		{
			if (!rigidbody.isKinematic)
			{
				// Inside FixedUpdate, Time.deltaTime equals the fixed step. With manualLockSpeed
				// 10 and a 0.02 s step, each correction moves 0.2.
				float step = Time.deltaTime * manualLockSpeed;
				bool rotationOutOfRange = false;
				bool positionOutOfRange = false;
				tmpRot = rigidbody.rotation;
				tmpPos = rigidbody.position;
				float rotationY = rigidbody.rotation.eulerAngles.y;
				// The converted angle is compared against the symmetric ±threshold window.
				rotationY = MathTool.GetNonGimbalEulerAxisRotation(rotationY);
				// The negated comparisons also count NaN as out of range.
				if (!(rotationY > -manualLockThreshold.y) || !(rotationY < manualLockThreshold.y))
				{
					rotationOutOfRange = true;
				}
				if (!(tmpPos.z > -manualLockThreshold.z) || !(tmpPos.z < manualLockThreshold.z))
				{
					positionOutOfRange = true;
				}
				if (positionOutOfRange || rotationOutOfRange)
				{
					// Constraints are lifted while correcting. tmpRot.y is the quaternion
					// component, not the euler angle, and the rotation is renormalised before use.
					// For example, z at 0.5 moves to 0.3 in one 0.2 step.
					rigidbody.constraints = RigidbodyConstraints.None;
					tmpRot.y = Mathf.Clamp(Mathf.MoveTowards(tmpRot.y, 0f, step), -1f, 1f);
					rigidbody.MoveRotation(Quaternion.Normalize(tmpRot));
					tmpPos.z = Mathf.MoveTowards(tmpPos.z, 0f, step);
					rigidbody.MovePosition(tmpPos);
				}
				else
				{
					// Once both values are inside the window, the constraints captured in Awake
					// return.
					rigidbody.constraints = startConstraints;
				}
			}
		}

		public void OnParentForce(Vector3 force, Vector3 angularForce, ForceType forceType)
		{
			// Only the linear force is applied, as a position shift scaled by frame time.
			rigidbody.MovePosition(rigidbody.position + force * Time.deltaTime);
		}

		public void OnParentActive(bool state, IParent parent)
		{
		}

		public bool IsFrontCoverActive()
		{
			// The cover counts as active only in the FadeIn state.
			return frontCoverFader.GetState() == MeshFader.State.FadeIn;
		}

		public void SetFrontCover(bool state)
		{
			// The check stops repeated calls from restarting a fade.
			if (IsFrontCoverActive() != state)
			{
				if (state)
				{
					frontCoverFader.FadeIn();
				}
				else
				{
					frontCoverFader.FadeOut();
				}
			}
		}

		public void HideCoverMeshes(bool state)
		{
			for (int i = 0; i < hideCoverMeshes.Length; i++)
			{
				// In the editor with the debugger in OnlyMeshes mode, renderers are left
				// untouched. Null entries are skipped.
				if (!Application.isEditor || API.Debugger == null || API.Debugger.GetVisualMode() != VisualizationDebugger.VisualMode.OnlyMeshes)
				{
					if (hideCoverMeshes[i] != null)
					{
						hideCoverMeshes[i].enabled = !state;
					}
				}
			}
		}

		public void SetAnimationSpeed(float speed)
		{
			speed = Converter.Remap(speed, animationSpeedMapper, true);
			// Only the visible animator is driven; the other keeps its last speed.
			if (IsFrontCoverActive())
			{
				outsideAnimation.SetFloat(VehicleAnimationParameter.speed, speed);
			}
			else
			{
				insideAnimation.SetFloat(VehicleAnimationParameter.speed, speed);
			}
		}

		public int GetDirection()
		{
			// For example, x velocity 0.7 gives 1, 0.2 gives 0, and -0.7 gives -1.
			if (rigidbody.velocity.x > 0.5f)
			{
				return 1;
			}
			if (rigidbody.velocity.x < 0.5f && rigidbody.velocity.x > -0.5f)
			{
				return 0;
			}
			return -1;
		}

		public void ResetVelocity()
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}

		public virtual void FreezePhysics(bool state)
		{
			if (rigidbody != null)
			{
				// While kinematic, LockPosZAndRotY also skips its corrections.
				rigidbody.isKinematic = state;
			}
		}

		public void Teleport(Vector3 position, Quaternion? rotation = null)
		{
			// A null rotation resets the part to identity rather than keeping its current
			// rotation.
			transform.SetPositionAndRotation(position, rotation ?? Quaternion.identity);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			transform.RotateAround(point, axis, angle);
		}
	}
}
