/*
 * Turns a list of path bags into graphs on a drawing canvas. SetBag merges the incoming bags into
 * the kept ones by position. For each bag whose type maps to a graph class, it then reuses or
 * replaces the graph at the next graph index. Each graph keeps a reference to this canvas and
 * reads ContentWidth and ContentHeight when mapping points.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Keeps one graph per PathBag of a graph type, in bag order, reusing existing bags and
    /// graphs where it can.
    /// </summary>
    internal class PathEditCanvas : DrawingCanvasBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public void SetBag(List<PathBag> bags)
        {
            // A null list counts as empty, which removes every kept bag and every graph.
            if (bags == null)
                bags = new List<PathBag>();
            int graphIndex = 0;
            for (int i = 0; i < bags.Count; i++)
            {
                // Existing bags take over the new contents through Merge, so the kept objects stay
                // the ones the graphs already hold.
                if (_bags.Count > i)
                    _bags[i].Merge(bags[i]);
                else
                    _bags.Add(bags[i]);
                // Bags of types linear, unknown and bezier give a line graph at index 0 and a
                // Bezier graph at index 1.
                if (GetTypeFromPathBag(_bags[i]) != null)
                    SetGraphBag(_bags[i], graphIndex++);
            }
            // Kept bags beyond the new count are removed.
            while (_bags.Count > bags.Count)
                _bags.RemoveAt(bags.Count);
            // A path type with no graph gets none, so graphs are counted apart from the bags and
            // the graphs past the last one set are removed.
            while (GraphCount > graphIndex)
                this.DeleteGraph(graphIndex);
        }

        public double ContentWidth { get; set; }
        public double ContentHeight { get; set; }

        /// <summary>
        /// Any type other than linear or bezier gives null, so no graph is made for it.
        /// </summary>
        private System.Type GetTypeFromPathBag(PathBag bag)
        {
            switch (bag.Type)
            {
            case GroupPathType.linear:
                return typeof(PathGraphLine);
            case GroupPathType.bezier:
                return typeof(PathGraphBezier);
            default:
                return null;
            }
        }

        private PathGraphBase CreateGraph(System.Type targetGraphType, PathBag bag)
        {
            PathGraphBase graph = null;
            if (targetGraphType == typeof(PathGraphLine))
                graph = new PathGraphLine(this);
            else if (targetGraphType == typeof(PathGraphBezier))
                graph = new PathGraphBezier(this);
            graph?.SetBag(bag);
            return graph;
        }

        /// <summary>
        /// A graph already at the index is kept and given the new bag when it has the wanted type
        /// and implements IPathGraph. Otherwise a new graph replaces it at the same index, so the
        /// order of the graphs follows the order of the bags.
        /// </summary>
        private void SetGraphBag(PathBag bag, int index)
        {
            System.Type tgType = GetTypeFromPathBag(bag);
            if (tgType == null)
                return;
            if (this.GraphCount > index)
            {
                GraphBase graph = this.GetGraph(index);
                if (tgType.IsAssignableFrom(graph.GetType()))
                {
                    IPathGraph pathGraph = graph as IPathGraph;
                    if (pathGraph != null)
                    {
                        pathGraph.SetBag(bag);
                        return;
                    }
                }
                PathGraphBase newGraph = CreateGraph(tgType, bag);
                DeleteGraph(index);
                InsertGraph(newGraph, index);
                newGraph.SetBag(bag);
            }
            else
            {
                PathGraphBase newGraph = CreateGraph(tgType, bag);
                this.AddGraph(newGraph);
                newGraph.SetBag(bag);
            }
        }

        private List<PathBag> _bags = new List<PathBag>();
    }
}
