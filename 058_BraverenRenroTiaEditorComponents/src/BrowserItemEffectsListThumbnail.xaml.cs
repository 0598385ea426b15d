/*
 * Effects-list variant of the thumbnail item control; all thumbnail and preview behaviour comes
 * from BaseBrowserItemThumbnailControl.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal partial class BrowserItemEffectsListThumbnail : BaseBrowserItemThumbnailControl
    {
        /// <summary>
        /// InitializeComponent loads this control's XAML.
        /// </summary>
        public BrowserItemEffectsListThumbnail()
        {
            InitializeComponent();
        }
    }
}
