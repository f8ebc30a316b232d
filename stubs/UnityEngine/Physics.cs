// Stand-in for the Unity engine's physics (UnityEngine): colliders as world boxes, raycasts, triggers, rigidbody velocity, CharacterController.Move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }
    [Flags] public enum CollisionFlags { None = 0, Below = 4 }

    /// <summary>A layer mask: bit n stands for layer n.</summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public override string ToString() => m_Mask.ToString();
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;

        /// <summary>As in Unity: the rigidbody's transform when the collider has one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }

    /// <summary>A collider: in this stand-in only its world axis-aligned box counts.</summary>
    public class Collider : Component
    {
        bool _enabled = true;
        bool _isTrigger;

        public Collider() { PhysicsWorld.Add(this); }

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; OnEnabledChanged(value); }
        }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }

        /// <summary>The rigidbody on this object or the nearest parent, as in Unity.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                if (gameObject == null) return null;
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>World axis-aligned box; an empty box while disabled or inactive, as in Unity.</summary>
        public Bounds bounds => IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        internal virtual void OnEnabledChanged(bool value) { }

        internal bool IsLive => !destroyed && _enabled && gameObject != null && !gameObject.destroyed && gameObject.activeInHierarchy;

        /// <summary>The collider's box in local space (center, size).</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        internal virtual Bounds WorldBounds() => PhysicsWorld.TransformBox(transform, LocalBox);
    }

    public class BoxCollider : Collider
    {
        Vector3 _center = Vector3.zero;
        Vector3 _size = Vector3.one;
        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _size; set => _size = value; }
        internal override Bounds LocalBox => new Bounds(_center, _size);
    }

    /// <summary>A mesh collider: there are no meshes here, so its box is the renderer's bounds on the same object, else a unit box.</summary>
    public class MeshCollider : Collider
    {
        bool _convex;
        public bool convex { get => _convex; set => _convex = value; }
        internal override Bounds WorldBounds()
        {
            var r = gameObject.GetComponent<Renderer>();
            if (r != null) return r.bounds;
            return base.WorldBounds();
        }
    }

    /// <summary>
    /// A character controller: Move moves its transform; like Unity's, it does not walk into a solid
    /// collider (not a trigger, not a rigidbody's, not its own hierarchy's) that it was not already in.
    /// There is no gravity solver and no ground probe, so the ground is where the controller last
    /// stood: while grounded, each Move takes the current height as the floor; an upward move
    /// leaves the floor (isGrounded false); a downward move never takes it below the floor, and
    /// reaching the floor again makes it grounded. Teleports while grounded (or with the controller
    /// disabled) simply give a new floor.
    /// </summary>
    public class CharacterController : Collider
    {
        float _height = 2f;
        float _radius = 0.5f;
        Vector3 _center = Vector3.zero;
        [NonSerialized] bool _grounded = true;
        [NonSerialized] bool _hasFloor;
        [NonSerialized] float _floorY;
        [NonSerialized] Vector3 _velocity;
        [NonSerialized] CollisionFlags _flags;

        public bool isGrounded => _grounded;

        internal override Bounds LocalBox
        {
            get
            {
                float d = _radius * 2f;
                return new Bounds(_center, new Vector3(d, Math.Max(_height, d), d));
            }
        }

        /// <summary>Upright like Unity's capsule: the box keeps its size whatever the transform's rotation.</summary>
        internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(_center), Vector3.Scale(LocalBox.size, transform.lossyScale));

        internal override void OnEnabledChanged(bool value)
        {
            if (value) { _hasFloor = false; _grounded = true; }
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!IsLive)
            {
                Debug.LogError("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            var pos = transform.position;
            if (_grounded || !_hasFloor) { _floorY = pos.y; _hasFloor = true; }
            var target = pos + motion;
            if (motion.y < 0f && target.y < _floorY) target.y = Math.Max(target.y, Math.Min(_floorY, pos.y));
            _grounded = target.y <= _floorY + 1e-5f;
            if (PhysicsWorld.Blocks(this, pos, target)) { target.x = pos.x; target.z = pos.z; }
            transform.position = target;
            float dt = Time.deltaTime;
            _velocity = dt > 0f ? (target - pos) / dt : Vector3.zero;
            _flags = _grounded ? CollisionFlags.Below : CollisionFlags.None;
            return _flags;
        }
    }

    /// <summary>A rigidbody: a non-kinematic one moves its transform by its velocity each frame. No gravity, no collisions.</summary>
    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 _velocity;
        [NonSerialized] Vector3 _angularVelocity;
        bool _isKinematic;
        bool _useGravity = true;
        float _mass = 1f;
        float _drag;
        float _angularDrag = 0.05f;

        public Rigidbody() { PhysicsWorld.Add(this); }

        public Vector3 velocity { get => _velocity; set => _velocity = value; }
        /// <summary>Making a body kinematic clears its velocities (PhysX does the same).</summary>
        public bool isKinematic
        {
            get => _isKinematic;
            set { _isKinematic = value; if (value) { _velocity = Vector3.zero; _angularVelocity = Vector3.zero; } }
        }
        /// <summary>Kept only: there is no gravity solver.</summary>
        public bool useGravity { get => _useGravity; set => _useGravity = value; }
        /// <summary>Linear drag: each frame velocity *= 1 - drag * deltaTime (clamped at zero).</summary>
        public float drag { get => _drag; set => _drag = value; }

        public void MovePosition(Vector3 position) => transform.position = position;

        /// <summary>Force and Acceleration change the velocity at once by one frame's worth (Force divided by mass); Impulse (divided by mass) and VelocityChange at once. No effect on a kinematic body.</summary>
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (_isKinematic) return;
            float dt = Time.deltaTime > 0f ? Time.deltaTime : EngineLoop.FrameStep;
            switch (mode)
            {
                case ForceMode.Force: _velocity += force * (dt / _mass); break;
                case ForceMode.Acceleration: _velocity += force * dt; break;
                case ForceMode.Impulse: _velocity += force / _mass; break;
                case ForceMode.VelocityChange: _velocity += force; break;
            }
        }

        internal bool IsLive => !destroyed && gameObject != null && !gameObject.destroyed && gameObject.activeInHierarchy;

        internal void Step(float dt)
        {
            if (_isKinematic || dt <= 0f) return;
            if (_drag > 0f) _velocity *= Math.Max(0f, 1f - _drag * dt);
            if (_velocity.x != 0f || _velocity.y != 0f || _velocity.z != 0f)
                transform.position = transform.position + _velocity * dt;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        /// <summary>What QueryTriggerInteraction.UseGlobal means; Unity's default is true (triggers are hit).</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        /// <summary>Test/host hook: forgets every collider, body and overlap (EngineLoop.Reset may call it).</summary>
        public static void ResetState() => PhysicsWorld.Reset();
    }

    /// <summary>The stand-in's physics world: the registry of colliders and bodies, and the step run each frame before Update.</summary>
    internal static class PhysicsWorld
    {
        static readonly List<Collider> Colliders = new();
        static readonly List<Rigidbody> Bodies = new();
        // Pairs overlapping at the last step, keyed by the two colliders (lower instance id first).
        static readonly Dictionary<(int, int), (Collider a, Collider b)> Overlaps = new();

        static PhysicsWorld() { EngineLoop.BeforeUpdate += Step; }

        internal static void Add(Collider c) => Colliders.Add(c);
        internal static void Add(Rigidbody rb) => Bodies.Add(rb);

        internal static void Reset()
        {
            Colliders.Clear();
            Bodies.Clear();
            Overlaps.Clear();
        }

        /// <summary>Whether moving the controller from one position to another enters a solid collider it was not in.</summary>
        internal static bool Blocks(CharacterController cc, Vector3 from, Vector3 to)
        {
            var box = cc.WorldBounds();
            var start = new Bounds(box.center - cc.transform.position + from, box.size);
            var end = new Bounds(box.center - cc.transform.position + to, box.size);
            foreach (var c in Colliders)
            {
                if (!c.IsLive || c.isTrigger) continue;
                var b = c.WorldBounds();
                if (b.Intersects(end) && !b.Intersects(start) && c.attachedRigidbody == null && !Under(c.transform, cc.transform)) return true;
            }
            return false;
        }

        static bool Under(Transform t, Transform parent)
        {
            for (; t != null; t = t.parent) if (t == parent) return true;
            return false;
        }

        // ---- Boxes and rays

        /// <summary>The world axis-aligned box of a local box under the transform's position, rotation and scale (the box of its 8 corners).</summary>
        internal static Bounds TransformBox(Transform t, Bounds local)
        {
            if (t == null) return local;
            var rot = t.rotation;
            var s = t.lossyScale;
            var e = local.extents;
            var ax = rot * new Vector3(s.x * e.x, 0f, 0f);
            var ay = rot * new Vector3(0f, s.y * e.y, 0f);
            var az = rot * new Vector3(0f, 0f, s.z * e.z);
            var ext = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(local.center), ext * 2f);
        }

        /// <summary>Slab test of a ray against a box. A ray that starts inside the box does not hit it (as in Unity).</summary>
        internal static bool RayBox(Vector3 origin, Vector3 direction, float maxDistance, Bounds box, Collider collider, out RaycastHit hit)
        {
            hit = default;
            var dir = direction.normalized;
            if (dir == Vector3.zero || maxDistance < 0f) return false;
            Vector3 lo = box.min, hi = box.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                float d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
                float h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < l || o > h) return false;
                    continue;
                }
                float t1 = (l - o) / d, t2 = (h - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            // Origin inside the box (tmin < 0) or box behind the ray, or beyond maxDistance.
            if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
            var n = Vector3.zero;
            float dn = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
            float sign = dn > 0f ? -1f : 1f;
            if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
            hit.m_Collider = collider;
            hit.m_Distance = tmin;
            hit.m_Point = origin + dir * tmin;
            hit.m_Normal = n;
            return true;
        }

        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool hitTriggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            bool found = false;
            foreach (var c in Colliders.ToList())
            {
                if (!c.IsLive) continue;
                if (c.isTrigger && !hitTriggers && !(c is CharacterController)) continue;
                int layer = c.gameObject.layer;
                if ((layerMask & (1 << layer)) == 0) continue;
                if (!RayBox(origin, direction, maxDistance, c.WorldBounds(), c, out var h)) continue;
                if (!found || h.m_Distance < hitInfo.m_Distance) { hitInfo = h; found = true; }
            }
            return found;
        }

        // ---- The step, each frame before Update: bodies move, then trigger overlaps are checked.

        static void Step()
        {
            Colliders.RemoveAll(c => c.destroyed);
            Bodies.RemoveAll(b => b.destroyed);

            float dt = Time.deltaTime;
            foreach (var rb in Bodies.ToList()) if (rb.IsLive) rb.Step(dt);

            Triggers();
        }

        // A collider counts as moving (can raise trigger events) when it has a rigidbody on itself or
        // a parent, or is a CharacterController.
        static bool HasBody(Collider c) => c is CharacterController || c.attachedRigidbody != null;

        static void Triggers()
        {
            var live = new List<(Collider c, Bounds b, bool body, Rigidbody rb)>();
            foreach (var c in Colliders) if (c.IsLive)
            {
                var rb = c.attachedRigidbody;
                live.Add((c, c.WorldBounds(), c is CharacterController || rb != null, rb));
            }

            var now = new Dictionary<(int, int), (Collider a, Collider b)>();
            for (int i = 0; i < live.Count; i++)
            {
                var x = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    var y = live[j];
                    // CharacterController.isTrigger is ignored, as in Unity.
                    bool xTrig = x.c.isTrigger && !(x.c is CharacterController);
                    bool yTrig = y.c.isTrigger && !(y.c is CharacterController);
                    if (!xTrig && !yTrig) continue;
                    if (!x.body && !y.body) continue;
                    if (ReferenceEquals(x.c.gameObject, y.c.gameObject)) continue;
                    if (x.rb != null && ReferenceEquals(x.rb, y.rb)) continue;
                    if (!x.b.Intersects(y.b)) continue;
                    now[Key(x.c, y.c)] = x.c.GetInstanceID() < y.c.GetInstanceID() ? (x.c, y.c) : (y.c, x.c);
                }
            }

            // Pairs that were overlapping and no longer are. When one side was destroyed, disabled,
            // deactivated or stopped qualifying (no trigger / no body left), the pair is dropped
            // without OnTriggerExit, as Unity does; a fresh OnTriggerEnter follows if it qualifies
            // and overlaps again. Only pairs that both still qualify and have moved apart get
            // OnTriggerExit.
            var exits = new List<(Collider a, Collider b)>();
            foreach (var pair in Overlaps)
            {
                if (now.ContainsKey(pair.Key)) continue;
                var (a, b) = pair.Value;
                if (StillQualifies(a, b)) exits.Add((a, b));
            }
            var enters = now.Where(p => !Overlaps.ContainsKey(p.Key)).Select(p => p.Value).ToList();

            Overlaps.Clear();
            foreach (var p in now) Overlaps[p.Key] = p.Value;

            foreach (var (a, b) in exits) SendPair(a, b, "OnTriggerExit");
            foreach (var (a, b) in enters)
            {
                if (!a.IsLive || !b.IsLive) { Overlaps.Remove(Key(a, b)); continue; }
                SendPair(a, b, "OnTriggerEnter");
            }
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        static bool StillQualifies(Collider a, Collider b)
        {
            if (!a.IsLive || !b.IsLive) return false;
            bool aTrig = a.isTrigger && !(a is CharacterController);
            bool bTrig = b.isTrigger && !(b is CharacterController);
            return (aTrig || bTrig) && (HasBody(a) || HasBody(b));
        }

        // Each side gets the message with the other collider: every MonoBehaviour (disabled ones too,
        // as in Unity) on the collider's object, and on the rigidbody's object when the rigidbody
        // sits on a parent.
        static void SendPair(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (self.destroyed || self.gameObject == null) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject)) targets.Add(rb.gameObject);
            foreach (var go in targets)
            {
                if (go == null || go.destroyed) continue;
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed) Messages.Call(mb, message, other);
            }
        }
    }
}
