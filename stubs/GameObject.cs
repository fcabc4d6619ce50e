// Stand-in for UnityEngine.GameObject: components, activation and the lookups the project calls.
// Every GameObject's transform is a RectTransform here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal readonly bool isAsset;
        private bool _activeSelf = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            this.isAsset = isAsset;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if(!isAsset)
                Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if(destroyed || isAsset || !_activeSelf)
                    return false;
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Only wakes the tree when turned on; no OnEnable or OnDisable is sent, unlike Unity,
        /// which sends them on each change.
        /// </summary>
        public void SetActive(bool value)
        {
            if(_activeSelf == value)
                return;
            _activeSelf = value;
            if(value)
                Engine.AwakeTree(this);
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if(typeof(Transform).IsAssignableFrom(type))
                return transform;
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Serialization.ApplyDefaults(component);
            components.Add(component);
            if(component is MonoBehaviour behaviour && !isAsset)
            {
                Engine.behaviours.Add(behaviour);
                if(activeInHierarchy)
                    Engine.Awake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach(Component c in components)
                if(c is T t)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach(Component c in components)
                if(type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach(Component c in components)
                if(c is T t)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for(Transform t = transform; t != null; t = t.parent)
            {
                bool active = t.gameObject.isAsset ? t.gameObject.activeSelf : t.gameObject.activeInHierarchy;
                if(!includeInactive && !active)
                    continue;
                foreach(Component c in t.gameObject.components)
                    if(c is T item)
                        return item;
            }
            return default(T);
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            bool active = t.gameObject.isAsset ? t.gameObject.activeSelf : t.gameObject.activeInHierarchy;
            if(!includeInactive && !active)
                return;
            foreach(Component c in t.gameObject.components)
                if(c is T item)
                    list.Add(item);
            foreach(Transform child in t.children)
                Collect(child, includeInactive, list);
        }

        #endregion

        /// <summary>
        /// Matches the whole name only; Unity's Find also takes a path of names joined by '/',
        /// which here finds nothing unless an object has that exact name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach(GameObject go in Engine.objects)
                if(!go.destroyed && go.activeInHierarchy && go.name == name)
                    return go;
            return null;
        }
    }
}
