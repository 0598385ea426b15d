/*
 * Code-behind for the presets panel. A button click finds an ancestor that implements
 * ITitleEditorParent and asks it to open the motion picker for the category named in the button's
 * Tag. The click does nothing if there is no such ancestor.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  public partial class LegacyPresetsControl : UserControl
  {
    public LegacyPresetsControl()
    {
      InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      Button btn = sender as Button;
      var dep = VisualTree.FindParentInterface(this, typeof(ITitleEditorParent));

      if (dep != null && btn != null)
      {
        string motionPicker = ConvertButtonTag(btn.Tag as string);

        if (motionPicker == null) return;

        (dep as ITitleEditorParent).RequireOpenMotionPicker(motionPicker);
      }
    }

    /// <summary>
    /// Maps the Tag values Enter, Emphasis and Exit to localized picker names. Any other tag,
    /// including null, returns null, and the click is ignored.
    /// </summary>
    private string ConvertButtonTag(string tag)
    {
      switch (tag)
      {
        case "Enter":
          return StringTranslator.GetString("LegacyPresets.Enter");

        case "Emphasis":
          return StringTranslator.GetString("LegacyPresets.Emphasis");

        case "Exit":
          return StringTranslator.GetString("LegacyPresets.Exit");

        default:
          return null;
      }
    }

  }
}
