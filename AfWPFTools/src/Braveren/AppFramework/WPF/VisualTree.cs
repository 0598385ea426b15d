using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Searches of the visual tree, with the logical tree where an element has no visual parent.
    /// </summary>
    public static class VisualTree
    {
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                {
                    return parent;
                }
            }
            return LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// The nearest element above the given one (not itself) that is a T.
        /// </summary>
        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindParent(element, typeof(T)) as T;
        }

        public static DependencyObject FindParent(DependencyObject element, Type type)
        {
            for (DependencyObject current = element != null ? GetParent(element) : null; current != null; current = GetParent(current))
            {
                if (type.IsInstanceOfType(current))
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// The element itself or the nearest element above it that is of the type (a class or an
        /// interface).
        /// </summary>
        public static T FindAssignableParent<T>(DependencyObject element) where T : class
        {
            return FindAssignableParent(element, typeof(T)) as T;
        }

        public static object FindAssignableParent(DependencyObject element, Type type)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                if (type.IsInstanceOfType(current))
                {
                    return current;
                }
            }
            return null;
        }

        public static object FindParentInterface(DependencyObject element, Type interfaceType)
        {
            return FindAssignableParent(element, interfaceType);
        }

        /// <summary>
        /// The element itself or the nearest element above it that is of any of the types.
        /// </summary>
        public static DependencyObject FindAncestorOrSelf(DependencyObject element, params Type[] types)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                foreach (Type type in types)
                {
                    if (type.IsInstanceOfType(current))
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The element itself or the nearest element above it that is a T, searched up to the first
        /// TStop only: a TStop reached first, or the root, gives null.
        /// </summary>
        public static T FindAncestorOrSelf<T, TStop>(DependencyObject element)
            where T : DependencyObject
            where TStop : DependencyObject
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                T found = current as T;
                if (found != null)
                {
                    return found;
                }
                if (current is TStop)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The element itself or the nearest element above it that meets the criteria.
        /// </summary>
        public static DependencyObject FindParentElementByCriteria(DependencyObject element, Predicate<DependencyObject> criteria)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                if (criteria(current))
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// The element itself or the nearest element above it with the name.
        /// </summary>
        public static FrameworkElement FindParentName(DependencyObject element, string name)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                FrameworkElement fe = current as FrameworkElement;
                if (fe != null && fe.Name == name)
                {
                    return fe;
                }
            }
            return null;
        }

        /// <summary>
        /// The first element below the given one with the name, searched breadth first.
        /// </summary>
        public static FrameworkElement FindChild(DependencyObject element, string name)
        {
            foreach (DependencyObject child in Descendants(element))
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null && fe.Name == name)
                {
                    return fe;
                }
            }
            return null;
        }

        /// <summary>
        /// The first element below the given one that is a T, searched breadth first.
        /// </summary>
        public static T FindChild<T>(this DependencyObject element) where T : DependencyObject
        {
            foreach (DependencyObject child in Descendants(element))
            {
                T found = child as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// As FindChild, or among the direct children only when not recursive.
        /// </summary>
        public static T FindChild<T>(this DependencyObject element, bool recursive) where T : DependencyObject
        {
            if (recursive)
            {
                return FindChild<T>(element);
            }
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                T found = VisualTreeHelper.GetChild(element, i) as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static T FindAssignableChild<T>(DependencyObject element) where T : DependencyObject
        {
            return FindAssignableChild(element, typeof(T)) as T;
        }

        public static DependencyObject FindAssignableChild(DependencyObject element, Type type)
        {
            foreach (DependencyObject child in Descendants(element))
            {
                if (type.IsInstanceOfType(child))
                {
                    return child;
                }
            }
            return null;
        }

        public static List<DependencyObject> FindAllChild<T>(DependencyObject element)
        {
            List<DependencyObject> found = new List<DependencyObject>();
            foreach (DependencyObject child in Descendants(element))
            {
                if (child is T)
                {
                    found.Add(child);
                }
            }
            return found;
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject element)
        {
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            if (element != null)
            {
                queue.Enqueue(element);
            }
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                int count = current is Visual ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }
    }
}
