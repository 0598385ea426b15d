/*
 * Base view model for the disc-making work views. It resolves the disc volume name, hosts the menu
 * editor together with a snapshot image that can take its place, and runs the erase and burn flow.
 * BurnDVDProject and EraseDisc both go through StartBurnTask, which registers four burner
 * callbacks and then runs one-second timer stages: first a drive is picked, then the disc is
 * checked and StartBurn or Erase is called. The callbacks fill ProgressData, CompleteData and
 * ErrorData, marshalling onto the dispatcher where needed, and set BurningUIState. The private
 * fields _BurnTask, _HasError, _CancelByUser and _IsDiscReady carry the state between the stages
 * and the callbacks.
 */
namespace Cyrofen.MyDVDApp.ViewModels
{
    using AxDVDMenuEditor;
    using Cyrofen.MyDVDApp.Interfaces;
    using Cyrofen.MyDVDApp.Models;
    using Cyrofen.MyDVDApp.Models.Burn;
    using Cyrofen.MyDVDApp.Models.DVDProject;
    using Cyrofen.MyDVDApp.Utility;
    using Cyrofen.MyDVDApp.Utility.General;
    using DSBurner;
    using DSProjectData;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Forms.Integration;
    using TransferPackage = Cyrofen.MyDVDApp.Utility.General.TransferPackage;

    public class DVDMakerViewModelBase : ViewModelBase
    {
        #region Properties    
        public AxDVDMenuEditor.AxCDSMenuEditCtrl AxCDSMenuEditCtrl { get; set; }

        public WindowsFormsHost MenuEditorHost { get; set; }

        public DiscSpaceIndicatorControlViewModel DiscSpaceIndicatorCtrlVM { get; set; }

        public bool EnablePlayMotion { get { return true; } }

        /// <summary>
        /// Chooses a localized default title from the current project type. Any type not listed in
        /// the switch yields an empty string. DiscVolumeName repeats the same switch inline.
        /// </summary>
        private string DefaultDiscVolumeName
        {
            get
            {
                string defaultVolumeName = string.Empty;
                switch (DVDProjectManager.Inst.ProjectType)
                {
                    case MyDVDProjectType.DVDProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_DVD_Title");
                        break;
                    case MyDVDProjectType.AVCHDProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_AVCHD_Title");
                        break;
                    case MyDVDProjectType.BlurayProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_BD_Title");
                        break;
                    case MyDVDProjectType.UltraHDBlurayProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_UHDBD_Title");
                        break;
                    default:
                        break;
                }

                return defaultVolumeName;
            }
        }

        /// <summary>
        /// The getter resolves the name in this order: VolumeName, then Label, then the
        /// project-type default. Reading it can write to the project data. For example, with
        /// VolumeName empty and Label "Holiday" it returns "Holiday" and also copies that into
        /// VolumeName. With both empty, the default title is written into both Label and
        /// VolumeName.
        /// </summary>
        public string DiscVolumeName
        {
            get
            {
                string defaultVolumeName = string.Empty;
                switch (DVDProjectManager.Inst.ProjectType)
                {
                    case MyDVDProjectType.DVDProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_DVD_Title");
                        break;
                    case MyDVDProjectType.AVCHDProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_AVCHD_Title");
                        break;
                    case MyDVDProjectType.BlurayProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_BD_Title");
                        break;
                    case MyDVDProjectType.UltraHDBlurayProject:
                        defaultVolumeName = _AppController.GetStringResource("Default_UHDBD_Title");
                        break;
                    default:
                        break;
                }

                // The cast yields null when there is no project or when the data object does not
                // implement IDSProjectData; the getter then returns an empty string.
                IDSProjectData projData = DVDProjectManager.Inst.ProjectDataObj as IDSProjectData;
                if (projData != null)
                {
                    string volumeNameStr = string.Empty;
                    // A null VolumeName and an empty VolumeName are both treated as missing, so
                    // only then does Label get a chance to fill it.
                    if (projData.VolumeName == null || projData.VolumeName.Length == 0)
                    {
                        if (projData.Label != null && projData.Label.Length > 0)
                        {
                            volumeNameStr = projData.Label;
                            projData.VolumeName = projData.Label;
                        }
                    }
                    else
                    {
                        volumeNameStr = projData.VolumeName;
                    }

                    // This also catches a project type without a default, in which case empty
                    // strings are written back and returned.
                    if (string.IsNullOrEmpty(volumeNameStr))
                    {
                        volumeNameStr = defaultVolumeName;
                        projData.Label = volumeNameStr;
                        projData.VolumeName = volumeNameStr;
                    }

                    return volumeNameStr;
                }
                else
                {
                    return string.Empty;
                }
            }
            // Writes the same value to Label and VolumeName, so the getter's fallback chain reads
            // them consistently afterwards. It requires an open project whose data object
            // implements IDSProjectData, because the cast result is used directly.
            set
            {
                IDSProjectData projData = DVDProjectManager.Inst.ProjectDataObj as IDSProjectData;
                projData.Label = value;
                projData.VolumeName = value;

                OnPropertyChanged("DiscVolumeName");
            }
        }
        #endregion

        #region Member
        /// <summary>
        /// Combined with _IsDiscOverflow in EnableBurning. It starts true and is changed by media
        /// events and by the burn and erase outcomes.
        /// </summary>
        private bool _IsDiscReady = true;
        private bool _IsDiscOverflow = false;
        private string _ProjectTypeLabel;
        private string _ProjectFileName;
        /// <summary>
        /// Cast to TransferPackage.TitleTransfer by TransferVideoToNewProject whenever it is
        /// non-null.
        /// </summary>
        private object _TransferVideoFromCommandLine;
        private ObservableCollection<KeyValuePair<string, MyDVDProjectType>> _ProjectTypeSource;

