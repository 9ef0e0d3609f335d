// Stand-in for the engine's physics (UnityEngine): a thrown body settles after about a second at a random rest orientation; rays pick the nearest collider.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No real dynamics: a velocity wakes the body, and about one second of fixed steps later it sleeps,
    /// turned to one of the 24 axis-aligned orientations. The position stays where it was put.
    /// </summary>
    public class Rigidbody : Component
    {
        internal const int SettleSteps = 50;

        internal Vector3 v;
        internal Vector3 av;
        internal int steps;

        public Vector3 velocity
        {
            get { return v; }
            set
            {
                v = value;
                if (value != Vector3.zero)
                    WakeUp();
            }
        }

        public Vector3 angularVelocity
        {
            get { return av; }
            set
            {
                av = value;
                if (value != Vector3.zero)
                    WakeUp();
            }
        }

        public bool IsSleeping() { return steps == 0; }

        internal void WakeUp() { steps = SettleSteps; }

        internal void Settle()
        {
            if (steps == 0 || --steps > 0)
                return;
            v = av = Vector3.zero;
            int pick = Random.Range(0, 24), face = pick / 4;
            var facing = face < 4 ? Quaternion.Euler(90f * face, 0f, 0f) : Quaternion.Euler(0f, face == 4 ? 90f : 270f, 0f);
            transform.rotation = facing * Quaternion.Euler(0f, 0f, 90f * (pick % 4));
        }
    }

    public class Collider : Component
    {
        /// <summary>Half the largest side of a unit box in world units: how close a ray must pass the centre.</summary>
        internal float Reach
        {
            get
            {
                var s = transform.lossyScale;
                return 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public sealed class BoxCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        internal float distance;
    }

    public static class Physics
    {
        /// <summary>One fixed step for every body of an active object.</summary>
        internal static void Simulate()
        {
            foreach (var b in Bodies<Rigidbody>())
                b.Settle();
        }

        static List<T> Bodies<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var g in Engine.Objects())
                if (g.activeInHierarchy)
                    list.AddRange(g.GetComponents<T>());
            return list;
        }

        /// <summary>
        /// The collider of an active object whose centre lies ahead within maxDistance and no farther from the
        /// ray than its reach, nearest the origin along the ray.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (var c in Bodies<Collider>())
            {
                Vector3 to = c.transform.position - origin;
                float along = Vector3.Dot(to, d);
                if (along < 0f || along > maxDistance || (to - d * along).magnitude > c.Reach + 1e-4f)
                    continue;
                if (!found || along < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = c, distance = along };
                found = true;
            }
            return found;
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                case "Dice": return 8;
                default: return -1;
            }
        }
    }
}
