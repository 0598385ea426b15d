/*
 * A user control whose layout is loaded from its XAML markup when constructed, and which reads the
 * media library model from its DataContext.
 */
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    using System.Windows;
    using System.Windows.Controls;
    using Braveren.RenroTia.Api;
    using Braveren.AppFramework;
    using Braveren.TaltaNia.AssetDb;

    /// <summary>
    /// Interaction logic for ProjectsSortMenus.xaml
    /// </summary>
    public partial class ProjectsSortMenus : UserControl
    {
        public ProjectsSortMenus()
        {
            InitializeComponent();
        }

        IMediaLibraryModel LibModel
        {
            // Returns null when the DataContext is unset or is not an IMediaLibraryModel.
            get { return DataContext as IMediaLibraryModel; }
        }
    }
}
