/*
 * Gives out one lazily created ClipFiltersContextMenu through Instance, while the public
 * constructor still lets callers build separate menus.
 */
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

using Braveren.RenroTia.Api;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public partial class ClipFiltersContextMenu : ContextMenu
  {

    private static ClipFiltersContextMenu _instance;
    public static ClipFiltersContextMenu Instance
    {
      get
      {
        // The menu is built on the first read of Instance, and every later read returns that same
        // object.
        if (_instance == null)
        {
          _instance = new ClipFiltersContextMenu();
        }
        return _instance;
      }
    }

    public ClipFiltersContextMenu()
    {
      InitializeComponent();
    }

  }
}
