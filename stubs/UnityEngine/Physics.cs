// Stands in for Unity, which can't run here: colliders as axis-aligned boxes, their contact messages, and rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class LayerMask
    {
        static List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        // The game's own layers are numbered from 8 in the order first asked.
        public static int NameToLayer(string layerName)
        {
            // An unknown name is added and gets a new index here, unlike Unity, which returns -1.
            if (!names.Contains(layerName))
                names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (BoxCollider b in Boxes().FindAll(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                float d = Distance(b, origin, direction);
                // An origin inside a box counts as a hit at distance 0 here, unlike Unity, whose
                // raycasts miss colliders they start inside.
                if (d <= maxDistance && d < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = b, distance = d };
            }
            return hitInfo.collider != null;
        }

        internal static void Contacts()
        {
            List<BoxCollider> boxes = Boxes();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    // Pairs are tested with no Rigidbody needed, unlike Unity, which sends contact
                    // messages only when at least one of the pair has one.
                    if (a.transform.root == b.transform.root || !Overlap(a, b))
                        continue;
                    now.Add((a, b));
                    if (!contacts.Contains((a, b)))
                        Tell(a, b, "Enter");
                    Tell(a, b, "Stay");
                }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger))
                    Tell(a, b, "Exit");
            contacts = now;
        }

        static List<BoxCollider> Boxes() => Engine.Live<BoxCollider>().FindAll(b => b.enabled);

        static void Tell(BoxCollider a, BoxCollider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            a.gameObject.SendMessage(message, trigger ? b : new Collision { gameObject = b.gameObject });
            b.gameObject.SendMessage(message, trigger ? a : new Collision { gameObject = a.gameObject });
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            var gap = System.Numerics.Vector3.Abs((a.transform.position - b.transform.position).Numeric);
            var reach = (a.size + b.size).Numeric / 2;
            return gap.X < reach.X && gap.Y < reach.Y && gap.Z < reach.Z;
        }

        // How far along the ray the box begins; 0 from inside it, infinity when the ray misses.
        static float Distance(BoxCollider b, Vector3 origin, Vector3 direction)
        {
            var o = origin.Numeric;
            var d = System.Numerics.Vector3.Normalize(direction.Numeric);
            var c = b.transform.position.Numeric;
            var h = b.size.Numeric / 2;
            float near = 0, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = c[i] - h[i] - o[i], hi = c[i] + h[i] - o[i];
                if (d[i] == 0)
                {
                    if (lo > 0 || hi < 0)
                        return float.PositiveInfinity;
                    continue;
                }
                near = Math.Max(near, Math.Min(lo / d[i], hi / d[i]));
                far = Math.Min(far, Math.Max(lo / d[i], hi / d[i]));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }
}
