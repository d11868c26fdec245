// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking, UnityEngine.AddressableAssets), not Unity itself:
// a plain scene of GameObjects, written from what the mod, its start and its tests call, so that the mod's code runs outside the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a scene of GameObjects in one static list that each constructor and copy appends to,
    /// with components held per object and the Transform always first. Copies are deep, remapping
    /// references into the copied hierarchy by reflection. Destroying only sets flags, so objects
    /// stay listed and are filtered out by the bool conversion. Object is the base of all of these
    /// and gives the null-or-destroyed check and the copy.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // An object is false when null or destroyed
        public static implicit operator bool(Object exists)
        {
            return (object)exists != null && !exists.destroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Only GameObjects can be copied here: a component passed as original gives null to Copy
        /// and throws, while Unity copies the component's GameObject and returns the matching
        /// component of the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject copy = Copy(original as GameObject, false);
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }

        /// <summary>
        /// Marks the object, its components and its child objects at once, unlike Unity, which
        /// defers destruction to the end of the frame; nothing is removed from any list, so
        /// GetComponent still finds destroyed components here.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
                foreach (Transform child in gameObject.transform.children)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        // The live components of the scene: prefabs and destroyed objects left out
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.all.Where(g => g && !g.transform.root.gameObject.isPrefab).SelectMany(g => g.components.OfType<T>()).Where(c => c).ToArray();
        }

        // A deep copy, as Unity makes one: new GameObjects, Transforms and components, the references into the copied
        // hierarchy pointing to the copies, the others (assets such as ScriptableObjects) shared
        internal static GameObject Copy(GameObject original, bool isPrefab)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(original, null, copies);
            copy.isPrefab = isPrefab;
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value is Object reference && copies.TryGetValue(reference, out Object referenceCopy))
                        {
                            field.SetValue(component, referenceCopy);
                        }
                        else if (value is Object[] references)
                        {
                            Object[] referenceCopies = (Object[])references.Clone();
                            for (int i = 0; i < referenceCopies.Length; i++)
                            {
                                if ((object)referenceCopies[i] != null && copies.TryGetValue(referenceCopies[i], out referenceCopy))
                                {
                                    referenceCopies[i] = referenceCopy;
                                }
                            }
                            field.SetValue(component, referenceCopies);
                        }
                    }
                }
            }
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            GameObject.all.Add(copy);
            copy.components = new List<Component>();
            foreach (Component component in original.components)
            {
                Component componentCopy = (Component)component.MemberwiseClone();
                copies[component] = componentCopy;
                copy.components.Add(componentCopy);
            }
            copy.transform.parentTransform = parent;
            copy.transform.children = new List<Transform>();
            parent?.children.Add(copy.transform);
            foreach (Transform child in original.transform.children)
            {
                CopyHierarchy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool isPrefab;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponents<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        // Called once each fixed step on every live behaviour (Scene.FixedStep)
        public virtual void FixedUpdate()
        {
        }
    }

    // One fixed step of the scene, as Unity's fixed update makes it
    public static class Scene
    {
        public static void FixedStep()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                behaviour.FixedUpdate();
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Keeps its place in the world
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform root => parentTransform != null ? parentTransform.root : this;

        public Vector3 lossyScale => parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

        public Vector3 position
        {
            get => parentTransform != null ? parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) : localPosition;
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parentTransform.lossyScale;
                Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTransform != null ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        // Approximately equal, as in Unity
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        // In degrees
        public static float Angle(Vector3 from, Vector3 to)
        {
            float cos = Dot(from.normalized, to.normalized);
            return (float)(Math.Acos(Math.Max(-1f, Math.Min(1f, cos))) * 180.0 / Math.PI);
        }

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
            return 2f * Vector3.Dot(u, point) * u + (rotation.w * rotation.w - Vector3.Dot(u, u)) * point + 2f * rotation.w * Vector3.Cross(u, point);
        }

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360.0;
            Vector3 v = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        // The rotation whose z axis is forward and whose y axis is as near upwards as it can be
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r == Vector3.zero)
            {
                r = Vector3.right;
            }
            Vector3 u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float t = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
            return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Cos(float f) => (float)Math.Cos(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned, unlike Unity's float
        /// Range, which can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do
                {
                    point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (point.sqrMagnitude > 1f);
                return point;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unity's default fixed step is 0.02 seconds, not 1/60.
        /// </summary>
        public static float fixedDeltaTime = 1f / 60f;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }

    public class AnimationCurve
    {
        public float timeStart;
        public float valueStart;
        public float timeEnd;
        public float valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // (0, 0) is the bottom-left pixel
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        /// <summary>
        /// Empty here, while Unity uploads the pixels to the graphics card; GetPixel reads the same
        /// array that SetPixel writes, so nothing depends on it.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        /// <summary>
        /// Rect and pivot are ignored here, unlike Unity, which cuts the sprite from that area of
        /// the texture and places its pivot there.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class CapsuleCollider : Component
    {
        public float radius = 1f;
        public float height = 2f;
        public Vector3 center;
    }

    public class SphereCollider : Component
    {
        public float radius = 1f;
    }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // The game's prefabs (see RoR2.cs), the same object for the same address
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            // The handle is complete at once and the key must be a string, unlike Addressables,
            // which load in the background and accept other key types.
            return new AsyncOperationHandle<TObject>((TObject)(object)RoR2.GameAssets.Load((string)key));
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject result;

        public AsyncOperationHandle(TObject result)
        {
            this.result = result;
        }

        public TObject WaitForCompletion() => result;
    }
}
