using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  /// <summary>
  /// Class that implements the MenuButtonAttributesView
  /// Note that the class is partial and defined in another file also
  /// </summary>
  public partial class MenuButtonAttributesView
  {
    /// <summary>
    /// This is created in the constructor and set to null in Shutdown, which is the only owner of
    /// its lifetime.
    /// </summary>
    private MenuButtonAttributesViewControl _UserControl;

    public MenuButtonAttributesView(IModel model)
    {
      _UserControl = new MenuButtonAttributesViewControl(model);
    }
  }
}
