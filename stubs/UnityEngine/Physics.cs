// Stand-in for Unity's physics raycasts, camera, mouse input, audio and particles: not Unity, no device and no renderer.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    // An axis-aligned box around the object's position.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        /// <summary>
        /// Tests every layer (mask -1), unlike Unity, whose overload without a mask uses the
        /// default raycast layers and so leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, -1);

        // The nearest box the ray enters; a box that holds the ray's origin is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool hit = false;
            foreach (BoxCollider box in StandIn.AllObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                         .SelectMany(g => g.GetComponents<BoxCollider>()))
            {
                // The size is not multiplied by the transform's scale, unlike Unity, whose box
                // collider grows with the object's lossy scale.
                Vector3 min = box.transform.position + box.center - box.size * 0.5f, max = min + box.size;
                float enter = 0, exit = maxDistance;
                bool inside = true;
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z, hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    inside &= o >= lo && o <= hi;
                    if (Math.Abs(d) < 1e-9) { if (o < lo || o > hi) exit = -1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (inside || enter > exit || (hit && enter >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { collider = box, distance = enter };
            }
            return hit;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first camera found on an active object, unlike Unity, which returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => StandIn.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // Seen from straight above: one world unit is 100 pixels, screen x along world x, screen y along world z.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x / 100, 100, position.y / 100), Vector3.down);
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => StandIn.mouseDown[button];
        public static bool GetMouseButtonUp(int button) => StandIn.mouseUp[button];
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }
}
