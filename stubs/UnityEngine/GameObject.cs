// Stand-in for UnityEngine.GameObject and Component: components, hierarchy, active state, tags and scene membership.
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        static readonly HashSet<Type> _adding = new HashSet<Type>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal Scene _scene;
        [NonSerialized] internal bool _activeSelf = true;

        /// <summary>
        /// Any string is accepted and stored as the tag, whereas Unity throws when a tag that is
        /// not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, SceneManager.GetActiveScene()) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, Scene scene, bool rectTransform = false)
        {
            this.name = name;
            _scene = scene;
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Runtime.Register(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;

        /// <summary>Active, with every parent active, and in a scene (a prefab asset never is).</summary>
        public bool activeInHierarchy => IsActiveInTree && !IsAsset;

        internal bool IsActiveInTree => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.IsActiveInTree);
        internal bool IsAsset => transform.root.gameObject._scene.handle == Scene.AssetHandle;

        public Scene scene => transform.root.gameObject._scene;

        public bool CompareTag(string other) => tag == other;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Runtime.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return _transform;
            }
            // Two components may require each other: the one being added is not added again for the other.
            _adding.Add(type);
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type requiredType in required.Types)
                    if (GetComponent(requiredType) == null && !_adding.Contains(requiredType)) AddComponent(requiredType);
            _adding.Remove(type);

            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            Serializer.InitFields(component);
            _components.Add(component);
            if (activeInHierarchy) Runtime.Activate(component);
            return component;
        }

        void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            replacement.CopyFrom(old);
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old._destroyed = true;
        }

        internal IEnumerable<Component> LiveComponents => _components.Where(c => !c._destroyed);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// Any type is accepted and gives null when nothing matches, whereas Unity throws an
        /// ArgumentException for a type that is neither a Component nor an interface.
        /// </summary>
        public Component GetComponent(Type type) => LiveComponents.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => LiveComponents.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.IsActiveInTree) return;
            found.AddRange(go.LiveComponents.OfType<T>());
            foreach (Transform child in go._transform._children.ToList()) CollectInChildren(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t.gameObject.IsActiveInTree) continue;
                T found = t.gameObject.LiveComponents.OfType<T>().FirstOrDefault();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        internal override string GetName() => _gameObject?.name ?? "";
        internal override void SetName(string value) => _gameObject.name = value;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public bool CompareTag(string other) => _gameObject.CompareTag(other);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Runtime.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }
}
