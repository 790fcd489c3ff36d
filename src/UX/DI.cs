using System;
using System.Collections.Concurrent;

namespace ElvaTro.UX
{
    /// <summary>
    /// Holds one registered object a type, for others to reach by that type.
    /// </summary>
    public static class DI
    {
        private static readonly ConcurrentDictionary<Type, object> _services = new();

        public static void Register<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public static T Get<T>()
        {
            return _services.TryGetValue(typeof(T), out var service) ? (T)service : default;
        }
    }

    /// <summary>
    /// Names the interface a class registers as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomTypeAttribute : Attribute
    {
        public Type Type { get; }

        public CustomTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
