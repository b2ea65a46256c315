// Stand-in for Reflex's container: singleton bindings by contract, built lazily through the widest public constructor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Reflex.Injectors;

namespace Reflex.Core
{
    public interface IInstaller
    {
        void InstallBindings(ContainerBuilder builder);
    }

    internal sealed class Binding
    {
        public Type Concrete;
        public object Instance; // null until a lazily built singleton is first resolved
    }

    /// <summary>
    /// Only singletons can be bound here, unlike Reflex's builder, which also offers transient and
    /// scoped bindings and factory overloads.
    /// </summary>
    public sealed class ContainerBuilder
    {
        private readonly List<(Type contract, Binding binding)> _bindings = new();

        /// <summary>Built on first resolve, once; with no contracts it is bound under its own type.</summary>
        public ContainerBuilder AddSingleton(Type concrete, params Type[] contracts) => Add(new Binding { Concrete = concrete }, contracts);

        /// <summary>A ready instance; the container never disposes it.</summary>
        public ContainerBuilder AddSingleton(object instance, params Type[] contracts) =>
            Add(new Binding { Concrete = instance.GetType(), Instance = instance }, contracts);

        private ContainerBuilder Add(Binding binding, Type[] contracts)
        {
            if (contracts.Length == 0) contracts = new[] { binding.Concrete };
            foreach (Type contract in contracts) _bindings.Add((contract, binding));
            return this;
        }

        public Container Build() => new(_bindings);
    }

    public sealed class Container : IDisposable
    {
        private readonly Dictionary<Type, List<Binding>> _byContract = new();
        private readonly List<IDisposable> _created = new(); // singletons built here, in order of creation

        internal Container(List<(Type contract, Binding binding)> bindings)
        {
            foreach (var (contract, binding) in bindings)
            {
                if (!_byContract.TryGetValue(contract, out List<Binding> list)) _byContract[contract] = list = new List<Binding>();
                list.Add(binding);
            }
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), "a Resolve call");

        /// <summary>Every binding of the contract, in registration order.</summary>
        public IEnumerable<T> All<T>() => (T[])All(typeof(T));

        internal object Resolve(Type type, string requester)
        {
            if (type == typeof(Container)) return this;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)) return All(type.GetGenericArguments()[0]);
            // There is no parent container, so a contract this container lacks throws at once; in
            // Reflex a scene container first falls back to its parent, the project container.
            if (!_byContract.TryGetValue(type, out List<Binding> list))
                throw new InvalidOperationException($"Reflex: no binding for {type.FullName}, requested by {requester}.");
            return Instance(list[^1]);
        }

        private Array All(Type contract)
        {
            List<Binding> list = _byContract.TryGetValue(contract, out List<Binding> found) ? found : new List<Binding>();
            Array array = Array.CreateInstance(contract, list.Count);
            for (int i = 0; i < list.Count; i++) array.SetValue(Instance(list[i]), i);
            return array;
        }

        private object Instance(Binding binding)
        {
            if (binding.Instance != null) return binding.Instance;
            Type type = binding.Concrete;
            ConstructorInfo constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            object[] args = constructor.GetParameters()
                .Select(p => Resolve(p.ParameterType, $"the constructor of {type.FullName} (parameter '{p.Name}')")).ToArray();
            object instance;
            try { instance = constructor.Invoke(args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw; }
            binding.Instance = instance;
            if (instance is IDisposable disposable) _created.Add(disposable);
            AttributeInjector.Inject(instance, this);
            return instance;
        }

        /// <summary>Disposes the singletons this container built, newest first; instances handed in are left alone.</summary>
        public void Dispose()
        {
            for (int i = _created.Count - 1; i >= 0; i--) _created[i].Dispose();
            _created.Clear();
        }
    }
}
