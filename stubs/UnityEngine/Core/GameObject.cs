// Stand-in for UnityEngine.GameObject: components, activation and scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        internal SceneData OwnScene; // set on roots; null for asset templates
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponentCore(typeof(Transform));
            OwnScene = SceneManager.SceneForNewObjects();
            OwnScene?.Roots.Add(this);
        }

        public Transform transform => (Transform)Components[0];
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal SceneData SceneData => transform.root.gameObject.OwnScene;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            // Activation only awakens behaviours that are not yet awoken; unlike Unity, neither
            // activating nor deactivating sends OnEnable or OnDisable.
            if (value) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = AddComponentCore(type);
            Engine.Awaken(this);
            return component;
        }

        /// <summary>Adds without any message; a RectTransform takes the place of the plain Transform.</summary>
        internal Component AddComponentCore(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.GameObjectRef = this;
            if (component is RectTransform rect && Components.Count > 0 && Components[0] is Transform old && old is not RectTransform)
            {
                rect.TakeOver(old);
                Components[0] = rect;
                return rect;
            }
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
                if (type.IsInstanceOfType(c) && !c.IsDestroyed) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in Components)
                if (c is T t && !c.IsDestroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.Children) Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, whereas Unity's GetComponentInParent skips them
            // unless asked to include inactive ones.
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.TryGetComponent(out T found)) return found;
            return default;
        }

        internal void MoveToScene(SceneData target)
        {
            transform.DetachFromParent();
            OwnScene?.Roots.Remove(this);
            OwnScene = target;
            target?.Roots.Add(this);
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in Components.ToArray()) c.DestroyNow();
            IsDestroyed = true;
            MoveToScene(null);
        }
    }
}
