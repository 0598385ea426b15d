/*
 * Pairs a display label with an ILibraryBarTool, holding both in settable properties backed by
 * private fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Braveren.AppFramework; 
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class BarToolDescription
    {
        private string _label;
        private ILibraryBarTool _tool;

        /// <summary>
        /// Assigns through the property setters, which do no checks, so a null label or tool is
        /// stored as given.
        /// </summary>
        public BarToolDescription(string label, ILibraryBarTool tool)
        {
            Label = label;
            Tool = tool;
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public ILibraryBarTool Tool
        {
            get { return _tool; }
            set { _tool = value; }
        }
    }
}
