/*
 * A tab panel that hosts a media box and an audio box. Opening and Closing are passed to both
 * boxes in that order, and a double-click on an item from either box is turned into a single
 * bubbling MediaSourceDoubleClicked routed event. The event args say which box was the source.
 */
using Braveren.RenroTia.EditorComponents.Smart;
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for MediaSelectorControl.xaml
    /// </summary>
    public partial class MediaSelectorControl : TabSelectionControl, IToolObserver
    {
        /// <summary>
        /// Bubbles, so any ancestor element can handle double-clicks from this selector without
        /// holding a reference to it.
        /// </summary>
        public static readonly RoutedEvent MediaSourceDoubleClickedEvent = EventManager.RegisterRoutedEvent("MediaSourceDoubleClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaSelectorControl));

        public event RoutedEventHandler MediaSourceDoubleClicked
        {
            add { AddHandler(MediaSourceDoubleClickedEvent, value); }
            remove { RemoveHandler(MediaSourceDoubleClickedEvent, value); }
        }

        public MediaSelectorControl()
        {
            InitializeComponent();
        }

        public void Opening()
        {
            mediaBox.Opening();
            audioBox.Opening();
        }

        public void Closing()
        {
            mediaBox.Closing();
            audioBox.Closing();
        }

        /// <summary>
        /// The box type is mapped to the enum: a MediaBox sender raises Media and an AudioBox
        /// sender raises Audio. Any other sender raises nothing.
        /// </summary>
        private void OnItemMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is MediaBox)
            {
                this.RaiseEvent(new MediaSourceDoubleClickedEventArgs(MediaSelectorControl.MediaSourceDoubleClickedEvent, MediaSelectorType.Media));
            }
            else if (sender is AudioBox)
            {
                this.RaiseEvent(new MediaSourceDoubleClickedEventArgs(MediaSelectorControl.MediaSourceDoubleClickedEvent, MediaSelectorType.Audio));
            }
        }
    }

    public enum MediaSelectorType
    {
        Media,
        Audio
    }

    /// <summary>
    /// Routed event args that add the selector kind to a standard RoutedEventArgs.
    /// </summary>
    public class MediaSourceDoubleClickedEventArgs : RoutedEventArgs
    {
        public MediaSelectorType SelectorType;

        public MediaSourceDoubleClickedEventArgs(RoutedEvent routedEvent, MediaSelectorType selectorType)
            : base(routedEvent)
        {
            this.SelectorType = selectorType;
        }
    }
}
