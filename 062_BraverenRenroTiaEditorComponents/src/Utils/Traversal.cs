/*
 * Walks any tree given only a function that lists a node's children, and provides helpers that
 * list a WPF element's children from both its visual and logical trees. Traversal<T> runs the loop
 * and leaves the visiting order to a subclass's container; TraversalInDepth uses a stack, which
 * gives depth-first order. UITreeUtils records every child it returns in one static set. An
 * element reachable through both trees, or already seen in an earlier walk, is therefore returned
 * only once until ClearCache is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Braveren.RenroTia.EditorComponents.Import.Utils
{
    public abstract class Traversal<T>
    {
        protected readonly Func<T, IEnumerable<T>> _getChildNodesFunc;

        protected Traversal(Func<T, IEnumerable<T>> getChildNodesFunc)
        {
            _getChildNodesFunc = getChildNodesFunc;
        }

        protected abstract void PutNode(T element);

        protected abstract T GetNextNode();

        protected abstract int Count { get; }

        /// <summary>
        /// Each node is passed to action before its children are queued. The walk keeps no visited
        /// set of its own, so the child function must not lead back to a node already visited or
        /// the loop never ends.
        /// </summary>
        public virtual void ForEachNode(T root, Action<T> action)
        {
            PutNode(root);
            while (Count > 0)
            {
                T node = GetNextNode();
                action(node);
                foreach (var child in _getChildNodesFunc(node))
                {
                    PutNode(child);
                }
            }
        }

        public static void InDepth(T root, Func<T, IEnumerable<T>> getChildNodesFunc, Action<T> action)
        {
            new TraversalInDepth<T>(getChildNodesFunc).ForEachNode(root, action);
        }

    }

    public class TraversalInDepth<T> : Traversal<T>
    {
        /// <summary>
        /// Children are pushed in order and popped last-first, so siblings are visited in reverse:
        /// a root with children A and B yields the root, then B and its subtree, then A.
        /// </summary>
        private readonly Stack<T> _stack = new Stack<T>();

        public TraversalInDepth(Func<T, IEnumerable<T>> getChildNodesFunc)
            : base(getChildNodesFunc)
        {
        }

        protected override void PutNode(T element)
        {
            _stack.Push(element);
        }

        protected override T GetNextNode()
        {
            return _stack.Pop();
        }

        protected override int Count
        {
            get { return _stack.Count; }
        }
    }

    public static class UITreeUtils
    {
        /// <summary>
        /// Shared by every caller and every walk; entries stay until ClearCache, so objects seen in
        /// one walk are skipped in the next.
        /// </summary>
        static HashSet<DependencyObject> _seenObjects = new HashSet<DependencyObject>();

        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject dependencyObject)
        {
            int count = VisualTreeHelper.GetChildrenCount(dependencyObject);
            for (int i = 0; i < count; i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(dependencyObject, i);
                if (!_seenObjects.Contains(obj))
                {
                    _seenObjects.Add(obj);
                    yield return obj;
                }
            }
        }
        
        public static IEnumerable<DependencyObject> GetLogicalChildren(DependencyObject dependencyObject)
        {
            foreach (var obj in LogicalTreeHelper.GetChildren(dependencyObject))
            {
                if (obj is DependencyObject)
                {
                    DependencyObject dependencyObjectChild = (DependencyObject)obj;
                    if (!_seenObjects.Contains(dependencyObjectChild))
                    {
                        _seenObjects.Add(dependencyObjectChild);
                        yield return dependencyObjectChild;
                    }
                }
            }
        }
        
        /// <summary>
        /// VisualTreeHelper accepts only Visual or Visual3D, hence the type check; any other object
        /// gets logical children only. Enumeration is lazy and visual children come first, so an
        /// element in both trees is returned on the visual side.
        /// </summary>
        public static IEnumerable<DependencyObject> GetAllChildren(DependencyObject dependencyObject)
        {
            IEnumerable<DependencyObject> children = new List<DependencyObject>();
            if (dependencyObject is Visual || dependencyObject is Visual3D)
            {
                children = children.Concat(GetVisualChildren(dependencyObject));
            }
            return children.Concat(GetLogicalChildren(dependencyObject));
        }
        
        public static void ClearCache()
        {
            _seenObjects.Clear();
        }
    }
}
