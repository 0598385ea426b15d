/*
 * Holds the inlay window's state for binding and passes its input on. The Win32 control assigns
 * mouse and key data to write-only properties, and each assignment at once invokes the matching
 * Win32 event with the unpacked fields. AspectRatio and FullScreenState also raise change notices
 * for the derived property that depends on them. Drag and drop only remembers the registered
 * target.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;
using System.Windows;

namespace Braveren.RenroTia.Editors.InlayEditor {
    /// <summary>
    /// Model of the inlay window: the Win32 control writes its mouse and key data into the
    /// setters, which raise the matching Win32 events for the subscribers.
    /// </summary>
    public class InlayEditorModel : Model, IInlayEditorModel {
        /// <summary>
        /// Defaults to 16:9, so InlaySize starts at 1 by 0.5625.
        /// </summary>
        private Size _aspectRatio = new Size(16, 9);
        private int _fullScreenState;
        private bool _isInlayLoaded;
        private IDC_STANDARD_CURSORS _cursor = IDC_STANDARD_CURSORS.IDC_ARROW;
        private bool _isSelectionRectangleVisible;
        private IWin32DropTarget _dropTarget;

        public Size AspectRatio {
            get { return _aspectRatio; }
            // Also notifies InlaySize, because InlaySize is computed from this value.
            set {
                _aspectRatio = value;
                OnPropertyChanged("AspectRatio");
                OnPropertyChanged("InlaySize");
            }
        }

        /// <summary>
        /// The aspect ratio scaled to a width of one.
        /// </summary>
        public Size InlaySize {
            // For 16 by 9 this gives 1 by 0.5625. A zero width gives Size.Empty instead of
            // dividing by zero.
            get { return _aspectRatio.Width > 0 ? new Size(1.0, _aspectRatio.Height / _aspectRatio.Width) : Size.Empty; }
        }

        public int FullScreenState {
            get { return _fullScreenState; }
            // Any nonzero state counts as full screen, so IsFullScreen is notified as well.
            set {
                _fullScreenState = value;
                OnPropertyChanged("FullScreenState");
                OnPropertyChanged("IsFullScreen");
            }
        }

        public bool IsFullScreen {
            get { return _fullScreenState != 0; }
        }

        /// <summary>
        /// Set once the Win32 control has loaded the inlay.
        /// </summary>
        public bool IsInlayLoaded {
            get { return _isInlayLoaded; }
        }

        /// <summary>
        /// Write-only: the data is not stored. Each assignment raises Win32MouseMove once, even
        /// when the same data is assigned twice; the setters below work the same way.
        /// </summary>
        public Win32MouseData MouseMove {
            set { Raise(Win32MouseMove, value); }
        }

        public Win32MouseData MouseUp {
            set { Raise(Win32MouseUp, value); }
        }

        public Win32MouseData MouseDown {
            set { Raise(Win32MouseDown, value); }
        }

        public Win32MouseData MouseDoubleDown {
            set { Raise(Win32MouseDoubleDown, value); }
        }

        public Win32MouseData NCHITTest {
            set { Raise(Win32NCHITTest, value); }
        }

        public Win32KeyData KeyDown {
            set { Raise(Win32KeyDown, value); }
        }

        public Win32KeyData KeyUp {
            set { Raise(Win32KeyUp, value); }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. A mouse handler gets wParam, x and y, in
        /// that order.
        /// </summary>
        private static void Raise(Win32MouseEventHandler handler, Win32MouseData data) {
            if(handler != null)
                handler(data.wParam, data.x, data.y);
        }

        /// <summary>
        /// A key handler gets Key, KeyChar and Modifiers, in that order.
        /// </summary>
        private static void Raise(Win32KeyEventHandler handler, Win32KeyData data) {
            if(handler != null)
                handler(data.Key, data.KeyChar, data.Modifiers);
        }

        /// <summary>
        /// No native window stands behind the inlay here, so the handle is zero.
        /// </summary>
        public IntPtr Win32Handle {
            get { return IntPtr.Zero; }
        }

        public event Win32MouseEventHandler Win32MouseMove;
        public event Win32MouseEventHandler Win32MouseUp;
        public event Win32MouseEventHandler Win32MouseDown;
        public event Win32MouseEventHandler Win32MouseDoubleDown;
        public event Win32MouseEventHandler Win32NCHITTest;
        public event InlayLoadedHandler InlayLoaded;
        public event Win32KeyEventHandler Win32KeyDown;
        public event Win32KeyEventHandler Win32KeyUp;

        public void Win32RegisterDragDrop(IWin32DropTarget target) {
            // The target is only remembered; Win32RevokeDragDrop clears it.
            _dropTarget = target;
        }

        public void Win32RevokeDragDrop() {
            _dropTarget = null;
        }

        public IDC_STANDARD_CURSORS Cursor {
            get { return _cursor; }
            set {
                // Notifies on every set, even when the value is unchanged;
                // IsSelectionRectangleVisible works the same way.
                _cursor = value;
                OnPropertyChanged("Cursor");
            }
        }

        public bool IsSelectionRectangleVisible {
            get { return _isSelectionRectangleVisible; }
            set {
                _isSelectionRectangleVisible = value;
                OnPropertyChanged("IsSelectionRectangleVisible");
            }
        }
    }
}
