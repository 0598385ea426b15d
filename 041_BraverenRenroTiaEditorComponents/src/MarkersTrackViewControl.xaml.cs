/*
 * Leaves PageUp, PageDown, Home and End unhandled when SuppressDefaultKeyActions is set, so the
 * control's inherited key handling never runs for them and the key press keeps routing to the
 * elements around it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public partial class MarkersTrackViewControl
    {
        #region Construction

        public MarkersTrackViewControl()
        {
            InitializeComponent();
        }

        #endregion

        #region KeyBindings

        /// <summary>
        /// A gesture matches only on both the key and the exact modifier state, so with plain Home
        /// listed, Ctrl+Home has modifiers Control instead of None and is still handled normally.
        /// </summary>
        private static List<KeyGesture> _suppressedKeyGestures = new List<KeyGesture>
        {
            new KeyGesture(Key.PageUp),
            new KeyGesture(Key.PageDown),
            new KeyGesture(Key.Home),
            new KeyGesture(Key.End),
        };

        public bool SuppressDefaultKeyActions { get; set; }

        #region OnKeyDown

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keyboard.Modifiers is read at the time of the event, so holding any extra modifier
            // makes the count zero.
            if (SuppressDefaultKeyActions && _suppressedKeyGestures.Count(x => x.Key == e.Key && x.Modifiers == Keyboard.Modifiers) > 0)
            {
                // The event stays unhandled and the base handler is skipped, so nothing here
                // consumes the key.
                e.Handled = false;
                return;
            }
            base.OnKeyDown(e);
        }

        #endregion

        #endregion
    }
}
