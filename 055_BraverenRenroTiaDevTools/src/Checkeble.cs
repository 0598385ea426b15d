/*
 * Models a tree of runnable, checkable tests for a WPF test viewer. Leaf wrappers run one test
 * through a launcher, group nodes run their checked leaves, and a root node runs every group. A
 * run starts from RunTestCommand, which clears the shared cancel flag, raises TestStarted and
 * calls RunTest(true) on a new thread. RunTest(bool) stores the outcome in Result and the report
 * text, then raises TestFinished. Checking, running state and result clearing pass down from a
 * node to its children, while the counts and report text of group and root nodes are computed from
 * their children on each read.
 */
namespace Braveren.RenroTia.DevTools {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using Braveren.AppFramework.WPF;
  using SYTALOR;
  using DevToolsStringCallback = System.Threading.ThreadStart;
  using System.Threading;
  using System.Text;

  public class BaseModel : INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with the given property name; nothing happens when no handler is
    /// attached.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }










  /// <summary>
  /// Shared state of one node in the test tree: result strings, running and checked flags, and the
  /// run and cancel commands bound by the view.
  /// </summary>
  public abstract class Checkable : BaseModel {

    /// <summary>
    /// Raised only by RunTest(bool) called with isRaiseEvent true, so child nodes that a parent
    /// runs through RunTest(false) raise nothing.
    /// </summary>
    internal event Action TestFinished;
    internal event Action TestStarted;

    protected void OnTestStarted() {
      // Copying the delegate first keeps the null check and the call on the same handler list even
      // if a handler unsubscribes in between.
      var testStarted = TestStarted;
      if (testStarted != null) {
        testStarted();
      }
    }

    protected void OnTestFinished() {
      var testFinished = this.TestFinished;
      if (testFinished != null) {
        testFinished();
      }
    }


    protected Checkable() {
      this._runTestCommand = new ModelCommand(OnRunTestCommandExecute, null);
      this._cancelTestCommand = new ModelCommand(OnCancelTestCommandExecute, null);
    }

    /// <summary>
    /// Static, so one flag is shared by every Checkable: cancelling from any node stops the loops
    /// of all nodes, and starting any run resets it for all.
    /// </summary>
    private static bool _isUserCanceled = false;

    protected bool IsUserCanceled {
      get { return _isUserCanceled; }
    }

    /// <summary>
    /// Only sets the flag; group and root RunTest loops read it before each child, so a child test
    /// that is already running completes first.
    /// </summary>
    private void OnCancelTestCommandExecute(object parameter) {
      _isUserCanceled = true;
    }

    private string _result;
    public string Result {
      get { return _result; }
      private set {
        _result = value;
        OnPropertyChanged("Result");
      }
    }

    private string _textResult;
    public virtual string TextResult {
      get {
        return this._textResult;
      }
      protected set {
        this._textResult = value;
        OnPropertyChanged("TextResult");
      }
    }
    private string _textResultSimple;
    public virtual string TextResultSimple {
      get {
        return this._textResultSimple;
      }
      protected set {
        this._textResultSimple = value;
        OnPropertyChanged("TextResultSimple");
      }
    }

    private bool _isRunning = false;
    /// <summary>
    /// Virtual so group and root nodes can pass the value on to their children.
    /// </summary>
    public virtual bool IsRunning {
      get { return _isRunning; }
      set {
        _isRunning = value;
        OnPropertyChanged("IsRunning");
      }
    }

    /// <summary>
    /// Set true by RunTest(bool) and false by ClearResults; GetCountResult uses it to count a leaf
    /// as executed or not executed.
    /// </summary>
    public virtual bool IsTestWasExecuted {
      get;
      private set;
    }
    private ModelCommand _runTestCommand;
    public ModelCommand RunTestCommand {
      get {
        return this._runTestCommand;
      }
    }


    private ModelCommand _cancelTestCommand;
    public ModelCommand CancelTestCommand {
      get {
        return this._cancelTestCommand;
      }
    }




    /// <summary>
    /// Resets cancellation and raises TestStarted on the calling thread, then runs RunTest(true) on
    /// a new thread, so Result, TextResult and TestFinished are raised from that worker thread.
    /// </summary>
    private void OnRunTestCommandExecute(object parameter) {
      _isUserCanceled = false;
      OnTestStarted();
      var dOut = new DevToolsStringCallback(ThreadInvoker);
      Thread thread = new Thread(dOut);
      thread.Start();
    }

