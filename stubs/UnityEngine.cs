// Stand-in for the Unity engine (UnityEngine): not the engine, a plain host that lets the game's scripts run.
// Objects, components, activation with Awake, serialized fields set by name, Resources prefabs, Instantiate,
// axis-aligned box physics and a frame step (Host.Frame) that plays Unity's part of each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    /// <summary>Holds the Euler angles only: the stand-in draws nothing and moves nothing by rotation.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color { public static Color red, yellow, green; }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit { public Vector3 point; public Collider collider; }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1 and reseeded by Host.Clear, so runs repeat. Unity seeds its generator
        /// differently at each start.
        /// </summary>
        internal static System.Random source = new System.Random(1);
        public static int Range(int min, int max) => source.Next(min, max);
        /// <summary>
        /// The max is never returned here, while Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }

    public static class Time { public static float deltaTime, time; }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Stand-in only: sets a field by name, as the scene loader sets [SerializeField] fields.</summary>
        public void SetField(string field, object value) =>
            GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(this, value);

        public static T FindObjectOfType<T>() where T : Component =>
            Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>Copies the object with its children and components (references between them are not remapped).</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.activeSelf = false;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy keeps the original's name here, while Unity's Instantiate adds (Clone) to
            // it.
            copy.SetActive(original.activeSelf);
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            foreach (var c in original.components) copy.components.Add(c.CloneTo(copy));
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform);
            copy.activeSelf = original.activeSelf;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy) Wake(this);
            return c;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy) Wake(this);
        }

        /// <summary>Awake runs once per script, when its object first becomes active in the hierarchy.</summary>
        private static void Wake(GameObject o)
        {
            // Only Awake is sent. Unity also calls OnEnable on activation and Start before the
            // first Update, and this stub sends neither.
            foreach (var m in o.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToList())
            {
                m.awoken = true;
                Host.Send(m, "Awake");
            }
            foreach (var child in o.transform.children.ToList())
                if (child.gameObject.activeSelf) Wake(child.gameObject);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component CloneTo(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            if (c is MonoBehaviour m) m.awoken = false;
            return c;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition, eulerAngles;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Only the parent's position is added. Unity also applies the parent's rotation and
            // scale.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation { get => Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); set => eulerAngles = value.eulerAngles; }

        /// <summary>Keeps the world position, as Unity's parent setter does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Moves along world axes, while Unity's Translate defaults to the object's own rotated
        /// axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            float a = angle * MathF.PI / 180, c = MathF.Cos(a), s = MathF.Sin(a);
            Vector3 v = position - point, k = axis;
            Vector3 cross = new Vector3(k.y * v.z - k.z * v.y, k.z * v.x - k.x * v.z, k.x * v.y - k.y * v.x);
            // Turns only the position and uses axis as given. Unity's RotateAround also turns the
            // object's rotation.
            position = point + v * c + cross * s + k * ((k.x * v.x + k.y * v.y + k.z * v.z) * (1 - c));
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        public void StartCoroutine(IEnumerator routine) => Host.Run(new Host.Routine { owner = this, steps = routine });
    }

    public class AnimationClip : Object { public float length; }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center, size = Vector3.one;
        internal Vector3 min => transform.position + center - size * 0.5f;
        internal Vector3 max => transform.position + center + size * 0.5f;
    }

    public class BoxCollider : Collider { }

    public enum RigidbodyConstraints { FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;

        /// <summary>ForceMode.Force on a mass of 1 over one physics step of 0.02 s.</summary>
        public void AddForce(float x, float y, float z) => velocity += new Vector3(x, y, z) * 0.02f;

        /// <summary>Gravity, then a fall onto the top of a solid collider under the body stops there.</summary>
        internal void Step(float dt)
        {
            // Only FreezeAll is honoured. Bodies fall and land on tops but never collide sideways
            // or upward, unlike in Unity's physics.
            if (constraints == RigidbodyConstraints.FreezeAll) { velocity = Vector3.zero; return; }
            velocity.y -= 9.81f * dt;
            Vector3 next = transform.position + velocity * dt;
            Collider box = GetComponent<Collider>();
            float bottom = box.min.y, drop = velocity.y * dt;
            foreach (var c in Physics.Active(~0))
            {
                if (c.isTrigger || c.gameObject == gameObject || drop > 0) continue;
                float top = c.max.y;
                if (bottom >= top - 0.001f && bottom + drop <= top && box.min.x < c.max.x && box.max.x > c.min.x && box.min.z < c.max.z && box.max.z > c.min.z)
                {
                    next.y += top - (bottom + drop);
                    velocity.y = 0;
                    break;
                }
            }
            transform.position = next;
        }
    }

    public static class Physics
    {
        internal static IEnumerable<Collider> Active(int layerMask) =>
            Host.objects.Where(o => o.activeInHierarchy && (layerMask >> o.layer & 1) == 1).SelectMany(o => o.components.OfType<Collider>()).ToList();

        /// <summary>The nearest box the ray meets within maxDistance; a ray that starts inside a box hits it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // A ray that starts inside a box hits it at distance 0 here. Unity's Raycast does not
            // report a collider that contains the ray's origin.
            hitInfo = default;
            float best = float.MaxValue;
            foreach (var c in Active(layerMask))
            {
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i], lo = c.min[i], hi = c.max[i];
                    if (MathF.Abs(d) < 1e-6f) { if (o < lo || o > hi) far = -1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Active(layerMask).Where(c =>
            {
                Vector3 min = c.min, max = c.max;
                Vector3 nearest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
                return Vector3.Distance(nearest, position) <= radius;
            }).ToArray();

        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        /// <summary>
        /// A path never added throws KeyNotFoundException here, while Unity's Resources.Load
        /// returns null.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)prefabs[path];

        /// <summary>Stand-in only: registers a prefab under its Resources path.</summary>
        public static void Add(string path, Object prefab) => prefabs[path] = prefab;
    }

    /// <summary>Stand-in only: Unity's part of each frame.</summary>
    public static class Host
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator steps; public float wake; }
        internal static List<GameObject> objects = new List<GameObject>();
        private static List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Forgets the whole scene, as loading a new one does.</summary>
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            touching.Clear();
            Resources.prefabs.Clear();
            DG.Tweening.Tween.running.Clear();
            Random.source = new System.Random(1);
            Time.time = 0;
        }

        /// <summary>Physics, trigger enters, Update of every active script, coroutines, tweens.</summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (var body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToList())
                body.Step(dt);
            var now = new HashSet<(Collider, Collider)>();
            var colliders = Physics.Active(~0).ToList();
            // A pair counts only when the other collider's object has a Rigidbody, while Unity
            // also fires when only the trigger's object has one. OnTriggerStay and OnTriggerExit
            // are never sent.
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var other in colliders.Where(c => c.gameObject != trigger.gameObject && c.GetComponent<Rigidbody>() != null && Physics.Overlap(trigger, c)))
                {
                    now.Add((trigger, other));
                    if (touching.Contains((trigger, other))) continue;
                    foreach (var m in trigger.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", other);
                    foreach (var m in other.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", trigger);
                }
            touching = now;
            foreach (var m in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                if (m.gameObject.activeInHierarchy) Send(m, "Update");
            foreach (var r in routines.ToList())
                if (r.owner.gameObject.activeInHierarchy && Time.time + 1e-4f >= r.wake) Run(r);
            DG.Tweening.Tween.Step(dt);
        }

        /// <summary>Runs a coroutine to its next WaitForSeconds.</summary>
        internal static void Run(Routine r)
        {
            routines.Remove(r);
            if (!r.steps.MoveNext()) return;
            // Every yielded value is read as a WaitForSeconds. Unity also accepts null, which
            // waits one frame, but that fails here.
            r.wake = Time.time + ((WaitForSeconds)r.steps.Current).seconds;
            routines.Add(r);
        }

        /// <summary>Calls a script's message if it has one; like Unity, an exception is printed and the frame goes on.</summary>
        internal static void Send(MonoBehaviour m, string message, params object[] args)
        {
            MethodInfo method = m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(m, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.WriteLine("error: " + e.InnerException); }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { public string text; }
}
