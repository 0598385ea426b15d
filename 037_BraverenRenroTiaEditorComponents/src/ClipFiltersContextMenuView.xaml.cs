/*
 * Hands out the shared ClipFiltersContextMenu and points it at this view through PrepareOpen,
 * which also runs again when the model raises "ClipModel".
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public partial class ClipFiltersContextMenuView : BaseContextMenuView
  {
    #region IView Members

    public override string ViewName
    {
      get { return "ClipFiltersContextMenuView"; }
    }

    #endregion

    #region ContextMenuBase Members

    public override ContextMenu MenuElement
    {
      get { return ClipFiltersContextMenu.Instance; }
    }

    #endregion

    #region Methods

    public override void PrepareOpen()
    {
      // All views of this kind share one static menu, so the last view to call this owns the
      // menu's DataContext.
      MenuElement.DataContext = this;
    }

    protected IFiltersContextMenuModel FiltersMenuModel
    {
      // The as cast gives null, not an exception, when the model does not implement
      // IFiltersContextMenuModel.
      get { return this.Model as IFiltersContextMenuModel; }
    }

    #endregion

    #region IView Members

    public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "ClipModel":
          this.PrepareOpen();
          break;
      }
    }

    #endregion

  }
}