    private void ThreadInvoker() {
      RunTest(true);
    }

    internal virtual void ClearResults() {
      this.Result = this.TextResult = string.Empty;
      this.IsTestWasExecuted = false;
    }

    /// <summary>
    /// Each node type implements this; res carries the detailed text of a single test and is set to
    /// null by group and root nodes.
    /// </summary>
    abstract protected TestResult RunTest(bool isRaiseEvent, out IResultKeeper res);

    internal TestResult RunTest() {
      return RunTest(false);
    }

    /// <summary>
    /// Marks the node executed and shows "running..." until the run returns. It then builds
    /// TextResult from the plain result, a separator, and the failed, variation-failed and
    /// variation-success blocks, adding each block only when it is non-empty.
    /// </summary>
    internal TestResult RunTest(bool isRaiseEvent) {
      this.IsTestWasExecuted = true;
      this.Result = "running...";
      IResultKeeper resultKeep;
      TestResult result = RunTest(isRaiseEvent, out resultKeep);
      string textResult = string.Empty;
      if (resultKeep != null) {
        this.TextResultSimple = resultKeep.Result;
        textResult = resultKeep.Result;
        textResult += "\n\n****************************************************\n\n\n";
        if (!string.IsNullOrEmpty(resultKeep.ResultFailed)) {
          textResult += "                            FAILED case block \n\n";
          textResult += resultKeep.ResultFailed;
        }
        if (resultKeep.VariationsResult != null && !string.IsNullOrEmpty(resultKeep.VariationsResult.ResultFailed)) {
          textResult += "                           ___ variations FAILED block ___ \n\n";
          textResult += resultKeep.VariationsResult.ResultFailed;
        }
        if (resultKeep.VariationsResult != null && !string.IsNullOrEmpty(resultKeep.VariationsResult.Result)) {
          textResult += "                           variations SUCCESS     \n\n";
          textResult += resultKeep.VariationsResult.Result;
        }
      } else {
        this.TextResultSimple = string.Empty;
      }
      this.TextResult = textResult;
      // Result holds the enum name, such as "Error", and GetCountResult compares against these
      // names.
      this.Result = result.ToString();
      if (isRaiseEvent) OnTestFinished();
      return result;
    }


    private bool _isChecked = false;
    public bool IsChecked {
      get { return _isChecked; }
      set {
        // Only a real change runs OnIsCheckedCnanged, so a child that already has the value does
        // not pass it on again.
        if (_isChecked != value) {
          _isChecked = value;
          OnIsCheckedCnanged();
          OnPropertyChanged("IsChecked");
        }
      }
    }
    public string Name { get; protected set; }


    protected virtual void OnIsCheckedCnanged() {
    }
  }
  /// <summary>
  /// Binds a node to its payload, a display name and the launcher used to run it; Value cannot be
  /// replaced after construction.
  /// </summary>
  public abstract class CheckableT<T> : Checkable {
    #region Constructors
    protected CheckableT(T value, string name, ITauLauncher launcher) {
      this.Value = value;
      this.Name = name;
      this._tauLancher = launcher;
    }

    protected CheckableT(T value, string name, ITauLauncher launcher, bool isChecked)
      : this(value, name, launcher) {
      // Value is already assigned here, so an override of OnIsCheckedCnanged that walks Value sees
      // it.
      this.IsChecked = isChecked;
    }

    #endregion

    public T Value { get; private set; }
    protected readonly ITauLauncher _tauLancher;
  }
  /// <summary>
  /// Leaf node for one test; its Name is read from the test, so value must not be null.
  /// </summary>
  public class TAUTestCheckableTWrapper : CheckableT<ITAUTest> {
    public TAUTestCheckableTWrapper(ITAUTest value, ITauLauncher launcher)
      : base(value, value.Name, launcher) {
    }

    #region Overrides of Checkable

    protected override TestResult RunTest(bool isRaiseEvent, out IResultKeeper res) {
      // The launcher runs the whole test and also supplies the result keeper for the report text.
      return _tauLancher.ExecuteTest(Value, out res);
    }
    #endregion
  }


