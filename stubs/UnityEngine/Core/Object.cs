// Stand-in for UnityEngine.Object: identity, destruction, Instantiate and the engine's null rules.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { HideAndDontSave = 61 }

    /// <summary>Unity 6's per-object id: unique for every object made in this run.</summary>
    public readonly struct EntityId : IEquatable<EntityId>
    {
        private readonly int _value;
        internal EntityId(int value) => _value = value;
        public bool Equals(EntityId other) => _value == other._value;
        public override bool Equals(object obj) => obj is EntityId other && Equals(other);
        public override int GetHashCode() => _value;
        public static bool operator ==(EntityId a, EntityId b) => a._value == b._value;
        public static bool operator !=(EntityId a, EntityId b) => a._value != b._value;
        public override string ToString() => _value.ToString();
    }

    public class Object
    {
        private static int _lastId;
        private readonly int _id = ++_lastId;
        internal bool IsDestroyed;
        private string _name;

        public virtual string name { get => _name ?? GetType().Name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        public EntityId GetEntityId() => new(_id);

        private static bool IsAlive(Object o) => o is not null && !o.IsDestroyed;
        public static implicit operator bool(Object o) => IsAlive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        // By reference, so collections tell destroyed objects apart; a destroyed object still equals null.
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other is null && !IsAlive(this));
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Deep copy of the original's hierarchy (a component copies its whole GameObject), placed under
        /// the parent or in the active scene, then awoken.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) throw new NotSupportedException("Only GameObjects and components are instantiated here.");

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = SerializedFields.CloneHierarchy(sourceGo, map);
            copy.name = sourceGo.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            else copy.MoveToScene(SceneManagement.SceneManager.SceneForNewObjects());
            Engine.Awaken(copy);
            return (T)map[original];
        }

        /// <summary>Destruction waits for the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.IsDestroyed) return;
            Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go?.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        /// <summary>Every live component of the type in the loaded scenes, DontDestroyOnLoad included.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject root in SceneManagement.SceneManager.AllRootObjects())
                found.AddRange(root.GetComponentsInChildren<T>(findObjectsInactive == FindObjectsInactive.Include));
            return found.ToArray();
        }

        internal virtual void DestroyNow() => IsDestroyed = true;
    }

    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None }
}
