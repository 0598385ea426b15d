/*
 * Code-behind that loads the source selector control's XAML content on construction.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.SourceSelector
{
  public partial class SourceSelectorControl : UserControl
  {
    public SourceSelectorControl()
    {
      InitializeComponent();
    }
  }
}