        /// <summary>
        /// These three data objects are created once and never reassigned here; only their contents
        /// change, so bindings to ProgressData, CompleteData and ErrorData keep working across
        /// burns.
        /// </summary>
        private ProgressInfo _ProgressData = new ProgressInfo();
        private CompleteInfo _CompleteData = new CompleteInfo();
        private ErrorInfo _ErrorData = new ErrorInfo();
        /// <summary>
        /// Stage of the current operation. The burner callbacks read it to pick panel texts, and
        /// OnBurningStateChanged advances it from EraseDisc to BurnDisc. It is reset to Unknown
        /// when a task finishes.
        /// </summary>
        private BurnTask _BurnTask = BurnTask.Unknown;
        /// <summary>
        /// Replaced by a new one-shot timer at each delayed stage; each Tick handler stops it first
        /// so the stage runs only once.
        /// </summary>
        private DispatcherTimer _DelayTimer;
        /// <summary>
        /// Set by OnBurningError; once set, OnBurningProgress stops updating the text and percent.
        /// Cleared only by ResetStatusFlag at the start of a task.
        /// </summary>
        private bool _HasError = false;
        /// <summary>
        /// Set by CancelBurning, or by a user-cancel state when the last project type is Blu-ray.
        /// It routes the final DONE state into the cleanup branch.
        /// </summary>
        private bool _CancelByUser = false;
        private UIStateType _BurningUIState = UIStateType.Normal;
        private bool _EnableView = true;
        #endregion

        #region Constructor
        public Action AppLoadedForCommandLineAction;

        public Func<bool> BeforeSwitchWorkViewDelegate;
        
        /// <summary>
        /// The IsDiscReady setter raises EnableBurning, so bindings start with burning enabled.
        /// </summary>
        public DVDMakerViewModelBase(IApplicationController appController) : base(appController)
        {
            IsDiscReady = true;
            ProjectFileName = string.Empty;
        }
        #endregion

        #region Property and Event
        
        //Why not use default binding? Because we maybe close the window in code.
        //So if put the fakepic into our window. It won't be destoryed.
        private System.Windows.Media.ImageSource _FakePic;

        /// <summary>
        /// Set-only and private. Unlike IsDiscOverflow, it raises EnableBurning on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        private bool IsDiscReady 
        { 
           set
            {
                _IsDiscReady = value;

                OnPropertyChanged("EnableBurning");   
            }
        }

        /// <summary>
        /// Notifies only on a real change, so repeated overflow reports do not re-raise
        /// EnableBurning.
        /// </summary>
        public bool IsDiscOverflow
        {
            set
            {
                if (_IsDiscOverflow != value)
                {
                    _IsDiscOverflow = value;
                    OnPropertyChanged("EnableBurning");
                }
            }
        }

        /// <summary>
        /// True only when a disc is reported ready and the project does not overflow it.
        /// </summary>
        public bool EnableBurning { get { return _IsDiscReady && !_IsDiscOverflow; } }

        public string ProjectTypeLabel
        {
            get { return _ProjectTypeLabel; }
            set { SetProperty<string>(ref _ProjectTypeLabel, value, "ProjectTypeLabel"); }
        }

        public string ProjectFileName
        {
            get { return _ProjectFileName; }
            // Raises no change notification, so bound views do not see later updates.
            set { _ProjectFileName = value; }
        }

        public string ProjectFolderFromCommandLine { get; set; }

        public bool IsOpenProjectFromCommandLine { get; set; }

        public object TransferVideoFromCommandLine
        {
            get { return _TransferVideoFromCommandLine; }
            set
            {
                SetProperty<object>(ref _TransferVideoFromCommandLine, value, "TransferVideoFromCommandLine");
               // The second flag passed is true only when the value is cleared, so the window's
               // state follows whether a transfer object is pending.
               _AppController.EnableAppWnd(true, value == null, false);
            }
        }

        public bool TransferVideoToNewProject
        {
            get
            {
                // Expects the stored object to be a TransferPackage.TitleTransfer, because the
                // as-cast result is called directly.
                if (TransferVideoFromCommandLine != null)
                {
                    return (TransferVideoFromCommandLine as TransferPackage.TitleTransfer).TransferToNewProject();
                }

                return false;
            }
        }

        /// <summary>
        /// Uses case-sensitive substring checks, and "BluRay_" is tested first. "AVCHD_x" gives
        /// AVCHDProject, while "bluray_x" or any other string falls back to DVDProject.
        /// UltraHDBlurayProject is never returned, and a null argument throws.
        /// </summary>
        internal MyDVDProjectType GetDiscTypeFromTransferString(string discTypeString)
        {
            MyDVDProjectType type = MyDVDProjectType.DVDProject;
            if (0 <= discTypeString.IndexOf("BluRay_"))
            {
                type = MyDVDProjectType.BlurayProject;
            }
            else if (0 <= discTypeString.IndexOf("AVCHD"))
            {
                type = MyDVDProjectType.AVCHDProject;
            }

            return type;
        }

        public ObservableCollection<KeyValuePair<string, MyDVDProjectType>> ProjectTypeList
        {
            get { return _ProjectTypeSource; }
            set { SetProperty<ObservableCollection<KeyValuePair<string, MyDVDProjectType>>>(ref _ProjectTypeSource, value, "ProjectTypeList"); }
        }

        /// <summary>
        /// "16x9" anywhere in the path wins and gives DVD16x9. Otherwise a file name containing
        /// "hd_" gives HD, and anything else gives DVD4x3; a null or empty path gives DVD16x9. For
        /// example, "themes/16x9/hd_blue" returns DVD16x9, while "themes/hd_blue" returns HD.
        /// </summary>
        protected UEMenuStyle CheckMenuStyleByName(string themePath)
        {
            if (themePath != null && themePath.Length > 0)
            {
                string themeFileName = Path.GetFileNameWithoutExtension(themePath);
                string themePath2 = Path.GetDirectoryName(themePath);
                // The whole path is searched here, folders included, while the "hd_" test below
                // looks only at the file name without its extension.
                bool isStandardRatio = themePath.IndexOf("16x9") >= 0;
                if (!isStandardRatio)
                {
                    if (themeFileName.IndexOf("hd_") >= 0)
                        return UEMenuStyle.HD;
                }

                return isStandardRatio ? UEMenuStyle.DVD16x9 : UEMenuStyle.DVD4x3;
            }

            return UEMenuStyle.DVD16x9;
        }

        public ProgressInfo ProgressData { get { return _ProgressData; } }

        public CompleteInfo CompleteData { get { return _CompleteData; } }

        public ErrorInfo ErrorData { get { return _ErrorData; } }

        /// <summary>
        /// Raises a change on every set. Values other than Normal show the matching burn panel, and
        /// Normal returns to the work view.
        /// </summary>
        public UIStateType BurningUIState
        {
            set
            {
                _BurningUIState = value;
                OnPropertyChanged("BurningUIState");
            }

            get { return _BurningUIState; }
        }

