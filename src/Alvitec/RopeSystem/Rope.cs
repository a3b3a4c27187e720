/*
 * Keeps a rope polyline from a start transform to an end transform that bends around colliders,
 * and renders it through a LineRenderer and/or a TubeRenderer. While the rope is planted, each
 * FixedUpdate writes the start and end into the corner pool and raycasts from the end back toward
 * the previous corner. A hit adds bend corners just before the end, and a clear linecast to the
 * corner two back removes the last bend. The corners are then drawn, and the measured length
 * drives the push-back, drag and break events. PlantRope attaches the end and starts this loop;
 * Clear detaches it and stops it.
 */
using System;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.RopeSystem {
    public sealed class Rope : MonoBehaviour {

        /// FIELDS: The rendering parts
        [SerializeField] TubeRenderer tube;
        [SerializeField] LineRenderer line;
        [SerializeField] Transform holder;

        /// FIELDS: Main Settings
        [SerializeField] bool localWorld = true;
        [SerializeField] LayerMask collisionMask;
        [SerializeField] float lineWidht = .1f;
        [SerializeField] int maxCorners = 50;
        [SerializeField] Transform reference;
        [SerializeField] Transform start;
        [SerializeField] Transform end;
        [SerializeField] float maxDistance = 20f;
        [SerializeField] float breakOffset = 5f;
        [SerializeField] float pushBackForce = 0.18f;
        [SerializeField] float pushBackMultiplier = 1f;
        [SerializeField] float distanceCurrent = 0f;
        float distanceLast = 0f;
        /// <summary>
        /// Capacity of five each: RaycastNonAlloc fills at most five hits per cast, and the arrays
        /// are reused so casts do not allocate.
        /// </summary>
        RaycastHit[] hits = new RaycastHit[5];
        RaycastHit[] hitRecursive = new RaycastHit[5];

        /// FIELDS: Aditional settings
        [SerializeField] Collider[] ignoredColliders;
        [SerializeField] bool debug;
        [SerializeField] bool plantOnStart;
        [SerializeField] Transform plantOnStartTransform;

        /// FIELDS: Events
        public event OnRopePlanted onRopePlanted;
        public event OnRopePushBack onRopePushBack;
        public event OnRopeBreak onRopeBreak;
        [Header("Events")]
        [SerializeField] UnityEvent onRopePlant;
        [SerializeField] UnityEvent onRopeRelease;
        [SerializeField] UnityEventVector3 onPushBackForce;
        /// <summary>
        /// Remap range passed to Converter.Remap when onRopeDrag reports the size of a length
        /// change.
        /// </summary>
        [SerializeField] Vector4 normalizedPullForce;
        [SerializeField] UnityEventFloat onRopeDrag;
        /// <summary>
        /// Threshold on the per-step length change that separates dragging from not dragging in
        /// CalcDistanceDiff.
        /// </summary>
        [SerializeField] float minRopeDragDistance = 0.05f;
        [SerializeField] UnityEvent OnRopeDragOff;

        /// FIELDS: Own fields
        [SerializeField] bool isPlanted = false; // Debug purpose
        [SerializeField] bool isLocked = false; // Debug purpose
        /// <summary>
        /// Corner storage sized to maxCorners in Start; slot 0 is the start, slot cornerCounter-1
        /// is the end, and bends sit between them. Values are in reference's local space when
        /// localWorld is true, otherwise in world space.
        /// </summary>
        Vector3[] pool;
        /// <summary>
        /// Copy of the used part of pool handed to the renderers; it is reallocated only when the
        /// corner count changes.
        /// </summary>
        Vector3[] points;
        Vector3 holderStartPos;
        Quaternion holderStartRot;
        Transform holderStartParent;
        /// <summary>
        /// Number of used pool slots, including start and end, so a planted rope with no bends has
        /// 2.
        /// </summary>
        int cornerCounter;
        /// <summary>
        /// Corner count at the last DrawLine; a mismatch with cornerCounter triggers reallocation
        /// of points.
        /// </summary>
        int pointCounter;
        int searchEdgeCounter;
        Vector3 pushBackVector;
        float distanceDiff;
        float distanceDiffLast;
        float maxDinstancStart;
        float maxDinstancOriginal;
        float breakOffsetStart;
        float pushBackMultiplierLast;
        Vector3 ropeForce;

        /// FIELDS END

        #region MonoBehaviour Methods
        // Use this for initialization
        void Start() {
            // MarkDynamic is called once here because the tube's points are replaced on every
            // draw.
            if(tube != null) {
                tube.MarkDynamic();
                tube.points = new Vector3[0];
            }
            if(holder) {
                // The holder's local pose and parent are recorded so Clear can put it back after
                // the rope is released.
                holderStartPos = holder.localPosition;
                holderStartRot = holder.localRotation;
                holderStartParent = holder.parent;
            }
            // Two copies are kept: maxDinstancStart can be changed by SetMaxDistanceStart, while
            // maxDinstancOriginal keeps this value for ResetMaxDistanceStart.
            maxDinstancStart = maxDistance;
            maxDinstancOriginal = maxDinstancStart;
            breakOffsetStart = breakOffset;
            // pool is allocated before the optional plant so the first FixedUpdate after planting
            // has slots to write into.
            pool = new Vector3[this.maxCorners];
            if(plantOnStart) {
                this.PlantRope(plantOnStartTransform);
            }
        }

        void FixedUpdate() {
            if(IsPlanted()) {
                UpdateStart();
                UpdateEnd();
                // Order matters: start and end must be current before DoPhysics adds or removes
                // bends, and the length is measured from points after DrawLine refreshes them.
                DoPhysics();
                DrawLine();
                distanceCurrent = CalcLineDistance();
                CalcPushBack(distanceCurrent);
                distanceDiff = CalcDistanceDiff(distanceCurrent);
                // With maxDistance 20 and breakOffset 5, push-back begins past 20 and the break
                // event fires past 25. It fires again on every step while over the limit, because
                // nothing here clears the rope.
                if(GetDistance() > GetMaxDistance() + breakOffset) {
                    if(onRopeBreak != null) {
                        onRopeBreak();
                    }
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Plants the rope.
        /// </summary>
        /// <param name="targetRope">Target rope.</param>
        public void PlantRope(
            Transform targetRope,
            Transform targetHolder = null,
            Vector3 offsetRope = default(Vector3),
            Vector3 offsetHolder = default(Vector3),
            Vector3 rotationHolder = default(Vector3),
            bool dontClear = false) {

            // A planted rope is cleared and restarted with only start and end unless dontClear is
            // set, in which case its current bends are kept and only the end and holder move.
            if(!dontClear && IsPlanted()) {
                Clear();
                cornerCounter = 2;
            }
            if(!IsPlanted()) {
                cornerCounter = 2;
            }
            end.SetParent(targetRope);
            end.localPosition = offsetRope;
            // Without a separate holder target, the holder follows the same transform as the rope
            // end.
            if(targetHolder == null) {
                targetHolder = targetRope;
            }
            if(holder) {
                holder.SetParent(targetHolder);
                holder.localPosition = offsetHolder;
                // A zero rotation counts as "not given", so the holder keeps its current rotation;
                // an explicit zero Euler rotation cannot be applied through this parameter.
                if(rotationHolder != default(Vector3)) {
                    holder.localRotation = Quaternion.Euler(rotationHolder);
                }
            }

            isPlanted = true;

            if(onRopePlanted != null) {
                onRopePlanted(true);
            }

            onRopePlant.Invoke();
        }

        public bool IsPlanted() {
            return isPlanted;
        }

        public bool IsLocked() {
            return isLocked;
        }

        public void Lock(bool state) {
            isLocked = state;
        }

        public Transform GetStart() {
            return start;
        }

        public void SetPushBackForce(float force) {
            this.pushBackForce = force;
        }

        public void SetPushBackMultiplier(float multiplier) {
            // Only one previous value is remembered, so two calls in a row lose the first
            // multiplier for SetLastPushBackMultiplier.
            this.pushBackMultiplierLast = pushBackMultiplier;
            this.pushBackMultiplier = multiplier;
        }

        public void SetLastPushBackMultiplier() {
            this.pushBackMultiplier = pushBackMultiplierLast;
        }

        public float GetMaxDistance() {
            return this.maxDistance;
        }

        public void SetMaxDistance(float distance) {
            this.maxDistance = distance;
        }

        /// <summary>
        /// Restores the baseline, which is the Start value unless SetMaxDistanceStart changed it.
        /// </summary>
        public void ResetMaxDistance() {
            this.maxDistance = maxDinstancStart;
        }

        public void SetMaxDistanceStart(float distance) {
            this.maxDinstancStart = distance;
        }

        public void ResetMaxDistanceStart() {
            this.maxDinstancStart = maxDinstancOriginal;
        }

        public void SetBreakOffset(float offset) {
            this.breakOffset = offset;
        }

        public void ResetBreakOffset() {
            this.breakOffset = breakOffsetStart;
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Clearing and release rope.
        /// </summary>
        public void Clear() {
            // With zero corners the DrawLine at the end empties both renderers.
            cornerCounter = 0;
            if(points != null) {
                Array.Clear(points, 0, points.Length);
            }
            if(pool != null) {
                Array.Clear(pool, 0, pool.Length);
            }
            // The end is moved to this object's parent so it stops following whatever it was
            // planted on.
            end.SetParent(transform.parent);
            if(holder) {
                holder.SetParent(holderStartParent);
                holder.localPosition = holderStartPos;
                holder.localRotation = holderStartRot;
            }

            isPlanted = false;

            distanceCurrent = 0;
            distanceDiff = 0;
            distanceDiffLast = 0;

            if(onRopePlanted != null) {
                onRopePlanted(false);
            }

            onRopeRelease.Invoke();

            DrawLine();
        }

        /// <summary>
        /// Refreshes the first corner with new start position.
        /// </summary>
        void UpdateStart() {
            if(start != null) {
                // With localWorld the start's local position is used directly, so the start is
                // expected to share the reference's space.
                pool[0] = (localWorld == true) ? start.localPosition : start.position;
            }
        }

        /// <summary>
        /// Updates the last corner point to the rope's end.
        /// </summary>
        void UpdateEnd() {
            // The end always overwrites the last used slot, including a slot that AddCorner just
            // filled with a bend before incrementing.
            if(pool.Length > (cornerCounter - 1)) {
                if((localWorld == true) && (reference != null) && (end != null)) {
                    pool[cornerCounter - 1] = reference.InverseTransformPoint(end.position);
                }
                else if(end != null) {
                    pool[cornerCounter - 1] = end.position;
                }
            }
        }

        void CheckCorners(Vector3 lastPos) {
            // Needs at least one bend: if the end can see the corner two back unobstructed, the
            // bend just before the end is no longer needed and is dropped.
            if(cornerCounter >= 3) {
                Vector3 pos = (localWorld == true) ? reference.TransformPoint(GetLastCorner(-2)) : GetLastCorner(-2);
                if(!Physics.Linecast(lastPos, pos, collisionMask, QueryTriggerInteraction.Ignore)) {
                    RemoveCorner(-1);
                }
            }
        }

        void DoPhysics() {
            // lastPos is the end and lastPos2 the corner before it, both in world space, so the
            // ray runs from the end back toward that corner.
            Vector3 lastPos = (localWorld == true) ? reference.TransformPoint(GetLastCorner(0)) : GetLastCorner(0);
            CheckCorners(lastPos);
            Vector3 lastPos2 = (localWorld == true) ? reference.TransformPoint(GetLastCorner(-1)) : GetLastCorner(-1);
            Vector3 dir = lastPos2 - lastPos;
            float distance = MathTool.Distance(lastPos, lastPos2);
            // Resets the recursion budget of SearchEdge for this step.
            searchEdgeCounter = 0;
            if(debug) {
                Debug.DrawRay(lastPos, dir, Color.red, 1f);
            }
            Array.Clear(hits, 0, hits.Length);
            int hitCount = Physics.RaycastNonAlloc(lastPos, dir, hits, distance, collisionMask, QueryTriggerInteraction.Ignore);
            if(hitCount > 0) {
                // Sorted so the loop handles the nearest hit that is not ignored and stops after
                // it.
                ArrayTool.SortByDistance(hits, hitCount);
                for(int j = 0; j < hits.Length; j++) {
                    if(hits[j].collider != null) {
                        if(!IsColliderIgnored(hits[j].collider)) {
                            if(debug) {
                                DebugDraw.DrawMarker(hits[j].point, 1f, Color.red, 10f, true);
                            }
                            SearchEdge(hits[j], lastPos2);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the edge.
        /// </summary>
        /// <param name="hit">Hit.</param>
        /// <param name="targetPoint">Target point.</param>
        void SearchEdge(RaycastHit hit, Vector3 targetPoint) {
            // Caps recursion at 21 calls per physics step.
            if(searchEdgeCounter > 20) {
                return;
            }
            searchEdgeCounter++;
            Vector3 dirToTarget = targetPoint - hit.point;
            // Example: hit at the origin with normal (0,1,0) and dirToTarget (3,4,0); the
            // projection is (3,0,0), normalized to (1,0,0), so with lineWidht 0.1 newPoint is
            // (0.1,0.1,0), slightly off the surface and toward the target.
            Vector3 dirMove = MathTool.Normalize(Vector3.ProjectOnPlane(dirToTarget, hit.normal));
            Vector3 newPoint = hit.point + (hit.normal * lineWidht) + (dirMove * lineWidht);
            float distance = MathTool.Distance(targetPoint, hit.point);
            if(debug) {
                Debug.DrawRay(targetPoint, dirToTarget, Color.blue, 1f);
            }
            Array.Clear(hitRecursive, 0, hitRecursive.Length);
            // A second cast from the offset point checks whether the way to the target is still
            // blocked.
            int hitCount = Physics.RaycastNonAlloc(newPoint, dirToTarget, hitRecursive, distance, collisionMask, QueryTriggerInteraction.Ignore);
            if(hitCount > 0) {
                ArrayTool.SortByDistance(hitRecursive, hitCount);
                for(int j = 0; j < hitRecursive.Length; j++) {
                    if(hitRecursive[j].collider != null) {
                        if(!IsColliderIgnored(hitRecursive[j].collider)) {
                            // The deeper search runs first, so corners found further along toward
                            // the target are stored before this one, all ahead of the end.
                            SearchEdge(hitRecursive[j], targetPoint);
                            break;
                        }
                    }
                }
                if(debug) {
                    DebugDraw.DrawMarker(newPoint, 1f, Color.green, 10f, true);
                }

                AddCorner(newPoint);
            }
            else {
                if(debug) {
                    DebugDraw.DrawMarker(newPoint, 1f, Color.green, 10f, true);
                }

                AddCorner(newPoint);
            }
        }

        Vector3 GetLastCorner(int pos = 0) {
            // pos counts back from the last used slot: 0 is the end, -1 the corner before it, -2
            // the one before that.
            return pool[cornerCounter - 1 + pos];
        }

        void AddCorner(Vector3 worldPos) {
            if(!IsPlanted()) {
                return; // cleared by a nested search that reached the maximum corners
            }
            // Example: maxCorners 50 and cornerCounter 50 gives 51 > 50, so the rope is cleared
            // instead of growing.
            if((cornerCounter + 1) <= maxCorners) {
                if(pool.Length > (cornerCounter - 1)) {
                    if((localWorld == true) && (reference != null)) {
                        // The new corner takes the end's slot; after incrementing, UpdateEnd
                        // writes the end into the next slot.
                        pool[cornerCounter - 1] = reference.InverseTransformPoint(worldPos);
                    }
                    else {
                        pool[cornerCounter - 1] = worldPos;
                    }
                }
                cornerCounter++;
                UpdateEnd();
            }
            else {
                Debug.LogWarning(this.name + ": reached maximum corners!");
                this.Clear();
            }
        }

        void RemoveCorner(int pos) {
            // Decrementing makes UpdateEnd overwrite the last bend slot with the end.
            cornerCounter--;
            UpdateEnd();
        }

        void DrawLine() {
            // When the component is disabled, the renderers and points keep their previous state.
            if(!this.enabled) {
                return;
            }
            if(cornerCounter != pointCounter) {
                points = new Vector3[cornerCounter];
                if(line) {
                    line.positionCount = cornerCounter;
                }
            }
            for(int i = 0; i < cornerCounter; i++) {
                points[i] = pool[i];
            }

            if(line) {
                line.SetPositions(points);
            }
            if(tube) {
                // The conversion happens in place after the LineRenderer already received world
                // positions, so later readers of points, such as CalcLineDistance, see tube-local
                // values.
                if(!localWorld && points != null) {
                    for(int i = 0; i < points.Length; i++) {
                        points[i] = tube.transform.InverseTransformPoint(points[i]);
                    }
                }
                tube.points = points;
            }

            pointCounter = cornerCounter;
        }

        bool IsColliderIgnored(Collider targetCollider) {
            // Reference comparison over the inspector list; an empty list ignores nothing.
            for(int j = 0; j < ignoredColliders.Length; j++) {
                if(targetCollider == ignoredColliders[j]) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sums consecutive segment lengths; with fewer than two points it returns 0. Example:
        /// (0,0,0), (3,4,0), (3,4,2) gives 5 + 2 = 7.
        /// </summary>
        float CalcLineDistance() {
            float distance = 0f;
            for(int j = 0; j < points.Length; j++) {
                if((j + 1) < points.Length) {
                    distance += MathTool.Distance(points[j], points[j + 1]);
                }
            }
            return distance;
        }

        void CalcPushBack(float distance) {
            if(distance > maxDistance) {
                // Vector from the last bend to the end, flattened to the XY plane.
                pushBackVector = GetLastCorner(0) - GetLastCorner(-1);
                pushBackVector.z = 0;

                if(onRopePushBack != null) {
                    onRopePushBack(pushBackVector * pushBackMultiplier);
                }

                if(onPushBackForce.GetPersistentEventCount() > 0) {
                    // The UnityEvent gets the reversed vector, and only when listeners were
                    // assigned in the inspector, because runtime listeners are not counted by
                    // GetPersistentEventCount.
                    onPushBackForce.Invoke(-(pushBackVector * pushBackMultiplier));
                }
            }
            else {
                pushBackVector = Vector3.zero;
            }
        }

        float CalcDistanceDiff(float distance) {
            // The difference between the floored current length and the floored length from the
            // previous step.
            float distanceDiff = MathTool.Floor(distance, 2) - MathTool.Floor(distanceLast, 2);
            float distanceAbsolutLast = MathTool.Abs(distanceDiffLast);
            float distanceAbsolut = MathTool.Abs(distanceDiff);
            // Edge-triggered: onRopeDrag fires once when the change crosses above the threshold,
            // for example from 0.02 to 0.08 with a threshold of 0.05, and OnRopeDragOff fires once
            // when it drops back below.
            if(distanceAbsolutLast <= minRopeDragDistance && distanceAbsolut > minRopeDragDistance) {
                onRopeDrag.Invoke(Converter.Remap(Mathf.Abs(distanceDiff), normalizedPullForce, true));
            }
            if(distanceAbsolutLast >= minRopeDragDistance && distanceAbsolut < minRopeDragDistance) {
                OnRopeDragOff.Invoke();
            }
            distanceDiffLast = distanceDiff;
            distanceLast = distance;
            return distanceDiff;
        }

        public float GetDistance() {
            return distanceCurrent;
        }

        public float GetDistanceDiff() {
            return distanceDiff;
        }

        public Vector3 RopeForce(Vector3 dir, Vector3 lastPos) {
            // Points away from the end, toward the last bend, scaled by pushBackForce and
            // flattened to XY; the arguments do not affect the result.
            ropeForce = MathTool.Normalize(-pushBackVector) * pushBackForce;
            ropeForce.z = 0;
            return ropeForce;
        }

        public Vector3 GetPushBackVector() {
            // Same sign as the UnityEvent push-back, but without pushBackMultiplier.
            return -	pushBackVector;
        }
        #endregion
    }
}
