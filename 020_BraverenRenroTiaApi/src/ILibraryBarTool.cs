using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Represents a bar which can be pullup from rich library view to edit tools:.
    /// </summary>
    public interface ILibraryBarTool
    {
        /// <summary>
        /// Gets the tool button UI to be showed in library
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Gets the tool button tip text
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The height of this tool window
        /// </summary>
        double Height { get; }

        /// <summary>
        /// Shown actions for library tool bar
        /// </summary>
        IEnumerable<LibraryToolAction> ToolActions { get; }

        /// <summary>
        /// Determines whether the BarTool supports editing of the selection items
        /// </summary>
        bool OnCanOpen(IList<IDbObject> dbObjects, bool showMessageIfUnable);

        /// <summary>
        /// This method is called when a LibraryBarTool is pulled up
        /// </summary>
        void OnOpening(Border container, IList<IDbObject> dbObjects);

        /// <summary>
        /// Called when an editor is activated from the tool.
        /// </summary>
        void OnActivatingEditor(IEditorModel editor);

        /// <summary>
        /// This method is called when a LibraryBarTool is close
        /// </summary>
		void OnClose();

        /// <summary>
        /// Handles one of the ToolActions by its ID.
        /// </summary>
        void OnAction(int actionId);

        /// <summary>
        /// Raised when a EditBar requests close itself
        /// </summary>
        event EventHandler NeedClose;
    }
}
