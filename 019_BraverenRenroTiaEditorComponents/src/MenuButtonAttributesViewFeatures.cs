using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  /// <summary>
  /// Handles the view part of the menu button attributes.
  /// </summary>
  public partial class MenuButtonAttributesView : View, IMenuButtonAttributesView
  {
    public string Description
    {
      get { return "Menu Button Attributes View"; }
    }

    public override string ViewName
    {
      get { return "MenuButtonAttributes"; }
    }

    /// <summary>
    /// Returns the UIElement (which holds the View)
    /// </summary>
    public override FrameworkElement UIElement
    {
      get { return _UserControl; }
    }

    /// <summary>
    /// Sets the model. (Used by AppFramework)
    /// </summary>
    public override IModel Model
    {
      set
      {
        base.Model = value;

        // The DataContext is set to the Model getter after the base assignment, so it reflects
        // whatever the base stores.
        _UserControl.DataContext = Model;
      }
    }

    /// <summary>
    /// Notifies the view that it is about to be destroyed. Remove
    /// all event handlers and subscriptions to the model.
    /// </summary>
    public override void Shutdown()
    {
      MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(MenuButtonAttributesView).Name + " View");
      MemDebug.ShouldCollect(_UserControl, "TitleEditorModel", typeof(MenuButtonAttributesView).Name + " Control");

      // The View is not getting GC'd right away - Clear all bindings to break the problem
      System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);

      // Setting the DataContext to null seems to free up the View faster
      _UserControl.DataContext = null;

      _UserControl = null;

      base.Shutdown();
    }
  }
}
