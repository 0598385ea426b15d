/*
 * Scene list box that creates SceneListBoxItem rows and lets the Delete key or a context menu item
 * request deletion of the selected scenes from its ScenesList source.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  public partial class ScenesViewControl : ScenesViewControlBase
  {
    public ScenesViewControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Each row binds IsSelected to its scene's IsSceneSelected, which DeleteSelectedScenes reads.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new SceneListBoxItem();
    }

    protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
    {
      base.OnKeyDown(e);
      // The key goes to the base class first; Delete is then marked handled.
      if (ItemsSource != null)
      {
        if (e.Key == System.Windows.Input.Key.Delete)
        {
          (ItemsSource as ScenesList).DeleteSelectedScenes();
          e.Handled = true;
        }
      }
    }

    private void scenesDeleteMenuItem_Click(object sender, RoutedEventArgs e)
    {
      if (ItemsSource != null)
      {
        (ItemsSource as ScenesList).DeleteSelectedScenes();
        e.Handled = true;
      }
    }

  }
}
