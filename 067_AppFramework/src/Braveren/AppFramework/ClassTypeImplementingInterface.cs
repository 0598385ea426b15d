using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Keeps, by interface, the class that implements it, so that parts create instances of
    /// classes they do not know: a part publishes its class, others create it by the interface.
    /// </summary>
    public static class ClassTypeImplementingInterface
    {
        private static readonly Dictionary<Type, Type> _classes = new Dictionary<Type, Type>();

        public static void Publish<T>(Type classType)
        {
            lock (_classes)
            {
                _classes[typeof(T)] = classType;
            }
        }

        public static bool Find<T>(out Type classType)
        {
            lock (_classes)
            {
                return _classes.TryGetValue(typeof(T), out classType);
            }
        }

        /// <summary>
        /// A new instance of the class published for T, made with its parameterless constructor,
        /// or default(T) when none is published.
        /// </summary>
        public static T CreateInstance<T>()
        {
            Type classType;
            if (!Find<T>(out classType))
            {
                return default(T);
            }
            return (T)Activator.CreateInstance(classType, true);
        }
    }
}
