/*
 * Wires a list box into drag and drop. The constructor creates a DropManager for the box, and a
 * DragManager too unless asked not to. It re-raises their events as the box's own with the box as
 * sender, so handlers never see the managers. AllowDropFlags is passed through to the drop
 * manager.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's list box: a drop target, and a drag source unless made without its own
    /// drag manager.
    /// </summary>
    public class BraverenListBox : ListBox
    {
        public static readonly DependencyProperty DropFeedbackStyleProperty = DependencyProperty.Register(
            "DropFeedbackStyle", typeof(Style), typeof(BraverenListBox), new PropertyMetadata(null));

        private readonly DragManager _dragManager;
        private readonly DropManager _dropManager;

        public BraverenListBox()
            : this(true)
        {
        }

        public BraverenListBox(bool withDragManager)
        {
            if (withDragManager)
            {
                // Without a drag manager, CanDrag and BeginDrag are never raised, whoever
                // subscribes.
                _dragManager = new DragManager(this);
                _dragManager.CanDrag += delegate(object sender, CanDragEventArgs e) { if (CanDrag != null) CanDrag(this, e); };
                _dragManager.BeginDrag += delegate(object sender, DraggingEventArgs e) { if (BeginDrag != null) BeginDrag(this, e); };
            }
            _dropManager = new DropManager(this);
            _dropManager.CanDrop += OnCanDrop;
            _dropManager.Dropped += OnDropped;
        }

        /// <summary>
        /// The data format of the dragged items.
        /// </summary>
        public string DragDataFormat { get; set; }

        public event CanDragEventHandler CanDrag;

        public event DraggingEventHandler BeginDrag;

        public event CanDropEventHandler CanDrop;

        public event DroppedEventHandler Dropped;

        public Style DropFeedbackStyle
        {
            get { return (Style)GetValue(DropFeedbackStyleProperty); }
            set { SetValue(DropFeedbackStyleProperty, value); }
        }

        public DropFlags AllowDropFlags
        {
            get { return _dropManager.AllowDropFlags; }
            set { _dropManager.AllowDropFlags = value; }
        }

        /// <summary>
        /// AllowDragFlags and ControlDropFlags are only kept here; setting them changes nothing in
        /// the managers this class created.
        /// </summary>
        public DragFlags AllowDragFlags { get; set; }

        public DropFlags ControlDropFlags { get; set; }

        /// <summary>
        /// Virtual so a derived list box can act first; an override that skips the base call keeps
        /// the CanDrop event from being raised.
        /// </summary>
        protected virtual void OnCanDrop(object sender, DropEventArgs e)
        {
            if (CanDrop != null)
            {
                CanDrop(this, e);
            }
        }

        protected virtual void OnDropped(object sender, DropEventArgs e)
        {
            if (Dropped != null)
            {
                Dropped(this, e);
            }
        }
    }
}
