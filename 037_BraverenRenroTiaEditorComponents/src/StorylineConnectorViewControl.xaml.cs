/*
 * Code-behind for the storyline connector control; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public partial class StorylineConnectorViewControl : ContentControl
  {
    public StorylineConnectorViewControl()
    {
      InitializeComponent();
    }
  }
}
