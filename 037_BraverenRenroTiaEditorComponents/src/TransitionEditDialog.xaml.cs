/*
 * Hosts a modal dialog for editing one fade-in or fade-out transition on a clip in a sequence
 * track. Invoke resolves the sequence, track and clip from a document selection, sets up frame
 * rate and initial values, then shows the dialog. While it is open, edits go through the supplied
 * command sequence. Document change events are sent back to the UI thread to refresh duration,
 * source and the invert flag. Cancel winds the command sequence back by the number of commands
 * added since the dialog opened; commit keeps them.
 */
using System;
using System.Windows;
using System.Windows.Interop;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.Api;

using System.Windows.Threading;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TransitionEditDialog.xaml
    /// </summary>
    public partial class TransitionEditDialog : BraverenWindow
    {
        #region Private Data

        /// <summary>
        /// Captured from the thread that calls Invoke. OnDocumentChanged uses it to run refreshes
        /// on that thread.
        /// </summary>
        private Dispatcher _uiDispatcher = null;
        private ICommandSequence _commandSequence = null;
        /// <summary>
        /// The command sequence's UndoCount when Invoke set it up. Cancel compares against it to
        /// work out how many commands the dialog added.
        /// </summary>
        private uint _initialUndoCount = 0;
        private IPlayer _player = null;
        private IDocument _document = null;
        private ISequence _sequence = null;
        private ITrack _track = null;
        /// <summary>
        /// Both indexes are filled by GetTrackAndIndex in Invoke. Every track query below uses
        /// _clipIndex to find the clip whose fade is being edited.
        /// </summary>
        private uint _trackIndex = 0;
        private uint _clipIndex = 0;
        private TransitionType _transitionType;
        private IEditActions _editingHandler;
        /// <summary>
        /// Set by UpdateProperty from the transition snapshot. It keeps its previous value when a
        /// snapshot does not expose IAccessProperty.
        /// </summary>
        private IOperatorProperty _property = null;
        private IParameter _invertParameter = null;
        private ModelCommand _editTransitionCommand;
        private ModelCommand _revertTransitionCommand;
        private ModelCommand _setTransitionDurationCommand;
        private ModelCommand _commitDialogCommand;
        private ModelCommand _cancelDialogCommand;

        /// <summary>
        /// The parameter ID that UpdateProperty reads for the invert flag and that
        /// ExecuteRevertTransition writes as a keyframe.
        /// </summary>
        static readonly Int32 _InvertParameterID = 969;

        #endregion

        #region Public Data

        public IImageSource TransitionSource
        {
            get
            {
                return (IImageSource)GetValue(TransitionSourceProperty);
            }
            set
            {
                SetValue(TransitionSourceProperty, value);
            }
        }

        public MTime TransitionDuration
        {
            get
            {
                return (MTime)GetValue(TransitionDurationProperty);
            }
            set
            {
                SetValue(TransitionDurationProperty, value);
            }
        }

        public MTime MaxTransitionDuration
        {
            get
            {
                return (MTime)GetValue(MaxTransitionDurationProperty);
            }
            set
            {
                SetValue(MaxTransitionDurationProperty, value);
            }
        }

        public bool CanEditTransition
        {
            get
            {
                return (bool)GetValue(CanEditTransitionProperty);
            }
            set
            {
                SetValue(CanEditTransitionProperty, value);
            }
        }

        public bool CanRevertTransition
        {
            get
            {
                return (bool)GetValue(CanRevertTransitionProperty);
            }
            set
            {
                SetValue(CanRevertTransitionProperty, value);
            }
        }

        public bool RevertTransition
        {
            get
            {
                return (bool)GetValue(RevertTransitionProperty);
            }
            set
            {
                SetValue(RevertTransitionProperty, value);
            }
        }

        /// <summary>
        /// Runs whenever RevertTransition changes. It assigns the new value back to the same
        /// property.
        /// </summary>
        private static void OnRevertTransitionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TransitionEditDialog transitionEditDialog = d as TransitionEditDialog;
            transitionEditDialog.RevertTransition = (bool)e.NewValue;
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty TransitionSourceProperty =
            DependencyProperty.Register("TransitionSource", typeof(IImageSource), typeof(TransitionEditDialog));

        public static readonly DependencyProperty TransitionDurationProperty =
            DependencyProperty.Register("TransitionDuration", typeof(MTime), typeof(TransitionEditDialog));

        public static readonly DependencyProperty MaxTransitionDurationProperty =
            DependencyProperty.Register("MaxTransitionDuration", typeof(MTime), typeof(TransitionEditDialog));

        public static readonly DependencyProperty CanEditTransitionProperty =
            DependencyProperty.Register("CanEditTransition", typeof(bool), typeof(TransitionEditDialog));

        public static readonly DependencyProperty CanRevertTransitionProperty =
            DependencyProperty.Register("CanRevertTransition", typeof(bool), typeof(TransitionEditDialog));

        /// <summary>
        /// The only registration here with metadata: it defaults to false and wires the change
        /// callback above.
        /// </summary>
        public static readonly DependencyProperty RevertTransitionProperty =
            DependencyProperty.Register("RevertTransition", typeof(bool), typeof(TransitionEditDialog),
            new PropertyMetadata(false, new PropertyChangedCallback(OnRevertTransitionChanged)));

        #endregion

        #region Construction

        /// <summary>
        /// The commands are created before InitializeComponent, so the markup can bind to them as
        /// it loads. Only edit and revert have CanExecute checks; they follow the CanEditTransition
        /// and CanRevertTransition flags.
        /// </summary>
        public TransitionEditDialog()
        {
            _editTransitionCommand = new ModelCommand(this.ExecuteEditTransition, this.CanExecuteEditTransition);
            _revertTransitionCommand = new ModelCommand(this.ExecuteRevertTransition, this.CanExecuteRevertTransition);
            _setTransitionDurationCommand = new ModelCommand(this.ExecuteSetTransitionDuration);
            _commitDialogCommand = new ModelCommand(this.ExecuteCommitDialog);
            _cancelDialogCommand = new ModelCommand(this.ExecuteCancelDialog);

            InitializeComponent();
        }

        #endregion

        #region Commands

        #region Edit Transition

        public System.Windows.Input.ICommand EditTransitionCommand
        {
            get
            {
                return _editTransitionCommand;
            }
        }

        /// <summary>
        /// Opens the player's modal editor for the fade's effect, parented to this dialog's window
        /// handle. If the editor returns a property, it is applied as an effect property set
        /// command through the shared command sequence. That way a later cancel can wind it back.
        /// </summary>
        private void ExecuteEditTransition(object param)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            ID effectID = _transitionType == TransitionType.FadeIn
                ? _track.GetFadeInId(_clipIndex)
                : _track.GetFadeOutId(_clipIndex);
            IOperatorProperty property = _player.EditModal(effectID, _property.ID, windowInteropHelper.Handle);
            // A null result from the editor means there is nothing to apply, so the method returns
            // before any command is created.
            if (property == null)
            {
                return;
            }

            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null)
            {
                return;
            }

            IEffectPropertySetCommand command = registry.CreateCommand<IEffectPropertySetCommand>();
            if (command == null)
            {
                return;
            }

            command.EffectId = effectID;
            // The effect duration comes from the duration time control in the dialog, not from the
            // TransitionDuration property.
            command.EffectDuration = tcDuration.Time;
            command.SetNewProp(property);

            // An exception from Execute is caught and dropped, so the dialog stays open and its
            // displayed state is left as it was.
            try
            {
                _commandSequence.Execute(command);
            }
            catch (Exception)
            { }
        }

        private bool CanExecuteEditTransition(object param)
        {
            return CanEditTransition;
        }

        #endregion

        #region Revert Transition

        public System.Windows.Input.ICommand RevertTransitionCommand
        {
            get
            {
                return _revertTransitionCommand;
            }
        }

        /// <summary>
        /// Writes the current RevertTransition value into the fade's effect. It does this as one
        /// InsertKeyFrame action on the invert parameter at time zero, holding 1 for true and 0 for
        /// false, run through the command sequence.
        /// </summary>
        private void ExecuteRevertTransition(object param)
        {
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null)
            {
                return;
            }

            IEffectInterpolationCommand interpolationCommand = registry.CreateCommand<IEffectInterpolationCommand>() as IEffectInterpolationCommand;
            if (interpolationCommand == null)
            {
                return;
            }

            bool revertTransition = RevertTransition;
            interpolationCommand.EffectDuration = TransitionDuration;
            interpolationCommand.EffectId = _transitionType == TransitionType.FadeIn
                ? _track.GetFadeInId(_clipIndex)
                : _track.GetFadeOutId(_clipIndex);

            // A single-element array holds one action that inserts a linear keyframe.
            // UpdateProperty later reads the same parameter back at MTime.Zero.
            OperatorInterpolationAction[] retAction = new OperatorInterpolationAction[1];
            retAction[0].key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, revertTransition ? 1 : 0),
                                                               new MTime(0)),
                                            null,
                                            InterpolationTypes.Linear,
                                            TimeInterpolation.None);
            retAction[0].ParameterID = _InvertParameterID;
            retAction[0].type = OperatorInterpolationActionType.InsertKeyFrame;

            interpolationCommand.SetActions(retAction);

            try
            {
                _commandSequence.Execute(interpolationCommand);
            }
            catch (Exception)
            { }
        }

        private bool CanExecuteRevertTransition(object param)
        {
            return CanRevertTransition;
        }

        #endregion

        #region Set Transition Duration

        public System.Windows.Input.ICommand SetTransitionDurationCommand
        {
            get
            {
                return _setTransitionDurationCommand;
            }
        }

        /// <summary>
        /// Works out how far the fade boundary must move so the fade length matches
        /// TransitionDuration, then runs it as a clip-adjust trim edit at that boundary. For
        /// example, take a fade-in with RecIn 10 and fade-in boundary 12: the current length is 2.
        /// A new duration of 3 gives a change of +1.
        /// </summary>
        private void ExecuteSetTransitionDuration(object param)
        {
            // GetRecIn/GetRecOut include any trim actions already applied to the clip,
            // so want to query transition boundary, then compare to in/out point to
            // determine duration.
            MTime boundaryPoint = (_transitionType == TransitionType.FadeIn)
                ? _track.GetRecFadeIn(_clipIndex)
                : _track.GetRecFadeOut(_clipIndex);

            // For a fade-out the current length is measured from the boundary to the clip's end.
            // For example, RecIn 10, duration 8 and boundary 16 give 18 - 16 = 2.
            MTime durationChange = (_transitionType == TransitionType.FadeIn)
                ? (boundaryPoint - _track.GetRecIn(_clipIndex))
                : (_track.GetRecIn(_clipIndex) + _track.GetDuration(_clipIndex) - boundaryPoint);

            // Calculate delta via |newDuration - oldDuration| to make Undo Clip Adjust work properly.
            durationChange = (_transitionType == TransitionType.FadeIn)
                ? (this.TransitionDuration - durationChange)
                : (durationChange - this.TransitionDuration);

            _editingHandler.DoEditActionHandleErrors(EditActions.ClipAdjust,
                                                     EditActionType.TrimTransitions,
                                                     new EditActionParameterClipAdjust((double)durationChange,
                                                                                       (double)boundaryPoint,
                                                                                       _trackIndex,
                                                                                       false));
        }

        #endregion

        #region Commit Dialog

        public System.Windows.Input.ICommand CommitDialogCommand
        {
            get
            {
                return _commitDialogCommand;
            }
        }

        /// <summary>
        /// Clearing Document detaches the change handler before closing. Commands already run stay
        /// in the command sequence.
        /// </summary>
        private void ExecuteCommitDialog(object param)
        {
            this.Document = null;
            this.DialogResult = true;
            this.Close();
        }

        #endregion

        #region Cancel Dialog

        public System.Windows.Input.ICommand CancelDialogCommand
        {
            get
            {
                return _cancelDialogCommand;
            }
        }

        private void ExecuteCancelDialog(object param)
        {
            if (_commandSequence != null)
            {
                // UndoCount grows as the dialog executes commands, so the unsigned subtraction
                // wraps around. The cast to int then yields the negative count. For example, 5 at
                // open and 8 now gives -3.
                _commandSequence.Wind((int)(_initialUndoCount - _commandSequence.UndoCount));
            }
            this.Document = null;
            this.DialogResult = false;
            this.Close();
        }

        #endregion

        #endregion

        #region Input Binding Properties

        /// <summary>
        /// Setting a different document moves the Changed subscription from the old one to the new
        /// one. Setting null only unsubscribes. Assigning the same instance does nothing, so the
        /// handler is never attached twice through this setter.
        /// </summary>
        public IDocument Document
        {
            get
            {
                return _document;
            }
            set
            {
                if (_document != value)
                {
                    if (_document != null)
                    {
                        _document.Changed -= OnDocumentChanged;
                    }

                    _document = value;

                    if (_document != null)
                    {
                        _document.Changed += OnDocumentChanged;
                    }
                }
            }
        }

        #endregion

        #region Data Binding Methods

        // Update the Data bound commands
        private void UpdateCommands()
        {
            // Raises CanExecuteChanged on both commands so bound controls re-read
            // CanEditTransition and CanRevertTransition. Invoke calls this once, after those flags
            // are set.
            _editTransitionCommand.OnCanExecuteChanged();
            _revertTransitionCommand.OnCanExecuteChanged();
        }


        /// <summary>
        /// Changed may be raised on another thread. Events from the current document are queued to
        /// the UI dispatcher at Send priority. Events are dropped when no dispatcher was captured
        /// or the sender is not the current document.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            IDocument document = sender as IDocument;
            if (_document != null && _document == document && _uiDispatcher != null)
            {
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<IDocument, DocumentChangedEventArgs>(_OnDocumentChangedUIThread), document, e);
            }
        }

        private void _OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            // Checked again on the UI thread because Document may have been cleared or replaced
            // between queueing and running.
            if (_document != null && _document == Document)
            {
                Document.Refresh();
                ID transitionItemID = (_transitionType == TransitionType.FadeIn) ? (_track.GetFadeInId(_clipIndex)) : (_track.GetFadeOutId(_clipIndex));
                ID trackItemID = _track.ObjectId;

                // A refresh runs for each changed object that is the fade or its track. If both
                // appear in one event, the refresh runs twice.
                foreach (ObjectChangedInfo changedObject in changedArgs.ChangedObjectIds)
                {
                    IObjectSnapshot changedObjectInTransitionManager = Document.GetObject(changedObject.ObjectId);
                    if (changedObjectInTransitionManager != null)
                    {
                        if ((changedObjectInTransitionManager.ObjectId == transitionItemID) || (changedObjectInTransitionManager.ObjectId == trackItemID))
                        {
                            UpdateDuration();
                            UpdateProperty(changedObjectInTransitionManager);
                            UpdateSource();
                        }
                    }
                }

            }
        }


        // Update the Property's data
        private void UpdateProperty(IObjectSnapshot Transition)
        {
            // Transition is the fallback category when the snapshot does not report its own
            // categories.
            SourceCategories propertyCategories = SourceCategories.Transition; //Transitions are not Effects

            ICategories categories = Transition.As<ICategories>();
            if (categories != null)
            {
                propertyCategories = categories.Categories;
            }

            IAccessProperty accessProperty = Transition.As<IAccessProperty>();
            if (accessProperty != null)
            {
                _property = accessProperty.GetProperty(propertyCategories);
            }

            if (_property != null)
            {
                _invertParameter = _property.GetParameter(_InvertParameterID);
            }

            // Reverting is offered only for objects in the Transition category whose invert
            // parameter exists and holds an int.
            CanRevertTransition = (propertyCategories == SourceCategories.Transition) &&
                                  (_invertParameter != null) &&
                                  (_invertParameter.ValueType == ParameterType.Int);

            // The && stops before the cast when reverting is not possible. Otherwise any non-zero
            // value at time zero counts as reverted.
            RevertTransition = (CanRevertTransition) && (((TypedParameterValue<int>)_invertParameter.InterpolatedValue(MTime.Zero)).Value != 0);
        }

        // Update the duration data
        private void UpdateDuration()
        {
            // Fade-in length is the fade boundary minus the clip's record-in point. Fade-out
            // length is the clip's end (record-in plus duration) minus the fade boundary. The same
            // sums appear in ExecuteSetTransitionDuration. The maximum is the clip's full
            // duration.
            if (_transitionType == TransitionType.FadeIn)
            {
                double startTimeOfFade = (double)_track.GetRecFadeIn(_clipIndex);
                double beginTimeOfClip = (double)_track.GetRecIn(_clipIndex);
                TransitionDuration = new MTime(startTimeOfFade - beginTimeOfClip);
            }
            else if (_transitionType == TransitionType.FadeOut)
            {
                double startTimeOfFade = (double)_track.GetRecFadeOut(_clipIndex);
                double beginTimeOfClip = (double)_track.GetRecIn(_clipIndex);
                double durationOfClip = (double)_track.GetDuration(_clipIndex);
                TransitionDuration = new MTime((beginTimeOfClip + durationOfClip) - startTimeOfFade);
            }

            MaxTransitionDuration = _track.GetDuration(_clipIndex);
        }

        // Update the in clip
        private void UpdateSource()
        {
            // No source is set when the type is neither fade-in nor fade-out, so the previous
            // value stays.
            if (_transitionType == TransitionType.FadeIn)
            {
                TransitionSource = _track.GetFadeIn(_clipIndex);
            }
            else if (_transitionType == TransitionType.FadeOut)
            {
                TransitionSource = _track.GetFadeOut(_clipIndex);
            }
        }

        #endregion

        #region Static Internal Methods

        /// <summary>
        /// Builds and shows the dialog, and returns its result. It returns false without showing
        /// anything when any required piece is missing: the document, the objects, the sequence,
        /// track or clip, a video source, a transition type, the fade itself, an editing handler or
        /// a command sequence.
        /// </summary>
        public static bool Invoke(IObjectsInDocument objectsInDocument, TransitionType transitionType,
                                          IEditActions editingHandler, Window owner, Point position,
                                          ICommandSequence commandSequence,
                                          IPlayer player)
        {
            bool retVal = false;
            TransitionEditDialog dialog = new TransitionEditDialog();
            dialog.Owner = owner;
            dialog.Left = position.X;
            dialog.Top = position.Y;
            // The dispatcher is taken from the calling thread, so Invoke must be called on the UI
            // thread for refreshes to reach the dialog.
            dialog._uiDispatcher = Dispatcher.CurrentDispatcher;

            // Setup the input binding properties

            // Get the objects from the data container
            if ((objectsInDocument == null) || (objectsInDocument.Document == null))
            {
                return retVal;
            }
            // Assigned to the field directly, which bypasses the Document setter. No Changed
            // handler is attached until just before ShowDialog.
            dialog._document = objectsInDocument.Document;
            if (objectsInDocument.AllObjects == null)
            {
                return retVal;
            }

            IBaseClip clipObject = null;
            // The first snapshot that is a sequence becomes the sequence. A later track replaces
            // an earlier one. Every other snapshot overwrites clipObject with its IBaseClip view,
            // which may be null, so the last such snapshot decides the clip.
            for (int i = 0; i < objectsInDocument.AllObjects.Length; ++i)
            {
                IObjectSnapshot snapshotObject = dialog._document.GetObject(objectsInDocument.AllObjects[i]);
                if (snapshotObject != null)
                {
                    ISequence sequenceObject = snapshotObject.As<ISequence>();
                    if ((sequenceObject != null) && (dialog._sequence == null))
                    {
                        dialog._sequence = sequenceObject;
                    }
                    else
                    {
                        ITrack trackObject = snapshotObject.As<ITrack>();
                        if (trackObject != null)
                        {
                            dialog._track = trackObject;
                        }
                        else
                        {
                            clipObject = snapshotObject.As<IBaseClip>();
                        }
                    }
                }
            }

            if ((dialog._sequence == null) || (dialog._track == null) || (clipObject == null))
            {
                return retVal;
            }

            // Check to make sure we are compatible with sequence
            ISource sequenceAsSource = dialog._sequence.As<ISource>();
            if (sequenceAsSource == null)
            {
                return retVal;
            }
            VideoSourceInfo sequenceSourceInfo;
            if (sequenceAsSource.GetVideoSourceInfo(MTime.Zero, out sequenceSourceInfo) == false)
            {
                return retVal;
            }

            if (transitionType == TransitionType.NoTransition)
            {
                return retVal;
            }

            // Make sure the clip is in the sequence and get the track index
            dialog._transitionType = transitionType;
            if (dialog._sequence.GetTrackAndIndex(clipObject.ObjectId, out dialog._trackIndex, out dialog._clipIndex) == false)
            {
                return retVal;
            }

            // Make sure there is a fade
            ITransition fadeObject = (transitionType == TransitionType.FadeIn)
                ? dialog._track.GetFadeIn(dialog._clipIndex)
                : dialog._track.GetFadeOut(dialog._clipIndex);
            if (fadeObject == null)
            {
                return retVal;
            }

            dialog.Title = fadeObject.Name;

            // The frame rate is the inverse of the sequence frame length: a length of 0.04 seconds
            // gives 25. An unassigned or zero length falls back to 25, which also avoids dividing
            // by zero.
            if (sequenceSourceInfo.VideoFormat.FrameLength.IsAssigned &&
                sequenceSourceInfo.VideoFormat.FrameLength != MTime.Zero)
            {
                dialog.tcDuration.FrameRate = 1 / sequenceSourceInfo.VideoFormat.FrameLength.Seconds;
            }
            else
            {
                dialog.tcDuration.FrameRate = 25;
            }

            // Update with the initial information
            dialog.UpdateDuration();
            dialog.UpdateSource();
            dialog.UpdateProperty(fadeObject);

            // Get the player to invoke the option editor
            dialog._player = player;

            // Editing is enabled only when the operator manager reports a modal custom editor for
            // the property. Otherwise CanEditTransition keeps its default of false.
            if (dialog._property != null && dialog._player != null)
            {
                IOperatorManager opMan = PublicInterface.Get<IOperatorManager>();
                if (opMan != null)
                {
                    IOperatorEditorDescription opEdescriptiotn = opMan.GetEditorDescription(dialog._property.ID);
                    if (opEdescriptiotn != null)
                    {
                        if (opEdescriptiotn.CustomEditor == CustomEditorType.Modal)
                        {
                            dialog.CanEditTransition = true;
                        }
                    }
                }
            }


            // Pass the parameter functionality
            if (editingHandler == null)
            {
                return retVal;
            }
            dialog._editingHandler = editingHandler;

            // Set the commandSequence so we can track progress and finish or wind back during dialog operations
            if (commandSequence == null)
            {
                return retVal;
            }
            // The baseline undo count is recorded before any dialog command can run, so cancel
            // winds back only this dialog's work.
            dialog._initialUndoCount = commandSequence.UndoCount;
            dialog._commandSequence = commandSequence;

            // Update the data bound commands
            dialog.UpdateCommands();

            // Show the dialog and wait for exit
            dialog._document.Changed += dialog.OnDocumentChanged;
            {
                bool? res = dialog.ShowDialog();
                // A null dialog result leaves the return value false.
                if (res != null)
                {
                    retVal = res.Value;
                }
            }

            // Don't need a command sequence, etc...
            dialog._commandSequence = null;
            // Goes through the setter, so the Changed handler is detached unless commit or cancel
            // already cleared it.
            dialog.Document = null;

            return retVal;
        }

        #endregion
    }

}
