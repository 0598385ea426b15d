/*
 * Supplies the clip context menu for this view and binds it to the view by setting the menu's
 * DataContext, both when PrepareOpen runs and when the model reports a "ClipModel" change.
 */
using System.ComponentModel;
using System.Windows.Controls;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public partial class ClipContextMenuView : BaseContextMenuView
  {

    #region ContextMenuBase Members

    public override ContextMenu MenuElement
    {
      get { return ClipContextMenu.Instance; }
    }

    #endregion

    #region IView Members

    public override string ViewName
    {
      get { return "ClipContextMenuView"; }
    }

    #endregion

    #region Methods

    public override void PrepareOpen()
    {
      MenuElement.DataContext = this;
    }

    #endregion

    #region IView Members

    public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // Only a ClipModel change rebinds the menu; every other property name falls through and
        // does nothing.
        case "ClipModel":
          this.PrepareOpen();
          break;
      }

    }

    #endregion
  }
}
