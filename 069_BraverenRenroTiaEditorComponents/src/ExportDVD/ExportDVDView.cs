/*
 * Presents the DVD export model through an ExportDVDControl, whose DataContext is this view, so
 * bindings reach the model through the view's pass-through properties. Every model PropertyChanged
 * is raised again on the view under the same name and also refreshes which disc-related controls
 * are enabled. That refresh sets IsDiscViewEnabled and pushes state to the parent ExportView and
 * to its child view named "TargetDriveView", whose UI element this control hosts once loaded.
 * Initialize subscribes the handlers before calling the base, Shutdown removes them, and disc
 * names typed by the user are stripped of invalid characters when the text box loses focus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class ExportDVDView : View, IViewEnableState
    {
        public const string ViewId = "ExportDVDView";
        /// <summary>
        /// Created once in the constructor, returned as UIElement, and given this view as
        /// DataContext in Initialize.
        /// </summary>
        private ExportDVDControl _userControl;
        /// <summary>
        /// Both flags start true and raise PropertyChanged only on a real change; RefreshDiscUI
        /// drives _isDiscViewEnabled.
        /// </summary>
        private bool _isViewEnabled = true;
        private bool _isDiscViewEnabled = true;

        public ExportDVDView()
        {
            _userControl = new ExportDVDControl();
        }

        #region Properties

        /// <summary>
        /// These read-only properties pass straight through to ExportDVDModel, so they need Model
        /// to implement IExportDVDModel; otherwise ExportDVDModel is null.
        /// </summary>
        public UInt64 FreeSpace
        {
            get { return ExportDVDModel.FreeSpace; }
        }

        public UInt64 UsedSpace
        {
            get { return ExportDVDModel.UsedSpace; }
        }

        public UInt32 FreePlayTime
        {
            get { return ExportDVDModel.FreePlayTime; }
        }

        public UInt32 UsedPlayTime
        {
            get { return ExportDVDModel.UsedPlayTime; }
        }

        public UInt32 MediaPlayTime
        {
            get { return ExportDVDModel.MediaPlayTime; }
        }

        public UInt64 MediaSize
        {
            get { return ExportDVDModel.MediaSize; }
        }

        public UInt32 VideoQuality
        {
            get { return ExportDVDModel.VideoQuality; }
        }

        public ExportParameterValue SelectedTargetSizeType
        {
            get
            {
                return ExportDVDModel.SelectedTargetSizeType;
            }
            set
            {   
                // The model's SelectTargetSizeType runs first; the direct assignment happens only
                // if the selection still differs afterwards.
                ExportDVDModel.SelectTargetSizeType(value);
                // Object.Equals uses ExportParameterValue.Equals, which compares Value only, so an
                // option with the same Value but another Name counts as already selected.
                if (!Object.Equals(ExportDVDModel.SelectedTargetSizeType, value))
                {
                    ExportDVDModel.SelectedTargetSizeType = value;
                }
            }
        }

        public ObservableCollection<ExportParameterValue> TargetSizeTypes
        {
            get
            {
                return ExportDVDModel.TargetSizeTypes;
            }
        }

        public bool IsEnoughSpace
        {
            get
            {
                return ExportDVDModel.IsEnoughSpace;
            }
        }

        public string DiscName
        {
            get
            {
                return ExportDVDModel.DiscName;
            }
            set
            {
                // Writes go through the model's SelectDiscname rather than a property setter,
                // while reads come from DiscName.
                ExportDVDModel.SelectDiscname(value);
            }
        }

        public IList<IExportDeviceWriter> ExportDeviceWriters
        {
            get
            {
                return ExportDVDModel.ExportDeviceWriters;
            }
        }

        public string SelectedDeviceWriterDescription
        {
            get
            {
                return ExportDVDModel.SelectedDeviceWriterDescription;
            }
        }

        public IExportDeviceWriter SelectedExportDeviceWriter
        {
            get
            {
                return this.ExportDVDModel.SelectedExportDeviceWriter;
            }
            set
            {
                // As with DiscName, selection goes through a model method, SelectDeviceWriter.
                this.ExportDVDModel.SelectDeviceWriter(value);
            }
        }

        public IExportDVDModel ExportDVDModel
        {
            // The as cast gives null rather than throwing when the model has another type.
            get { return Model as IExportDVDModel; }
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        #endregion

        #region public methods
        /// <summary>
        /// On load, the target drive view's element is hosted inside this control; the result of
        /// FindParentView is used without a check, so this view must sit under an ExportView.
        /// </summary>
        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            Braveren.AppFramework.WPF.IView targetDriveView = FindParentView(typeof(ExportView)).FindView("TargetDriveView", false);
            // Clearing Content first releases any element this presenter held before the element
            // is assigned again.
            _userControl.TargetDrivePresenter.Content = null;
            _userControl.TargetDrivePresenter.Content = targetDriveView.UIElement;
        }

        private void OnExportDVDModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raising the model's property name lets bindings on this view's like-named
            // properties update.
            OnPropertyChanged(e.PropertyName);

            if (sender is IExportDVDModel)
            {
                RefreshExportDVDView();
            }
        }

        public void RefreshExportDVDView()
        {
            // Nothing is refreshed unless the whole chain from the preset format model to its UI
            // id and operator preset is present.
            if (ExportDVDModel.PresetFormatModel != null &&
                ExportDVDModel.PresetFormatModel.OperatorEditorDescription != null &&
                ExportDVDModel.PresetFormatModel.OperatorEditorDescription.ID != null &&
                ExportDVDModel.PresetFormatModel.OperatorEditorDescription.ID.UI != null &&
                ExportDVDModel.PresetFormatModel.OperatorPreset != null)
            {
                // When JalreVia.GetIPPRegistration returns false, disc controls are enabled only
                // when the preset UI id differs from DVDBDUIGuid, and the target drive controls
                // only when the operator id differs from the operator guid on ExportFormatView;
                // CompareTo == 0 means a match and so disables them.
                if (!Braveren.RenroTia.ElromexTools.JalreVia.GetIPPRegistration())
                {
                    RefreshDiscUI((ExportDVDModel.PresetFormatModel.OperatorEditorDescription.ID.UI.CompareTo(ExportFormatView.DVDBDUIGuid) != 0));
                    RefreshMyDVDUI((ExportDVDModel.PresetFormatModel.OperatorEditorDescription.ID.Operator.CompareTo(ExportFormatView.MyDVDBDOperatorGuid) != 0));
                }
                else
                {
                    RefreshDiscUI(true);
                    RefreshMyDVDUI(true);
                }
            }
        }

        /// <summary>
        /// Updates this view's flag, then lets the parent ExportView, if it is one, update its disc
        /// buttons to the same state.
        /// </summary>
        private void RefreshDiscUI(Boolean isState)
        {
            IsDiscViewEnabled = isState;

            IView exportView = this.FindParentView(typeof(ExportView));
            
            if (exportView != null &&
                exportView is ExportView)
            {
              (exportView as ExportView).UpdateDiscButtonsState(isState);
            }
        }

        /// <summary>
        /// Forwards the state to the sibling "TargetDriveView"; as in OnUserControlLoaded, the
        /// parent lookup is used without a null check.
        /// </summary>
        private void RefreshMyDVDUI(Boolean isState)
        {
            IView targetDriveView = FindParentView(typeof(ExportView)).FindView("TargetDriveView", false);

            if (targetDriveView != null &&
                targetDriveView is TargetDriveView)
            {
                (targetDriveView as TargetDriveView).RefreshMyDVDUI(isState);
            }
        }

        public override void Initialize(MVCInfo info)
        {
            // Register to the events
            this.ExportDVDModel.PropertyChanged += new PropertyChangedEventHandler(OnExportDVDModelPropertyChanged);
            _userControl.Loaded += new RoutedEventHandler(OnUserControlLoaded);
            _userControl.DiscNameTextBox.LostFocus += new RoutedEventHandler(OnDiscNameTextBoxLostFocus);

            _userControl.DataContext = this;
            // now call the base initialize.
            // note that the order switch is different than from a lot of code example...
            // that's because we intentionally prevent the model updates, until the repsectiove
            // view logic is finished. 
            // this prevents, that the model sends update notifications to views, which are
            // only half initialzed and this way prevents a hosts of issues. 
            // to follow this guideline strictly, all UI initialization statements should go above this line
            base.Initialize(info);
        }

        /// <summary>
        /// Returns the operating system's invalid file name characters followed by '&amp;' and
        /// '\''; if the OS list has n characters, the array has n + 2.
        /// </summary>
        private char[] GetInvalidChars()
        {
            // invalid chars from the OS
            int numStandardChars = System.IO.Path.GetInvalidFileNameChars().Length;

            // our own invalid chars set
            char[] ourChars = "&'".ToCharArray();

            // create an array with the sum of invalid chars from the OS 
            // and our invalid chars that we must check for ourselves
            char[] newChars = new char[numStandardChars + ourChars.Length];
            System.IO.Path.GetInvalidFileNameChars().CopyTo(newChars,0);
            // add our invalid chars to the list
            Array.Copy(ourChars,0, newChars,numStandardChars, ourChars.Length);
            return newChars;
        }

        /// <summary>
        /// Removes invalid characters from the provided name
        /// </summary>
        /// <param name="name">name that may hold invalid characters</param>
        /// <returns>name without invalid characters</returns>
        private string MakeValidName(string name)
        {
            // Null or empty input is returned as it is.
            if (String.IsNullOrEmpty(name)) return name;
            
            string newName = name;
            int idx = 0;
            char[] invalidChars = GetInvalidChars();

            // Every occurrence of each invalid character is removed, one at a time; for example
            // "Holiday&Trip's" becomes "HolidayTrips".
            foreach (char invalidChar in invalidChars)
            {
                while ((idx = newName.IndexOf(invalidChar)) >= 0)
                {
                    newName = newName.Remove(idx, 1);
                }
            }

            return newName;
        }

        private void OnDiscNameTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // If the text box is empty, DiscName is then set to the model's DefaultDiscName,
            // replacing the value assigned just above.
            DiscName = MakeValidName(_userControl.DiscNameTextBox.Text);
            if (String.IsNullOrEmpty(_userControl.DiscNameTextBox.Text))
                DiscName = ExportDVDModel.DefaultDiscName;
        }

        public override void Shutdown()
        {
            // Removing a newly created delegate still unsubscribes, because delegates compare
            // equal when they share the same target and method.
            ExportDVDModel.PropertyChanged -= new PropertyChangedEventHandler(OnExportDVDModelPropertyChanged);
            _userControl.Loaded -= new RoutedEventHandler(OnUserControlLoaded);
            _userControl.DiscNameTextBox.LostFocus -= new RoutedEventHandler(OnDiscNameTextBoxLostFocus);

            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        #endregion

        #region IViewEnableState Members

        /// <summary>
        /// Changing the value raises PropertyChanged for IsViewEnabled; assigning the current value
        /// does nothing.
        /// </summary>
        public bool IsViewEnabled
        {
            get
            {
                return _isViewEnabled ;
            }

            set
            {
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }

        public bool IsDiscViewEnabled
        {
            get
            {
                return _isDiscViewEnabled;
            }

            set
            {
                if (value != _isDiscViewEnabled)
                {
                    _isDiscViewEnabled = value;
                    OnPropertyChanged("IsDiscViewEnabled");
                }
            }
        }
        #endregion
    }
}