  /// <summary>
  /// Tally of leaf tests by outcome; every counter starts at zero.
  /// </summary>
  internal struct TestCountResult {
    public int TotalCounter { get; set; }
    public int FailedCounter { get; set; }
    public int SkippedCounter { get; set; }
    public int SuccessfulCounter { get; set; }
    public int UnexecutedCounter { get; set; }
  }

  public abstract class HierarchicalTAUTestClass<T, T1> : CheckableT<T1>
    where T : Checkable where T1 : IEnumerable<T>
  {
    internal abstract TestCountResult GetCountResult();

    protected HierarchicalTAUTestClass(T1 value, TAUTestGroup @group, ITauLauncher launcher)
      : base(value, @group.ToString(), launcher) {
    }

    protected HierarchicalTAUTestClass(T1 value, string name, ITauLauncher launcher)
      : base(value, name, launcher) {
    }
    #region Overrides of Checkable

    /// <summary>
    /// Copies the new checked state to every child, and each child whose value changes repeats this
    /// for its own children.
    /// </summary>
    protected override void OnIsCheckedCnanged() {
      base.OnIsCheckedCnanged();
      foreach (var child in Value) {
        child.IsChecked = IsChecked;
      }
    }

    #endregion

    /// <summary>
    /// Children are set before the node itself, so setting IsRunning on the root marks every group
    /// and leaf.
    /// </summary>
    public override bool IsRunning {
      get { return base.IsRunning; }
      set
      {
        foreach (var child in Value)
        {
          child.IsRunning = value;
        }
        base.IsRunning = value;
      }
    }

  }
  /// <summary>
  /// Group of leaf tests that share one TAUTestGroup and take their name from it.
  /// </summary>
  public class HierarchicalTAUTestClass : HierarchicalTAUTestClass<TAUTestCheckableTWrapper, ICollection<TAUTestCheckableTWrapper>> {
    public HierarchicalTAUTestClass(ICollection<TAUTestCheckableTWrapper> value, TAUTestGroup @group, ITauLauncher launcher)
      : base(value, @group, launcher) {
    }

    #region Overrides of Checkable

    internal override void ClearResults() {
      base.ClearResults();
      foreach (var testClass in Value) {
        testClass.ClearResults();
      }
    }

    /// <summary>
    /// Derived from the children: the group counts as executed when at least one leaf has run,
    /// whatever flag RunTest sets on the group itself.
    /// </summary>
    public override bool IsTestWasExecuted {
      get {
        foreach (var element in this.Value) {
          if (element.IsTestWasExecuted) {
            return true;
          }
        }
        return false;
      }
    }


    /// <summary>
    /// Rebuilt on each read as a count summary followed by a titled section with the
    /// TextResultSimple of each executed leaf.
    /// </summary>
    public override string TextResult {
      get {
        var tmpStr = new StringBuilder();


        var countResult = GetCountResult();
        tmpStr.Append(String.Format("Total =  {0}\n", countResult.TotalCounter));
        tmpStr.Append(String.Format("Successful    =  {0}\n", countResult.SuccessfulCounter));
        tmpStr.Append(String.Format("Failed           =  {0}\n", countResult.FailedCounter));
        tmpStr.Append(String.Format("Skipped        =  {0}\n", countResult.SkippedCounter));
        tmpStr.Append(String.Format("NonExecuted =  {0}\n", countResult.UnexecutedCounter));
        foreach (var testClass in this.Value) {
          if (testClass.IsTestWasExecuted) {
            tmpStr.Append("\n");
            tmpStr.Append(String.Format("__________{0}_________", testClass.Name));
            tmpStr.Append("\n");
            tmpStr.Append(testClass.TextResultSimple);
            tmpStr.Append("\n");
          }
        }

        return tmpStr.ToString();
      }
    }
    #endregion

    /// <summary>
    /// Total counts every leaf, and executed leaves are sorted by their Result string; any other
    /// string adds only to Total. For example, five leaves with two Success, one Error and two
    /// never run give Total 5, Successful 2, Failed 1 and NonExecuted 2.
    /// </summary>
    internal override TestCountResult GetCountResult() {
      var result = new TestCountResult();
      result.TotalCounter = this.Value.Count;
      foreach (var testClass in base.Value) {
        if (testClass.IsTestWasExecuted) {
          if (testClass.Result == TestResult.Error.ToString()) {
            result.FailedCounter++;
          } else if (testClass.Result == TestResult.Skipped.ToString()) {
            result.SkippedCounter++;
          } else if (testClass.Result == TestResult.Success.ToString()) {
            result.SuccessfulCounter++;
          }
        } else {
          result.UnexecutedCounter++;
        }
      }
      return result;
    }

