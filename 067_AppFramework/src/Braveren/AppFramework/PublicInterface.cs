using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The process-wide table of published services, one instance per interface type.
    /// </summary>
    public static class PublicInterface
    {
        private static readonly Dictionary<Type, object> _published = new Dictionary<Type, object>();

        private static readonly object _lock = new object();

        /// <summary>
        /// Publishes the instance under T; a later Publish of the same T replaces it.
        /// </summary>
        public static void Publish<T>(T instance)
        {
            lock (_lock)
            {
                _published[typeof(T)] = instance;
            }
        }

        /// <summary>
        /// Removes the publication under T, if it is this instance.
        /// </summary>
        public static void Revoke<T>(T instance)
        {
            lock (_lock)
            {
                object current;
                if (_published.TryGetValue(typeof(T), out current) && ReferenceEquals(current, instance))
                {
                    _published.Remove(typeof(T));
                }
            }
        }

        /// <summary>
        /// The instance published under T, or null.
        /// </summary>
        public static T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public static bool Get<T>(out T instance)
        {
            object found = Get(typeof(T));
            instance = found == null ? default(T) : (T)found;
            return found != null;
        }

        public static object Get(Type type)
        {
            lock (_lock)
            {
                object found;
                _published.TryGetValue(type, out found);
                return found;
            }
        }

        /// <summary>
        /// Whether a service is published under an interface of this name (e.g. "ISettings").
        /// </summary>
        internal static bool IsPublished(string interfaceName)
        {
            lock (_lock)
            {
                foreach (KeyValuePair<Type, object> entry in _published)
                {
                    if (entry.Value != null && (entry.Key.Name == interfaceName || entry.Key.FullName == interfaceName))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
