// Stand-in for Reflex's [Inject] attribute and its injectors: fields, properties and methods of any visibility.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Reflex.Attributes;
using Reflex.Core;
using UnityEngine;

namespace Reflex.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InjectAttribute : Attribute { }
}

namespace Reflex.Injectors
{
    public static class AttributeInjector
    {
        private static readonly ConcurrentDictionary<Type, MemberInfo[]> Members = new();

        /// <summary>Sets [Inject] fields and properties, then calls [Inject] methods, base classes first.</summary>
        public static void Inject(object target, Container container)
        {
            foreach (MemberInfo member in Members.GetOrAdd(target.GetType(), FindMembers))
            {
                string requester = $"{target.GetType().FullName}.{member.Name}";
                switch (member)
                {
                    case FieldInfo field: field.SetValue(target, container.Resolve(field.FieldType, requester)); break;
                    case PropertyInfo property: property.SetValue(target, container.Resolve(property.PropertyType, requester)); break;
                    case MethodInfo method:
                        object[] args = method.GetParameters().Select(p => container.Resolve(p.ParameterType, $"{requester} (parameter '{p.Name}')")).ToArray();
                        try { method.Invoke(target, args); }
                        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
                        break;
                }
            }
        }

        private static MemberInfo[] FindMembers(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var hierarchy = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
            var members = new List<MemberInfo>();
            foreach (Type t in hierarchy) members.AddRange(t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute))));
            foreach (Type t in hierarchy) members.AddRange(t.GetProperties(flags).Where(p => p.IsDefined(typeof(InjectAttribute))));
            foreach (Type t in hierarchy) members.AddRange(t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute))));
            return members.ToArray();
        }
    }

    public static class GameObjectInjector
    {
        /// <summary>Injects every MonoBehaviour on the object and under it, inactive ones included.</summary>
        public static void InjectRecursive(GameObject go, Container container)
        {
            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
                AttributeInjector.Inject(behaviour, container);
        }
    }
}
