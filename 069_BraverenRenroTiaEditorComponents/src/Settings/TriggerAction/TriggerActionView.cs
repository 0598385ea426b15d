/*
 * Adapts a trigger-action model to the WPF panel: the view builds the control, makes itself the
 * control's DataContext and forwards each flag property to the model. Model change notifications
 * are raised again under the same name, so bindings on the view refresh. The model's shutdown
 * request is answered by a modal dialog owned by the root view's window. Initialize must run
 * before the control is used, since the DataContext and hooks are set there; Shutdown removes the
 * same two handlers.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
using Braveren.RenroTia.EditorComponents.Export.Controls;
using Braveren.AppFramework;
using System.ComponentModel;
using Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction
{
    public class TriggerActionView : View, IViewEnableState
    {
        public const string ViewId = "TriggerActionView";
        private TriggerActionControl _userControl;
        private bool _isViewEnabled = true;
        #region IViewEnableState Members

        public bool IsViewEnabled
        {
            get
            {
                return _isViewEnabled;
            }
            set
            {
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged(nameof(IsViewEnabled));
                }
            }
        }
        #endregion

        #region ITrirggerActionView Members
        public bool IsExportMyDVDFile
        {
            get { return TriggerActionModel.IsExportMyDVDFile; }
        }
        public bool EnableAcousticNotification
        {
            get
            {
                return TriggerActionModel.EnableAcousticNotification;
            }
            set
            {
                TriggerActionModel.EnableAcousticNotification = value;
            }
        }

        public bool EnableOpenFolder
        {
            get
            {
                return TriggerActionModel.EnableOpenFolder;
            }
            set
            {
                TriggerActionModel.EnableOpenFolder = value;
            }
        }

        public bool EnableShutdownPC
        {
            get
            {
                return TriggerActionModel.EnableShutdownPC;
            }
            set
            {
                TriggerActionModel.EnableShutdownPC = value;
            }
        }

        public bool EnableAddObjectIntoDatabase
        {
            get
            {
                return TriggerActionModel.EnableAddObjectIntoDatabase;
            }
            set
            {
                TriggerActionModel.EnableAddObjectIntoDatabase = value;
            }
        }
        public bool EnabledStateAddObjectIntoDatabase
        {
            get
            {
                // Unlike the other flags, this one needs the concrete model type; without it, the
                // getter reports true and the setter does nothing.
                TriggerActionModel model = Model as TriggerActionModel;
                return model == null || model.EnabledStateAddObjectIntoDatabase;
            }
            set
            {
                TriggerActionModel model = Model as TriggerActionModel;
                if (model != null)
                    model.EnabledStateAddObjectIntoDatabase = value;
            }
        }
        /// <summary>
        /// Null when Model does not implement ITriggerActionModel; the wrapper properties above
        /// need a non-null model.
        /// </summary>
        public ITriggerActionModel TriggerActionModel
        {
            get { return Model as ITriggerActionModel; }
        }

        #endregion

        #region IView Members

        public TriggerActionView()
        {
            _userControl = new TriggerActionControl();
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // Bindings in the control resolve against this view, so its property names must match
            // the model's for the relay to refresh them.
            _userControl.DataContext = this;

            TriggerActionModel.ShowShutDownDialog += ShowShutDownDialog;
            TriggerActionModel.PropertyChanged += OnTriggerActionModelPropertyChanged;
        }
        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        public override void Shutdown()
        {
            TriggerActionModel.ShowShutDownDialog -= ShowShutDownDialog;
            TriggerActionModel.PropertyChanged -= OnTriggerActionModelPropertyChanged;

            base.Shutdown();
        }

        #endregion
        private void ShowShutDownDialog(object sender, ShutDownEventArgs e)
        {
            ShutDownDialog dialog = new ShutDownDialog();
            dialog.ShowInTaskbar = false;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = Window.GetWindow(FindRootView().UIElement);

            // ShowDialog returns false or null when the dialog is cancelled or closed; only an
            // explicit true sets NeedShutDown, which the model reads after this handler returns.
            e.NeedShutDown = dialog.ShowDialog() == true;
        }
        #region private function

        private void OnTriggerActionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Passes the same name on, so a model change to EnableShutdownPC, for example,
            // refreshes the view's EnableShutdownPC binding.
            OnPropertyChanged(e.PropertyName);
        }
        #endregion


        public ICommand ExportTaskCommand { get; set; }

        /// <summary>
        /// Invoked with a null parameter by the control's queue-button click.
        /// </summary>
        public ICommand AddToQueueCommand { get; set; }

        public UIElement ExportButtonElement { get; set; }
    }
}
