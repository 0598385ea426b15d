/*
 * Code-behind for a UserControl whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public partial class KeyframeSpeedSelectionControl : UserControl
    {
        public KeyframeSpeedSelectionControl()
            : base()
        {
            InitializeComponent();
        }
    }
}
