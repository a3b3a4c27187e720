/*
 * Implements three vehicle modules, each driven by coroutines started on itself.
 * VehicleItemCollector lowers a pipe, catches takeable items in a trigger and moves them through
 * an ordered slot array. Index 0 is the exit, where an item becomes collidable again. VehicleLeash
 * plants a rope on a nearby character, turns rope push-back forces into vehicle movement along one
 * horizontal direction, and can hand pulling over to an attached winch. VehicleLift moves between
 * two parent-local positions and goes back down by itself whenever no passenger is inside. Each
 * module caches references in Start, so its public movement calls assume Start has already run.
 */
using System.Collections;
using System.Collections.Generic;
using Alvitec.RopeSystem;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
	#region VehicleItemCollector
	/// <summary>
	/// Pairs a scene transform with the item placed in it. A slot counts as used exactly while its
	/// item is non-null, and PlaceItem(null) frees it.
	/// </summary>
	[System.Serializable]
	public sealed class CollectorSlot
	{
		[SerializeField] private Transform slot;
		
		[SerializeField]
		private Item item;

		public CollectorSlot()
		{
		}

		public bool IsUsed()
		{
			return item != null;
		}

		public void PlaceItem(Item item)
		{
			this.item = item;
		}

		public Vector3 GetPosition()
		{
			return slot.position;
		}

		public Transform GetTransform()
		{
			return slot;
		}

		public Item GetItem()
		{
			return item;
		}
	}

	/// <summary>
	/// Items claim the lowest free slot but travel in from the highest slot position. The carousel
	/// later shifts used slots down by one until slot 0 is occupied. Taking or destroying a slotted
	/// item frees its slot.
	/// </summary>
	public sealed class VehicleItemCollector : VehicleModule, ITriggerProxyRigidbodyTarget
	{
		/// <summary>
		/// The move events fire when a pipe movement starts, not when it ends. onPickupItem fires
		/// once per item as it begins travelling into its slot.
		/// </summary>
		[System.Serializable]
		public class Events
		{
			public UnityEngine.Events.UnityEvent onMoveUp;			
			public UnityEngine.Events.UnityEvent onMoveDown;			
			public UnityEngine.Events.UnityEvent onPickupItem;			
		}

		/// <summary>
		/// Energy is drained only while the state is Down, once per physics step. For example, 2
		/// per second times a 0.02 s fixed step removes 0.04 per FixedUpdate.
		/// </summary>
		[Header("Settings")] [Tooltip("Energy consumption per second")]
		[SerializeField] private float consumption = 2;
		/// <summary>
		/// This is the duration in seconds of one hop between neighbouring slot positions, because
		/// the lerp parameter advances by deltaTime / slotChangeSpeed.
		/// </summary>
		[SerializeField] private float slotChangeSpeed = 0.2f;
		/// <summary>
		/// Delay between invoking a move event and switching the state. It is cached into
		/// yieldPipeTime in Start, so later changes to this value have no effect.
		/// </summary>
		[SerializeField] private float pipeMovementTime = 1.0f;
		/// <summary>
		/// Only Down enables the trigger collider, so items are caught only while the pipe is fully
		/// lowered.
		/// </summary>
		[SerializeField] [ShowOnly] private ItemCollectorState state;
		[SerializeField] private Events events;

		[SerializeField] private float checkRepairHitboxFrequency = 10.0f;

		[Header("References")]
		[SerializeField] private Collider triggerCollider;
		[SerializeField] private GameObject entranceOven;
		[SerializeField] private CollectorSlot[] slots;

		[Header("Manual Hitbox Repair Checker")]
		[SerializeField] private Collider repairHitbox;



		/// <summary>
		/// Non-null while a pipe movement runs, so a second up or down request during a move is
		/// dropped rather than queued.
		/// </summary>
		private Coroutine collectorMovement;

		private YieldInstruction yieldPipeTime;

		/// <summary>
		/// Items that entered the trigger but could not be slotted yet. itemQueueToDelete collects
		/// successful adds so itemQueue is not modified while DispatchItemsInQueue iterates it.
		/// </summary>
		private List<Item> itemQueue = new List<Item>();
		private List<Item> itemQueueToDelete = new List<Item>();

		/// <summary>
		/// Flips on each CanItemsBeAdded call while health is neither Working, Defect nor Broken,
		/// so only every second such call succeeds.
		/// </summary>
		private bool ignoredLast;
		/// <summary>
		/// Latched by SetBrokenAtEnd and never cleared here. It only blocks ToogleCollector.
		/// </summary>
		private bool brokenAtEnd;

		/// <summary>
		/// Scratch fields reused across calls instead of locals. The carousel ones are shared by
		/// every running CarusellItems coroutine.
		/// </summary>
		private CollectorSlot _nextSlotAddItem;
		private CollectorSlot _nextSlotCarusell;
		private CollectorSlot _slotCarusell;
		private Item _itemTriggerEnter;
		private Item _itemTriggerExit;
		private Item _itemCarusell;
		private ItemSaver _loadedItem;

		/// <summary>
		/// carusellRunning is true while a carousel pass runs. movingItemsRunning counts
		/// IMoveItemToSlot coroutines that are past their initial waits, and the carousel waits
		/// until it reaches zero.
		/// </summary>
		private bool carusellRunning;
		private int movingItemsRunning;
		/// <summary>
		/// Assigned in Start. Every coroutine that reparents or positions items reads it, so it is
		/// null before Start.
		/// </summary>
		private Transform transform;

		private YieldInstruction checkRepairHitboxYield;

		public override void OnActivate()
		{
			entranceOven.SetActive(false);
		}

		/// <summary>
		/// Stops every coroutine on this component, including the CheckHitbox loop from Start. It
		/// zeroes the counters so a later carousel does not wait forever for pickups that will
		/// never finish. Forcing Up also disables the trigger.
		/// </summary>
		public override void OnDeactivate()
		{
			StopAllCoroutines();
			collectorMovement = null;
			carusellRunning = false;
			movingItemsRunning = 0;
			SetState(ItemCollectorState.Up);
			entranceOven.SetActive(true);
		}

		/// <summary>
		/// The routing for an entering item works as follows. A held item waits for release through
		/// a listener. A free item goes straight into a slot only when no carousel runs and
		/// CanItemsBeAdded passes; otherwise it is queued. The full-collector branch skips items
		/// that are already queued, while the free-slot branch appends without that check.
		/// </summary>
		public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
		{
			_itemTriggerEnter = rigidbody.GetComponent<Item>();
			if (_itemTriggerEnter == null)
			{
				return;
			}

			if (!_itemTriggerEnter.IsTakeable())
			{
				return;
			}
			

			if (_itemTriggerEnter.IsTaken())
			{
				_itemTriggerEnter.AddOnReleaseListener(OnReleaseItem);
			}
			else if (CountEmptySlots() > 0)
			{
				if (!carusellRunning && CanItemsBeAdded())
				{
					AddItem(_itemTriggerEnter);
				}
				else
				{
					itemQueue.Add(_itemTriggerEnter);
				}
			}
			else
			{
				if (!itemQueue.Contains(_itemTriggerEnter))
				{
					itemQueue.Add(_itemTriggerEnter);
				}
			}
		}

		/// <summary>
		/// Items already slotted carry the used flag set by AddItem, so leaving the trigger removes
		/// only waiting items from the queue.
		/// </summary>
		public void OnRigidbodyExitProxy(Rigidbody rigidbody)
		{
			_itemTriggerExit = rigidbody.GetComponent<Item>();
			if (_itemTriggerExit == null)
			{
				return;
			}

			if (!_itemTriggerExit.IsTakeable())
			{
				return;
			}

			if (!_itemTriggerExit.IsUsed() && itemQueue.Contains(_itemTriggerExit))
			{
				itemQueue.Remove(_itemTriggerExit);
			}

			_itemTriggerExit.RemoveOnReleaseListener(OnReleaseItem);
		}

		/// <summary>
		/// When health returns to Working, queued items get another chance to be slotted.
		/// </summary>
		public void OnHealthChange(VehicleModuleEventType type, VehicleModuleHealth.State state)
		{
			if (type == VehicleModuleEventType.OnStateChange &&
			    state == VehicleModuleHealth.State.Working)
			{
				DispatchItemsInQueue();
			}
		}

		public void OnEnergyFull()
		{
			DispatchItemsInQueue();
		}

		/// <summary>
		/// Runs for items that entered while held. It queues them without duplicates and tries to
		/// slot them at once. The listener stays subscribed until the item leaves the trigger.
		/// </summary>
		private void OnReleaseItem(Item item)
		{
			if (!itemQueue.Contains(item))
			{
				itemQueue.Add(item);
			}

			DispatchItemsInQueue();
		}

		/// <summary>
		/// Taking a slotted item and destroying it both free its slot and close the gap.
		/// </summary>
		private void OnItemTake(Item item)
		{
			RemoveItem(item);
		}

		private void OnDestroyItem(Item item)
		{
			RemoveItem(item);
		}

		/// <summary>
		/// transform must be cached before any pickup coroutine runs. OnActivate hides the entrance
		/// oven unless the module is set to start deactivated.
		/// </summary>
		private void Start()
		{
			transform = GetComponent<Transform>();

			SetState(ItemCollectorState.Up);

			GetHealth().AddOnHealthChangeListener(OnHealthChange);

			yieldPipeTime = new WaitForSeconds(pipeMovementTime);

			StartCoroutine(CheckHitbox());


			if (IsDeactivatedOnStart() == false)
			{
				OnActivate();
			}
		}

		/// <summary>
		/// After draining energy, a carousel starts whenever some slot is used but slot 0 is empty.
		/// For example, slots [empty, empty, B] first become [empty, B, empty], and the next step
		/// starts another pass.
		/// </summary>
		public override void FixedUpdate()
		{
			base.FixedUpdate();
			if (state == ItemCollectorState.Down)
			{
				if (consumption > 0f)
				{
					API.Vehicle.modules.motor.GetEnergy().ReduceValue(consumption * Time.fixedDeltaTime);
				}
			}

			if (carusellRunning == false && CountUsedSLots() > 0 && !slots[0].IsUsed())
			{
				StartCoroutine(CarusellItems());
			}
		}

		/// <summary>
		/// After two initial Waiter yields, it re-enables the repair hitbox every
		/// checkRepairHitboxFrequency seconds whenever the vehicle is ready and health is below
		/// 100. The loop ends at the first check after the component is disabled.
		/// </summary>
		private IEnumerator CheckHitbox()
		{
			checkRepairHitboxYield = new WaitForSeconds(checkRepairHitboxFrequency);
			
			yield return Waiter.waitFor3Second;
			yield return Waiter.waitFor3Second;
			
			while (this.enabled)
			{

				if (API.Vehicle != null &&
				    API.Vehicle.IsReady() && 
				    repairHitbox.enabled == false && 
				    GetHealth().GetValue() < 100)
				{
					repairHitbox.enabled = true;
					Debug.Log("Temporal Bugfix: Fixed bug where health of ItemCollector was under 100 and hitbox was deactivated!");
					Debug.Log("Health:" + GetHealth().GetValue() + " / State:" + GetHealth().GetState());
				}

				yield return checkRepairHitboxYield;
			}
		}

		/// <summary>
		/// The trigger follows the state, so the pipe accepts items only while Down.
		/// </summary>
		public void SetState(ItemCollectorState state)
		{
			this.state = state;
			if (state == ItemCollectorState.Up)
			{
				triggerCollider.enabled = false;
			}

			if (state == ItemCollectorState.Down)
			{
				triggerCollider.enabled = true;
			}
		}

		/// <summary>
		/// Returns false when health is Defect or Broken, or when energy is used and the motor has
		/// none. Other non-Working states alternate false, true, false… through ignoredLast, so
		/// each call changes the outcome of the next one.
		/// </summary>
		private bool CanItemsBeAdded()
		{
			if (IsHealthDefectOrBroken())
			{
				return false;
			}

			if (consumption > 0f && API.Vehicle.modules.motor.GetEnergy().GetValue() <= 0f)
			{
				return false;
			}

			if (GetHealth().GetState() != VehicleModuleHealth.State.Working)
			{
				if (!ignoredLast)
				{
					ignoredLast = true;
					return false;
				}

				ignoredLast = false;
				return true;
			}

			return true;
		}

		private bool IsHealthDefectOrBroken()
		{
			return GetHealth().GetState() == VehicleModuleHealth.State.Defect
			       || GetHealth().GetState() == VehicleModuleHealth.State.Broken;
		}

		private bool HasVehicleEnergy()
		{
			return API.Vehicle.modules.motor.GetEnergy().GetValue() > 0f;
		}

		private void IndicateNoEnergy()
		{
			API.Vehicle.modules.motor.IndicateNoEnergy();
		}

		/// <summary>
		/// Ignored after SetBrokenAtEnd. Both raising and lowering require vehicle energy here;
		/// otherwise the motor shows its no-energy indication.
		/// </summary>
		public void ToogleCollector()
		{
			if (brokenAtEnd)
			{
				return;
			}

			if (!HasVehicleEnergy())
			{
				IndicateNoEnergy();
				return;
			}

			if (state == ItemCollectorState.Down)
			{
				MoveCollectorUp();
			}
			else
			{
				MoveCollectorDown();
			}
		}

		/// <summary>
		/// Needs energy, and does nothing if a pipe movement is already running.
		/// </summary>
		public void MoveCollectorDown()
		{
			if (state == ItemCollectorState.Down)
				return;

			if (!HasVehicleEnergy())
			{
				IndicateNoEnergy();
				return;
			}

			if (collectorMovement == null)
				collectorMovement = StartCoroutine(IMoveCollectorDown());
		}

		/// <summary>
		/// The state becomes Down only after the wait, so pickups and energy drain begin once the
		/// pipe has finished lowering.
		/// </summary>
		private IEnumerator IMoveCollectorDown()
		{
			events.onMoveDown.Invoke();

			yield return yieldPipeTime;

			SetState(ItemCollectorState.Down);

			collectorMovement = null;
		}

		/// <summary>
		/// Has no energy check, so the pipe can be raised with an empty motor when called directly.
		/// </summary>
		public void MoveCollectorUp()
		{
			if (state == ItemCollectorState.Up)
				return;

			if (collectorMovement == null)
				collectorMovement = StartCoroutine(IMoveCollectorUp());
		}

		/// <summary>
		/// The trigger is disabled and the queue cleared immediately rather than after the wait, so
		/// nothing new is accepted while the pipe retracts.
		/// </summary>
		private IEnumerator IMoveCollectorUp()
		{
			triggerCollider.enabled = false;
			itemQueue.Clear();

			events.onMoveUp.Invoke();

			yield return yieldPipeTime;

			SetState(ItemCollectorState.Up);

			collectorMovement = null;
		}

		private int CountEmptySlots()
		{
			var count = 0;
			for (var i = 0; i < slots.Length; i++)
			{
				if (!slots[i].IsUsed())
					count++;
			}

			return count;
		}

		private int CountUsedSLots()
		{
			var count = 0;
			for (var i = 0; i < slots.Length; i++)
			{
				if (slots[i].IsUsed())
					count++;
			}

			return count;
		}

		/// <summary>
		/// Returns the lowest-index free slot, or null when every slot is used.
		/// </summary>
		private CollectorSlot GetNextFreeSlot()
		{
			for (var i = 0; i < slots.Length; i++)
			{
				if (!slots[i].IsUsed())
				{
					return slots[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Claims the slot before the item moves, so adds made in the same frame land in different
		/// slots. Returns false and leaves the item untouched when the collector is full.
		/// </summary>
		private bool AddItem(Item item)
		{
			_nextSlotAddItem = GetNextFreeSlot();
			if (_nextSlotAddItem != null)
			{
				item.AddOnTakeListener(OnItemTake);
				item.AddOnDestroyListener(OnDestroyItem);

				item.SetUsed(true);

				_nextSlotAddItem.PlaceItem(item);
				MoveItemToSlot(item, _nextSlotAddItem);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Unsubscribes, removes the item from the queue and from any slot holding it, then starts
		/// a carousel pass to close the gap.
		/// </summary>
		private void RemoveItem(Item item)
		{
			item.RemoveOnTakeListener(OnItemTake);
			item.RemoveOnDestroyListener(OnDestroyItem);

			if (itemQueue.Contains(item))
			{
				itemQueue.Remove(item);
			}

			for (var i = 0; i < slots.Length; i++)
			{
				if (slots[i].GetItem() == item)
					slots[i].PlaceItem(null);
			}

			if (carusellRunning == false)
				StartCoroutine(CarusellItems());
		}

		private void MoveItemToSlot(Item item, CollectorSlot slot)
		{
			StartCoroutine(IMoveItemToSlot(item, slot));
		}

		/// <summary>
		/// After two fixed-update waits, the item hops from the highest slot position down one slot
		/// at a time until it reaches its target. With three slots and target 1, it visits slot 2's
		/// position, then slot 1's, then parents to slot 1. Reaching slot 0 releases it
		/// immediately.
		/// </summary>
		private IEnumerator IMoveItemToSlot(Item item, CollectorSlot slot)
		{
			yield return Waiter.waitForFixedUpdate;
			yield return Waiter.waitForFixedUpdate;

			movingItemsRunning++;

			events.onPickupItem.Invoke();

			// Physics and collisions are switched off so the scripted path is not disturbed. They
			// come back on only in ItemInFirstSlot.
			item.EnablePhysics(false, null);
			item.GetRigidbody().detectCollisions = false;

			item.SetParent(transform);

			for (var i = slots.Length - 1; i >= 0; i--)
			{
				Vector3 startPos = transform.InverseTransformPoint(item.GetPosition());
				Vector3 endPos = transform.InverseTransformPoint(slots[i].GetPosition());
				for (var t = 0.0f; t < 1.0f; t += Time.deltaTime / slotChangeSpeed)
				{
					item.MoveToLocal(Vector3.Lerp(startPos, endPos, t));
					yield return Waiter.waitForFixedUpdate;
				}

				// The loop can end before t reaches exactly 1, so each hop snaps to its end point.
				item.MoveToLocal(Vector3.Lerp(startPos, endPos, 1f));

				if (slots[i] == slot)
				{
					item.SetParent(slot.GetTransform());
					item.MoveToLocal(Vector3.zero);

					if (i == 0)
					{
						ItemInFirstSlot(item);
					}

					break;
				}
			}

			// The clamp keeps the counter from going negative when OnDeactivate reset it while
			// this coroutine was running.
			movingItemsRunning = Mathf.Clamp(movingItemsRunning - 1, 0, 20);
		}

		/// <summary>
		/// Waits for any other pass and for all pickups, then walks slots from index 1 upward,
		/// moving each used item one slot lower. Slots are reassigned before the animation. With
		/// [empty, A, B], A goes to 0 and then B goes to 1. Afterward, queued items are dispatched
		/// into any freed slots.
		/// </summary>
		private IEnumerator CarusellItems()
		{
			while (carusellRunning)
			{
				yield return null;
			}

			carusellRunning = true;
			{
				while (movingItemsRunning > 0)
				{
					yield return null;
				}

				for (var i = 1; i < slots.Length; i++)
				{
					if (slots[i].IsUsed())
					{
						_slotCarusell = slots[i];
						_nextSlotCarusell = slots[i - 1];
						_itemCarusell = _slotCarusell.GetItem();

						_slotCarusell.PlaceItem(null);
						_nextSlotCarusell.PlaceItem(_itemCarusell);

						_itemCarusell.SetParent(transform);

						Vector3 startPos = transform.InverseTransformPoint(_itemCarusell.GetPosition());
						Vector3 endPos = transform.InverseTransformPoint(_nextSlotCarusell.GetPosition());
						for (var t = 0.0f; t < 1.0f; t += Time.deltaTime / slotChangeSpeed)
						{
							_itemCarusell.MoveToLocal(Vector3.Lerp(startPos, endPos, t));
							yield return Waiter.waitForFixedUpdate;
						}

						_itemCarusell.MoveToLocal(Vector3.Lerp(startPos, endPos, 1f));

						_itemCarusell.SetParent(_nextSlotCarusell.GetTransform());
						_itemCarusell.MoveToLocal(Vector3.zero);

						if (i == 1)
						{
							ItemInFirstSlot(_itemCarusell);
						}
					}
				}
			}
			carusellRunning = false;
			DispatchItemsInQueue();
		}

		/// <summary>
		/// The item in slot 0 becomes collidable again and loses its used flag. Its take and
		/// destroy listeners stay attached, so taking it frees the slot.
		/// </summary>
		private void ItemInFirstSlot(Item itemFirstSlot)
		{
			itemFirstSlot.GetRigidbody().detectCollisions = true;
			itemFirstSlot.SetUsed(false);
		}

		/// <summary>
		/// Deferred while a carousel runs, because the carousel dispatches again when it finishes.
		/// CanItemsBeAdded is checked once per call, then queued items are added in order until the
		/// slots are full.
		/// </summary>
		private void DispatchItemsInQueue()
		{
			if (carusellRunning)
				return;

			if (itemQueue.Count > 0)
			{
				if (CanItemsBeAdded())
				{
					for (int i = 0; i < itemQueue.Count; i++)
					{
						if (AddItem(itemQueue[i]))
						{
							itemQueueToDelete.Add(itemQueue[i]);
						}
					}

					for (int i = 0; i < itemQueueToDelete.Count; i++)
					{
						itemQueue.Remove(itemQueueToDelete[i]);
					}

					itemQueueToDelete.Clear();
				}
			}
		}

		/// <summary>
		/// Returns one entry per slot index: the ItemSaver instance id of the slotted item, or -1
		/// if the slot is empty.
		/// </summary>
		public int[] GetInstanceIdsOfLoadedItems()
		{
			var ids = new int[slots.Length];
			for (var i = 0; i < slots.Length; i++)
			{
				if (slots[i].GetItem() != null)
				{
					ids[i] = slots[i].GetItem().GetComponent<ItemSaver>().GetInstanceID();
				}
				else
				{
					ids[i] = -1;
				}
			}

			return ids;
		}

		/// <summary>
		/// Re-adds saved items through AddItem, so they fill the lowest free slots and animate in
		/// again. A save of [-1, 5, -1] puts item 5 into slot 0.
		/// </summary>
		public void PlaceSavedItems(int[] items)
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] == -1)
				{
					continue;
				}

				_loadedItem = (ItemSaver) API.SaveManager.GetSavableByInstanceId(items[i]);
				if (_loadedItem != null)
				{
					AddItem(_loadedItem.GetItem());
				}
			}
		}

		/// <summary>
		/// Raises the pipe before latching the flag. MoveCollectorUp and MoveCollectorDown do not
		/// check the flag themselves.
		/// </summary>
		public void SetBrokenAtEnd()
		{
			MoveCollectorUp();
			brokenAtEnd = true;
		}
	}
	#endregion
	
	#region VehicleLeash

	/// <summary>
	/// The rope is planted on a character, and the rope's push-back forces move the vehicle only
	/// along forceDirection. An attached winch can replace the force multiplier and take over
	/// pulling, and a wall raycast can shorten the rope.
	/// </summary>
	public sealed class VehicleLeash : VehicleModule, ITriggerProxyTarget
	{
		[Header("Settings")] [SerializeField] private VehicleLeashDirection forceDirection;
		[SerializeField] private float forceMultiplier = 10.0f;
		[SerializeField] private bool resetMotorButton = false;
		[Header("Events")]
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchPullStart;
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchPullOngoing;
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchPullStop;
		/// <summary>
		/// Plain C# event raised with true when a pull starts and false when it stops.
		/// </summary>
		private event OnPull onPull;
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchPullNotAttached;
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchPullStopNotAttached;
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchAttached;
		[SerializeField] private UnityEngine.Events.UnityEvent onWinchRemoved;

		[Header("References")]
		[SerializeField] private Rope rope;

		/// <summary>
		/// nearCharacter is the last character in the trigger. holdingCharacter is the one the rope
		/// was planted on.
		/// </summary>
		private Character nearCharacter;
		private Character holdingCharacter;

		private ConstructionWinch currentWinch;

		private Coroutine wallDistanceRoutine;
		private Coroutine pullRoutine;

		[SerializeField] private bool enableWallCheck = true;

		private RaycastHit wallDistanceHit;

		/// <summary>
		/// lastMaxDistance is saved when a wall check starts and restored when it stops.
		/// startForceMultiplier is used to restore the multiplier after a winch is removed.
		/// </summary>
		private float lastMaxDistance;
		private float startForceMultiplier;


		[SerializeField] private bool debugWallHit = false;


		public Rope GetRope()
		{
			return rope;
		}

		public VehicleLeashDirection GetDirection()
		{
			return forceDirection;
		}

		public override void OnActivate()
		{

		}

		public override void OnDeactivate()
		{
			BreakRope();
		}

		/// <summary>
		/// Removing the listener before adding it keeps repeated entries from registering twice.
		/// The listener stays after exit, which is why OnCharacterTake compares the character with
		/// nearCharacter.
		/// </summary>
		public void OnTriggerEnterProxy(Collider collider)
		{
			nearCharacter = collider.attachedRigidbody.GetComponent<Character>();
			if (nearCharacter != null)
			{
				nearCharacter.RemoveOnTakeListener(OnCharacterTake);
				nearCharacter.AddOnTakeListener(OnCharacterTake);
			}
		}

		public void OnTriggerExitProxy(Collider collider)
		{
			if (collider.attachedRigidbody.GetComponent<Character>() != null)
			{
				nearCharacter = null;
			}
		}

		private bool isPulling = false;

		private void Start()
		{
			rope.onRopePushBack += OnPush;
			rope.onRopeBreak += OnBreak;
			startForceMultiplier = forceMultiplier;
		}

		/// <summary>
		/// Ignored while Defect. A push with sqrMagnitude above 300 (magnitude above about 17.3)
		/// releases the motor brake unless a winch is attached and is either not pulling or allows
		/// push-back. Example: multiplier 10 gives scale 0.01, so a Left leash with force (-20, 5,
		/// 3) moves the vehicle by (-0.2, 0.05, 0).
		/// </summary>
		private void OnPush(Vector3 force)
		{
			if (GetHealth().GetState() == VehicleModuleHealth.State.Defect)
			{
				return;
			}
			
			if (force.sqrMagnitude > 300f)
			{
				if (currentWinch == null ||
				    (currentWinch != null &&
				     currentWinch.IsPulling() &&
				     !currentWinch.IsPushBackAllowed()))
				{
					API.Vehicle.modules.motor.GetButtonBreak().ReleaseCheck();
				}
			}

			force.z = 0;

			var userInputForward = false;
			
			if (currentWinch != null)
				userInputForward = true;
			
			if (forceDirection == VehicleLeashDirection.Left && force.x < 0)
			{
				API.Vehicle.Move(force * (forceMultiplier / 1000), userInputForward, gameObject);
			}

			if (forceDirection == VehicleLeashDirection.Right && force.x > 0)
			{
				API.Vehicle.Move(force * (forceMultiplier / 1000), userInputForward, gameObject);
			}
		}

		/// <summary>
		/// Stops the wall check and restores the rope length, then frees the holding character only
		/// if it holds this rope. The removed event fires once, either directly or through
		/// SetCurrentWinch(null).
		/// </summary>
		private void OnBreak()
		{
			if (wallDistanceRoutine != null)
			{
				StopCoroutine(wallDistanceRoutine);
				wallDistanceRoutine = null;
				rope.SetMaxDistance(lastMaxDistance);
			}

			BreakRope();
			if (holdingCharacter != null)
			{
				if (holdingCharacter.GetRope() != null)
				{
					if (holdingCharacter.GetRope() == rope)
					{
						holdingCharacter.RemoveRope(rope);
						holdingCharacter.RemoveOnTakeListener(OnCharacterTake);
						holdingCharacter = null;
					}
				}
			}

			if (currentWinch != null)
			{
				SetCurrentWinch(null);
			}
			else
			{
				onWinchRemoved.Invoke();
			}

			isPulling = false;
		}

		/// <summary>
		/// Acts as a toggle. A locked rope ignores the call, and a planted rope is detached.
		/// Otherwise the rope is planted on the near character's body at local offset (0, 0, 0.5).
		/// The tiny push afterward stays far below the brake threshold; it produces a negligible
		/// Move only for a Right leash.
		/// </summary>
		private void OnCharacterTake(Character character)
		{
			if (rope.IsLocked())
				return;

			if (rope.IsPlanted())
			{
				if (enableWallCheck)
				{
					if (wallDistanceRoutine != null)
					{
						StopCoroutine(wallDistanceRoutine);
					}

					wallDistanceRoutine = null;
					rope.SetMaxDistance(lastMaxDistance);
				}

				OnBreak();
				SetCurrentWinch(null);
			}
			else
			{
				if (character == nearCharacter)
				{
					rope.PlantRope(nearCharacter.transform, nearCharacter.GetCharacterBody(), new Vector3(0, 0, 0.5f),
						new Vector3(1f, 0f, 0f), new Vector3(), false);
					character.SetRope(rope);
					holdingCharacter = character;

					if (resetMotorButton)
						API.Vehicle.modules.motor.GetButtonEngine().Reset();

					OnPush(Vector3.right * 0.00001f);

					if (enableWallCheck)
					{
						if (wallDistanceRoutine != null)
							StopCoroutine(wallDistanceRoutine);

						wallDistanceRoutine = StartCoroutine(CheckDistanceToWall());
					}
				}
			}
		}

		public bool IsAttached()
		{
			return rope.IsPlanted();
		}

		public void SetForceMultiplier(float force)
		{
			forceMultiplier = force;
		}
		
		/// <summary>
		/// Fires the ongoing event each physics step until isPulling is cleared, then clears
		/// pullRoutine so PullRope can start it again.
		/// </summary>
		private IEnumerator IPullRoutine()
		{
			while (isPulling)
			{
				onWinchPullOngoing.Invoke();
				yield return Waiter.waitForFixedUpdate;
			}

			pullRoutine = null;
		}

		/// <summary>
		/// Casts from the rope start along the leash direction up to max distance plus 2. While
		/// something is hit and the rope is not longer than its max, the max shrinks by 2 per
		/// second down to 2.5. At a 0.02 s step, going from 10 to 2.5 takes about 3.75 s. The
		/// shortened length stays until OnBreak or OnCharacterTake restores it.
		/// </summary>
		private IEnumerator CheckDistanceToWall()
		{
			lastMaxDistance = rope.GetMaxDistance();

			var dir = Vector3.zero;
			if (forceDirection == VehicleLeashDirection.Right)
				dir = Vector3.right;
			if (forceDirection == VehicleLeashDirection.Left)
				dir = Vector3.left;

			while (this.enabled)
			{
				Debug.Log("DoingWallDistanceCheck");
				rope.GetDistance();

				if (debugWallHit)
				{
					Debug.DrawRay(rope.GetStart().position, dir * (rope.GetMaxDistance() + 2),
								  Color.red, 1f);
				}

				if (Physics.Raycast(rope.GetStart().position,
				                    dir * (rope.GetMaxDistance() + 2),
				                    out wallDistanceHit,
				                    rope.GetMaxDistance() + 2,
				                    API.Character.GetWallCheckObjectsLayerMask(),
				                    QueryTriggerInteraction.Ignore))
				{
					if (debugWallHit)
					{
						Debug.Log("wall hit! " + wallDistanceHit.collider.name);
					}

					if (rope.GetMaxDistance() >= rope.GetDistance())
					{
						var newMaxDistance = Mathf.Clamp(rope.GetMaxDistance() - 2f * Time.fixedDeltaTime, 2.5f,
						                                 float.MaxValue);
						rope.SetMaxDistance(newMaxDistance);
					}
				}

				yield return Waiter.waitForFixedUpdate;
			}
		}

		/// <summary>
		/// Clears the rope, then sends the same negligible push as planting does.
		/// </summary>
		public void BreakRope()
		{
			rope.Clear();
			OnPush(Vector3.right * 0.00001f);
		}

		/// <summary>
		/// Listeners are told first. With a winch attached, the winch pulls and the ongoing routine
		/// starts once; without one, the not-attached event fires. The start event fires in both
		/// cases.
		/// </summary>
		public void PullRope()
		{
			if (onPull != null)
			{
				onPull(true);
			}

			if (currentWinch != null)
			{
				currentWinch.PullWinch();
				isPulling = true;
				if (pullRoutine == null)
				{
					pullRoutine = StartCoroutine(IPullRoutine());
				}
			}
			else
			{
				onWinchPullNotAttached.Invoke();
			}
			onWinchPullStart.Invoke();
		}

		/// <summary>
		/// Clearing isPulling ends IPullRoutine at its next physics step.
		/// </summary>
		public void StopPullRope()
		{
			if (onPull != null)
			{
				onPull(false);
			}

			if (currentWinch != null)
			{
				currentWinch.StopPullWinch();
			}
			else
			{
				onWinchPullStopNotAttached.Invoke();
			}

			isPulling = false;
			onWinchPullStop.Invoke();
		}

		/// <summary>
		/// Null restores the inspector multiplier. A winch reporting a multiplier of zero or less
		/// keeps the current one.
		/// </summary>
		public void SetCurrentWinch(ConstructionWinch winch)
		{
			if (winch == null)
			{
				forceMultiplier = startForceMultiplier;
				onWinchRemoved.Invoke();
			}
			else
			{
				if (winch.GetForceMultiplier() > 0f)
				{
					forceMultiplier = winch.GetForceMultiplier();
				}

				onWinchAttached.Invoke();
			}

			currentWinch = winch;
		}

		/// <summary>
		/// These forward rope length settings to the rope unchanged.
		/// </summary>
		public void SetRopeMaxDistanceStart(float distance)
		{
			GetRope().SetMaxDistanceStart(distance);
		}

		public void ResetRopeMaxDistanceStart()
		{
			GetRope().ResetMaxDistanceStart();
		}

		public void SetRopeLength(float lenght)
		{
			GetRope().SetMaxDistance(lenght);
		}

		public void ResetRopeLength()
		{
			GetRope().ResetMaxDistance();
		}

		public void AddOnPullListener(OnPull listener)
		{
			onPull += listener;
		}

		public void RemoveOnPullListener(OnPull listener)
		{
			onPull -= listener;
		}
	}
	#endregion
	
	#region VehicleLift

	/// <summary>
	/// Travels between upPos and downPos, both in the parent's local space. It is sent back down
	/// whenever it has no passenger.
	/// </summary>
	public sealed class VehicleLift : VehicleModule, ITriggerProxyTarget
	{
		public float upTime = 4;
		public float downTime = 4;
		public Vector3 upPos;
		public Vector3 downPos;
		public VehicleLiftState state;
		public LayerMask allowedPassengers;
		/// <summary>
		/// A single flag, so any allowed collider leaving clears it even if another allowed
		/// collider is still inside.
		/// </summary>
		public bool hasPassenger;
		public SensorCollision checkCollision;
		public UnityEngine.Events.UnityEvent liftMovesUp;
		public UnityEngine.Events.UnityEvent liftStopsUp;
		public UnityEngine.Events.UnityEvent liftMovesDown;
		public UnityEngine.Events.UnityEvent liftStopsDown;

		private Coroutine movement;

		private Transform transform;
		private Transform parent;

		private Vector3 _actualPos;
		private float _restTime;

		/// <summary>
		/// Caches the transform and parent used by the movement coroutines, and forces the state to
		/// Down whatever the inspector value.
		/// </summary>
		private void Start()
		{
			transform = GetComponent<Transform>();
			parent = transform.parent;
			state = VehicleLiftState.Down;
		}

		/// <summary>
		/// MoveDown sets GoingDown synchronously, so this does not restart the descent on every
		/// step.
		/// </summary>
		public override void FixedUpdate()
		{
			if (!hasPassenger)
			{
				if (state == VehicleLiftState.GoingUp || state == VehicleLiftState.Up)
				{
					MoveDown();
				}
			}

			base.FixedUpdate();
		}

		/// <summary>
		/// Reverses direction even mid-travel, starting from the current position.
		/// </summary>
		public void Toggle()
		{
			switch (state)
			{
				case VehicleLiftState.Down:
				case VehicleLiftState.GoingDown:
					MoveUp();
					break;
				case VehicleLiftState.Up:
				case VehicleLiftState.GoingUp:
					MoveDown();
					break;
			}
		}

		/// <summary>
		/// Stopping the running movement ensures only one coroutine positions the lift.
		/// </summary>
		public void MoveUp()
		{
			if (movement != null)
			{
				StopCoroutine(movement);
			}

			movement = StartCoroutine(IMoveUp());
		}

		/// <summary>
		/// The remaining time is remapped from the current height. With downPos.y 0, upPos.y 10,
		/// upTime 4 and a current y of 5, the rest of the climb takes 2 s. Each step converts the
		/// lerped local point to world space through the parent.
		/// </summary>
		private IEnumerator IMoveUp()
		{
			state = VehicleLiftState.GoingUp;
			liftMovesUp.Invoke();

			_actualPos = transform.localPosition;
			_restTime = Converter.Remap(_actualPos.y, downPos.y, upPos.y, upTime, 0, true);
			
			for (float t = 0; t < 1f; t += Time.deltaTime / _restTime)
			{
				transform.position = parent.TransformPoint(Vector3.Lerp(_actualPos, upPos, t));
				yield return Waiter.waitForFixedUpdate;
			}

			state = VehicleLiftState.Up;
			liftStopsUp.Invoke();
		}

		public void MoveDown()
		{
			if (movement != null)
			{
				StopCoroutine(movement);
			}

			movement = StartCoroutine(IMoveDown());
		}

		/// <summary>
		/// Mirrors IMoveUp, but pauses while checkCollision reports a hit. t does not advance
		/// during a pause, so the lift resumes from where it stopped.
		/// </summary>
		private IEnumerator IMoveDown()
		{
			state = VehicleLiftState.GoingDown;
			liftMovesDown.Invoke();

			_actualPos = transform.localPosition;
			_restTime = Converter.Remap(_actualPos.y, upPos.y, downPos.y, downTime, 0, true);

			for (float t = 0; t < 1f; t += Time.deltaTime / _restTime)
			{
				while (checkCollision.HasHit())
				{
					yield return Waiter.waitForFixedUpdate;
				}

				transform.position = parent.TransformPoint(Vector3.Lerp(_actualPos, downPos, t));
				yield return Waiter.waitForFixedUpdate;
			}

			state = VehicleLiftState.Down;
			liftStopsDown.Invoke();
		}

		/// <summary>
		/// Only colliders on allowedPassengers layers count as passengers.
		/// </summary>
		public void OnTriggerEnterProxy(Collider collider)
		{
			if (LayerTool.IsInLayer(allowedPassengers, collider.gameObject.layer))
			{
				hasPassenger = true;
			}
		}

		public void OnTriggerExitProxy(Collider collider)
		{
			if (LayerTool.IsInLayer(allowedPassengers, collider.gameObject.layer))
			{
				hasPassenger = false;
			}
		}

		/// <summary>
		/// Activation and deactivation change nothing for the lift.
		/// </summary>
		public override void OnActivate()
		{
		}

		public override void OnDeactivate()
		{
		}
	}


	#endregion
}
