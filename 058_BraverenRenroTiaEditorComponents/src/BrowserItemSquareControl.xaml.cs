/*
 * Square-tile variant of the browser item thumbnail control; it adds only its XAML layout to the
 * shared thumbnail and preview logic of the base class.
 */
using System.Windows.Controls;
using System.Windows;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for BrowserItemSquareControl.xaml
    /// </summary>
    internal partial class BrowserItemSquareControl : BaseBrowserItemThumbnailControl
    {
        /// <summary>
        /// InitializeComponent builds the tile's XAML.
        /// </summary>
        public BrowserItemSquareControl()
        {
            InitializeComponent();
        }
    }
}