        /// <summary>
        /// Besides notifying, it forwards the new value as the second EnableAppWnd flag, so the
        /// view and the application window are enabled or disabled together.
        /// </summary>
        public bool EnableView
        {
            set
            {
                _EnableView = value;
                OnPropertyChanged("EnableView");
                if(_EnableView)
                    _AppController.EnableAppWnd(true, true, false);
                else
                    _AppController.EnableAppWnd(true, false, false);
            }

            get { return _EnableView; }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Returns 0 when there is no project or when the project has at least one title. A project
        /// with no titles returns E_RPLS_RECORD_TITLE_FIRST, which callers turn into an error
        /// message.
        /// </summary>
        private uint ValidateProject()
        {
            if (DVDProjectManager.Inst.ProjectDataObj != null)
            {
                IDSProjectData projData = DVDProjectManager.Inst.ProjectDataObj as IDSProjectData;
                if (projData.TitleCount == 0)
                {
                    return VideoCoreError.E_RPLS_RECORD_TITLE_FIRST;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads at most count UTF-16 units and stops at the first zero terminator. Each unit is
        /// truncated to its low byte and decoded as ASCII, and bytes above 0x7F decode as '?'. For
        /// example, {'L','G',0,'X'} with count 4 gives "LG". A count larger than the array throws.
        /// </summary>
        private string ConvertUShortArrayToString(ushort[] array, int count)
        {
            byte[] tmpArr = new byte[count];
            int tmpCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (array[i] == 0)
                {
                    break;
                }
                tmpCount++;
                tmpArr[i] = (byte)array[i];
            }

            return System.Text.Encoding.ASCII.GetString(tmpArr, 0, tmpCount);
        }

        /// <summary>
        /// A DVD or AVCHD project accepts a drive that has any one of seven media bits set, and a
        /// Blu-ray or UHD project accepts a drive that has either of two. Any other project type is
        /// rejected. For example, dwMediaTypes 0x20000 is rejected for a DVD project but accepted
        /// for Blu-ray.
        /// </summary>
        private bool IsDriveCompatibleWithProject(uint supportMediaType, MyDVDProjectType type)
        {
            if (type == MyDVDProjectType.DVDProject || type == MyDVDProjectType.AVCHDProject)
            {
                if ((supportMediaType & 0x400u) != 0x400u &&
                    (supportMediaType & 0x800u) != 0x800u &&
                    (supportMediaType & 0x1000u) != 0x1000u &&
                    (supportMediaType & 0x200u) != 0x200u &&
                    (supportMediaType & 0x2000u) != 0x2000u &&
                    (supportMediaType & 0x80u) != 0x80u &&
                    (supportMediaType & 0x100u) != 0x100u)
                {
                    return false;
                }

                return true;
            }
            else if (type == MyDVDProjectType.BlurayProject || type == MyDVDProjectType.UltraHDBlurayProject)
            {
                if ((supportMediaType & 0x20000u) != 0x20000u &&
                     (supportMediaType & 0x40000u) != 0x40000u)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true with a drive letter byte when one compatible drive exists or the user picks
        /// one. It returns true with 0 when the user closes the dialog, after the UI has already
        /// been reset, and callers treat 0 as a silent stop. It returns false with 0 when no
        /// compatible drive was found.
        /// </summary>
        private bool SelectTargetDrive(out byte drive)
        {
            //Show driver selection UI to user.
            DriveSelectionViewModel vm = new DriveSelectionViewModel(_AppController);
            vm.DriveStrings = new ObservableCollection<string>();
            DSDriveInfo driverInfo;
            List<DSDriveInfo> driverList = new List<DSDriveInfo>();
            bool gotDrive = Burner.GetInstance().GetFirstDriveInfo(out driverInfo);
            // A zero first path unit marks the end of the list; gotDrive is not consulted.
            while (driverInfo.wszPath[0] > 0)
            {
                if (IsDriveCompatibleWithProject(driverInfo.dwMediaTypes, DVDProjectManager.Inst.ProjectType))
                {
                    driverList.Add(driverInfo);
                    // Each entry reads "Manufacturer (E:)". Only the first path unit is converted
                    // to form the drive letter.
                    vm.DriveStrings.Add(string.Format("{0} ({1}:)", ConvertUShortArrayToString(driverInfo.wszManufacturer, driverInfo.wszManufacturer.Length), ConvertUShortArrayToString(driverInfo.wszPath, 1)));
                }
                try
                {
                    gotDrive = Burner.GetInstance().GetNextDriveInfo(out driverInfo);
                }
                catch (Exception e)
                {
                    //Exception thrown when the last one read done.
                    break;
                }
            }

            // The dialog appears only when there is a real choice, with the first compatible drive
            // preselected.
            if (driverList.Count > 1)
            {
                vm.SelectedDriveIdx = 0;

                bool? ret = _AppController.WindowService.ShowDialog("DriveSelection", vm);
                if (ret.Value == false)
                {
                    // The Unknown task takes ResetBurningUI's Unknown branch, which calls
                    // OnBurningUIHidden and restores the normal view.
                    ResetBurningUI(BurnTask.Unknown, UIStateType.Normal, null, null);
                    drive = 0;
                    return true;
                }
                else
                {
                    // SelectedDriveIdx indexes driverList, which is kept in the same order as
                    // DriveStrings.
                    drive = (byte)driverList[vm.SelectedDriveIdx].wszPath[0];
                    return true;
                }
            }
            else
            {
                if (driverList.Count == 1)
                {
                    drive = (byte)driverList[0].wszPath[0];
                    return true;
                }
                else
                {
                    drive = (byte)0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Clears the error and cancel flags. Only for exactly AdvancedDVDMakerViewModel with the
        /// menu tree hidden, it then swaps the live menu editor for its snapshot before the burn
        /// panel covers the view. Because the type test is exact, derived types skip the swap.
        /// </summary>
        internal virtual void PrepareBurning() 
        {
            ResetStatusFlag();

            //Open the floating window.
            if (this.GetType() == typeof(AdvancedDVDMakerViewModel))
            {
                AdvancedDVDMakerViewModel vm = this as AdvancedDVDMakerViewModel;
                
                if (!vm.ShowMenuTreeView)
                {
                    ShowFakePic(true, false, null);
                }
            }
            
        }

        private uint InternalBurnProject(byte driverByte)
        {
            IDSProjectData projData = DVDProjectManager.Inst.ProjectDataObj as IDSProjectData;

            Burner burner = Burner.GetInstance();

            projData.TargetType = (uint)DVDProjectTargetType.TargetDevice;
            projData.TargetDrive = string.Format("{0}://", System.Text.Encoding.ASCII.GetString(new byte[] { driverByte }));

            DSDriveInfo driverInfo;
            burner.GetDriveInfo(driverByte, out driverInfo);

            // A drive reporting zero media type, zero free space and zero used space is treated as
            // having no disc. Clearing IsDiscReady also drops EnableBurning.
            if (driverInfo.dwCurrentMediaType == 0 &&
                driverInfo.llFreeSpace == 0 &&
                driverInfo.llUsedSpace == 0)
            {
                IsDiscReady = false;

                return VideoCoreError.E_NO_DSIC_IN_DRIVER;
            }
            else if (driverInfo.bIsErasable > 0 && driverInfo.llUsedSpace > 0)
            {
                return VideoCoreError.E_NEED_ERASE_DSIC;
            }
            else if (driverInfo.bIsErasable > 0 && driverInfo.bIsEmpty == 0 &&
                        (driverInfo.dwCurrentMediaType & 0x40000u) == 0x40000u &&
                        _AppController.LastProjectType == MyDVDProjectType.BlurayProject)
            {
                return VideoCoreError.E_NEED_ERASE_DSIC;
            }

            try
            {
                // From here on, progress, errors and completion arrive through the callbacks that
                // StartBurnTask registered with InitBurner.
                burner.StartBurn(0);
            }
            catch (Exception e)
            {
                //Burner prepare failed.
                return (uint)e.HResult;
            }

            return 0;
        }

        public System.Windows.Media.ImageSource FakePic
        {
            set
            {
                _FakePic = value;
                OnPropertyChanged("FakePic");
            }

            get { return _FakePic; }
        }

        /// <summary>
        /// Always disables the application window and the view first, then fills the data object
        /// for the given task and state, and sets BurningUIState last. Progress expects args[0] as
        /// the drive text (except for InitBurn), ErrorAtStart expects args[0], and
        /// ErrorDuringProgress expects args[0] and args[1]. Task and state pairs without a case
        /// leave the view disabled and BurningUIState unchanged.
        /// </summary>
        private void ResetBurningUI(BurnTask t, UIStateType uiState, object[] args, bool? enableCancel)
        {
            _AppController.EnableAppWnd(true, false, false);
            EnableView = false;

            if (t == BurnTask.BurnISO)
            {
                if (uiState == UIStateType.Progress)
                {
                    // enableCancel must be non-null for BurnISO, BurnDisc and InitBurn progress,
                    // since it is cast directly to bool.
                    ProgressData.IsCancelEnabled = (bool)enableCancel;
                    ProgressData.Percent = 0;
                    ProgressData.Text = _AppController.GetStringResource("Burn_Progress_ISO");
                    ProgressData.AdditionalText = string.Format(_AppController.GetStringResource("Burn_Progress_ISO_Desp"), (string)args[0]);

                    BurningUIState = UIStateType.Progress;
                }
                else if (uiState == UIStateType.Complete)
                {
                    CompleteData.ShowDone = true;
                    CompleteData.Text = _AppController.GetStringResource("Burn_Complete_ISO");

                    BurningUIState = UIStateType.Complete;
                }
                else if (uiState == UIStateType.Cancel)
                {
                    // A cancel is shown through the Complete panel with the cancelled text instead
                    // of a separate state.
                    CompleteData.ShowDone = true;
                    BurningUIState = UIStateType.Complete;
                    CompleteData.Text = _AppController.GetStringResource("Button_Cancelled");
                }
                else if (uiState == UIStateType.ErrorDuringProgress)
                {
                    ErrorData.ErrorButtons = ErrorButtons.OkOnly;
                    ErrorData.Text = (string)args[0];
                    ErrorData.AdvancedText = (string)args[1];
                    BurningUIState = UIStateType.ErrorDuringProgress;
                }
            }
            else if (t == BurnTask.EraseDiscOnly)
            {
                if (uiState == UIStateType.Progress)
                {
                    ProgressData.IsCancelEnabled = false;
                    ProgressData.Percent = 0;
                    ProgressData.Text = _AppController.GetStringResource("Burn_Progress_Erase");
                    ProgressData.AdditionalText = string.Format(_AppController.GetStringResource("Burn_Progress_Disc_Desp"), (string)args[0]);

                    BurningUIState = UIStateType.Progress;
                }
                else if (uiState == UIStateType.Complete)
                {
                    CompleteData.ShowDone = true;
                    CompleteData.Text = _AppController.GetStringResource("Burn_Erase_Completed");

                    BurningUIState = UIStateType.Complete;
                }
                else if (uiState == UIStateType.ErrorAtStart)
                {
                    ErrorData.ErrorButtons = ErrorButtons.OkOnly;
                    ErrorData.Text = (string)args[0];
                    BurningUIState = UIStateType.ErrorAtStart;
                }
                else if (uiState == UIStateType.ErrorDuringProgress)
                {
                    ErrorData.ErrorButtons = ErrorButtons.OkOnly;

                    ErrorData.Text = (string)args[0];
                    ErrorData.AdvancedText = (string)args[1];
                    BurningUIState = UIStateType.ErrorDuringProgress;
                }
            }
            else if (t == BurnTask.EraseDisc)
            {
                if (uiState == UIStateType.Progress)
                {
                    ProgressData.IsCancelEnabled = false;
                    ProgressData.Percent = 0;
                    ProgressData.Text = _AppController.GetStringResource("Burn_Progress_Erase");
                    ProgressData.AdditionalText = string.Format(_AppController.GetStringResource("Burn_Progress_Disc_Desp"), (string)args[0]);

                    BurningUIState = UIStateType.Progress;
                }
                else if (uiState == UIStateType.Cancel)
                {
                    CompleteData.ShowDone = true;
                    BurningUIState = UIStateType.Complete;
                    CompleteData.Text = _AppController.GetStringResource("Button_Cancelled");
                }
                else if (uiState == UIStateType.ErrorDuringProgress)
                {
                    ErrorData.ErrorButtons = ErrorButtons.OkOnly;
                    ErrorData.Text = (string)args[0];
                    ErrorData.AdvancedText = (string)args[1];
                    BurningUIState = UIStateType.ErrorDuringProgress;
                }
            }
            else if (t == BurnTask.BurnDisc)
            {
                if (uiState == UIStateType.Progress)
                {
                    ProgressData.IsCancelEnabled = (bool)enableCancel;
                    ProgressData.Percent = 0;
                    ProgressData.Text = _AppController.GetStringResource("Burn_Progress_Disc");
                    ProgressData.AdditionalText = string.Format(_AppController.GetStringResource("Burn_Progress_Disc_Desp"), (string)args[0]);

                    BurningUIState = UIStateType.Progress;
                }
                else if (uiState == UIStateType.Complete)
                {
                    CompleteData.ShowDone = true;
                    CompleteData.Text = _AppController.GetStringResource("Burn_Complete_Disc");

                    BurningUIState = UIStateType.Complete;
                }
                else if (uiState == UIStateType.Cancel)
                {
                    CompleteData.ShowDone = true;
                    BurningUIState = UIStateType.Complete;
                    CompleteData.Text = _AppController.GetStringResource("Button_Cancelled");
                }
                else if (uiState == UIStateType.ErrorDuringProgress)
                {
                    ErrorData.Text = (string)args[0];
                    ErrorData.AdvancedText = (string)args[1];
                    ErrorData.ErrorButtons = ErrorButtons.OkOnly;
                    BurningUIState = UIStateType.ErrorDuringProgress;
                }
            }
            else if (t == BurnTask.InitBurn)
            {
                if (uiState == UIStateType.Progress)
                {
                    ProgressData.IsCancelEnabled = (bool)enableCancel;
                    ProgressData.Percent = 0;
                    ProgressData.Text = _AppController.GetStringResource("Burn_Init");

                    BurningUIState = UIStateType.Progress;

                }
                else if (uiState == UIStateType.ErrorAtStart)
                {
                    ErrorData.ErrorButtons = ErrorButtons.OkOnly;
                    ErrorData.Text = (string)args[0];
                    BurningUIState = UIStateType.ErrorAtStart;
                }
            }
            else if (t == BurnTask.Unknown)
            {
                // The Unknown task is the only route back to the normal view here, whatever
                // uiState is passed.
                OnBurningUIHidden();
            }
        }

        /// <summary>
        /// Sets the state to Normal at once. For AdvancedDVDMakerViewModel with the menu tree
        /// hidden, it waits one second before re-enabling the view, then pauses the UI thread for
        /// another second before showing the live editor again. Otherwise it enables the view
        /// immediately.
        /// </summary>
        public void OnBurningUIHidden()
        {
            BurningUIState = UIStateType.Normal;

            //Open the floating window.
            if (this is AdvancedDVDMakerViewModel && !(this as AdvancedDVDMakerViewModel).ShowMenuTreeView)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += (s, a) =>
                {
                    timer.Stop();
                    EnableView = true;
                    Thread.Sleep(1000);//To avoid the UI Thread still occupied.
                    // This exact-type test matches PrepareBurning's, so the editor is restored
                    // only where it was swapped out.
                    if (GetType() == typeof(AdvancedDVDMakerViewModel))
                        ShowFakePic(false, null, null);
                };

                timer.Start();
            }
            else
                EnableView = true;
        }

        /// <summary>
        /// The flag is set before Cancel so that progress callbacks stop updating right away. The
        /// cancel button is disabled so that a second request cannot be issued.
        /// </summary>
        public void CancelBurning()
        {
            _CancelByUser = true;
            Burner.GetInstance().Cancel();
            ProgressData.IsCancelEnabled = false;
        }

        private void ResetStatusFlag()
        {
            _HasError = false;
            _CancelByUser = false;
        }

        /// <summary>
        /// Updates are skipped once the Complete panel shows, on abort, after a user cancel, and
        /// when lPercent is 99 or 100; these early returns also skip QueryCancel. Values above 100
        /// are clamped. For example, lPercent 45 with lTotalPercent 130 shows 100 as the total.
        /// </summary>
        private void OnBurningProgress(DSBurnerStates state, int lPercent, int lTotalPercent)
        {
            //In the last
            if (BurningUIState == UIStateType.Complete || state == DSBurnerStates.DSBST_MyDVD_ABORT)
            {
                return;
            }

            if (_CancelByUser || 99 == lPercent)
                return;

            if (lPercent == 100)
            {
                return;
            }

            if (lPercent > 100)
                lPercent = 100;

            string str = string.Format("{0}: {1}%. {2}Total progress: {3}%{4}Driver: {5} Disc: {6}",
                state.ToString("g"),
                lPercent,
                Environment.NewLine,
                lTotalPercent,
                Environment.NewLine,
                ((IDSProjectData)DVDProjectManager.Inst.ProjectDataObj).TargetDrive,
                ((IDSProjectData)DVDProjectManager.Inst.ProjectDataObj).DiscFormat.ToString());
            System.Diagnostics.Debug.WriteLine(str);

            // After an error, the panel keeps the error text, and a total of 0 leaves the previous
            // percent in place.
            if (!_HasError && lTotalPercent > 0)
            {
                if (lTotalPercent > 100)
                    lTotalPercent = 100;

                // Every task other than BurnDisc, erase stages included, gets the ISO caption.
                string resourceKey = "Burn_Progress_ISO";
                if (_BurnTask == BurnTask.BurnDisc)
                {
                    resourceKey = "Burn_Progress_Disc";
                }
                // Only the text assignment goes through the dispatcher; Percent and
                // IsCancelEnabled are set on the calling thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgressData.Text = string.Format("{0} ( {1} )",
                        _AppController.GetStringResource(resourceKey),
                        state.ToString("g"));

                });

                ProgressData.Percent = lTotalPercent;
            }

            try
            {
                // Cancel stays enabled only while the user has not cancelled and the burner is not
                // smart encoding. Any failure of these calls disables it.
                Burner.GetInstance().QueryCancel((uint)state);
                ProgressData.IsCancelEnabled = !_CancelByUser && !Burner.GetInstance().IsSmartEncoding;
            }
            catch (Exception)
            {
                ProgressData.IsCancelEnabled = false;
            }
        }

        /// <summary>
        /// Invoke is synchronous, so the burner callback waits until the panel has been updated on
        /// the UI thread.
        /// </summary>
        private void DispatchOfResetBurningUI(BurnTask t, UIStateType uiState, object[] args, bool? enableCancel)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ResetBurningUI(t, uiState, args, enableCancel);
            });
        }

        /// <summary>
        /// Both texts are formatted from resources: the first with the last state name, the second
        /// with the error description and the raw code. The ErrorDuringProgress panel shows the
        /// current task, and the flag set afterwards makes the final DONE state take the cleanup
        /// branch.
        /// </summary>
        private void OnBurningError(DSBurnerStates lastState, uint dwErrorCode)
        {
            string errorDesp = string.Format(_AppController.GetStringResource("Burn_Error_Desp"),
                lastState.ToString("g"));
            string errorReason = string.Format(_AppController.GetStringResource("Burn_Error_Reason"),
                VideoCoreError.GetErrorDesp(dwErrorCode),
                dwErrorCode);
            DispatchOfResetBurningUI(_BurnTask, UIStateType.ErrorDuringProgress, new object[2] { errorDesp, errorReason }, null);

            System.Diagnostics.Debug.WriteLine(errorDesp + errorReason);
            _HasError = true;
        }

        private void OnBurningStateChanged(DSBurnerStates state, int lCount, int lTotal)
        {
            string str = string.Format("{0} changed.", state.ToString("g"));
            System.Diagnostics.Debug.WriteLine(str);

            // DONE arrives for every outcome, so the flags decide what it means: success, user
            // cancel or error.
            if (state == DSBurnerStates.DSBST_MyDVD_DONE)
            {
                if (!_HasError && !_CancelByUser)
                {
                    // This is an erase that was requested as part of a burn. Once it is done, the
                    // task switches to BurnDisc and the same burner starts writing, with the same
                    // callbacks, without asking the user again.
                    if (_BurnTask == BurnTask.EraseDisc)
                    {
                        _BurnTask = BurnTask.BurnDisc;

                        DispatchOfResetBurningUI(_BurnTask,
                            UIStateType.Progress, 
                            new object[1] { (DVDProjectManager.Inst.ProjectDataObj as IDSProjectData).TargetDrive.Substring(0, 2) },
                            true);
                        Burner.GetInstance().StartBurn(0);
                    }
                    else
                    {
                        if (_BurnTask == BurnTask.EraseDiscOnly)
                        {
                            DispatchOfResetBurningUI(_BurnTask, UIStateType.Complete, null, null);
                            // A freshly erased disc re-enables burning through IsDiscReady.
                            IsDiscReady = true;
                        }
                        else if (_BurnTask == BurnTask.BurnDisc)
                        {
                            // Both branches show the same Complete panel.
                            if (_AppController.LastProjectType == MyDVDProjectType.BlurayProject)
                            {
                                DispatchOfResetBurningUI(_BurnTask, UIStateType.Complete, null, null);
                            }
                            else
                            {
                                DispatchOfResetBurningUI(_BurnTask, UIStateType.Complete, null, null);
                            }
                        }
                        else if (_BurnTask == BurnTask.BurnISO)
                        {
                            DispatchOfResetBurningUI(BurnTask.BurnISO, UIStateType.Complete, null, null);
                            //No need to prompt message box here
                        }
                        else
                        {

                        }                        

                        // Reached by every non-chained completion, so the next task starts from
                        // Unknown.
                        _BurnTask = BurnTask.Unknown;
                    }
                }
                else if (_CancelByUser)
                {
                    IsDiscReady = true;
                    _BurnTask = BurnTask.Unknown;

                    // Cancel and error share the same cleanup: the disc is marked ready again and
                    // any ISO image is removed.
                    ClearBurnTask();
                }
                else if (_HasError)
                {
                    IsDiscReady = true;
                    _BurnTask = BurnTask.Unknown;

                    ClearBurnTask();
                }
            }
            else if (state == DSBurnerStates.DSBST_USER_CANCEL)
            {
                // After an error the error panel stays; otherwise the Cancel panel replaces the
                // progress panel. For a Blu-ray last project, the flag is also set here, so the
                // later DONE goes to cleanup even if CancelBurning was never called.
                if (!_HasError)
                {
                    if (_AppController.LastProjectType == MyDVDProjectType.BlurayProject)
                        _CancelByUser = true;

                    DispatchOfResetBurningUI(_BurnTask, UIStateType.Cancel, null, null);
                }
            }
            else if (state == DSBurnerStates.DSBST_MyDVD_ABORT)
            {
                
            }
        }

        

        /// <summary>
        /// Only media arrival and removal are handled; each toggles IsDiscReady, which re-raises
        /// EnableBurning. All other stages are ignored.
        /// </summary>
        private void onPlasmaEvent(int lStage, int lParam1, int lParam2)
        {
            if (lStage == Burner.GEV_LVM_MEDIA_ARRIVED)
                IsDiscReady = true;
            else if (lStage == Burner.GEV_LVM_MEDIA_REMOVED)
                IsDiscReady = false;
        }

        /// <summary>
        /// Deletes the image file only when the project targets an ISO, the path is set and the
        /// file exists. A failure to delete is swallowed, so cleanup never interrupts the cancel or
        /// error path.
        /// </summary>
        private void ClearBurnTask()
        {
            IDSProjectData projData = DVDProjectManager.Inst.ProjectDataObj as IDSProjectData;
            if (projData != null)
            {
                //Just for temp burning. Otherwise, if burn the disc or burn to hdd or iso file. Don't delete it.
                if (projData.TargetType == (uint)DVDProjectTargetType.TargetISO)
                {
                    if (!string.IsNullOrEmpty(projData.ImagePath))
                    {
                        if (File.Exists(projData.ImagePath))
                        {
                            try
                            {
                                File.Delete(projData.ImagePath);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the play-motion choice in the project manager before opening the modal preview
        /// dialog with a new view model.
        /// </summary>
        public void PreviewDVDProject(object projData, bool playMotion)
        {
            DVDProjectManager.Inst.SetPlayMotion(playMotion);
            _AppController.WindowService.ShowDialog("PreviewProject",
                                                            new PreviewProjectWindowViewModel(_AppController));
        }

        /// <summary>
        /// Forwards directly to the project manager, which applies the theme to the given project
        /// data.
        /// </summary>
        public void ChangeDVDTheme(object projData, string themePath)
        {
            DVDProjectManager.Inst.ApplyThemeToProject(projData, themePath);
        }

        /// <summary>
        /// Forwards directly to the project manager, which applies the button style to the given
        /// project data.
        /// </summary>
        public void ChangeDVDButtonStyle(object projData, string stylePath)
        {
            DVDProjectManager.Inst.ApplyStyleToButton(projData, stylePath);
        }


        /// <summary>
        /// Gets the text editor agent from the hosted menu control and sends it one fixed format
        /// command string.
        /// </summary>
        public void EditDVDText()
        {
            object objTextEditor = AxCDSMenuEditCtrl.GetTextEditorAgent();

            TextEditorAgentLib.IVCETextEditorAgent agent = objTextEditor as TextEditorAgentLib.IVCETextEditorAgent;

            string formatString = "f:<font fontHeight=60></font>";

            agent.EditorFormatCommand(formatString);
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void PreviewDVDProject()
        {
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void SwitchWorkView(bool inSilent, bool needRefreshMenuTree)
        {
        }

        /// <summary>
        /// Attaches (or detaches) this view's handlers of the project events; each work view says which.
        /// </summary>
        public virtual void SetupNotifications(bool bAttach = true)
        {
        }

        /// <summary>
        /// A WindowsFormsHost draws above WPF content, so the host is hidden and a bitmap grabbed
        /// from the editor control's window is shown in its place. Resizing is limited to minimize
        /// while the snapshot is up. The aspect ratio passed in is the host's Width divided by its
        /// Height, for example 800/450 ≈ 1.78.
        /// </summary>
        public void ShowFakePic(bool shown, bool? delayShowIt, EventHandler delayCallback)
        {
            if (shown)
            {
                //Need to resize the image.
                _AppController.GetAppWnd().ResizeMode = ResizeMode.CanMinimize;
                FakePic = UtilityFunction.GrabWindowBitmapToSource(AxCDSMenuEditCtrl.Handle,
                                                                          MenuEditorHost.Width / MenuEditorHost.Height);

                // Only the delayed path hides the host after 500 ms and runs delayCallback. The
                // immediate path hides it at once and never calls the callback.
                if (delayShowIt != null && ((bool)delayShowIt) == true)
                {
                    DispatcherTimer timer = new DispatcherTimer();

                    timer.Tick += (s, a) =>
                    {
                        timer.Stop();
                        MenuEditorHost.Visibility = Visibility.Hidden;

                        if (delayCallback != null)
                            delayCallback(null, null);
                    };
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    timer.Start();
                }
                else
                    MenuEditorHost.Visibility = Visibility.Hidden;
            }
            else
            {
                // Restores resizing and the live editor; FakePic keeps the old bitmap until the
                // next capture.
                _AppController.GetAppWnd().ResizeMode = ResizeMode.CanResize;
                MenuEditorHost.Visibility = Visibility.Visible;
            }

            
        }
        #endregion

        #region Action on Burning

        /// <summary>
        /// EraseDisc is an erase that leads straight into a burn, while EraseDiscOnly stands alone.
        /// InitBurn covers the setup panel before a drive is chosen.
        /// </summary>
        private enum BurnTask
        { 
            Unknown,
            EraseDiscOnly,
            EraseDisc,
            BurnDisc,
            BurnISO,
            InitBurn
        }

        /// <summary>
        /// Burns the open project: the burner is set up on it with this view's handlers, and the
        /// drive is picked a second later (OnBurnProjectTimerTick).
        /// </summary>
        public void BurnDVDProject()
        {
            StartBurnTask(OnBurnProjectTimerTick);
        }

        /// <summary>
        /// Erases the disc of a drive the user picks a second later (OnEraseDiscTimerTick).
        /// </summary>
        public void EraseDisc()
        {
            StartBurnTask(OnEraseDiscTimerTick);
        }

        /// <summary>
        /// The order matters. PrepareBurning clears the flags and swaps in the snapshot, the
        /// InitBurn progress panel appears with cancel disabled, and InitBurner attaches this
        /// view's callbacks to the current project data. Only after that does the one-second timer
        /// run the first stage.
        /// </summary>
        private void StartBurnTask(EventHandler firstStage)
        {
            PrepareBurning();
            ResetBurningUI(BurnTask.InitBurn, UIStateType.Progress, null, false);
            Burner.InitBurner(DVDProjectManager.Inst.ProjectDataObj, OnBurningProgress, OnBurningError, OnBurningStateChanged, onPlasmaEvent);
            _DelayTimer = new DispatcherTimer();
            _DelayTimer.Interval = new TimeSpan(0, 0, 1);
            _DelayTimer.Tick += firstStage;
            _DelayTimer.Start();
        }

        /// <summary>
        /// One-shot first stage of a plain erase: it picks a drive now and checks the disc a second
        /// later.
        /// </summary>
        private void OnEraseDiscTimerTick(object s, EventArgs a)
        {
            _DelayTimer.Stop();

            //Init burner, get the drive info and erase it.
            byte drive = 0;
            try
            {
                bool findOne = SelectTargetDrive(out drive);
                if (!findOne)
                {
                    // False means no drive fits the project type, so the InitBurn error panel
                    // reports that.
                    ResetBurningUI(BurnTask.InitBurn, UIStateType.ErrorAtStart, new string[] { VideoCoreError.GetErrorDesp(VideoCoreError.E_NO_COMPATIBLE_DRIVE) }, null);
                    return;
                }
                else
                {
                    // A drive of 0 means the user closed the selection dialog, and
                    // SelectTargetDrive has already restored the view.
                    if (drive == 0)
                        return;
                }
            }
            catch (Exception e )
            {
                uint hr = (uint)e.HResult;
                // The error panel appears only if _BurnTask has an ErrorAtStart case
                // (EraseDiscOnly or InitBurn). When it is Unknown, the view is simply restored.
                ResetBurningUI(_BurnTask, UIStateType.ErrorAtStart, new string[1] { VideoCoreError.GetErrorDesp(hr) }, null);
                return;
            }

            _DelayTimer = new DispatcherTimer();
            _DelayTimer.Interval = new TimeSpan(0, 0, 1);
            _DelayTimer.Tick += (s1, a1) =>
            {
                _DelayTimer.Stop();

                DSDriveInfo driverInfo;//Get the info again. To avoid anyone modified it.
                Burner.GetInstance().GetDriveInfo(drive, out driverInfo);

                // Set before the checks so that the error panels below and the later DONE callback
                // use the erase-only texts.
                _BurnTask = BurnTask.EraseDiscOnly;
                //Fome erased disc
                if (driverInfo.bIsErasable == 1 && driverInfo.llUsedSpace > 0 ||
                    (driverInfo.bIsErasable == 1 && driverInfo.dwCurrentMediaType == 0x40000u))
                {
                    ProgressData.AdditionalText = string.Format("{0} {1}", _AppController.GetStringResource("Burn_Drive_Label"), drive);

                    ResetBurningUI(_BurnTask,
                                                    UIStateType.Progress,
                                                    new string[1] { System.Text.Encoding.ASCII.GetString(new byte[] { drive }) },
                                                    false);

                    // Completion or failure comes back through OnBurningStateChanged and
                    // OnBurningError.
                    Burner.GetInstance().Erase(drive, 0);
                }
                //The disc can't erase
                else if (driverInfo.bIsErasable == 0 && driverInfo.llUsedSpace > 0)
                {
                    ResetBurningUI(_BurnTask, UIStateType.ErrorAtStart, new string[1] { _AppController.GetStringResource("Burn_Drive_Not_Writable") }, null);
                }
                //There is not disc
                else if (driverInfo.llUsedSpace == 0 && driverInfo.llFreeSpace == 0)
                {
                    ResetBurningUI(_BurnTask, UIStateType.ErrorAtStart, new string[1] { _AppController.GetStringResource("Burn_Drive_Empty") }, null);
                    Burner.GetInstance().Eject(drive);
                }
                //Empty disc need to do nothing.
                else if (driverInfo.llUsedSpace == 0 && driverInfo.llFreeSpace > 0)
                {
                    ResetBurningUI(_BurnTask, UIStateType.ErrorAtStart, new string[] { _AppController.GetStringResource("Burn_Disc_Empty") }, null);
                }
            };

            _DelayTimer.Start();
        }

        /// <summary>
        /// Second stage of the burn flow: a project without titles ends here with ValidateProject's
        /// error; otherwise it picks a drive now, then waits one more second before checking the
        /// disc and starting the burn. InternalBurnProject's result then decides between burning,
        /// offering an erase, or showing an error.
        /// </summary>
        private void OnBurnProjectTimerTick(object s, EventArgs a)
        {
            // Stopping first keeps this stage from running again on the next tick.
            _DelayTimer.Stop();

            // The title check runs before drive selection, so an empty project fails without
            // showing the drive dialog.
            uint invalid = ValidateProject();
            if (invalid != 0)
            {
                ResetBurningUI(BurnTask.InitBurn, UIStateType.ErrorAtStart, new string[] { VideoCoreError.GetErrorDesp(invalid) }, null);
                return;
            }

            byte driverByte = 0;
            try
            {
                bool findOne = SelectTargetDrive(out driverByte);
                if (!findOne)
                {
                    ResetBurningUI(BurnTask.InitBurn, UIStateType.ErrorAtStart, new string[] { VideoCoreError.GetErrorDesp(VideoCoreError.E_NO_COMPATIBLE_DRIVE) }, null);
                    return;
                }
                else
                {
                    if (driverByte == 0)
                        return;
                }
            }
            catch (Exception e)
            {
                // Reset before the error panel, so the next task starts from Unknown.
                _BurnTask = BurnTask.Unknown;
                ResetBurningUI(BurnTask.InitBurn, UIStateType.ErrorAtStart, new string[1] { VideoCoreError.GetErrorDesp((uint)e.HResult) }, null);
                return;
            }

            // Third stage, one second later: the disc is checked and the burn starts.
            _DelayTimer = new DispatcherTimer();
            _DelayTimer.Interval = new TimeSpan(0, 0, 1);
            _DelayTimer.Tick += (s1, a1) =>
            {
                _DelayTimer.Stop();

                //Burn the opened project.
                uint ret = InternalBurnProject(driverByte);
                if (ret == 0)
                {
                    // Set before the panel so that progress callbacks use the disc caption and a
                    // later DONE is treated as a finished burn.
                    _BurnTask = BurnTask.BurnDisc;

                    ResetBurningUI(BurnTask.BurnDisc,
                        UIStateType.Progress,
                        new string[1] { (DVDProjectManager.Inst.ProjectDataObj as IDSProjectData).TargetDrive.Substring(0, 2) },
                        true);
                }
                else
                {
                    if (ret == VideoCoreError.E_NEED_ERASE_DSIC)
                    {
                        IDSProjectData projData = (IDSProjectData)DVDProjectManager.Inst.ProjectDataObj;
                        byte driverByteTmp = Encoding.ASCII.GetBytes(projData.TargetDrive)[0];

                            // A modal message box blocks this timer tick until the user answers.
                            var result = System.Windows.MessageBox.Show(_AppController.GetStringResource("E_NEED_ERASE_DSIC"), "", MessageBoxButton.OKCancel);
                            if (result == MessageBoxResult.Cancel)
                            {
                                // When _BurnTask is Unknown, as after a finished or failed earlier
                                // task, this takes ResetBurningUI's Unknown branch and restores
                                // the view. The disc is then ejected.
                                ResetBurningUI(_BurnTask, UIStateType.Normal, null, null);

                                Burner.GetInstance().Eject(driverByteTmp);
                                return;
                            }
                            else if (result == MessageBoxResult.OK)
                            {
                                // EraseDisc makes the DONE handler start the burn right after the
                                // erase finishes, so erasing and burning chain together.
                                _BurnTask = BurnTask.EraseDisc;
                                ResetBurningUI(_BurnTask,
                                                UIStateType.Progress,
                                                new string[1] { (DVDProjectManager.Inst.ProjectDataObj as IDSProjectData).TargetDrive.Substring(0, 2) },
                                                false);

                                Burner.GetInstance().Erase(driverByteTmp, 0);
                            }
                    }
                    else
                    {
                        // Any other failure code is shown as an InitBurn error with its
                        // description, and the task is reset so the next attempt starts clean.
                        _BurnTask = BurnTask.Unknown;
                        ResetBurningUI(BurnTask.InitBurn, UIStateType.ErrorAtStart, new string[1] { VideoCoreError.GetErrorDesp(ret) }, null);
                    }
                }
            };

            _DelayTimer.Start();
        }
        #endregion
    }
}
