/*
 * Ties each scene row's selection to the scene it shows and gives the row keyboard focus when it
 * is clicked, while mouse presses keep routing to parent elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  public class SceneListBoxItem : ListBoxItem
  {
    public SceneListBoxItem()
      : base()
    {
      DataContextChanged += new DependencyPropertyChangedEventHandler(SceneListBoxItem_DataContextChanged);
    }

    /// <summary>
    /// Rows can be reused for other scenes, so the binding to the previous scene is cleared first.
    /// With a null context the row is left unbound.
    /// </summary>
    void SceneListBoxItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      BindingOperations.ClearBinding(this, ListBoxItem.IsSelectedProperty);

      if (e.NewValue != null)
      {
        Binding binding = new Binding();
        binding.Path = new PropertyPath("IsSceneSelected");
        binding.Mode = BindingMode.TwoWay;
        this.SetBinding(ListBoxItem.IsSelectedProperty, binding);
      }
    }

    /// <summary>
    /// Focus moves to this row within its focus scope before the base class selects it. Handled is
    /// reset afterwards so ancestors still see the press.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
      base.OnMouseLeftButtonDown(e);
      e.Handled = false;
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
      e.Handled = false;
    }
  }
}
