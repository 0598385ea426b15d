/*
 * Connects a SmartControl to the SmartModel held in Model: it sets the control's data context,
 * wires key, drop, double-click and focus events, and moves keyboard focus through the zones of
 * the FocusedZone enum. The three toolbar zones (preview, editor, export) are not focused here;
 * SmartView raises ToolBarFocusRequired so a listener can focus those buttons. CommandHelper turns
 * edits to the model's video, audio and smart collections into commands from the model's
 * ComRegistry. It runs each one through the model's ComSequence, which must first lock a context
 * for it. Initialize must run before the focus handlers can fire, and Shutdown detaches the event
 * handlers Initialize attached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Smart.Controls;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.Commands.Smart;
using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    ///  ToolBar focus event args
    /// </summary>
    public class ToolBarFocusRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// Toolbar action the focus request applies to
        /// </summary>
        public OutAction OutAction;
        /// <summary>
        /// Define if the toolbar element needs the focus
        /// </summary>
        public bool IsFocusRequired;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="outAction">Preview, Editor or Export <see cref="OutAction"/></param>
        /// <param name="isFocusRequired">true if focus needed on elements object <see cref="bool"/></param>
        public ToolBarFocusRequiredEventArgs(OutAction outAction, bool isFocusRequired)
        {
            // OutAction says which of the three toolbar buttons the request is for; SelectZone
            // first sends false for all three, then sends true for at most one.
            OutAction = outAction;
            IsFocusRequired = isFocusRequired;

        }
    }
    /// <summary>
    /// User control for Smart Editor
    /// </summary>
    public class SmartView : View
    {
        #region ToolBarFocusRequired Event

        /// <summary>
        /// Raised only through FireToolBarFocusRequired, so listeners receive the false requests
        /// before any true request from the same SelectZone call.
        /// </summary>
        public event EventHandler<ToolBarFocusRequiredEventArgs> ToolBarFocusRequired;
        #endregion // ToolBarFocusRequired Event
        #region Private and Protected Attributes

        /// <summary>
        /// Created in the constructor, so UIElement is non-null even before Initialize runs.
        /// </summary>
        protected SmartControl _userControl;  //!< SmartEditor User Control
        /// <summary>
        /// Starts at default(FocusedZone), the enum value 0. SelectNextZone reads it to pick the
        /// next zone, and SelectZone reads it to skip repeated selections.
        /// </summary>
        private FocusedZone _currentFocusedZone;

        /// <summary>
        /// Static, so one lock is shared by every SmartView instance. C# locks are re-entrant on
        /// the same thread, so OnTabSelectionControlGotFocus can call SelectZone while holding it.
        /// </summary>
        private static object _lock = new Object();

        #endregion // Private and Protected Attributes

        #region Constructors / Destructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SmartView()
            : base()
        {
            _userControl = new SmartControl();
        }

        #endregion // Constructors / Destructors

        #region Public Properties

        /// <summary>
        /// Return the SmartModel object of this Model
        /// </summary>
        public SmartModel SmartModel
        {
            // Yields null when Model is not a SmartModel. Initialize and the key, double-click and
            // zone handlers dereference it without a check, so the model must be a SmartModel.
            get { return Model as SmartModel; }
        }

        /// <summary>
        /// Returns the user control associated with this view.
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// Return the view name. Used to set the drop targets corectly.
        /// </summary>
        public override string ViewName
        {
            get { return "SmartView"; }
        }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Initializes this view and creates bindings between the view and
        /// the associated Model object.
        /// </summary>
        /// <param name="info">Information about this view.</param>
        public override void Initialize(MVCInfo info)
        {
            // The data context is assigned before base.Initialize runs, so the control is already
            // bound to the model while the base view initializes.
            _userControl.DataContext = Model;

            // Initialize all this stuff first
            base.Initialize(info);

            // Handlers
            _userControl.Loaded += OnSmartControlLoaded;
            // The handler is registered on the user control itself, so the routed event raised by
            // its child tab-selection controls reaches OnTabSelectionControlGotFocus there.
            _userControl.AddHandler(TabSelectionControl.TabSelectionControlGotFocusEvent, new RoutedEventHandler(OnTabSelectionControlGotFocus));
            // Delete is bound on the whole media selector. Ctrl+A is bound separately on each box,
            // so it selects all items only in the box that has focus.
            _userControl.mediaSelectorControl.InputBindings.Add(new InputBinding(SmartModel.DeleteMediaCommand, new KeyGesture(Key.Delete)));
            _userControl.mediaSelectorControl.mediaBox.InputBindings.Add(new InputBinding(SmartModel.SelectAllMediaCommand, new KeyGesture(Key.A, ModifierKeys.Control)));
            _userControl.mediaSelectorControl.audioBox.InputBindings.Add(new InputBinding(SmartModel.SelectAllAudioCommand, new KeyGesture(Key.A, ModifierKeys.Control)));
            // A drop into either box moves the focus zone to MediaSelector.
            _userControl.mediaSelectorControl.mediaBox.DropManager.Dropped += OnDropManager_Dropped;
            _userControl.mediaSelectorControl.audioBox.DropManager.Dropped += OnDropManager_Dropped;
            _userControl.mediaSelectorControl.MediaSourceDoubleClicked += OnMediaSourceDoubleClick;
            _userControl.KeyDown += OnKeyDown;

            // The audio box tooltip is the same for every model. The media box tooltip depends on
            // whether the model is a slide or a movie model, and it is left unchanged when the
            // model is neither.
            _userControl.mediaSelectorControl.audioBox.ToolTipCaption =
                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.AudioBox.ToolTipCaption");
            _userControl.mediaSelectorControl.audioBox.ToolTipContent =
                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.AudioBox.ToolTipContent");
            if (Model is ISlideSmartModel)
            {
                _userControl.mediaSelectorControl.mediaBox.ToolTipCaption =
                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Slide.MediaBox.ToolTipCaption");
                _userControl.mediaSelectorControl.mediaBox.ToolTipContent =
                    LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Slide.MediaBox.ToolTipContent");
            }
            else if (Model is IMovieSmartModel)
            {
                _userControl.mediaSelectorControl.mediaBox.ToolTipCaption =
                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Movie.MediaBox.ToolTipCaption");
                _userControl.mediaSelectorControl.mediaBox.ToolTipContent =
                    LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.Movie.MediaBox.ToolTipContent");
            }
        }

        public override void Shutdown()
        {
            // The base view shuts down first; the control's handlers and bindings are removed
            // after that.
            base.Shutdown();

            _userControl.KeyDown -= OnKeyDown;
            _userControl.mediaSelectorControl.MediaSourceDoubleClicked -= OnMediaSourceDoubleClick;
            _userControl.mediaSelectorControl.mediaBox.DropManager.Dropped -= OnDropManager_Dropped;
            _userControl.mediaSelectorControl.audioBox.DropManager.Dropped -= OnDropManager_Dropped;
            _userControl.Loaded -= OnSmartControlLoaded;
            _userControl.RemoveHandler(TabSelectionControl.TabSelectionControlGotFocusEvent, new RoutedEventHandler(OnTabSelectionControlGotFocus));
            _userControl.InputBindings.Clear();
            _userControl.CommandBindings.Clear();
            // Clearing the data context drops the bindings' reference to the model.
            _userControl.DataContext = null;
        }

        /// <summary>
        /// Focus moves back to the control and then advances one zone past the current one. So
        /// leaving the toolbar from the export zone lands on the zone after it.
        /// </summary>
        public void ReturnFocusToSmartControl()
        {
            Keyboard.Focus(_userControl);
            SelectNextZone();
        }

        /// <summary>
        /// Unlike ReturnFocusToSmartControl, this jumps straight to the given zone instead of
        /// advancing.
        /// </summary>
        public void FocusSmartControlZone(FocusedZone focusedZone)
        {
            Keyboard.Focus(_userControl);
            SelectZone(focusedZone);
        }

        private void OnDropManager_Dropped(object sender, DropEventArgs e)
        {
            SelectZone(FocusedZone.MediaSelector);
        }

        void OnMediaSourceDoubleClick(object sender, RoutedEventArgs e)
        {
            // Only MediaSourceDoubleClickedEventArgs carry the selector type; any other routed
            // args are ignored.
            if (!(e is MediaSourceDoubleClickedEventArgs args))
            {
                return;
            }

            // TryToEditMediaSource gets false for the media box and true for the audio box. Any
            // other selector type does nothing.
            if (args.SelectorType == MediaSelectorType.Media)
            {
                SmartModel.TryToEditMediaSource(false);
            }
            else if (args.SelectorType == MediaSelectorType.Audio)
            {
                SmartModel.TryToEditMediaSource(true);
            }
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is consumed so the default WPF tab navigation does not move focus. Shift+Tab
            // also reports Key.Tab here, so it advances forward as well.
            if (e.Key == Key.Tab)
            {
                SelectNextZone();
                e.Handled = true;
            }

            // Don't let focus change on the FocusZone with Left and Right keys.
            if ((e.Key == Key.Up) || (e.Key == Key.Down) ||
                (e.Key == Key.Left) || (e.Key == Key.Right))
            {
                // Arrow keys are marked handled so directional navigation cannot move focus out of
                // the current zone.
                e.Handled = true;
            }
        }

        void OnSmartControlLoaded(object sender, RoutedEventArgs e)
        {
            // Enum.GetValues returns the values sorted by numeric value, so this is the lowest
            // FocusedZone value.
            var firstZone = (FocusedZone)Enum.GetValues(typeof(FocusedZone)).GetValue(0);
            SelectZone(firstZone);
        }

        private void SelectNextZone()
        {
            // Counts the enum members; the arithmetic below treats the values as the contiguous
            // integers 0 to maxIndex-1.
            int maxIndex = Enum.GetValues(typeof(FocusedZone)).Length;
            var firstZone = (FocusedZone)Enum.GetValues(typeof(FocusedZone)).GetValue(0);
            var lastZone = (FocusedZone)Enum.GetValues(typeof(FocusedZone)).GetValue(maxIndex - 1);
            var newFocusedZone = firstZone;

            // Example: with five zones valued 0–4, current zone 2 gives index 3, which is
            // selected. Current zone 4 gives index 5, which exceeds 4, so selection wraps to the
            // first zone.
            int index = (int)_currentFocusedZone + 1;
            if (index <= maxIndex - 1)
            {
                newFocusedZone = (FocusedZone)index;
            }
            else
            {
                newFocusedZone = firstZone;
            }

            // Ignore the 3 first states if transformation is not possible
            if (!SmartModel.IsTransformationPossible)
            {
                // When no transformation is possible, Tab skips the toolbar: landing on any of the
                // three button zones redirects to ThemeSettings.
                if (newFocusedZone == FocusedZone.PreviewButton || newFocusedZone == FocusedZone.EditButton || newFocusedZone == FocusedZone.ExportButton)
                    newFocusedZone = FocusedZone.ThemeSettings;
            }

            SelectZone(newFocusedZone);
        }

        private void SelectZone(FocusedZone focusedZone)
        {
            lock (_lock)
            {
                // Selecting the zone that is already current does nothing, except for the zone
                // with value 0, which is always re-run. So the Loaded handler and repeated drops
                // can still refocus that zone.
                if (_currentFocusedZone == focusedZone && focusedZone != 0)
                    return;

                // All three toolbar requests are cleared first, so at most one button is left
                // marked as needing focus.
                FireToolBarFocusRequired(OutAction.Preview, false);
                FireToolBarFocusRequired(OutAction.Editor, false);
                FireToolBarFocusRequired(OutAction.Export, false);

                switch (focusedZone)
                {
                    case FocusedZone.MediaSelector:

                        // Keyboard focus goes to the media box only when the previous zone was not
                        // 0. Coming from zone 0, for example on the first selection after
                        // construction, only the logical focus below is set.
                        if (_currentFocusedZone != 0)
                            Keyboard.Focus(_userControl.mediaSelectorControl.mediaBox);

                        // Sets the media selector as the focused element within the focus scope
                        // that contains the user control.
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_userControl), _userControl.mediaSelectorControl);
                        break;

                    case FocusedZone.PreviewButton:
                        FireToolBarFocusRequired(OutAction.Preview, true);
                        break;

                    case FocusedZone.EditButton:
                        FireToolBarFocusRequired(OutAction.Editor,true);
                        break;

                    case FocusedZone.ExportButton:
                        FireToolBarFocusRequired(OutAction.Export, true);
                        break;

                    case FocusedZone.ThemeSettings:
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_userControl), _userControl.settingsControl);
                        break;

                    case FocusedZone.VideoSettings:
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_userControl), _userControl.videoSettingsButton);
                        break;
                    case FocusedZone.ClearButton:
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_userControl), _userControl.clearButton);
                        break;
                    // Zones without a case are still recorded as current below; no element is
                    // focused for them.
                    default:
                        break;
                }
                // Recorded after the focus changes, so the next SelectNextZone call advances from
                // this zone.
                _currentFocusedZone = focusedZone;
            }
        }

        private void FireToolBarFocusRequired(OutAction outAction, bool isFocusRequired)
        {
            // Does nothing when no listener is attached.
            if (ToolBarFocusRequired != null)
            {
                ToolBarFocusRequired(this, new ToolBarFocusRequiredEventArgs(outAction, isFocusRequired));
            }
        }
        void OnTabSelectionControlGotFocus(object sender, RoutedEventArgs e)
        {
            lock (_lock)
            {
                // The theme selector takes focus on mouse down. Returning here keeps the zone
                // unchanged so the mouse click can still change the theme.
                if (e.OriginalSource is ThemeSelectorControl)
                {
                    // this means the Theme Selector is focused via mouse down
                    // in this case, ignore the focus stuff so the theme can be
                    // changed via the mouse as well
                    return;
                }

                // Matches the control that raised the event to its zone. Sources not listed here
                // leave the current zone unchanged.
                if (e.OriginalSource is MediaSelectorControl)
                {
                    SelectZone(FocusedZone.MediaSelector);
                }
                else if (e.OriginalSource is SettingsControl)
                {
                    SelectZone(FocusedZone.ThemeSettings);
                }
                else if (e.OriginalSource is VideoSettingsButton)
                {
                    SelectZone(FocusedZone.VideoSettings);
                }
                else if (e.OriginalSource is ClearProjectButton)
                {
                    SelectZone(FocusedZone.ClearButton);
                }
            }
        }
        #endregion // Public Methods
    }

    /// <summary>
    /// Each method fills in one command from the model's ComRegistry and runs it through
    /// ExecuteCommand. Failures are written to the debug log rather than thrown.
    /// </summary>
    internal class CommandHelper
    {
        #region Private and Protected Attributes
        /// <summary>
        /// Provides the registry, the command sequence, the collections and the transformer service
        /// that every command here uses.
        /// </summary>
        private readonly SmartModel _model;
        #endregion

        #region Constructors / Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="smartModel">Associated <cref="SmartModel"/>.</param>
        internal CommandHelper(SmartModel smartModel)
        {
            _model = smartModel;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Append videos to the bin.
        /// </summary>
        /// <param name="dbObjects">Series of DB objects to add.</param>
        /// <returns>true if media has been added.</returns>
        internal bool AddDbVideo(IList<IDbObject> dbObjects)
        {
            // Appending means inserting at the current count. With 3 clips in the collection, the
            // new videos are inserted at index 3.
            Dbg.Write(DbgLevel.General, "CommandHelper.AddDbVideo", $"dbObjects: {dbObjects.Count}");
            return InsertDbVideo(dbObjects, (int)_model.VideoCollection.Count);
        }

        /// <summary>
        /// Append audios to the bin.
        /// </summary>
        /// <param name="dbObjects">Series of DB objects to add.</param>
        internal void AddDbAudio(IList<IDbObject> dbObjects)
        {
            Dbg.Write(DbgLevel.General, "CommandHelper.AddDbAudio", $"dbObjects: {dbObjects.Count}");
            // Same append-by-count approach as AddDbVideo, but the result of the insert is not
            // returned.
            InsertDbAudio(dbObjects, (int)_model.AudioCollection.Count);
        }

        /// <summary>
        /// Append audios to the bin.
        /// </summary>
        /// <param name="recordInsertInfos">Series of IDInsertInfo objects to add.</param>
        internal void AddDbAudio(List<IDInsertInfo> recordInsertInfos)
        {
            Dbg.Write(DbgLevel.General, "CommandHelper.AddDbAudio", $"dbObjects: {recordInsertInfos.Count}");
            // The command is created even for an empty list, but it only runs when there is at
            // least one entry. This overload fills IDInsertInfos, while the RecordInsertInfo
            // overload fills InsertInfos.
            var insertCommand = CreateSmartInsertCommand(_model.AudioCollection, (uint)_model.AudioCollection.Count);
            if (recordInsertInfos.Count > 0)
            {
                insertCommand.IDInsertInfos = recordInsertInfos.ToArray();
                Dbg.Write(DbgLevel.General, "CommandHelper.AddDbAudio", $"Inserted: {recordInsertInfos.Count}");
                ExecuteCommand(insertCommand, "CommandHelper.AddDbAudio", "ISmartInsertCommand error: ");
            }
        }

        /// <summary>
        /// Append audios to the bin.
        /// </summary>
        /// <param name="recordInsertInfos">Series of RecordInsertInfo objects to add.</param>
        internal void AddDbAudio(List<RecordInsertInfo> recordInsertInfos)
        {
            Dbg.Write(DbgLevel.General, "CommandHelper.AddDbAudio", $"dbObjects: {recordInsertInfos.Count}");
            var insertCommand = CreateSmartInsertCommand(_model.AudioCollection, (uint)_model.AudioCollection.Count);
            if (recordInsertInfos.Count > 0)
            {
                // Fills InsertInfos; otherwise it follows the same path as the IDInsertInfo
                // overload.
                insertCommand.InsertInfos = recordInsertInfos.ToArray();
                Dbg.Write(DbgLevel.General, "CommandHelper.AddDbAudio", $"Inserted: {recordInsertInfos.Count}");
                ExecuteCommand(insertCommand, "CommandHelper.AddDbAudio", "ISmartInsertCommand error: ");
            }
        }

        /// <summary>
        /// Insert clips to the video collection.
        /// </summary>
        /// <param name="dbObjects">Series of DB objects to add.</param>
        /// <param name="index">Insertion Index.</param>
        /// <returns>true if media has been inserted.</returns>
        internal bool InsertDbVideo(IList<IDbObject> dbObjects, int index)
        {
            Dbg.Write(DbgLevel.General, "CommandHelper.InsertDbVideo", $"dbObjects: {dbObjects.Count}");
            List<RecordInsertInfo> recordInsertInfos;
            List<SceneInsertInfo>  sceneInsertInfos;

            // Prevent replacement of media with wrong media type (including in Multicamclips)
            if (!_model.GetAdmissibleMedia(dbObjects, out recordInsertInfos, out sceneInsertInfos))
                return false;

            var insertCommand = CreateSmartInsertCommand(_model.VideoCollection, (uint)index);
            // Either list may be null or empty, and both may be set on the same command.
            if (recordInsertInfos != null && recordInsertInfos.Count > 0)
                insertCommand.InsertInfos = recordInsertInfos.ToArray();
            if (sceneInsertInfos != null && sceneInsertInfos.Count > 0)
                insertCommand.SceneInsertInfos = sceneInsertInfos.ToArray();

            Dbg.Write(DbgLevel.General, "CommandHelper.InsertDbVideo");

            // Returns false when CanDo fails, when the context lock fails or when execution fails.
            return ExecuteCommand(insertCommand, "CommandHelper.AddDbVideo", "ISmartInsertCommand error: ");
        }

        /// <summary>
        /// Insert clips to the audio collection.
        /// </summary>
        /// <param name="dbObjects">Series of DB objects to add.</param>
        /// <param name="index">Insertion Index.</param>
        internal void InsertDbAudio(IList<IDbObject> dbObjects, int index)
        {
            Dbg.Write(DbgLevel.General, "CommandHelper.InsertDbAudio", $"dbObjects: {dbObjects.Count}");

            // Only admissible audio objects come back. An empty array means no command is created.
            var insertInfos = _model.GetAdmissibleAudios(dbObjects);

            // Prevent replacement of media with wrong media type (including in Multicamclips)
            if (insertInfos.Length == 0)
            {
                return;
            }

            var insertCommand = CreateSmartInsertCommand(_model.AudioCollection, (uint)index);
            insertCommand.InsertInfos = insertInfos;
            Dbg.Write(DbgLevel.General, "CommandHelper.InsertDbAudio", $"Inserted: {insertInfos.Length}");

            ExecuteCommand(insertCommand, "CommandHelper.InsertDbAudio", "ISmartInsertCommand error: ");
        }

        internal void DeleteVideoClips(List<uint> clipIndices)
        {
            // An empty list sends no command. The indices are positions within the collection
            // identified by its ObjectId.
            if (clipIndices.Count > 0)
            {
                Dbg.Write(DbgLevel.General, "CommandHelper.DeleteVideoClips: ", clipIndices.Count.ToString());
                var deleteCommand = _model.ComRegistry.CreateCommand<ISmartDeleteCommand>();
                deleteCommand.SetSmartCollection(_model.VideoCollection.ObjectId);
                deleteCommand.ObjectIndices = clipIndices.ToArray();
                ExecuteCommand(deleteCommand, "CommandHelper.DeleteVideoClips", "ISmartDeleteCommand error: ");
            }
        }

        internal void DeleteAudioClips(List<uint> clipIndices)
        {
            if (clipIndices.Count > 0)
            {
                Dbg.Write(DbgLevel.General, "CommandHelper.DeleteAudioClips: ", clipIndices.Count.ToString());
                // Same as DeleteVideoClips, but aimed at the audio collection.
                var deleteCommand = _model.ComRegistry.CreateCommand<ISmartDeleteCommand>();
                deleteCommand.SetSmartCollection(_model.AudioCollection.ObjectId);
                deleteCommand.ObjectIndices = clipIndices.ToArray();
                ExecuteCommand(deleteCommand, "CommandHelper.DeleteAudioClips", "ISmartDeleteCommand error: ");
            }
        }

        internal void MoveVideoClips(List<uint> clipIndices, uint index)
        {
            if (clipIndices.Count > 0)
            {
                var moveCommand = _model.ComRegistry.CreateCommand<ISmartMoveCommand>();
                moveCommand.SetSmartCollection(_model.VideoCollection.ObjectId);
                moveCommand.ObjectIndices = clipIndices.ToArray();
                // The shift is measured from clipIndices[0], so the list order matters. Example:
                // clips [5, 6] moved to index 2 give the uint 2-5, which wraps and, cast unchecked
                // to int, becomes -3.
                moveCommand.PositionShift = (int)(index - clipIndices[0]);
                ExecuteCommand(moveCommand, "CommandHelper.MoveVideoClips", "ISmartMoveCommand error: ");
            }
        }

        internal void MoveAudioClips(List<uint> clipIndices, uint index)
        {
            if (clipIndices.Count > 0)
            {
                var moveCommand = _model.ComRegistry.CreateCommand<ISmartMoveCommand>();
                moveCommand.SetSmartCollection(_model.AudioCollection.ObjectId);
                moveCommand.ObjectIndices = clipIndices.ToArray();
                // Same shift rule as MoveVideoClips, applied to the audio collection.
                moveCommand.PositionShift = (int)(index - clipIndices[0]);
                ExecuteCommand(moveCommand, "CommandHelper.MoveAudioClips", "ISmartMoveCommand error: ");
            }
        }

        internal void SelectTheme(OperatorId theme)
        {
            var command = _model.ComRegistry.CreateCommand<ISmartSelectThemeCommand>();
            command.SetSmartCollection(_model.SmartCollection.ObjectId);
            // The theme is applied together with its global parameters on the smart collection.
            command.ApplyGlobalParameters = true;
            command.Theme = theme;
            ExecuteCommand(command, "CommandHelper.SelectTheme", "ISmartSelectThemeCommand error: ");
        }

        internal void SetVideoSettings(VideoFormat settings)
        {
            var command = _model.ComRegistry.CreateCommand<ISmartSetVideoSettingsCommand>();
            command.SetSmartCollection(_model.SmartCollection.ObjectId);
            // The video format is applied to the smart collection as a whole, not to either clip
            // collection.
            command.Settings = settings;
            ExecuteCommand(command, "CommandHelper.SetVideoSettings", "ISmartSetVideoSettingsCommand error: ");
        }

        internal void Interpolation(OperatorInterpolationAction[] actions, bool commit)
        {
            // Calls without commit create no command, so only a committed interpolation is
            // recorded in the command sequence.
            if (!commit)
            {
                return;
            }

            var command = _model.ComRegistry.CreateCommand<ISmartInterpolationCommand>();
            command.SetSmartCollection(_model.SmartCollection.ObjectId);
            command.SetActions(actions);
            // The effect duration comes from the transformer service's current parameter set at
            // the moment the command is built.
            command.EffectDuration = _model.TransformerService.CurrentTransformerParameterSet.Duration;
            ExecuteCommand(command, "CommandHelper.Interpolation", "ISmartInterpolationCommand error: ");
        }

        internal void ParametersChanged(OperatorParameterAction action, int[] parameter_ids)
        {
            var parameterCommand = _model.ComRegistry.CreateCommand<ISmartParameterCommand>();

            // If the registry returns no command, nothing runs and nothing is logged.
            if (parameterCommand != null)
            {
                parameterCommand.SetSmartCollection(_model.SmartCollection.ObjectId);
                parameterCommand.SetAction(action);
                parameterCommand.SetParameterIDs(parameter_ids);
                parameterCommand.EffectDuration = _model.TransformerService.CurrentTransformerParameterSet.Duration;
                ExecuteCommand(parameterCommand, "CommandHelper.ParametersChanged", "ISmartParameterCommand error: ");
            }
        }

        internal void AddLastUsedSmartCollectionTags(IList<uint> recordIDs)
        {
            var cmd = _model.ComRegistry.CreateCommand<IAssetDbRecordAddTagsCmd>();

            // Each record receives one localized tag, classed as a collection system tag.
            cmd.Tags = new List<string>
                {
                    LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Smart.LatestSmartCollection")
                };

            cmd.SysTagClassId = SystemTagsClass.Collection;

            // Every given record ID is added to the command's existing RecordIds list.
            foreach (var id in recordIDs)
            {
                cmd.RecordIds.Add(id);
            }

            ExecuteCommand(cmd, "CommandHelper.UpdateLastUsedSmartCollection", "IAssetDbRecordAddTagsCmd error: ");
        }

        internal bool ClearContentCommand()
        {
            var clearContentCommand = _model.ComRegistry.CreateCommand<ISmartClearContentCommand>();
            clearContentCommand.SetSmartCollection(_model.SmartCollection.ObjectId);
            // ResetSettings also resets the collection's settings along with its content. The
            // method returns the execution result.
            clearContentCommand.ResetSettings = true;
            return ExecuteCommand(clearContentCommand, "CommandHelper.ClearContentCommand", "ISmartClearContentCommand error: ");

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Checks CanDo first; a refusal is logged and returns false. Otherwise the command runs
        /// only if TryLockContext (called with 0) succeeds. A failed lock and a failed Execute both
        /// log the same "Execute failed" message and return false.
        /// </summary>
        private bool ExecuteCommand(Braveren.AppFramework.ICommand cmd, string source, string message)
        {
            bool result = cmd.CanDo();
            if (!result)
            {
                message += "CanDo failed!!!";
                Dbg.Write(DbgLevel.Error, source, message);
            }
            else
            {
                result = false;

                if (_model.ComSequence.TryLockContext(cmd, 0))
                {
                    result = _model.ComSequence.Execute(cmd);
                }
                if (!result)
                {
                    message += "Execute failed!!!";
                    Dbg.Write(DbgLevel.Error, source, message);
                }
            }
            return result;
        }

        /// <summary>
        /// Binds a new insert command to the collection's ObjectId and insertion index. Callers
        /// then fill in which of InsertInfos, IDInsertInfos or SceneInsertInfos apply.
        /// </summary>
        private ISmartInsertCommand CreateSmartInsertCommand(ISmartCollection smartCollection, uint insertIndex)
        {
            var command = _model.ComRegistry.CreateCommand<ISmartInsertCommand>();
            command.SetSmartCollection(smartCollection.ObjectId);
            command.InsertIndex = insertIndex;
            return command;
        }
        #endregion
    }
}
