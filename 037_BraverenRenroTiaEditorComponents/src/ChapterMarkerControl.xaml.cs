/*
 * Hosts the chapter marker XAML for a given model, which becomes the data context for every
 * binding in it.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.MovieEditor;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// ChapterMarkerControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ChapterMarkerControl : UserControl
    {
        public ChapterMarkerControl(IModel model)
        {
            // The model is set before InitializeComponent, so the XAML's bindings find it as soon
            // as they are created.
            DataContext = model;
            InitializeComponent();
        }
    }
}
