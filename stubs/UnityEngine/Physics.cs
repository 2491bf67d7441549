// Stand-in for Unity's physics: every collider is a box of its transform's localScale around its position;
// bodies move by their velocity, with no gravity and no bounce. Not Unity, only what Pibbot and its host call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force
    }

    public class PhysicMaterial
    {
        public string name;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity = velocity + force * (Time.deltaTime / mass);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public PhysicMaterial material;

        // Where the ray origin + t * direction enters and leaves this box, grown by radius on each side
        internal bool Sweep(Vector3 origin, Vector3 direction, float radius, out float enter, out float exit, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            normal = new Vector3();
            for (int i = 0; i < 3; i++)
            {
                float low = transform.position[i] - transform.localScale[i] / 2 - radius - origin[i];
                float high = low + transform.localScale[i] + 2 * radius;
                if (direction[i] == 0)
                {
                    if (low > 0 || high < 0)
                    {
                        return false;
                    }
                    continue;
                }
                float near = Math.Min(low / direction[i], high / direction[i]);
                if (near > enter)
                {
                    enter = near;
                    float side = -Math.Sign(direction[i]);
                    normal = new Vector3(i == 0 ? side : 0, i == 1 ? side : 0, i == 2 ? side : 0);
                }
                exit = Math.Min(exit, Math.Max(low / direction[i], high / direction[i]));
            }
            return enter <= exit;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 normal;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// A name that is not yet a layer is added and given the next index here, where Unity
        /// returns -1 for an undefined name; GetMask relies on this too.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Sum(name => 1 << NameToLayer(name));
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (Collider c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                if (c.Sweep(origin, direction.normalized, 0, out float enter, out _, out Vector3 normal) && enter >= 0 && enter <= maxDistance)
                {
                    maxDistance = enter;
                    hitInfo = new RaycastHit { collider = c, normal = normal };
                }
            }
            return hitInfo.collider != null;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if (c.Sweep(origin, direction.normalized, radius, out float enter, out float exit, out Vector3 normal) && enter <= maxDistance && exit >= 0)
                {
                    hits.Add(new RaycastHit { collider = c, normal = normal });
                }
            }
            return hits.ToArray();
        }

        // Moves every active body, then sends OnCollisionEnter to both objects of each pair that starts to overlap
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()))
            {
                body.transform.position = body.transform.position + body.velocity * step;
            }
            List<Collider> colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any two overlapping colliders count here, with or without a Rigidbody, where
                    // Unity sends collision messages only when a non-kinematic body is involved;
                    // overlaps are never pushed apart.
                    if (a.gameObject != b.gameObject && Enumerable.Range(0, 3).All(k => Math.Abs(a.transform.position[k] - b.transform.position[k]) * 2 < a.transform.localScale[k] + b.transform.localScale[k]))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject });
                            b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject });
                        }
                    }
                }
            }
            touching = now;
        }
    }
}
