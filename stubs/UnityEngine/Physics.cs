// Stand-in for Unity's physics: box colliders, raycasts, trigger enter and exit between overlapping colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        private static int _nextId;
        internal readonly int id = ++_nextId;
        public bool isTrigger;

        /// <summary>
        /// Any collider that is not a BoxCollider, MeshCollider included, gets a zero-size box at
        /// its position in this stub, unlike Unity, where bounds cover the collider's shape.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var scaled = Vector3.Scale(scale, size);
                return new Bounds(transform.position + Vector3.Scale(scale, center),
                    new Vector3(Math.Abs(scaled.x), Math.Abs(scaled.y), Math.Abs(scaled.z)));
            }
        }
    }

    public class MeshCollider : Collider
    {
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        private static HashSet<int> _ignoredLayers = new HashSet<int>();
        private static Dictionary<long, Collider[]> _touching = new Dictionary<long, Collider[]>();

        internal static void Reset()
        {
            _ignoredLayers.Clear();
            _touching.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore)
            {
                _ignoredLayers.Add(layer1 * 32 + layer2);
                _ignoredLayers.Add(layer2 * 32 + layer1);
            }
            else
            {
                _ignoredLayers.Remove(layer1 * 32 + layer2);
                _ignoredLayers.Remove(layer2 * 32 + layer1);
            }
        }

        private static List<BoxCollider> Shapes()
        {
            var shapes = new List<BoxCollider>();
            foreach (var go in Engine.Objects)
            {
                if (go.activeInHierarchy)
                {
                    shapes.AddRange(go.components.OfType<BoxCollider>().Where(c => c.enabled));
                }
            }
            return shapes;
        }

        /// <summary>
        /// Only enabled BoxColliders on active objects are tested, each as an unrotated box.
        /// Unity's Raycast tests every collider's real, rotated shape.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            var nearest = float.MaxValue;
            foreach (var shape in Shapes())
            {
                if ((layerMask & (1 << shape.gameObject.layer)) == 0)
                {
                    continue;
                }
                var bounds = shape.bounds;
                float enter = float.MinValue, exit = float.MaxValue;
                bool missed = false;
                for (var axis = 0; axis < 3 && !missed; axis++)
                {
                    float origin = Axis(ray.origin, axis), direction = Axis(ray.direction, axis);
                    float min = Axis(bounds.min, axis), max = Axis(bounds.max, axis);
                    if (Math.Abs(direction) < 0.000001f)
                    {
                        missed = origin < min || origin > max;
                        continue;
                    }
                    float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (missed || enter > exit || enter < 0 || enter > maxDistance || enter >= nearest)
                {
                    continue;
                }
                nearest = enter;
                hitInfo.collider = shape;
                hitInfo.distance = enter;
                hitInfo.point = ray.origin + ray.direction * enter;
            }
            return hitInfo.collider != null;
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        /// <summary>
        /// Pairs need no Rigidbody here, and only OnTriggerEnter and OnTriggerExit are sent. Unity
        /// sends trigger messages only when one collider of the pair has a Rigidbody, and it also
        /// sends OnTriggerStay and collision messages.
        /// </summary>
        internal static void Simulate()
        {
            var shapes = Shapes();
            var bounds = shapes.Select(s => s.bounds).ToList();
            var now = new Dictionary<long, Collider[]>();
            for (var i = 0; i < shapes.Count; i++)
            {
                for (var j = i + 1; j < shapes.Count; j++)
                {
                    Collider a = shapes[i], b = shapes[j];
                    if (a.gameObject == b.gameObject || (!a.isTrigger && !b.isTrigger)
                        || _ignoredLayers.Contains(a.gameObject.layer * 32 + b.gameObject.layer) || !bounds[i].Intersects(bounds[j]))
                    {
                        continue;
                    }
                    var key = a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
                    now[key] = new Collider[] { a, b };
                }
            }
            foreach (var pair in now)
            {
                if (!_touching.ContainsKey(pair.Key))
                {
                    Notify(pair.Value, "OnTriggerEnter");
                }
            }
            foreach (var pair in _touching)
            {
                if (!now.ContainsKey(pair.Key) && pair.Value.All(c => c != null && c.enabled && c.gameObject.activeInHierarchy))
                {
                    Notify(pair.Value, "OnTriggerExit");
                }
            }
            _touching = now;
        }

        private static void Notify(Collider[] pair, string message)
        {
            Engine.Send(pair[0].gameObject, message, pair[1]);
            Engine.Send(pair[1].gameObject, message, pair[0]);
        }
    }
}
