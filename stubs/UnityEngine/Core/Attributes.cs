// Stand-in for the attributes and base types that Unity's serializer and editor read.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// Header, Tooltip and Range drop their arguments, which Unity keeps in public fields.
    /// </summary>
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    /// <summary>
    /// The required type is discarded, and AddComponent here never adds it, unlike Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class ScriptableObject : Object { }

    /// <summary>Placeholder art: a clip is known by its name only.</summary>
    public sealed class AnimationClip : Object { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private UnityAction _listeners;
        public void AddListener(UnityAction call) => _listeners += call;
        public void RemoveListener(UnityAction call) => _listeners -= call;
        public void Invoke() => _listeners?.Invoke();
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private UnityAction<T0> _listeners;
        public void AddListener(UnityAction<T0> call) => _listeners += call;
        public void RemoveListener(UnityAction<T0> call) => _listeners -= call;
        public void Invoke(T0 arg0) => _listeners?.Invoke(arg0);
    }
}
