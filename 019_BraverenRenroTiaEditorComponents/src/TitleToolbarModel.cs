/*
 * Backs the title editor toolbar with bindable state: view enabled, playing, position, duration,
 * frame rate, the selected DVD button's name and whether a lone text object is selected. It also
 * provides commands that set the title duration and move the selection through the titler's DVD
 * buttons. Commands and selection refreshes read the titler through Adapter and do nothing while
 * Adapter is null. A duration change becomes a sequence command when the editor was opened from
 * the timeline, and a title command otherwise; both run through CommandSequence. Select-set and
 * select-clear notifications refresh the cached button id that button cycling starts from. A
 * nested transport model switches off the titler's natural render position before each transport
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using ICommand = System.Windows.Input.ICommand;
using TransportModel = Braveren.RenroTia.EditorComponents.ClipEditorComponents.TransportModel;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class TitleToolbarModel: BaseTitleEditorModel, ITitleToolbarModel
    {
        MTime _position = MTime.Zero;
        MTime _duration = new MTime(0d);
        /// <summary>
        /// Holds either the selected button's object name or the localized no-button text kept in
        /// _noButtonSelectedString.
        /// </summary>
        string _selectedButtonName = string.Empty;
        double _frameRate = 30;
        /// <summary>
        /// -1 means no DVD button is selected; ResetModel and UpdateButtonSelection always reset it
        /// together with _isButtonSelected.
        /// </summary>
        int _selectedButtonId = -1;

        public IPixieHelper IsFeatureEnabled
        {
            get
            {
                // Fetched on first read and cached; if the lookup yields null, the ?? retries it
                // on the next read.
                return _isFeatureEnabled ?? ( _isFeatureEnabled = PublicInterface.Get<IPixieHelper>() );
            }
        }

        bool _isViewEnabled;
        /// <summary>
        /// Raises a change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                _isViewEnabled = value;
                OnPropertyChanged("IsViewEnabled");
            }
        }

        IIMGPlayerModel _imgPlayerModel;
        /// <summary>
        /// Unlike the plain flags, this notifies only when a different reference is assigned.
        /// </summary>
        public IIMGPlayerModel IMGPlayerModel
        {
            get { return _imgPlayerModel; }
            set {
                if ( _imgPlayerModel != value ) {
                    _imgPlayerModel = value;
                    OnPropertyChanged( "IMGPlayerModel" );
                }
            }
        }
        ITransportModel _transportModel;
        /// <summary>
        /// Read-only; the instance is created once in the constructor, so bindings never see it
        /// change.
        /// </summary>
        public ITransportModel TransportModel
        {
            get
            {
                return _transportModel;
            }
        }

        bool _isPlaying;
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }
        public MTime Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        public MTime Duration
        {
            get { return _duration; }
            set
            {
                // An equal value returns early, so no change notification is raised.
                if ( _duration == value )
                    return;

                _duration = value;

                OnPropertyChanged("Duration");
            }
        }
        
        bool _isOpenFromTimeline;
        public bool IsOpenFromTimeline
        {
            get { return _isOpenFromTimeline; }
            set
            {
                _isOpenFromTimeline = value;
                OnPropertyChanged("IsOpenFromTimeline");
            }
        }

        bool _isResolutionSettingsAvailable;
        public bool IsResolutionSettingsAvailable
        {
            get { return _isResolutionSettingsAvailable; }
            set
            {
                _isResolutionSettingsAvailable = value;
                OnPropertyChanged("IsResolutionSettingsAvailable");
            }
        }

        ModelCommand _setDurationCommand;
        public ICommand SetDurationCommand
        {
            get { return _setDurationCommand; }
        }
        /// <summary>
        /// Accepts only a string parameter parsed to a double; for example "5" becomes 5.0 and, if
        /// it differs from Duration, is sent to the titler as the new duration.
        /// </summary>
        void SetDurationCommandExecute(object parameter)
        {
            // A null or non-string parameter is ignored without logging.
            if ( !(parameter is string ) )
                return;

            double newDuration;
            try
            {
                newDuration = Convert.ToDouble( parameter as string );
            }
            catch
            {
                ResDebug.wPrintf( RD.User, RD.Error, "invalid value (" + parameter + "), given to " +
                    "command TitleEditor::SetDurationCommand, ignoring request.\n");
                return;
            }

            // Compared after conversion to MTime, so a value equal to the current duration issues
            // no command.
            if ( (MTime)newDuration == Duration )
                //no change
                return;

            if (IsOpenFromTimeline)
            {
                // Without an adapter there is no instance, title object or sequence to address, so
                // nothing is sent.
                if (Adapter == null)
                    return;
                
                // The sequence command targets the adapter's instance, its source title object and
                // the sequence of its view, in single edit mode.
                var cmd = PublicInterface.Get<ICommandRegistry>().CreateCommand<ISetSequenceTitleDurationTitleCommand>();
                cmd.InstanceId = Adapter.IMGInstanceID;
                cmd.Duration = new MTime(newDuration);
                cmd.TitleObjId = Adapter.SourceID;
                cmd.SetSequence(Adapter.ViewID);
                cmd.SetEditMode(SequenceEditMode.Single);
                CommandSequence.Execute(cmd);
            }
            else
            {
                var titleCmd = CreateTitleCommand<ISetDurationTitleCommand>();
                // CreateTitleCommand may yield null, and then the request is dropped.
                if (titleCmd == null)
                    return;

                // The title command takes the raw double, while the sequence branch wraps it in
                // MTime.
                titleCmd.Duration = newDuration;
                CommandSequence.Execute(titleCmd);
            }
        }

        ModelCommand _selectNextButton;
        public ICommand SelectNextButton
        {
            get { return _selectNextButton; }
        }
        void ExecuteSelectNextButton(object parameter)
        {
            DoSelectNextCmd(true);
        }

        ModelCommand _selectPreviousButton;
        public ICommand SelectPreviousButton
        {
            get { return _selectPreviousButton; }
        }
        void ExecuteSelectPreviousButton(object parameter)
        {
            DoSelectNextCmd(false);
        }

        /// <summary>
        /// Chooses an index into the titler's button list and selects the button at that index.
        /// nextButton starts at 0, so the first button is chosen when no button is selected or when
        /// _selectedButtonId is not found in the list.
        /// </summary>
        private void DoSelectNextCmd(bool SelectNext)
        {
            if ( Adapter == null )
                return;

            ///Test Plan
            ///frmSingleM1.bin   : Has 2 buttons named
            ///frmSingleM2.bin   : Has 4 buttons named
            ///AssetFrameMenu.bin: Has no buttons
            ///NoIDMenu.bin      : Has IDs not starting at 1 nor are they sequential

            int nextButton = 0;

            if ( _isButtonSelected )
            {   ///Increment Button Names displayed on toolbar so we know we have capability
                // The loop matches button ids, not indexes, because ids need not start at 1 or be
                // sequential.
                int currentButtonCount = Adapter.Titler.GetDVDButtonCount();

                for (int i = 0; i < currentButtonCount; ++i )
                {
                    if ( Adapter.Titler.GetDVDButton(i) == _selectedButtonId )
                    {   //Found Current Button Name
                        if ( SelectNext  )
                        {
                            // Wraps around: with 4 buttons, Next from index 3 gives 0, and
                            // Previous from index 0 gives 3.
                            if ( i == currentButtonCount -1 )
                            {    //it's last button name, start over with first
                                nextButton = 0;
                                break;
                            }
                            else
                            {    //increment
                                nextButton = i + 1;
                                break;
                            }
                        }
                        else
                        {
                            if ( i == 0 )
                            {    //it's first button name, start over with last
                                nextButton = currentButtonCount - 1;
                                break;
                            }
                            else
                            {    //decrement
                                nextButton = i - 1;
                                break;
                            }
                        }
                    }
                }
            }
            // The index is turned back into a button id; -1 ends the call without selecting
            // anything.
            int indexID = Adapter.Titler.GetDVDButton( nextButton );
            if ( indexID == -1 )
                return;

            List<int> objectIds = new List<int>();
            objectIds.Add( indexID );

            var selectCmd = CreateTitleCommand<ISelectObjectsTitleCommand>();
            if ( selectCmd == null )
                return;

            // Sets Toggle to false and passes the single id. The cached _selectedButtonId changes
            // only when the titler reports the selection change through OnTitleChangedUIThread.
            selectCmd.Toggle = false;
            selectCmd.ObjectIds = objectIds;
            CommandSequence.Execute( selectCmd );
        }

        /// <summary>
        /// The setter is private; only selection refreshes and ResetModel change it.
        /// </summary>
        public string SelectedButtonName
        {
            get { return _selectedButtonName; }
            private set
            {
                _selectedButtonName = value;
                OnPropertyChanged( "SelectedButtonName" );
            }
        }
        /// <summary>
        /// When true, the alignment, positioning and grouping tools are disabled
        /// As soon as a xform transition text is selected.
        /// </summary>
        bool _isTextLayerSelected;
        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public bool IsTextLayerSelected
        {
            get { return _isTextLayerSelected; }
            private set
            {
                if (_isTextLayerSelected != value)
                {
                    _isTextLayerSelected = value;
                    OnPropertyChanged("IsTextLayerSelected");
                }
            }
        }

        /// <summary>
        /// Starts at 30 and notifies on every assignment.
        /// </summary>
        public double FrameRate
        {
            get { return _frameRate; }
            set
            {
                _frameRate = value;
                OnPropertyChanged("FrameRate");
            }
        }
        
        string _durationTimeControlMessage;
        public string DurationTimeControlMessage
        {
            get { return _durationTimeControlMessage; }
            private set
            {
                _durationTimeControlMessage = value;
                OnPropertyChanged("DurationTimeControlMessage");
            }
        }

        string _noButtonSelectedString;
        /// <summary>
        /// True only when, in menu mode, the first selected object belongs to a DVD button;
        /// DoSelectNextCmd looks up _selectedButtonId in the list only while this is set.
        /// </summary>
        bool _isButtonSelected;
        private IPixieHelper _isFeatureEnabled;

        /// <summary>
        /// The Up and Down tooltip properties share the same two localized strings, looked up again
        /// on each read.
        /// </summary>
        public string PART_DownButtonToolTipText
        {
            get { return StringTranslator.GetString(@"TitleEditorComponents.Toolbar.ChangeButtonToolTip"); }
        }

        public string PART_UpButtonToolTipText
        {
            get { return StringTranslator.GetString(@"TitleEditorComponents.Toolbar.ChangeButtonToolTip"); }
        }

        public string PART_DownButtonToolTipCaption
        {
            get { return StringTranslator.GetString(@"TitleEditorComponents.Toolbar.ChangeButtonToolTipCaption"); }
        }

        public string PART_UpButtonToolTipCaption
        {
            get { return StringTranslator.GetString(@"TitleEditorComponents.Toolbar.ChangeButtonToolTipCaption"); }
        }

        /// <summary>
        /// Commands are created before any binding can read them, and the button name starts at the
        /// localized no-button text.
        /// </summary>
        public TitleToolbarModel()
        {
            _setDurationCommand = new ModelCommand( SetDurationCommandExecute, null );
            _noButtonSelectedString = StringTranslator.GetString( "TitleEditorComponents.NoButtonSelected");
            SelectedButtonName = _noButtonSelectedString;
            _selectNextButton = new ModelCommand( ExecuteSelectNextButton, null );
            _selectPreviousButton = new ModelCommand( ExecuteSelectPreviousButton, null );

            // The nested transport model gets this model as its parent so it can reach Adapter.
            // Mark in/out is disabled before it is registered as a nested model.
            _transportModel = new TitleToolbarModel.TitleTransportModel( this );
            _transportModel.EnableMarkInOut = false;
            AddNestedModel( _transportModel as Model );
        }
        /// <summary>
        /// Disables the view, clears the button selection state, and zeroes duration and position;
        /// Duration skips its notification when it is already zero.
        /// </summary>
        public override void ResetModel()
        {
            IsViewEnabled = false;

            _isButtonSelected = false;
            _selectedButtonId = -1;
            SelectedButtonName = _noButtonSelectedString;

            Duration = (MTime)0d;
            Position = (MTime)0d;
        }

        /// <summary>
        /// Enables the view, then reads the titler's current selection so the toolbar reflects any
        /// selection made before initialization.
        /// </summary>
        public override void InitializeModel()
        {
            IsViewEnabled = true;
            UpdateButtonSelection();
            UpdateTextSelected();
        }

        public override void OnDocumentSet()
        {
            
        }

        protected override void ForceDocumentUpdate()
        {

        }

        public override string Description
        {
            get { return "Title Toolbar Model"; }
        }

        /// <summary>
        /// Runs base shutdown, registers this instance with MemDebug under the title editor group
        /// as one expected to be collected, and always reports success.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();
            MemDebug.ShouldCollect( this, "TitleEditorModel", typeof(TitleToolbarModel).Name + " Model" );
            return true;
        }

        /// <summary>
        /// Pauses only when both the transport model and its player exist.
        /// </summary>
        public void Pause()
        {
            if ( TransportModel != null && TransportModel.Player != null )
                TransportModel.Player.Pause();
        }

        /// <summary>
        /// Transport model whose toggle play, play forward, play reverse, jump and step first
        /// switch off natural render position, then run the base behaviour.
        /// </summary>
        class TitleTransportModel : TransportModel
        {
            TitleToolbarModel _parent;
            public TitleTransportModel( TitleToolbarModel parent )
            {
                _parent = parent;
            }
            protected override void ExecuteTogglePlay( object parameter )
            {
                LeaveNaturalMode();
                base.ExecuteTogglePlay( parameter );
            }
            protected override void ExecutePlayForwardCommand( object parameter )
            {
                LeaveNaturalMode();
                base.ExecutePlayForwardCommand( parameter );
            }
            protected override void ExecutePlayReverseCommand( object parameter )
            {
                LeaveNaturalMode();
                base.ExecutePlayReverseCommand( parameter );
            }

            public override void ExecuteJump( object parameter )
            {
                LeaveNaturalMode();
                base.ExecuteJump( parameter );
            }
            protected override void ExecuteStep( object parameter )
            {
                LeaveNaturalMode();
                base.ExecuteStep( parameter );
            }
            /// <summary>
            /// Does nothing without a parent or adapter, and calls the setter only when natural
            /// position is currently on.
            /// </summary>
            private void LeaveNaturalMode()
            {
                if ( _parent == null || _parent.Adapter == null )
                    return;

                var imgModel = _parent.Adapter;
                if ( imgModel.Titler.GetRenderNaturalPosition() )
                    imgModel.Titler.SetRenderNaturalPosition( false, true );
            }
        }

        public override void OnTitleChangedUIThread( TitleChangedEventArgs changedArgs )
        {
            // The base handler runs first; afterwards the toolbar refreshes once for each
            // select-set or select-clear entry, so several such entries repeat the refresh.
            base.OnTitleChangedUIThread( changedArgs );

            if ( Adapter == null )
                return;

            foreach ( TitleChangedInfo current in changedArgs.ChangedObjectIds )
            {
                TitlerNotificationTypes type = current.type;

                switch ( type )
                {
                    case TitlerNotificationTypes.SelectSet:
                    case TitlerNotificationTypes.SelectClear:
                        UpdateButtonSelection();
                        UpdateTextSelected();
                        break;
                }
            }
        }

        private void UpdateButtonSelection()
        {
            if ( Adapter == null )
                return;

            // Outside menu mode the cached button state is left as it was.
            if ( !IsMenuMode )
                return;

            // Nothing selected resets the button state to the no-button text and id -1.
            if ( Adapter.Titler.GetSelectedObjectCount() == 0 )
            {   //No Buttons Selected
                _isButtonSelected = false;
                _selectedButtonId = -1;
                SelectedButtonName = _noButtonSelectedString;
                return;
            }

            // Only the first selected object is examined, even when several are selected.
            uint singleSelected = 0;    //assume only one will ever be selected
            int indexID   = Adapter.Titler.GetSelectedObject(singleSelected);

            _isButtonSelected = Adapter.Titler.IsDVDButtonMember( indexID );
            if ( _isButtonSelected )
            {
                // A member stands for its button; where the titler answers -1, the selected object
                // itself is taken as the button.
                int buttonId = Adapter.Titler.GetDVDButtonID( indexID );
                _selectedButtonId = buttonId == -1 ? indexID : buttonId;
                // The displayed name comes from the selected object itself, even when a member
                // resolves to a different button id.
                SelectedButtonName = Adapter.Titler.GetObjectName( indexID );
            }
            else
            {
                _selectedButtonId = -1;
                SelectedButtonName = _noButtonSelectedString;
            }
        }

        private void UpdateTextSelected()
        {
            // True only for exactly one selected object of text type; two selected text objects
            // give false.
            IsTextLayerSelected = Adapter.Titler.GetSelectedObjectCount() == 1
                && Adapter.Titler.GetObjectType(Adapter.Titler.GetSelectedObject(0))
                == TitlerObjectTypes.Text;
        }
    }
}
