/*
 * Code-behind that loads the metadata control's XAML content on construction.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.Metadata
{
  public partial class MetadataControl : UserControl
  {
    public MetadataControl()
    {
      InitializeComponent();
    }
  }
}
