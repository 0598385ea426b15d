using Braveren.TaltaNia;
using System;
using System.Windows;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Inlay model representing the Win32 Model
    /// </summary>
    public interface IInlayEditorModel
    {
        /// <summary>
        /// Gets or sets the aspect ratio of the model
        /// </summary>
        Size AspectRatio { get; set; }

        /// <summary>
        /// Gets the inlay's size
        /// </summary>
        Size InlaySize { get; }

        /// <summary>
        /// Gets the inlay's full screen mode
        /// </summary>
        int FullScreenState { get; set; }

        /// <summary>
        /// Gets whether the inlay is full screen
        /// </summary>
        bool IsFullScreen { get; }

        /// <summary>
        /// Gets if the inlay is loaded
        /// </summary>
        bool IsInlayLoaded { get; }

        /// <summary>
        /// Mouse move event - to be raised by Win32 control 
        /// </summary>
        Win32MouseData MouseMove { set; }

        /// <summary>
        /// Mouse up event - to be raised by Win32 control 
        /// </summary>
        Win32MouseData MouseUp { set; }

        /// <summary>
        /// Mouse down event - to be raised by Win32 control 
        /// </summary>
        Win32MouseData MouseDown { set; }

        /// <summary>
        /// Mouse double up event - to be raised by Win32 control 
        /// </summary>
        Win32MouseData MouseDoubleDown { set; }

        /// <summary>
        /// Mouse NC hit test event - to be raised by Win32 control 
        /// </summary>
        Win32MouseData NCHITTest { set; }

		/// <summary>
        /// Mouse kay down - to be raised by Win32 control 
        /// </summary>
        Win32KeyData KeyDown { set; }

		/// <summary>
        /// Mouse kay up event - to be raised by Win32 control 
        /// </summary>
        Win32KeyData KeyUp { set; }

        /// <summary>
        /// Gets the Win32 handle
        /// </summary>
        IntPtr Win32Handle { get; }

        /// <summary>
        /// Win32 mouse move event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32MouseEventHandler Win32MouseMove;

        /// <summary>
        /// Win32 mouse up event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32MouseEventHandler Win32MouseUp;

        /// <summary>
        /// Win32 mouse down event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32MouseEventHandler Win32MouseDown;

        /// <summary>
        /// Win32 mouse double down event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32MouseEventHandler Win32MouseDoubleDown;

        /// <summary>
        /// Win32 mouse nc hit test event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32MouseEventHandler Win32NCHITTest;

        /// <summary>
        /// Raised when the inlay has loaded.
        /// </summary>
        event InlayLoadedHandler InlayLoaded;

		/// <summary>
        /// Win32 mouse kay down event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32KeyEventHandler Win32KeyDown;

		/// <summary>
        /// Win32 mouse key up event, to be subscribed by the Win32Control 
        /// </summary>
        event Win32KeyEventHandler Win32KeyUp;

        /// <summary>
        /// Register a drag drop handler
        /// </summary>
        void Win32RegisterDragDrop(IWin32DropTarget target);

        /// <summary>
        /// Undoes Win32RegisterDragDrop.
        /// </summary>
        void Win32RevokeDragDrop();

        /// <summary>
        /// Standard cursor shown over the inlay.
        /// </summary>
        IDC_STANDARD_CURSORS Cursor { get; set; }

        /// <summary>
        /// Whether the selection rectangle is shown.
        /// </summary>
        bool IsSelectionRectangleVisible { get; set; }
    }
}
