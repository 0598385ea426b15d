using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Makes an element a drop target: a drag entering it asks CanDrop, moving over it asks
    /// CanDropRepeated (CanDrop again while nobody listens to that) and tells DragOver, and a
    /// drop that the handlers accepted is reported by Dropped. The handlers accept by setting
    /// the effects of the drag, or by giving DropFlags, which then choose the effects; without
    /// CanDrop handlers every drop the source allows is taken.
    /// </summary>
    public class DropManager
    {
        private readonly UIElement _element;
        private DropFlags _currentFlags;
        private bool _accepted;

        public DropManager(UIElement element)
        {
            _element = element;
            _element.AllowDrop = true;
            _element.DragEnter += OnDragEnter;
            _element.DragOver += OnDragOver;
            _element.DragLeave += OnDragLeave;
            _element.Drop += OnDrop;
        }

        public event CanDropEventHandler CanDrop;

        public event CanDropEventHandler CanDropRepeated;

        public event DroppedEventHandler DragOver;

        public event DroppedEventHandler DragLeave;

        public event DroppedEventHandler Dropped;

        /// <summary>
        /// The kinds of drop that the element takes; the handlers read it.
        /// </summary>
        public DropFlags AllowDropFlags { get; set; }

        public bool IsShowingDropFeedback { get; set; }

        public Style DropFeedBackStyle { get; set; }

        public UIElement FeedbackAdornerContainer { get; set; }

        private DropEventArgs CreateArgs(DragEventArgs e)
        {
            DropEventArgs args = new DropEventArgs(e, e.OriginalSource);
            args.IsSelfDrop = DragManager.CurrentDragSource == _element;
            return args;
        }

        private void Answer(DragEventArgs e, DropEventArgs args)
        {
            _currentFlags = args.DropFlags;
            if (e.Effects == DragDropEffects.None)
            {
                e.Effects = ToEffects(_currentFlags, e.AllowedEffects);
            }
            _accepted = e.Effects != DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            DropEventArgs args = CreateArgs(e);
            if (CanDrop != null)
            {
                e.Effects = DragDropEffects.None;
                CanDrop(this, args);
            }
            Answer(e, args);
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            DropEventArgs args = CreateArgs(e);
            CanDropEventHandler handler = CanDropRepeated ?? CanDrop;
            if (handler != null)
            {
                e.Effects = DragDropEffects.None;
                handler(this, args);
            }
            Answer(e, args);
            if (DragOver != null)
            {
                DragOver(this, args);
            }
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            _currentFlags = DropFlags.None;
            _accepted = false;
            if (DragLeave != null)
            {
                DragLeave(this, CreateArgs(e));
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            DropEventArgs args = CreateArgs(e);
            args.DropFlags = _currentFlags;
            bool accepted = _accepted;
            _currentFlags = DropFlags.None;
            _accepted = false;
            if (accepted && Dropped != null)
            {
                Dropped(this, args);
                e.Handled = true;
            }
        }

        /// <summary>
        /// None and Reject refuse the drop, Copy copies, any other answer moves where the source
        /// allows it.
        /// </summary>
        private static DragDropEffects ToEffects(DropFlags flags, DragDropEffects allowed)
        {
            if (flags == DropFlags.None || (flags & DropFlags.Reject) != 0)
            {
                return DragDropEffects.None;
            }
            if ((flags & DropFlags.Copy) != 0 && (allowed & DragDropEffects.Copy) != 0)
            {
                return DragDropEffects.Copy;
            }
            if ((allowed & DragDropEffects.Move) != 0)
            {
                return DragDropEffects.Move;
            }
            return allowed & DragDropEffects.Copy;
        }
    }
}
