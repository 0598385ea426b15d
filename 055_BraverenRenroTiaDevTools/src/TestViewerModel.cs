/*
 * View model for the test viewer. It builds a root, group and leaf tree from the launcher's tests,
 * tracks the selected node and exposes that node's report as LogText. TestStarted and TestFinished
 * events from every node mark the whole tree as running or idle, and a finished run refreshes
 * LogText from the selected node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SYTALOR;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.DevTools {
  class TestViewerModel : BaseModel {
    private readonly ITauLauncher _launcher;
    private Checkable _selectedItem;
    private HierarchicalTAUTestRootClass _root;
    /// <summary>
    /// Kept as one instance: the root is built over this collection before it is refilled, so the
    /// root sees the new groups.
    /// </summary>
    private ICollection<HierarchicalTAUTestClass> _tests = new Collection<HierarchicalTAUTestClass>();
    private string _logText = string.Empty;

    public TestViewerModel() {
      _launcher = PublicInterface.Get<ITauLauncher>();
    }

    public Checkable SelectedItem {
      get { return _selectedItem; }
      set {
        _selectedItem = value;
        UpdateLogText();
      }
    }

    /// <summary>
    /// A null selection keeps the previous log text.
    /// </summary>
    private void UpdateLogText() {
      var item = _selectedItem;
      if (item != null) {
        LogText = item.TextResult;
      }
    }

    public string LogText {
      get { return _logText; }
      private set {
        _logText = value;
        OnPropertyChanged("LogText");
      }
    }

    /// <summary>
    /// Each read rebuilds the whole tree and returns a new collection holding only the root.
    /// Handlers are detached from the previous objects first, so those objects stop updating this
    /// model.
    /// </summary>
    public ICollection<HierarchicalTAUTestRootClass> TestCollection {
      get {
        var result = new Collection<HierarchicalTAUTestRootClass>();

        // unsubscribe events from previous run class objects
        if (_root != null) {
          _root.TestFinished -= TestFinished;
          _root.TestStarted -= TestStarted;
        }

        // create objects
        _root = new HierarchicalTAUTestRootClass(_tests, "Root", this._launcher);

        // subscribe events on test
        _root.TestFinished += TestFinished;
        _root.TestStarted += TestStarted;

        result.Add(_root);

        // unsubscribe events from previous run class objects
        foreach (var upperItem in _tests) {
          upperItem.TestFinished -= TestFinished;
          upperItem.TestStarted -= TestStarted;
          foreach (var item in upperItem.Value) {
            item.TestFinished -= TestFinished;
            item.TestStarted -= TestStarted;
          }
        }

        _tests.Clear();
        // Groups the launcher's tests by their Group value, keeping the launcher's order within
        // each group.
        var tmpDictionary = new Dictionary<TAUTestGroup, Collection<TAUTestCheckableTWrapper>>();
        foreach (var test in _launcher.Tests) {
          Collection<TAUTestCheckableTWrapper> group;
          if (tmpDictionary.ContainsKey(test.Group)) {
            group = tmpDictionary[test.Group];
          } else {
            group = new Collection<TAUTestCheckableTWrapper>();
            tmpDictionary.Add(test.Group, group);
          }
          var wrapper = new TAUTestCheckableTWrapper(test, this._launcher);
          wrapper.TestFinished += TestFinished;
          wrapper.TestStarted += TestStarted;
          group.Add(wrapper);
        }
        foreach (var item in tmpDictionary) {
          var group = new HierarchicalTAUTestClass(item.Value, item.Key, this._launcher);
          group.TestFinished += TestFinished;
          group.TestStarted += TestStarted;
          _tests.Add(group);
        }
        return result;
      }
    }


    private void TestStarted() {
      _root.IsRunning = true;
    }

    /// <summary>
    /// Raised from the run's worker thread, so the LogText and IsRunning change notifications come
    /// from that thread.
    /// </summary>
    private void TestFinished() {
      UpdateLogText();
      _root.IsRunning = false;
    }
  }
}
