// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour.
using System.Threading;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject => GameObjectRef;
        public Transform transform => GameObjectRef.transform;
        public override string name { get => GameObjectRef.name; set => GameObjectRef.name = value; }

        public T GetComponent<T>() => GameObjectRef.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => GameObjectRef.TryGetComponent(out component);
        public T[] GetComponents<T>() => GameObjectRef.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GameObjectRef.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GameObjectRef.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => GameObjectRef.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            if (this is MonoBehaviour { Awoken: true } mb) Engine.SendMessage(mb, "OnDestroy");
            IsDestroyed = true;
            if (this is not Transform) GameObjectRef.Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        /// <summary>
        /// Setting enabled only stores the flag; unlike Unity, no OnEnable or OnDisable message is
        /// sent.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        private CancellationTokenSource _destroyCts;

        /// <summary>Cancelled when this behaviour is destroyed.</summary>
        public CancellationToken destroyCancellationToken => (_destroyCts ??= new CancellationTokenSource()).Token;

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            base.DestroyNow();
            _destroyCts?.Cancel();
        }
    }
}
