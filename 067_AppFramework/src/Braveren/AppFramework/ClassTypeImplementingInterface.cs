using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Keeps, by interface, the classes that implement it, so that parts create instances of
    /// classes they do not know: a part publishes its class, others create it by the interface.
    /// </summary>
    public static class ClassTypeImplementingInterface
    {
        private static readonly Dictionary<Type, List<Type>> _classes = new Dictionary<Type, List<Type>>();

        /// <summary>
        /// Adds a class for the interface; the latest one published is the one Find gives alone.
        /// </summary>
        public static void Publish<T>(Type classType)
        {
            lock (_classes)
            {
                List<Type> classTypes;
                if (!_classes.TryGetValue(typeof(T), out classTypes))
                {
                    classTypes = new List<Type>();
                    _classes.Add(typeof(T), classTypes);
                }
                classTypes.Remove(classType);
                classTypes.Add(classType);
            }
        }

        public static bool Find<T>(out Type classType)
        {
            lock (_classes)
            {
                List<Type> classTypes;
                classType = _classes.TryGetValue(typeof(T), out classTypes) ? classTypes[classTypes.Count - 1] : null;
                return classType != null;
            }
        }

        /// <summary>
        /// Every class published for the interface, in the order published; null when there is none.
        /// </summary>
        public static bool Find<T>(out IList<Type> classTypes)
        {
            lock (_classes)
            {
                List<Type> found;
                classTypes = _classes.TryGetValue(typeof(T), out found) ? found.ToArray() : null;
                return classTypes != null;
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
