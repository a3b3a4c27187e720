// Stand-in for the Unity engine: Physics (simple step: integration, push-out contacts, trigger/collision messages, ray queries vs collider boxes), Ray, RaycastHit, Bounds, LayerMask, Collision.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Ignore and Collide exist here; Unity's enum also has UseGlobal, so trigger hits always
    /// follow the value passed, never a global setting.
    /// </summary>
    public enum QueryTriggerInteraction { Ignore = 1, Collide = 2 }

    /// <summary>
    /// This Ray has no constructor, unlike Unity's Ray(origin, direction), so it is filled through
    /// its properties.
    /// </summary>
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct Bounds
    {
        Vector3 m_Center, m_Extents;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;
        public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
        public void Expand(float amount) => m_Extents += Vector3.one * (amount * 0.5f);
        public bool Intersects(Bounds o) { Vector3 a = min, b = max, c = o.min, d = o.max; return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z; }
        public Vector3 ClosestPoint(Vector3 p) { Vector3 a = min, b = max; return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z)); }
        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }

    /// <summary>
    /// This Collision carries only the other collider and what follows from it; Unity's also gives
    /// contact points, impulse and relativeVelocity.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is a fixed constant here; Unity's Physics.gravity has the same default but can
        /// be set.
        /// </summary>
        static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

        static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static readonly List<Joint> s_Joints = new List<Joint>();
        static readonly HashSet<(int, int)> s_IgnoredPairs = new HashSet<(int, int)>();
        static readonly bool[,] s_IgnoredLayers = new bool[32, 32];
        static Dictionary<(int, int), Pair> s_Pairs = new Dictionary<(int, int), Pair>();

        sealed class Pair { public Collider a, b; public bool trigger; }

        internal static void Register(Component c)
        {
            if (c is Collider col) s_Colliders.Add(col);
            else if (c is Rigidbody rb) s_Bodies.Add(rb);
            else if (c is Joint j) s_Joints.Add(j);
        }
        internal static void Unregister(Component c)
        {
            if (c is Collider col) s_Colliders.Remove(col);
            else if (c is Rigidbody rb) s_Bodies.Remove(rb);
            else if (c is Joint j) s_Joints.Remove(j);
        }
        internal static void Reset()
        {
            s_Colliders.Clear(); s_Bodies.Clear(); s_Joints.Clear(); s_IgnoredPairs.Clear(); s_Pairs.Clear();
            Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
        }

        static (int, int) Key(Collider a, Collider b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? (x, y) : (y, x); }

        /// <summary>
        /// This and IgnoreLayerCollision below can only add ignored entries; Unity's versions take
        /// a third ignore argument that can turn collision back on, while here only Reset clears
        /// them.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            if (collider1 != null && collider2 != null) s_IgnoredPairs.Add(Key(collider1, collider2));
        }
        public static void IgnoreLayerCollision(int layer1, int layer2) { s_IgnoredLayers[layer1, layer2] = true; s_IgnoredLayers[layer2, layer1] = true; }

        static bool Ignored(Collider a, Collider b) =>
            s_IgnoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31] || (s_IgnoredPairs.Count > 0 && s_IgnoredPairs.Contains(Key(a, b)));

        static bool Solid(Collider c) => !c.isTrigger && !(c is WheelCollider);
        static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic && rb.detectCollisions;

        // ---- the step ----
        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            var bodies = new List<Rigidbody>();
            foreach (Rigidbody rb in s_Bodies) if (!rb.m_Destroyed && rb.gameObject.activeInHierarchy) bodies.Add(rb);
            // parents before children, so that writing poses back keeps each body where it was simulated
            bodies.Sort((x, y) => Depth(x.transform).CompareTo(Depth(y.transform)));
            var colliders = new List<Collider>();
            foreach (Collider c in s_Colliders) if (c.IsLive) colliders.Add(c);

            foreach (Joint j in s_Joints.ToArray()) if (!j.m_Destroyed && j.gameObject.activeInHierarchy) j.Apply(step);

            foreach (Rigidbody rb in bodies)
            {
                rb.m_Pos = rb.transform.position;
                rb.m_Rot = rb.transform.rotation;
                if (rb.isKinematic)
                {
                    rb.m_KinematicMoved = rb.m_MovePosition.HasValue || rb.m_MoveRotation.HasValue;
                    if (rb.m_MovePosition.HasValue) { rb.m_Pos = rb.m_MovePosition.Value; rb.m_MovePosition = null; }
                    if (rb.m_MoveRotation.HasValue) { rb.m_Rot = rb.m_MoveRotation.Value; rb.m_MoveRotation = null; }
                    rb.m_Force = rb.m_Torque = rb.m_VelocityChange = rb.m_AngularChange = Vector3.zero;
                    continue;
                }
                if (rb.m_Sleeping) { rb.m_Force = rb.m_Torque = Vector3.zero; continue; }
                Vector3 acc = rb.m_Force + (rb.useGravity ? s_Gravity : Vector3.zero);
                rb.m_Velocity += acc * step + rb.m_VelocityChange;
                rb.m_AngularVelocity += rb.m_Torque * step + rb.m_AngularChange;
                rb.m_Force = rb.m_Torque = rb.m_VelocityChange = rb.m_AngularChange = Vector3.zero;
                rb.m_Velocity *= Math.Max(0f, 1f - rb.drag * step);
                // Angular drag and the angular speed cap are single static values shared by all
                // bodies here, where Unity sets angularDrag and maxAngularVelocity per Rigidbody.
                rb.m_AngularVelocity *= Math.Max(0f, 1f - Rigidbody.AngularDrag * step);
                if (rb.m_AngularVelocity.magnitude > Rigidbody.MaxAngularVelocity) rb.m_AngularVelocity = rb.m_AngularVelocity.normalized * Rigidbody.MaxAngularVelocity;
                rb.ApplyConstraints();
            }

            foreach (Collider c in colliders) if (c is WheelCollider w) w.Step(step);

            foreach (Rigidbody rb in bodies)
            {
                if (!rb.isKinematic && !rb.m_Sleeping)
                {
                    rb.ApplyConstraints();
                    rb.m_Pos += rb.m_Velocity * step;
                    float av = rb.m_AngularVelocity.magnitude;
                    if (av > 1e-6f) rb.m_Rot = Quaternion.AngleAxis(av * step * Mathf.Rad2Deg, rb.m_AngularVelocity / av) * rb.m_Rot;
                }
                // a kinematic body not moved by MovePosition keeps following its parent transform (as in Unity)
                if (!rb.isKinematic || rb.m_KinematicMoved)
                {
                    rb.transform.position = rb.m_Pos;
                    rb.transform.rotation = rb.m_Rot;
                }
                else rb.m_Pos = rb.transform.position;
            }

            var joined = JoinedBodies();
            var contacts = new Dictionary<(int, int), Pair>();
            ResolveContacts(bodies, colliders, contacts, joined);
            Dispatch(colliders, contacts, joined);
        }

        static int Depth(Transform t) { int d = 0; while (t.m_Parent != null) { t = t.m_Parent; d++; } return d; }

        // bodies joined by a joint do not collide with each other (Unity's default enableCollision = false)
        static HashSet<(Rigidbody, Rigidbody)> JoinedBodies()
        {
            var joined = new HashSet<(Rigidbody, Rigidbody)>();
            foreach (Joint jt in s_Joints)
            {
                if (jt.m_Destroyed || jt.connectedBody == null) continue;
                Rigidbody own = jt.GetComponent<Rigidbody>();
                if (own == null) continue;
                joined.Add((own, jt.connectedBody)); joined.Add((jt.connectedBody, own));
            }
            return joined;
        }

        /// <summary>
        /// Contacts are found and resolved between world axis-aligned bounds, not the exact
        /// collider shapes PhysX uses, so rotated boxes, spheres and capsules collide as their
        /// enclosing box; only positions and linear velocities change, and contacts never add spin.
        /// </summary>
        static void ResolveContacts(List<Rigidbody> bodies, List<Collider> colliders, Dictionary<(int, int), Pair> contacts, HashSet<(Rigidbody, Rigidbody)> joined)
        {
            var solids = new List<Collider>();
            var owner = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in colliders) if (Solid(c)) { solids.Add(c); owner[c] = c.attachedRigidbody; }
            if (solids.Count == 0) return;
            var bounds = new Bounds[solids.Count];
            for (int i = 0; i < solids.Count; i++) bounds[i] = solids[i].bounds;

            for (int iter = 0; iter < 3; iter++)
            {
                bool moved = false;
                foreach (Rigidbody rb in bodies)
                {
                    if (!Dynamic(rb)) continue;
                    for (int i = 0; i < solids.Count; i++)
                    {
                        if (owner[solids[i]] != rb) continue;
                        for (int j = 0; j < solids.Count; j++)
                        {
                            Collider a = solids[i], b = solids[j];
                            Rigidbody other = owner[b];
                            if (other == rb || !bounds[i].Intersects(bounds[j]) || Ignored(a, b)) continue;
                            if (other != null && (!other.detectCollisions || joined.Contains((rb, other)))) continue;
                            if (!Penetration(bounds[i], bounds[j], out Vector3 n, out float pen)) continue;
                            bool otherDyn = Dynamic(other);
                            float share = otherDyn ? other.mass / (rb.mass + other.mass) : 1f;
                            Vector3 push = rb.MaskPosition(n * (pen * share));
                            if (push.sqrMagnitude > 0f) { rb.transform.position += push; moved = true; }
                            if (otherDyn)
                            {
                                Vector3 opush = other.MaskPosition(-n * (pen * (1f - share)));
                                if (opush.sqrMagnitude > 0f) { other.transform.position += opush; moved = true; }
                            }
                            // velocity into the contact is removed (inelastic), with simple friction
                            Vector3 vo = other != null ? other.GetPointVelocity(bounds[i].ClosestPoint(bounds[j].center)) : Vector3.zero;
                            Vector3 rel = rb.m_Velocity - vo;
                            float vn = Vector3.Dot(rel, n);
                            if (vn < 0f)
                            {
                                float invA = 1f / rb.mass, invB = otherDyn ? 1f / other.mass : 0f;
                                float impulse = -vn / (invA + invB);
                                rb.m_Velocity += n * (impulse * invA);
                                if (otherDyn) other.m_Velocity -= n * (impulse * invB);
                                Vector3 vt = rel - n * vn;
                                float vtm = vt.magnitude;
                                if (vtm > 1e-6f)
                                {
                                    // No PhysicMaterial is read, so every contact uses this
                                    // friction and no bounce, whatever materials a Unity scene
                                    // would assign.
                                    const float mu = 0.6f; // PhysicMaterial's default dynamic friction
                                    float dv = Math.Min(vtm, mu * impulse * invA);
                                    rb.m_Velocity -= vt / vtm * dv;
                                    if (otherDyn) other.m_Velocity += vt / vtm * (mu * impulse * invB > vtm ? vtm : mu * impulse * invB);
                                }
                                rb.ApplyConstraints();
                                if (otherDyn) other.ApplyConstraints();
                            }
                            var key = Key(a, b);
                            if (!contacts.ContainsKey(key))
                                contacts[key] = new Pair { a = a, b = b };
                            for (int k = 0; k < solids.Count; k++)
                            {
                                Rigidbody body = owner[solids[k]];
                                if (body != null && (body == rb || body == other || body.transform.IsChildOf(rb.transform) || (other != null && body.transform.IsChildOf(other.transform))))
                                    bounds[k] = solids[k].bounds;
                            }
                        }
                    }
                }
                if (!moved) break;
            }
        }

        // Smallest axis of overlap; n points from b towards a.
        static bool Penetration(Bounds a, Bounds b, out Vector3 n, out float pen)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            float ox = Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x);
            float oy = Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y);
            float oz = Math.Min(amax.z, bmax.z) - Math.Max(amin.z, bmin.z);
            n = Vector3.zero; pen = 0f;
            if (ox <= 0f || oy <= 0f || oz <= 0f) return false;
            Vector3 d = a.center - b.center;
            if (oy <= ox && oy <= oz) { pen = oy; n = new Vector3(0f, d.y >= 0f ? 1f : -1f, 0f); }
            else if (ox <= oz) { pen = ox; n = new Vector3(d.x >= 0f ? 1f : -1f, 0f, 0f); }
            else { pen = oz; n = new Vector3(0f, 0f, d.z >= 0f ? 1f : -1f); }
            return pen > 1e-6f;
        }

        // Trigger and collision messages from overlapping bounds (Enter, Stay, Exit).
        static void Dispatch(List<Collider> colliders, Dictionary<(int, int), Pair> contacts, HashSet<(Rigidbody, Rigidbody)> joined)
        {
            var now = new Dictionary<(int, int), Pair>();
            var live = new List<Collider>();
            foreach (Collider c in colliders) if (!(c is WheelCollider) && c.IsLive) live.Add(c);
            var b = new Bounds[live.Count];
            var rbs = new Rigidbody[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                // As in contact resolution, overlap for messages is judged on axis-aligned world
                // bounds, so a sphere or rotated trigger fires wherever its enclosing box touches,
                // unlike Unity's shape tests.
                b[i] = live[i].bounds;
                b[i].Expand(0.02f); // twice Unity's default contact offset
                rbs[i] = live[i].attachedRigidbody;
            }
            for (int i = 0; i < live.Count; i++)
            {
                if (rbs[i] == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    if (j == i || (rbs[j] != null && j < i) || rbs[j] == rbs[i]) continue;
                    Collider x = live[i], y = live[j];
                    if (!b[i].Intersects(b[j]) || Ignored(x, y)) continue;
                    bool trigger = x.isTrigger || y.isTrigger;
                    if (!trigger && ((!Dynamic(rbs[i]) && !Dynamic(rbs[j])) || (rbs[j] != null && joined.Contains((rbs[i], rbs[j]))))) continue;
                    var key = Key(x, y);
                    if (!contacts.TryGetValue(key, out Pair p)) p = new Pair { a = x, b = y };
                    p.trigger = trigger;
                    now[key] = p;
                }
            }

            var old = s_Pairs;
            s_Pairs = now;
            foreach (var kv in now)
            {
                bool stay = old.ContainsKey(kv.Key);
                Send(kv.Value, stay ? "Stay" : "Enter");
            }
            foreach (var kv in old)
            {
                if (now.ContainsKey(kv.Key)) continue;
                Pair p = kv.Value;
                // as in Unity, no Exit for a collider that was destroyed, disabled or deactivated
                if (!p.a.IsLive || !p.b.IsLive) continue;
                Send(p, "Exit");
            }
        }

        static void Send(Pair p, string phase)
        {
            if (p.trigger)
            {
                SendTo(p.a, "OnTrigger" + phase, p.b);
                SendTo(p.b, "OnTrigger" + phase, p.a);
            }
            else
            {
                SendTo(p.a, "OnCollision" + phase, new Collision { collider = p.b });
                SendTo(p.b, "OnCollision" + phase, new Collision { collider = p.a });
            }
        }

        static void SendTo(Collider self, string message, object arg)
        {
            if (self.m_Destroyed) return;
            GameObject go = self.gameObject;
            Messages.Send(go, message, arg, false);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && !rb.m_Destroyed) Messages.Send(rb.gameObject, message, arg, false);
        }

        // ---- queries ----
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out int axis)
        {
            tEnter = float.NegativeInfinity; axis = -1;
            float tExit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = min[i], hi = max[i];
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            return tExit >= 0f;
        }

        // Ray (normalized direction) against one collider; a ray starting inside a collider does not hit it (as in Unity).
        internal static bool RayCollider(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Transform t = c.transform;
            // Every collider is hit-tested as the box LocalBox gives in its own transform's space,
            // so a sphere, capsule or mesh is struck on box faces, unlike Unity's exact shape
            // tests.
            c.LocalBox(out Vector3 lc, out Vector3 ls);
            Vector3 lo = t.InverseTransformPoint(origin), ld = t.InverseTransformVector(dir);
            Vector3 min = lc - ls * 0.5f, max = lc + ls * 0.5f;
            if (lo.x > min.x && lo.x < max.x && lo.y > min.y && lo.y < max.y && lo.z > min.z && lo.z < max.z) return false;
            if (!RayBox(lo, ld, min, max, out float te, out int axis) || te < 0f || te > maxDistance) return false;
            Vector3 ln = Vector3.zero;
            if (axis >= 0) ln[axis] = ld[axis] > 0f ? -1f : 1f;
            hit = new RaycastHit { point = origin + dir * te, normal = t.TransformDirection(ln).normalized, distance = te, collider = c };
            return true;
        }

        static bool Accept(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (!c.IsLive || c is WheelCollider) return false;
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger && q == QueryTriggerInteraction.Ignore) return false;
            return true;
        }

        static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, Rigidbody skipBody = null)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-12f || maxDistance < 0f) return hits;
            Vector3 dir = direction / len;
            foreach (Collider c in s_Colliders.ToArray())
            {
                if (!Accept(c, layerMask, q)) continue;
                if (skipBody != null && c.attachedRigidbody == skipBody) continue;
                if (RayCollider(c, origin, dir, maxDistance, out RaycastHit h)) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // used by WheelCollider: ignores the colliders of the wheel's own rigidbody
        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q, WheelCollider wheel)
        {
            Rigidbody own = wheel.attachedRigidbody;
            var hits = CastAll(origin, direction, maxDistance, layerMask, q, own);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        /// <summary>
        /// Only fully specified overloads exist here; Unity's defaults for maxDistance, layerMask
        /// and query mode are not provided, so every call passes them.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => CastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = CastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        /// <summary>
        /// Results come sorted nearest first, and hits that do not fit the array are the farthest
        /// ones; Unity documents no order for RaycastNonAlloc results.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = CastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);
    }
}
