// Stand-in for the Unity engine (UnityEngine): the built-in components that the game uses, with
// only the members that the game, the example and the tests call. Written from those calls.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A box, axis-aligned in world space, around the object's position plus its turned centre. Every
    /// collider takes part in trigger checks.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal Vector3 worldCenter => transform.position + transform.rotation * center;

        internal bool Overlaps(Collider other)
        {
            Vector3 a = worldCenter, b = other.worldCenter;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(a[i] - b[i]) >= (size[i] + other.size[i]) / 2)
                {
                    return false;
                }
            }
            return true;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 c = worldCenter;
            float near = 0, far = maxDistance;
            int nearAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                float lo = c[i] - size[i] / 2, hi = c[i] + size[i] / 2, o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = Math.Min((lo - o) / d, (hi - o) / d), t2 = Math.Max((lo - o) / d, (hi - o) / d);
                if (t1 > near)
                {
                    near = t1;
                    nearAxis = i;
                }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            hitInfo.point = ray.origin + ray.direction * near;
            if (nearAxis >= 0)
            {
                hitInfo.normal[nearAxis] = -Math.Sign(ray.direction[nearAxis]);
            }
            return true;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>Prints one line naming the clip.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Light : Behaviour { }

    /// <summary>Plays for one second of game time from when its object wakes or is activated.</summary>
    public class ParticleSystem : Component
    {
        internal double startTime;

        public bool IsAlive(bool withChildren)
        {
            return (withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new[] { this })
                .Any(p => Engine.time < p.startTime + 1 - 1e-4);
        }
    }

    public class Canvas : Behaviour { }

    /// <summary>A fixed orthographic view: one pixel is 0.1 units, the screen's centre on the camera's axis.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Quaternion r = transform.rotation;
            Vector3 origin = transform.position + r * Vector3.right * ((pos.x - Screen.width / 2) * 0.1f)
                + r * Vector3.up * ((pos.y - Screen.height / 2) * 0.1f);
            return new Ray(origin, r * Vector3.forward);
        }
    }
}
