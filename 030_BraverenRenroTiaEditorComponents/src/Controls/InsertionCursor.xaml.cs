/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no state or
 * behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.LocalizationTools;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for InsertionCursor.xaml
    /// </summary>
    public partial class InsertionCursor : UserControl
    {
        public InsertionCursor()
        {
            InitializeComponent();
        }
    }
}
