/*
 * Acts as the WPF view-model for a disc-burning dialog: it makes itself the DataContext of a
 * BurnImageControl and exposes an IBurnImageModel's state as bindable properties and commands.
 * Model PropertyChanged notifications are translated into this view's own notifications. State
 * changes fan out to the derived flags and re-query the start/cancel command. The model asks the
 * view for input through events: PathRequest opens a file or folder picker, DisplayError shows a
 * message box, and CloseDialogRequest closes the hosting window. Initialize dereferences the
 * model, so Model must already be an IBurnImageModel, and Shutdown removes the same handlers that
 * Initialize adds.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using Braveren.AppFramework.WPF;
  using Braveren.LocalizationTools;
  using Braveren.RenroTia.Api.Export;
  using Braveren.RenroTia.EditorComponents.Export.Tools;

  using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
  using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

  /// <summary>
  /// Almost every member reads through BurnImageModel, so the assigned Model must implement
  /// IBurnImageModel or those reads throw.
  /// </summary>
  public class BurnImageView : View
  {
    public const string ViewId = "BurnImageView";
    private Window _modalWindowContainer = null;
    private BurnImageControl _userControl;
    /// <summary>
    /// Starts true. It is cleared when a burn is started, and set back when State leaves Burning or
    /// when the model signals ResetBurnButtonEnabled.
    /// </summary>
    private bool _IsBurnButtonEnable = true;

    public BurnImageView()
    {
      this._userControl = new BurnImageControl();

      this.OpenSourceCommand = new ModelCommand(this.ExecuteOpenSourceCommand);
      this.StartBurningCommand = new ModelCommand(this.ExecuteStartBurningCommand, this.CanStartBurningCommand);
      this.RemoveSelectedCommand = new ModelCommand(this.ExecuteRemoveSelectedCommand, this.CanExecuteRemoveSelectedCommand);
      this.RemoveAllCommand = new ModelCommand(this.ExecuteRemoveAllCommand, this.CanExecuteRemoveAllCommand);

      // Adds one combo entry per BurnImageType value, labelled by the type's TypeConverter. Each
      // entry's Tag holds the value as an integer so SelectedExportType can match entries against
      // the model by number.
      foreach( BurnImageType type in Enum.GetValues(typeof(BurnImageType))) {
        ComboBoxItem item = new ComboBoxItem();
        TypeConverter converter = TypeDescriptor.GetConverter(type);
        item.Content = converter.ConvertToString(type);
        item.Tag = (int)type;
        this._userControl.ExportTypeComboBox.Items.Add(item);
      }
    }

    /// <summary>
    /// Null when Model is not an IBurnImageModel, because this is an 'as' cast.
    /// </summary>
    public IBurnImageModel BurnImageModel {
      get {
        return this.Model as IBurnImageModel;
      }
    }

    public override string ViewName {
      get { return ViewId; }
    }

    public override FrameworkElement UIElement {
      get { return this._userControl; }
    }

    public bool IsBurnButtonEnable
    { 
      get { return this._IsBurnButtonEnable; }
      set { if (this._IsBurnButtonEnable != value) { this._IsBurnButtonEnable = value; this.OnPropertyChanged("IsBurnButtonEnable"); } }
    }

    public bool DiscNameEnabled {
      // Editable only while idle and only for non-ISO burns. The model handler re-raises this on
      // both BurnImageType and State changes.
      get { return this.BurnImageModel.BurnImageType != BurnImageType.Iso && this.BurnImageModel.State == BurnImageState.Ready; }
    }

    public IEnumerable<SourceItemView> ActiveSourceList {
      // Builds a new SourceItemView for each model item on every read, so bindings and the
      // remove-command checks each get fresh wrappers rather than shared instances.
      get { return this.BurnImageModel.ActiveSourceList.Select(si => new SourceItemView(si)); }
    }

    public string[] ExportDeviceWriterList {
      get { return this.BurnImageModel.ExportDeviceWriterList.Select(edw => edw.GetName()).ToArray(); }
    }

    public int SelectedExportDeviceWriterIndex {
      get { return this.BurnImageModel.SelectedExportDeviceWriterIndex; }
      set { this.BurnImageModel.SelectedExportDeviceWriterIndex = value; }
    }

    /// <summary>
    /// The getter scans the combo entries for the Tag equal to the model's type and returns null
    /// when none matches. The setter writes to the model only on a real change and then notifies
    /// IsDataDiskRadioButtonChecked.
    /// </summary>
    public ComboBoxItem SelectedExportType {
      get {
        foreach(ComboBoxItem item in this._userControl.ExportTypeComboBox.Items) {
          if ((int)item.Tag == (int) this.BurnImageModel.BurnImageType) {
            return item;
          }
        }
        return null;
      }
      set {
        if((int)this.BurnImageModel.BurnImageType != (int)value.Tag) {
          this.BurnImageModel.BurnImageType = (BurnImageType) value.Tag;
          OnPropertyChanged("IsDataDiskRadioButtonChecked");
        }
      }
    }
 
    public string BurntDiskName {
      get { return this.BurnImageModel.BurntDiskName; }
      set { this.BurnImageModel.BurntDiskName = value; }
    }

    public string DefaultDiskName
    {
      get { return this.BurnImageModel.DefaultDiskName; }
    }
    
    public bool ProgressBlinking {
      get { return this.BurnImageModel.ProgressBlinking; }
    }

    public string ProgressStatus {
      get { return this.BurnImageModel.ProgressStatus; }
    }

    public double ProgressBurningDisk {
      get { return this.BurnImageModel.ProgressBurningDisk; }
    }

    public bool IsReady {
      get { return this.BurnImageModel.State == BurnImageState.Ready; }
    }

    public bool IsDiskBurnInProgress {
      get { return this.BurnImageModel.State == BurnImageState.Burning; }
    }

    public bool IsCancellingBurn {
      get { return this.BurnImageModel.State == BurnImageState.CancellingBurn; }
    }
    
    public BurnImageState State {
      get { return this.BurnImageModel.State; }
    }
    
    public string ActiveSourceListSize {
      get {
        // Each constant is the byte count at which the next unit begins. A size below Byte stays
        // in bytes, and each later branch divides by the previous threshold. For example,
        // 5,242,880 is below MByte, so it is divided by KByte (1,048,576) to give 5 and is shown
        // with the MByte label.
        const double Byte = 1024.0;
        const double KByte = Byte * 1024.0;
        const double MByte = KByte * 1024.0;

        const string ByteFmt = "Braveren.RenroTia.EditorComponents.Export.SizeDescription/Byte";
        const string KByteFmt = "Braveren.RenroTia.EditorComponents.Export.SizeDescription/KByte";
        const string MByteFmt = "Braveren.RenroTia.EditorComponents.Export.SizeDescription/MByte";
        const string GByteFmt = "Braveren.RenroTia.EditorComponents.Export.SizeDescription/GByte";

        double size = this.BurnImageModel.ActiveSourceListSize;
        string sizeFmt;
        if(size < Byte) {
          sizeFmt = LocalizationHelper.GetString(ByteFmt);
        } else if(size < KByte) {
          size /= Byte;
          sizeFmt = LocalizationHelper.GetString(KByteFmt);
        } else if(size < MByte) {
          size /= KByte;
          sizeFmt = LocalizationHelper.GetString(MByteFmt);
        } else {
          size /= MByte;
          sizeFmt = LocalizationHelper.GetString(GByteFmt);
        }
        // '0.##' keeps up to two decimals and drops trailing zeros, so 1536 bytes becomes '1.5'
        // with the KByte label.
        return string.Format("{0:0.##} {1}", size, sizeFmt);
      }
    }

    public bool IsEjectAfterBurningRequired {
      get { return this.BurnImageModel.IsEjectAfterBurningRequired; }
      set { this.BurnImageModel.IsEjectAfterBurningRequired = value; }
    }

    public bool IsClosingDialogAfterBurningRequired {
      get { return this.BurnImageModel.IsClosingDialogAfterBurningRequired; }
      set { this.BurnImageModel.IsClosingDialogAfterBurningRequired = value; }
    }

    /// <summary>
    /// Setting a new window moves the Closing handler from the old window to the new one. Assigning
    /// the same window again does nothing, so one window never gets the handler twice.
    /// </summary>
    public Window ModalWindowContainer {
      get { return this._modalWindowContainer; }
      set {
        if(this._modalWindowContainer != value) {
          if (this._modalWindowContainer != null) {
            this._modalWindowContainer.Closing -= ModalWindowContainer_Closing;
          }
          this._modalWindowContainer = value;
          if (this._modalWindowContainer != null) {
            this._modalWindowContainer.Closing += ModalWindowContainer_Closing;
          }
        }
      }
    }

    public override void Initialize(MVCInfo info)
    {
      // Bindings in the control resolve against this view rather than against the model directly.
      this._userControl.DataContext = this;
      this._userControl.BurnDiscName.LostFocus += OnBurnDiscNameLostFocus;

      // Each subscription here is removed again in Shutdown.
      this.BurnImageModel.PropertyChanged += BurnImageModel_PropertyChanged;
      this.BurnImageModel.PathRequest += BurnImageModel_PathRequest;
      this.BurnImageModel.SelectionChanged += BurnImageModel_SelectionChanged;
      this.BurnImageModel.CloseDialogRequest += BurnImageModel_CloseDialogRequest;      
      this.BurnImageModel.DisplayError += OnDisplayError;

      base.Initialize(info);
    }

    public override void Shutdown()
    {
      base.Shutdown();

      this.BurnImageModel.PropertyChanged -= BurnImageModel_PropertyChanged;
      this.BurnImageModel.PathRequest -= BurnImageModel_PathRequest;
      this.BurnImageModel.SelectionChanged -= BurnImageModel_SelectionChanged;
      this.BurnImageModel.CloseDialogRequest -= BurnImageModel_CloseDialogRequest;
      this.BurnImageModel.DisplayError -= OnDisplayError;
      this._userControl.BurnDiscName.LostFocus -= OnBurnDiscNameLostFocus;
    }

    public override void CreateChildViews() {
      base.CreateChildViews();
    }

    //
    // Open source button
    //

    public ICommand OpenSourceCommand { get; private set; }

    private void ExecuteOpenSourceCommand(object parameter) {
      this.BurnImageModel.OpenSource();
    }

    //
    // Cancel/OK button
    //

    public ModelCommand StartBurningCommand { get; private set; }

    /// <summary>
    /// One command serves both actions: in Ready it disables the button and starts burning, and in
    /// any other state it asks the model to cancel.
    /// </summary>
    private void ExecuteStartBurningCommand(object parameter) {
      if(this.BurnImageModel.State == BurnImageState.Ready) {
        IsBurnButtonEnable = false; 
        this.BurnImageModel.StartBurning();
      } else {
        this.BurnImageModel.CancelBurning();
      }
    }

    /// <summary>
    /// Disabled only while a cancel is in progress; the State handler re-queries it on every state
    /// change.
    /// </summary>
    private bool CanStartBurningCommand(object parameter) {
      return this.BurnImageModel.State != BurnImageState.CancellingBurn;
    }

    //
    // Remove button
    //

    public ModelCommand RemoveSelectedCommand { get; private set; }

    private void ExecuteRemoveSelectedCommand(object parameter) {
      this.BurnImageModel.RemoveSelected();
    }

    //
    // Remove all button
    //

    public ModelCommand RemoveAllCommand { get; private set; }

    private void ExecuteRemoveAllCommand(object parameter) {
      this.BurnImageModel.RemoveAll();
    }

    private bool CanExecuteRemoveSelectedCommand(object parameter) {
      // Enabled when any current source item is selected. It is re-queried on ActiveSourceList
      // changes and on SelectionChanged.
      return this.ActiveSourceList.Any(si => si.IsSelected == true);
    }

    private bool CanExecuteRemoveAllCommand(object parameter) {
      // Enabled when the model lists at least one source; it is re-queried when ActiveSourceList
      // changes.
      return this.ActiveSourceList.Count() > 0;
    }

    //
    // Model handlers
    //
    private void BurnImageModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {

      // Maps model property names onto this view's bindable names, and names not listed are
      // ignored. ResetBurnButtonEnabled is a signal that re-enables the button, not a forwarded
      // property.
      switch (e.PropertyName) {
        case "BurnImageType":
          this.OnPropertyChanged("DiscNameEnabled");
          break;
        case "State":
          this.OnPropertyChanged("IsDiskBurnInProgress");
          this.OnPropertyChanged("IsReady");
          this.OnPropertyChanged("IsCancellingBurn");
          this.OnPropertyChanged("DiscNameEnabled");
          // Lets the start/cancel button turn off during CancellingBurn and back on afterwards.
          this.StartBurningCommand.OnCanExecuteChanged();
          this.OnPropertyChanged(e.PropertyName);
          // Re-enables the button whenever the new state is anything other than Burning, undoing
          // the disable done when the burn started.
          if (this.BurnImageModel.State != BurnImageState.Burning) IsBurnButtonEnable = true;
          break;
        case "ActiveSourceList":
          // A list change can alter both the item count and the selection, so both remove commands
          // re-query.
          this.RemoveSelectedCommand.OnCanExecuteChanged();
          this.RemoveAllCommand.OnCanExecuteChanged();
          this.OnPropertyChanged(e.PropertyName);
          break;
        case "ExportDeviceWriterList":
        case "SelectedExportDeviceWriterIndex":
        case "BurntDiskName":
        case "DefaultDiskName":
        case "ProgressBurningDisk":
        case "ProgressStatus":
        case "ProgressBlinking":
        case "ActiveSourceListSize":
        case "IsEjectAfterBurningRequired":
        case "IsClosingDialogAfterBurningRequired":
          this.OnPropertyChanged(e.PropertyName);
          break;
        case "ResetBurnButtonEnabled":
          IsBurnButtonEnable = true;
          break;
      }
    }

    /// <summary>
    /// Runs synchronously inside the model's event raise: a modal dialog is shown and the chosen
    /// paths are written to e.PathsReturn for the model to read after the event returns. A
    /// cancelled dialog leaves the empty list the args were created with, while an unhandled type
    /// sets null.
    /// </summary>
    private void BurnImageModel_PathRequest(object sender, PathRequestEventArgs e) {
      switch (e.BurnImageType) {
        case BurnImageType.DataDisk: {
          OpenFileDialog dialog = new OpenFileDialog();
          dialog.Title = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImage.OpenDataFileDialog.Title");
          dialog.Multiselect = true;
          dialog.Filter = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImage.OpenDataFileDialog.Filter");

          var dialogResult = dialog.ShowDialog();
          if(dialogResult == System.Windows.Forms.DialogResult.OK) {
            // Multiselect is on, so every picked file is returned.
            e.PathsReturn = new List<string>(dialog.FileNames);
          }
          break;
        }
        case BurnImageType.VideoTs: {
          FolderBrowserDialog dialog = new FolderBrowserDialog();
          dialog.Description = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImage.VideoTSFolderBrowserDialog.Description");

          var dialogResult = dialog.ShowDialog();
          if(dialogResult == System.Windows.Forms.DialogResult.OK) {
            // Returns the single chosen folder as a one-item list.
            e.PathsReturn = new List<string> { dialog.SelectedPath };
          }
          break;
        }
        case BurnImageType.Iso: {
          OpenFileDialog dialog = new OpenFileDialog();
          dialog.Title = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImage.OpenIsoFileDialog.Title");
          dialog.Multiselect = false;
          dialog.Filter = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImage.OpenIsoFileDialog.Filter");

          var dialogResult = dialog.ShowDialog();
          if(dialogResult == System.Windows.Forms.DialogResult.OK) {
            e.PathsReturn = new List<string> { dialog.FileName };
          }
          break;
        }
        default: {
          e.PathsReturn = null;
          break;
        }
      }
    }

    private void BurnImageModel_SelectionChanged(object sender, System.EventArgs e) {
      this.RemoveSelectedCommand.OnCanExecuteChanged();
    }

    private void BurnImageModel_CloseDialogRequest(object sender, System.EventArgs e) {
      // Does nothing when no window container has been assigned.
      if(this.ModalWindowContainer != null)
        this.ModalWindowContainer.Close();
    }

    //
    // Handling closing of the dialog
    //
    private void ModalWindowContainer_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      // In Ready the window closes normally. Burning vetoes the close and asks the model to
      // cancel, recording IsClosingDialogAfterBurningRequired only if CancelBurning returns true.
      // CancellingBurn vetoes the close and records the flag directly. Any other state leaves
      // e.Cancel as received.
      if (this.BurnImageModel.State == BurnImageState.Ready) {
        e.Cancel = false;
      } else if (this.BurnImageModel.State == BurnImageState.Burning) {
        e.Cancel = true;
        if (this.BurnImageModel.CancelBurning()) IsClosingDialogAfterBurningRequired = true;
      } else if (this.BurnImageModel.State == BurnImageState.CancellingBurn) {
        e.Cancel = true;
        IsClosingDialogAfterBurningRequired = true;
      }
    }

    private void OnDisplayError(object sender, DisplayErrorEventArgs e) {
      // The message box result is stored back into the event args, so the model that raised
      // DisplayError can read the user's answer after the event returns. The owner is the window
      // hosting the control.
      e.MBReturn = ExportUtils.DisplayError(
            Window.GetWindow(this._userControl),
            LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"),
            e.Text,
            e.MBFlags);
    }

    //
    // Set a default disc name if the textbox is empty and lost focus
    //
    private void OnBurnDiscNameLostFocus(object sender, RoutedEventArgs e) {
      // Reads the textbox text directly and, when it is blank, writes the default name through
      // BurntDiskName to the model.
      if(string.IsNullOrEmpty(this._userControl.BurnDiscName.Text)) BurntDiskName = this.BurnImageModel.DefaultDiskName;
    }
  }
}
