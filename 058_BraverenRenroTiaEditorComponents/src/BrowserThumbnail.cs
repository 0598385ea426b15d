using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The image of a browser item. It shows the ThumbnailSourceObject of the item control it sits
    /// in, with the item's ThumbnailLoadProgressSource until the image is there, and loads it again
    /// when the item bumps its ThumbnailReloadTrigger. The item control is the nearest UserControl
    /// above it.
    /// </summary>
    public class BrowserThumbnail : DelayLoadedMrThumbnail
    {
        private static readonly DependencyProperty ReloadTriggerProperty =
            DependencyProperty.Register("ReloadTrigger", typeof(int), typeof(BrowserThumbnail),
                new PropertyMetadata(0, OnReloadTriggerChanged));

        public BrowserThumbnail()
        {
            SetBinding(SourceObjectProperty, ItemBinding("ThumbnailSourceObject"));
            SetBinding(LoadProgressImageSourceProperty, ItemBinding("ThumbnailLoadProgressSource"));
            SetBinding(ReloadTriggerProperty, ItemBinding("ThumbnailReloadTrigger"));
        }

        private static Binding ItemBinding(string path)
        {
            Binding binding = new Binding(path);
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UserControl), 1);
            return binding;
        }

        private static void OnReloadTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BrowserThumbnail)d).Reload();
        }
    }
}
