/*
 * Connects a ControlPanelMainModel to a ControlPanelControl. Assigning a model subscribes to its
 * changes and hands the category list to the control, and Shutdown detaches by clearing the model.
 */
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.ControlPanelComponents
{
  public class ControlPanelMainView : View
  {
    private ControlPanelControl _userControl;
    private ControlPanelMainModel _model;

    public ControlPanelMainView()
    {
      _userControl = new ControlPanelControl();
    }

    #region overrides

    public override void Shutdown()
    {
      Model = null;
      base.Shutdown();
    }

    public override System.Windows.FrameworkElement UIElement
    {
      get { return _userControl; }
    }

    public override string ViewName
    {
      get { return StringTranslator.GetString("ControlPanel Title"); }
    }

    public override Braveren.AppFramework.WPF.IModel Model
    {
      set
      {
        base.Model = value;
        // Unhooking the previous model first stops an old model's changes from reaching this view
        // after a swap or after Shutdown.
        if (_model != null)
        {
          _model.PropertyChanged -= _model_PropertyChanged;
        }

        _model = value as ControlPanelMainModel;
        _userControl.DataContext = Model;

        if (_model != null)
        {
          _model.PropertyChanged += _model_PropertyChanged;
          UpdateView();
        }
      }
    }

    public override void CreateChildViews()
    {
    }
    #endregion

    private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Status")
      {
        ShowError();
      }
      else
      {
        this.UpdateView();
      }
    }

    private void UpdateView()
    {
      // Only the list reference is handed over; the control builds its buttons from this list when
      // it loads.
      this._userControl.CategoriesMap = _model.Categories;
    }

    public void ShowError()
    {
    }

    /// <summary>
    /// Switch to the controlpanel illustrating the requested category
    /// </summary>
    /// <param name="category">The name of the category on which to switch</param>
    public void SwitchTo(string category)
    {
      // The show command passes its parameter cast to a string, so a missing or non-string
      // parameter arrives here as null and the control keeps its default category.
      if (category == null)
      {
        return;
      }
      _userControl.SwitchTo(category);
    }
  }
}
