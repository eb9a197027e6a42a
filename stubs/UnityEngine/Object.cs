// Stand-in for Unity's objects (Object, GameObject, Component, Transform, MonoBehaviour): kept in memory, run by Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool Destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.Destroyed;
            var bNull = b is null || b.Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// A destroyed object does not Equals null here, unlike Unity, where Equals treats a
        /// destroyed object as null just as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Player.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Player.Clone(original, parent);

        public static void Destroy(Object obj) => Player.DestroyLater(obj);

        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.SceneName = Player.DontDestroyOnLoadScene;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal string SceneName;
        internal bool ActiveSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            SceneName = Player.SceneForNewObjects;
            Player.Objects.Add(this);
            // Every new GameObject starts with a RectTransform here, unlike Unity, which gives a
            // plain Transform unless a RectTransform is asked for.
            AddComponent(typeof(RectTransform));
        }

        public Transform transform => (Transform)Components[0];

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy => ActiveSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Deactivating runs no callback here, unlike Unity, which calls OnDisable on the
            // object's enabled behaviours.
            ActiveSelf = value;
            if (value) Player.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named by each RequireComponent is added here; Unity also
                // adds the second and third.
                if (GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);
            }

            var component = AddRaw(type);
            if (component is MonoBehaviour mono && Player.SuspendAwake == 0 && activeInHierarchy) Player.Awake(mono);
            return component;
        }

        internal Component AddRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Owner = this;
            Components.Add(component);
            if (component is MonoBehaviour mono) Player.Behaviours.Add(mono);
            return component;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c));

        public T GetComponent<T>() => Components.Where(c => !c.Destroyed).OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => Components.Where(c => !c.Destroyed).OfType<T>().ToArray();

        /// <summary>
        /// Inactive children are searched too here, unlike Unity, whose GetComponentsInChildren
        /// without an argument skips inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.Components.Where(c => !c.Destroyed).OfType<T>());
            foreach (var child in go.transform.Children) Collect(child.gameObject, found);
        }

        public static GameObject Find(string name) =>
            Player.Objects.FirstOrDefault(o => !o.Destroyed && o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject Owner;

        public GameObject gameObject => Owner;

        public Transform transform => Owner.transform;

        public override string name
        {
            get => Owner.name;
            set => Owner.name = value;
        }

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Player.Coroutines.RemoveAll(c => c.Root == routine);

        public void StopAllCoroutines() => Player.Coroutines.RemoveAll(c => c.Owner == this);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => _parent;

        public Transform root => _parent is null ? this : _parent.root;

        public int childCount => Children.Count;

        public Vector3 position
        {
            // World position is the plain sum of local positions here, unlike Unity, which also
            // applies each parent's rotation and scale.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            _parent?.Children.Remove(this);
            _parent = parent;
            _parent?.Children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void Translate(Vector3 translation) => localPosition += translation;

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.name == part);
                if (current is null) return null;
            }

            return current;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float WaitUntil;
        internal int YieldFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            Owner = owner;
            Root = root;
            Stack.Push(root);
        }
    }

    /// <summary>What a coroutine may wait on until it is done (web requests, Addressables handles).</summary>
    internal interface IYieldWait
    {
        bool IsDone { get; }
    }

    public class AsyncOperation : YieldInstruction, IYieldWait
    {
        internal volatile bool Done;

        public bool isDone => Done;

        bool IYieldWait.IsDone => Done;
    }
}
