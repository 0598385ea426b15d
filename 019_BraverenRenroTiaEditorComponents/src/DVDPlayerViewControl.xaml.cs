/*
 * Sets the model as DataContext before InitializeComponent, so the markup's bindings resolve
 * against it as soon as they are created.
 */
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.PinnacleTools;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for DVDPlayerViewControl.xaml
    /// </summary>
    public partial class DVDPlayerViewControl : UserControl
    {
        public DVDPlayerViewControl (IModel model)
        {
            this.DataContext = model;
            InitializeComponent ();
        }
    }
}
