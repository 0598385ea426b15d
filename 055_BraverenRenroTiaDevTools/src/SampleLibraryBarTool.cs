/*
 * Sample library bar tool that lists its label and the display names of the given database objects
 * in a list box, and offers three fixed actions. Action ids are indexes into the action array: id
 * 2 toggles whether action 1 is enabled, and any other id shows that action's label in a message
 * box.
 */
namespace Braveren.RenroTia.DevTools {
  using System;
  using System.Collections.Generic;
  using System.Windows.Controls;
  using Braveren.RenroTia.Api;
  using Braveren.TaltaNia.AssetDb;

  /// <summary>A library bar tool used for testing the library bar</summary>
  public class SampleLibraryBarTool : ILibraryBarTool {
    public string Label { get { return _label; } }
    public string Description { get { return null; } }
    public double Height { get { return _height; } }

    public IEnumerable<LibraryToolAction> ToolActions {
      get {
        // Returns null instead of the array when the tool was built with hasActions false.
        if (!_hasActions)
          return null;
        return _actions;
      }
    }

    #region Declarations

    #region Fields

    /// <summary>The private fields on which the properties are created</summary>
    private LibraryToolAction[] _actions = new LibraryToolAction[3];

    private string _label;
    private bool _hasActions;
    private double _height;

    #endregion Fields

    #endregion Declarations

    //--------------------------------------------------
    // Constructors

    #region Constructors

    /// <summary>Constructs new instance of a <see cref="SampleLibraryBarTool"/>.</summary>
    public SampleLibraryBarTool(string label, bool hasActions) {
      _label = label;
      _hasActions = hasActions;
      // The second argument is the id passed back to OnAction and matches the action's index in
      // the array.
      _actions[0] = new LibraryToolAction("action 1", 0);
      _actions[1] = new LibraryToolAction("action 2", 1);
      _actions[2] = new LibraryToolAction("toggle action 2 enabled", 2);
      _height = 100;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Any selection can open this tool, and showMessageIfUnable is not read.
    /// </summary>
    public bool OnCanOpen(IList<IDbObject> dbObjects, bool showMessageIfUnable) { return true; }

    public void OnOpening(Border container, IList<IDbObject> dbObjects) {
      var listBox = new ListBox();
      listBox.Items.Add("This tool is named: " + _label);
      // A null object list still shows the label line.
      if (dbObjects != null) {
        foreach (var item in dbObjects) {
          listBox.Items.Add(item.Record.DisplayName);
        }
      }
      container.Child = listBox;
    }

    public void OnActivatingEditor(IEditorModel editor) { }
    public void OnClose() { }

    public event EventHandler NeedClose;

    public void OnAction(int actionId) {
      if (actionId == 2) {
        _actions[1].IsEnabled = !_actions[1].IsEnabled; 
        return;
      }
      System.Windows.MessageBox.Show(_actions[actionId].Label);
    }

    #endregion Methods
  }
}
