/*
 * Builds the inspector panel for resetting the application and for backing up or restoring the
 * library and the control panel settings. The constructor lays out fixed labels and text.
 * OnActivate rebuilds five buttons each time the panel is shown, and all of them call one handler
 * that tells them apart by property ID. Backups are written at once. Reset and restore only stage
 * a choice and disable the matching buttons. The title buttons are refreshed through a
 * HasPanelUnsavedChanges notification after each press.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetWatcherService;
using Desktop;

namespace DesktopNS
{
    /// <summary>
    /// Settings panel for resetting the application and for backing up or restoring the library and
    /// the settings. Reset and restore choices are only staged here in static fields and handed to
    /// JalreVia in ApplyChanges.
    /// </summary>
    class ResetRalveTiaInspectorControlPanelModel : InspectorControlPanelModel, IResetRalveTiaInspectorControlPanelModel, IPublicInterface
    {
        private static readonly Guid _guid = new Guid("183CE9F1-7568-481B-9279-D990EE6248A8");
        private static String ValuePropertyHeaderId = "ValuePropertyHeader";
        private static String ValuePropertyTextId = "ValuePropertyText";
        private static String ValuePropertyHeaderFrameId = "ValuePropertyHeaderFrame";
        private static int SpaceNumber = 128;
        private static String _showResetRalveTiaControlPanelId = "ShowResetRalveTiaControlPanel";
        private static String _showBackupLibraryId = "ShowBackupLibrary";
        private static String _showRestoreLibraryId = "ShowRestoreLibrary";
        private static String _showBackupControlPanelId = "ShowBackupControlPanel";
        private static String _showRestoreControlPanelId = "ShowRestoreControlPanel";
        /// <summary>
        /// Target width in characters that ButtonStringChange pads captions toward.
        /// </summary>
        private const int BUTTONSPACENUMBER = 21;
        /// <summary>
        /// Static, so the staged choices survive the model being recreated and are shared by every
        /// instance. Each restore flag goes with the path field of the same kind below.
        /// </summary>
        private static Boolean IsTmpResetPinnacle = false;
        private static Boolean IsTmpRestoreLibrary = false;
        private static Boolean IsTmpRestoreControlPanelSettings = false;
        /// <summary>
        /// Empty until a file is chosen in a restore dialog, or until CancelChanges reloads a path
        /// from JalreVia.
        /// </summary>
        private static String TmpCPRestoreFilePath = String.Empty;
        private static String TmpLibRestoreFilePath = String.Empty;
        public override Guid Id
        {
            get { return _guid; }
        }

        #region Constructors

        public ResetRalveTiaInspectorControlPanelModel()
        {
            // The order of this bag matters. OnActivate inserts the reset button at index 3 and
            // the library buttons before the last item, so this layout decides where each button
            // lands.
            ValuePropertyBag valuePropertyBag = new ValuePropertyBag("ResetAndBackupRalveTia");
            //ResetPinnacle
            ValuePropertyNonSerializableLabel valuePropertyLabel = new ValuePropertyNonSerializableLabel(
                ValuePropertyHeaderId, "", "", "", true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName);
            // The same empty label instance is added several times further down as a spacer.
            valuePropertyBag.Add(valuePropertyLabel);
            ValuePropertyNonSerializableString valuePropertyInformationHeader = new ValuePropertyNonSerializableString(
                ValuePropertyTextId, "", "", StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.ResetRalveTia.Description"),
                true, true, true, false, typeof(InspectorItemTextBlock).AssemblyQualifiedName);
            valuePropertyBag.Add(valuePropertyInformationHeader);
            ValuePropertyNonSerializableString valuePropertyHeaderFrame = new ValuePropertyNonSerializableString(
                ValuePropertyHeaderFrameId, "", "", StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.ResetRalveTia.Hint"),
                true, true, true, false, typeof(InspectorItemTextBlock).AssemblyQualifiedName);
            valuePropertyBag.Add(valuePropertyHeaderFrame);
            valuePropertyBag.Add(valuePropertyLabel);
            valuePropertyBag.Add(valuePropertyLabel);
            //Cp and Library
            ValuePropertyNonSerializableLabel valuePropertyTitleLabel = new ValuePropertyNonSerializableLabel(
                ValuePropertyHeaderId, StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.Title"), StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.Title"),
                "", true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName);
            // Marks this label as the heading of the backup section.
            valuePropertyTitleLabel.IsHeaderSection = true;
            valuePropertyBag.Add(valuePropertyTitleLabel);
            valuePropertyInformationHeader = new ValuePropertyNonSerializableString(
                ValuePropertyTextId, "", "", StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.Description"),
                true, true, true, false, typeof(InspectorItemTextBlock).AssemblyQualifiedName);
            valuePropertyBag.Add(valuePropertyInformationHeader);
            valuePropertyBag.Add(valuePropertyLabel);
            valuePropertyBag.Add(valuePropertyLabel);
            

            PropertyBag = valuePropertyBag;
            
            // Registers this instance under the interface so other code can obtain it through
            // PublicInterface.
            PublicInterface.Publish<IResetRalveTiaInspectorControlPanelModel>(this);
        }

        #endregion
        public override void OnActivate()
        {
            ValuePropertyBag _bag = PropertyBag;
            // Index 3 is just after the hint text. The constructor's bag is: label, description,
            // hint, label, label, heading, description, label, label.
            int _startNumber = 3; //start index for the buttons
            ValuePropertyTrigger _trigger;
            // The old triggers are removed first. This stops repeated activations from adding
            // duplicate buttons, and it lets the insert positions below be computed on the
            // constructor's layout.
            _trigger = (ValuePropertyTrigger)_bag.GetProperty(_showResetRalveTiaControlPanelId);
            if (_trigger != null)
            {
                _bag.RemoveProperty(_trigger);
            }
            _trigger = (ValuePropertyTrigger)_bag.GetProperty(_showBackupLibraryId);
            if (null != _trigger)
            {
                _bag.RemoveProperty(_trigger);
            }
            _trigger = (ValuePropertyTrigger)_bag.GetProperty(_showRestoreLibraryId);
            if  (null != _trigger)
            {
                _bag.RemoveProperty(_trigger);
            }
            _trigger = (ValuePropertyTrigger)_bag.GetProperty(_showBackupControlPanelId);
            if (null != _trigger)
            {
                _bag.RemoveProperty(_trigger);
            }
            _trigger = (ValuePropertyTrigger)_bag.GetProperty(_showRestoreControlPanelId);
            if (null != _trigger)
            {
                _bag.RemoveProperty(_trigger);
            }


            string valuePropertyTriggerCategory = string.Empty;
            string _reseterPinnacleString = ButtonStringChange( StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.ResetRalveTia"));
            // The negated staged flag is passed where the backup buttons pass true, so a reset
            // that is already staged is reflected when the button is rebuilt.
            _trigger = new ValuePropertyTrigger(_showResetRalveTiaControlPanelId, valuePropertyTriggerCategory, null
                , _reseterPinnacleString, true, !IsTmpResetPinnacle, false, null, OnShowResetAndBackupRalveTiaControlPanel);
            _bag.InsertProperty(_trigger, _startNumber);
            
            //Library
            _reseterPinnacleString =ButtonStringChange( StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.Library"));
            _trigger = new ValuePropertyTrigger(_showBackupLibraryId, valuePropertyTriggerCategory, null
                , _reseterPinnacleString, true, true, false, null, OnShowResetAndBackupRalveTiaControlPanel);
            // Count - 1 puts the button before the final spacer label. With the reset button added
            // the count is 10, so backup goes to index 9. Restore then sees a count of 11 and goes
            // to index 10, which keeps backup before restore.
            if (_bag.ValuePropertyList.Count > 1)
            {
                _bag.InsertProperty(_trigger, _bag.ValuePropertyList.Count - 1);
            }
            
            _reseterPinnacleString =ButtonStringChange( StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestoreRalveTia.Library"));
            _trigger = new ValuePropertyTrigger(_showRestoreLibraryId, valuePropertyTriggerCategory, null
                , _reseterPinnacleString, true, !IsTmpRestoreLibrary, false, null, OnShowResetAndBackupRalveTiaControlPanel);
            if (_bag.ValuePropertyList.Count > 1)
            {
                _bag.InsertProperty(_trigger, _bag.ValuePropertyList.Count - 1);
            }
            //Cp
            _reseterPinnacleString =ButtonStringChange( StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.ControlPanel"));
            _trigger = new ValuePropertyTrigger(_showBackupControlPanelId, valuePropertyTriggerCategory, null
                , _reseterPinnacleString, true, true, false, null, OnShowResetAndBackupRalveTiaControlPanel);
            // The control panel buttons are appended after that spacer, at the very end of the
            // bag.
            _bag.Add(_trigger);
            
            _reseterPinnacleString =ButtonStringChange( StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestoreRalveTia.ControlPanel"));
            _trigger = new ValuePropertyTrigger(_showRestoreControlPanelId, valuePropertyTriggerCategory, null
                , _reseterPinnacleString, true, !IsTmpRestoreControlPanelSettings, false, null, OnShowResetAndBackupRalveTiaControlPanel);
            _bag.Add(_trigger);
        }
        
        private string ButtonStringChange( string buttontext)
        {
            // Puts the same number of spaces on each side to centre the text in about 21
            // characters. A 5-character caption gets (21-5)/2 = 8 spaces per side, 21 in all. A
            // 6-character one gets 7 per side, 20 in all. A caption of 20 or more characters gives
            // a count of zero or less, so the loop never runs and the text comes back unpadded.
            int repeatnumber = (BUTTONSPACENUMBER - buttontext.Length)/2;
            String spacestring =String.Empty;
            for (int i = 0; i < repeatnumber; i++)
            {
                spacestring += " ";
            }
            return spacestring + buttontext + spacestring;
        }

        public void OnShowResetAndBackupRalveTiaControlPanel(ValuePropertyBase sender, string propertyname)
        {
            // Notifications named Enabled are ignored; only other notifications are handled as a
            // press.
            if (propertyname == "Enabled" )
            {
                return;
            }
            ValuePropertyBag valuePropertyBag = PropertyBag;
            //Reset RalveTia
            if (sender.ID == _showResetRalveTiaControlPanelId)
            {
                // Reset is only staged here. It disables its own button and both restore buttons
                // but leaves the backup buttons usable. The casts rely on OnActivate having
                // created these triggers.
                IsTmpResetPinnacle = true;
                ValuePropertyTrigger _valueProeprty = (ValuePropertyTrigger) valuePropertyBag.GetProperty(_showResetRalveTiaControlPanelId);
                _valueProeprty.Enabled = false;
                _valueProeprty = (ValuePropertyTrigger)valuePropertyBag.GetProperty(_showRestoreControlPanelId);
                _valueProeprty.Enabled = false;
                _valueProeprty = (ValuePropertyTrigger)valuePropertyBag.GetProperty(_showRestoreLibraryId);
                _valueProeprty.Enabled = false;
            }
            else if (sender.ID  == _showBackupLibraryId)
            {
                string title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia");
                string filter = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.PinnacleLibrary")+"(*.pslibrary)|*.pslibrary";
                // Backups keep the default isRestore of false, so ProcessBackupAndRestore shows a
                // save dialog.
                ProcessBackupAndRestore(title, filter,sender.ID);
            }
            else if (sender.ID == _showRestoreLibraryId)
            {
                string title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestoreRalveTia");
                string filter = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.PinnacleLibrary")+"(*.pslibrary)|*.pslibrary";
                // Restores pass true, so an open dialog is shown and the chosen button is disabled
                // afterwards.
                ProcessBackupAndRestore(title, filter, sender.ID, true);
            }
            else if (sender.ID == _showBackupControlPanelId)
            {
                string title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia");
                string filter = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.ControlPanelSetting")+"(*.pscpsettings)|*.pscpsettings";
                ProcessBackupAndRestore(title, filter, sender.ID);
            }
            else if (sender.ID == _showRestoreControlPanelId)
            {
                string title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestoreRalveTia");
                string filter = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.BackupRalveTia.ControlPanelSetting")+"(*.pscpsettings)|*.pscpsettings";
                ProcessBackupAndRestore(title, filter,sender.ID,true);
            }
            //need this to set title buttons Enable    
            this.OnPropertyChanged("HasPanelUnsavedChanges");
        }

        /// <summary>
        /// Runs a file dialog and then backs up, or stages a restore, depending on which button's
        /// ID is passed in bagId.
        /// </summary>
        private void ProcessBackupAndRestore(string title, string filter, string bagId, bool isRestore = false)
        {
            // The restore title string is reused as the caption of the hint message box.
            string warning = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestoreRalveTia");
            string _hint = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.RestoreHint");

            ValuePropertyBag valuePropertyBag = PropertyBag;
            System.Windows.Forms.FileDialog _dialog;
            if (isRestore)
            {
                _dialog = new System.Windows.Forms.OpenFileDialog();
            }
            else
            {
                _dialog = new System.Windows.Forms.SaveFileDialog();
            }
            _dialog.Title = title;
            _dialog.Filter = filter;
            
            string path = StringTranslator.GetString("Desktop.BackupBraverenPath");
            // The dialog opens in a folder under the user's Personal (Documents) folder, named by
            // a translated string.
            String documentsDesktop = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);
            _dialog.InitialDirectory = documentsDesktop;

            // Any result other than OK, such as a cancelled dialog, leaves every field and button
            // untouched.
            if (_dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (bagId == _showBackupLibraryId)
                {
                    // Backups are written immediately to the chosen file, unlike restores.
                    PSBackupClass.BackupLibrary(_dialog.FileName);
                }
                else if (bagId == _showRestoreLibraryId)
                {
                    // Restore shows the hint and then only records the chosen path and flag; the
                    // file is not read here.
                    BraverenMessageBox.Show(_hint, warning, MessageBoxButton.OK);
                    TmpLibRestoreFilePath = _dialog.FileName;
                    IsTmpRestoreLibrary = true;
                }
                else if (bagId == _showBackupControlPanelId)
                {
                    PSBackupClass.BackupCPSettings(_dialog.FileName);
                }
                else if (bagId == _showRestoreControlPanelId)
                {
                    BraverenMessageBox.Show(_hint, warning, MessageBoxButton.OK);
                    TmpCPRestoreFilePath = _dialog.FileName;
                    IsTmpRestoreControlPanelSettings = true;
                }
                // Only a completed restore disables its button. OnActivate also rebuilds it
                // disabled while the flag stays set, so a second restore of that kind can't be
                // staged until the flag is cleared.
                if (isRestore)
                {
                    ValuePropertyTrigger _valueProeprty = (ValuePropertyTrigger)valuePropertyBag.GetProperty(bagId);
                    _valueProeprty.Enabled = false;
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// Copies the staged flags and paths to JalreVia before base.ApplyChanges runs.
        /// </summary>
        public override bool ApplyChanges()
        {
            // The path fields are copied even when their flag is false.
            JalreVia.IsResetPinnacle = IsTmpResetPinnacle;
            JalreVia.IsRestoreLibrary = IsTmpRestoreLibrary;
            JalreVia.IsRestoreControlPanelSettings = IsTmpRestoreControlPanelSettings;
            JalreVia.RestoreControlPanelFilePath = TmpCPRestoreFilePath;
            JalreVia.RestoreLibraryFilePath = TmpLibRestoreFilePath;
            
            return base.ApplyChanges();
        }

        /// <summary>
        /// Rolls the staged values back to the last applied state held by JalreVia. The
        /// buttons' Enabled state is refreshed on the next OnActivate.
        /// </summary>
        public override bool CancelChanges()
        {
            // After this the static values match JalreVia again, so a later ApplyChanges passes on
            // only choices made after the cancel.
            IsTmpResetPinnacle = JalreVia.IsResetPinnacle;
            IsTmpRestoreLibrary = JalreVia.IsRestoreLibrary;
            IsTmpRestoreControlPanelSettings = JalreVia.IsRestoreControlPanelSettings;
            TmpCPRestoreFilePath = JalreVia.RestoreControlPanelFilePath;
            TmpLibRestoreFilePath = JalreVia.RestoreLibraryFilePath;

            return base.CancelChanges();
        }
        #endregion

        #region IFunctionMenuEntry Members

        /// <summary>
        /// Returns a fixed, untranslated identifier string.
        /// </summary>
        public string Description
        {
            get
            {
                return "ResetPinnacleControlPanel";
            }
        }
        #endregion
    }
}
