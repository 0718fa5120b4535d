// Stand-in for the Unity engine (see the README): box colliders as boxes along the world axes, raycasts, falling
// bodies, triggers, layers, the camera's rays and the mouse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal List<Collider> touching = new List<Collider>();
        internal abstract Vector3 min { get; }
        internal abstract Vector3 max { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 min => transform.position + Vector3.Scale(transform.localScale, center - size * 0.5f);
        internal override Vector3 max => transform.position + Vector3.Scale(transform.localScale, center + size * 0.5f);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public struct LayerMask
    {
        // The project's layer names, by number, as its settings give them.
        public static readonly string[] names = new string[32];
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // The nearest collider on a layer of the mask that the ray enters within the distance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider c in Engine.Live<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float a = (c.min[i] - ray.origin[i]) / ray.direction[i], b = (c.max[i] - ray.origin[i]) / ray.direction[i];
                    if (ray.direction[i] == 0)
                    {
                        far = c.min[i] <= ray.origin[i] && ray.origin[i] <= c.max[i] ? far : -1;
                    }
                    else
                    {
                        near = Math.Max(near, Math.Min(a, b));
                        far = Math.Min(far, Math.Max(a, b));
                    }
                }
                if (near <= far)
                {
                    maxDistance = near;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, collider = c };
                }
            }
            return hitInfo.collider;
        }

        // A body that is not kinematic falls under gravity, moves by its velocity and comes to rest on the colliders
        // below it; a trigger's object hears of the colliders that start and stop overlapping it.
        internal static void Step()
        {
            List<Collider> colliders = Engine.Live<Collider>();
            foreach (Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic))
            {
                Collider own = body.GetComponent<Collider>();
                body.velocity += Vector3.down * 9.81f * Time.deltaTime;
                Vector3 move = body.velocity * Time.deltaTime;
                float bottom = own.min.y + move.y;
                foreach (Collider c in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject))
                {
                    if (c.max.y <= own.min.y + 0.001f && c.max.y > bottom && Overlap(own.min + move, own.max + move, c, false))
                    {
                        move.y += c.max.y - bottom;
                        bottom = c.max.y;
                        body.velocity = Vector3.zero;
                    }
                }
                body.transform.position += move;
            }
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                List<Collider> before = trigger.touching;
                trigger.touching = colliders.Where(c => c.gameObject != trigger.gameObject && Overlap(trigger.min, trigger.max, c, true)).ToList();
                trigger.touching.Except(before).ToList().ForEach(c => SendToScripts(trigger, "OnTriggerEnter", c));
                before.Except(trigger.touching).ToList().ForEach(c => SendToScripts(trigger, "OnTriggerExit", c));
            }
        }

        static bool Overlap(Vector3 min, Vector3 max, Collider c, bool withHeight)
        {
            return min.x < c.max.x && c.min.x < max.x && min.z < c.max.z && c.min.z < max.z && (!withHeight || min.y < c.max.y && c.min.y < max.y);
        }

        static void SendToScripts(Collider trigger, string message, Collider other)
        {
            trigger.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(s => Engine.Send(s, message, other));
        }
    }

    // A plain orthographic camera on an 800 by 600 screen, looking straight down: screen up is world +z.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        float unit => 2 * orthographicSize / 600;

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position + new Vector3((position.x - 400) * unit, 0, (position.y - 300) * unit), Vector3.down);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / unit + 400, offset.z / unit + 300, -offset.y);
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static readonly bool[] down = new bool[3], up = new bool[3];

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        // For the start: a button goes down or up; GetMouseButtonDown or Up tell it for the next frame only.
        public static void SetMouseButton(int button, bool pressed)
        {
            (pressed ? down : up)[button] = true;
        }
    }
}
