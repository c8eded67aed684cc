// Stands in for the FreshMvvm library: its IoC container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreshMvvm
{
    /// <summary>
    /// The app's container. An interface registered with its implementation gives one shared
    /// instance, built on first resolve; a concrete type that is not registered is built anew on
    /// every resolve. Constructor parameters are resolved from the container.
    /// </summary>
    public class FreshIOC
    {
        public static FreshIOC Container { get; } = new FreshIOC();

        private readonly Dictionary<(Type, string), Func<object>> _registrations = new Dictionary<(Type, string), Func<object>>();

        public void Register<TInterface, TImplementation>() where TImplementation : TInterface
        {
            var instance = new Lazy<object>(() => Build(typeof(TImplementation)));
            lock (_registrations)
                _registrations[(typeof(TInterface), null)] = () => instance.Value;
        }

        public void Register<T>(T instance, string name = null)
        {
            lock (_registrations)
                _registrations[(typeof(T), name)] = () => instance;
        }

        public T Resolve<T>(string name = null) => (T)Resolve(typeof(T), name);

        public object Resolve(Type type) => Resolve(type, null);

        private object Resolve(Type type, string name)
        {
            Func<object> registration;
            lock (_registrations)
                _registrations.TryGetValue((type, name), out registration);
            if (registration != null)
                return registration();
            if (name != null || type.IsAbstract)
                throw new InvalidOperationException($"Nothing is registered for {type} {name}");
            return Build(type);
        }

        private object Build(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray());
        }
    }
}
