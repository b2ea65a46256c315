// Stand-in for Unity Visual Scripting's DoNotSerialize attribute (read by that package's serializer only).
using System;

namespace Unity.VisualScripting
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DoNotSerializeAttribute : Attribute { }
}
