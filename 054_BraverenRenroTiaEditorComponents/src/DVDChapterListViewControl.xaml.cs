/*
 * Hosts the chapter list XAML with the given model as DataContext, set before InitializeComponent
 * so bindings resolve against it immediately.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public partial class DVDChapterListViewControl : UserControl
    {
        public DVDChapterListViewControl(Braveren.AppFramework.WPF.IModel model)
        {
            this.DataContext = model;
            this.InitializeComponent();
        }
    }
}