    /// <summary>
    /// Runs each checked leaf in order and clears every visited leaf first, checked or not; it
    /// stops early when cancelled.
    /// </summary>
    protected override TestResult RunTest(bool isRaiseEvent, out IResultKeeper res) {
      TestResult result = TestResult.Skipped;
      bool isSuccess = false;
      res = null;
      foreach (var childTest in this.Value) {

        if (IsUserCanceled) break;

        childTest.ClearResults();
        if (childTest.IsChecked) {
          if (childTest.RunTest(false) == TestResult.Error) {
            result = TestResult.Error;
          } else {
            isSuccess = true;
          }
        }
      }
      // The outcome is Error if any checked leaf failed, Success if at least one ran without
      // error, and otherwise Skipped. For example, leaves returning Skipped and Success give
      // Success, and a group with no checked leaves gives Skipped.
      if ((isSuccess && result != TestResult.Error)) {
        result = TestResult.Success;
      }
      if (isRaiseEvent) OnTestFinished();
      return result;
    }
  }

  /// <summary>
  /// Top node holding the groups; its counts and report combine those of all groups.
  /// </summary>
  public class HierarchicalTAUTestRootClass : HierarchicalTAUTestClass<HierarchicalTAUTestClass, ICollection<HierarchicalTAUTestClass>> {
    public HierarchicalTAUTestRootClass(ICollection<HierarchicalTAUTestClass> value, String name, ITauLauncher launcher)
      : base(value, name, launcher) {
    }

    #region Overrides of Checkable

    public override string TextResult {
      get {
        var tmpStr = new StringBuilder();
        var countResult = GetCountResult();

        tmpStr.Append(String.Format("Total =  {0}\n", countResult.TotalCounter));
        tmpStr.Append(String.Format("Successful    =  {0}\n", countResult.SuccessfulCounter));
        tmpStr.Append(String.Format("Failed           =  {0}\n", countResult.FailedCounter));
        tmpStr.Append(String.Format("Skipped        =  {0}\n", countResult.SkippedCounter));
        tmpStr.Append(String.Format("NonExecuted =  {0}\n", countResult.UnexecutedCounter));
        foreach (var testGroup in this.Value) {
          if (testGroup.IsTestWasExecuted) {
            tmpStr.Append("\n");
            tmpStr.Append(String.Format("########{0}########", testGroup.Name));
            tmpStr.Append("\n");
            tmpStr.Append(testGroup.TextResult);
            tmpStr.Append("\n");
          }
        }

        return tmpStr.ToString();
      }
    }
    #endregion
    /// <summary>
    /// Runs every group whatever the group's own check state, since each group filters its leaves
    /// by IsChecked. Any Error wins; otherwise the result is Success when at least one group ran,
    /// and Skipped when there are no groups or a cancel came before the first.
    /// </summary>
    protected override TestResult RunTest(bool isRaiseEvent, out IResultKeeper res) {
      TestResult result = TestResult.Skipped;
      bool isSuccess = false;
      foreach (var hierTest in this.Value) {

        if (IsUserCanceled) break;

        if (hierTest.RunTest(false) == TestResult.Error) {
          result = TestResult.Error;
        } else {
          isSuccess = true;
        }
      }
      res = null;
      if (isSuccess && result != TestResult.Error) {
        result = TestResult.Success;
      }
      if (isRaiseEvent) OnTestFinished();
      return result;
    }


    #region Overrides of HierarchicalTAUTestClass

    /// <summary>
    /// Sums the counts of all groups, so groups with totals 3 and 4 give Total 7.
    /// </summary>
    internal override TestCountResult GetCountResult() {
      var result = new TestCountResult();
      foreach (var hierTest in this.Value) {
        var count = hierTest.GetCountResult();
        result.SkippedCounter += count.SkippedCounter;
        result.FailedCounter += count.FailedCounter;
        result.SuccessfulCounter += count.SuccessfulCounter;
        result.TotalCounter += count.TotalCounter;
        result.UnexecutedCounter += count.UnexecutedCounter;
      }
      return result;
    }

    #endregion
  }
}
