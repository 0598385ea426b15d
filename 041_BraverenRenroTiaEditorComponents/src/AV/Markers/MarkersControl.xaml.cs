/*
 * Code-behind for a hover control that only builds its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents.AV.Markers
{
  public partial class MarkersHoverControl : UserControl
  {
    public MarkersHoverControl()
    {
      InitializeComponent();
    }

  }

}
