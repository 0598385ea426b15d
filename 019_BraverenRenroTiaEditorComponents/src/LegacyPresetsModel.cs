/*
 * Model behind the legacy motion presets panel. It mirrors the enter, emphasis and exit motions of
 * the selected text layer into three LegacyPresetItem objects, refreshing them on activation, on
 * initialization and on most document changes. ApplyMotion turns an asset database record into an
 * add-motion command, which runs asynchronously when simulating. When the titler then reports an
 * AddMotion change, the model computes that motion's time span and plays it in the image player
 * after a 250 ms timer. IMGPlayerModel and RecIn supply the player and the record-in offset that
 * this playback path uses.
 */
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
    using Braveren.RenroTia.EditorComponents.Util;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;

    public class LegacyPresetsModel : BaseTitleEditorModel, ILegacyPresets
    {

        #region Fields
        /// <summary>
        /// Set from the Simulate flag of each executing command; ApplyMotion(null) reads it to
        /// decide whether there is a simulation to cancel.
        /// </summary>
        bool _isCommandExecutingInSimulation;

        LegacyPresetItem _enterPreset = new LegacyPresetItem();
        LegacyPresetItem _emphasisPreset = new LegacyPresetItem();
        LegacyPresetItem _exitPreset = new LegacyPresetItem();

        /// <summary>
        /// Offset added to both ends of the played span; it is set through RecIn.
        /// </summary>
        double _recIn;
        IIMGPlayerModel _imgPlayerModel;

        /// <summary>
        /// Created on the first valid AddMotion notice and reused afterwards; each Tick stops it
        /// and runs DelayMotionPlay once.
        /// </summary>
        DispatcherTimer _delayMotionPlayTimer;
        double _startTimeMotionPlay;
        double _endTimeMotionPlay;
        /// <summary>
        /// _delayMotionPlay marks that a computed span is waiting for the timer.
        /// _startPlayingMotion is set by ApplyMotion, so only an AddMotion that follows an apply
        /// schedules playback.
        /// </summary>
        bool _delayMotionPlay = false;
        bool _startPlayingMotion = false;

        /// <summary>
        /// Gates RefreshPresets: while this is false, document changes leave the preset items
        /// untouched.
        /// </summary>
        bool _isActive;
        #endregion Fields

        #region Constructors
        public LegacyPresetsModel()
        {
        }
        #endregion Constructors

        #region Public properties and methods
        public override string Description
        {
            get { return "LegacyPresetsModel"; }
        }

        /// <summary>
        /// This has an effect only if IsActive is already true, because RefreshPresets returns
        /// while the model is inactive.
        /// </summary>
        public override void InitializeModel()
        {
            RefreshPresets();
        }

        public override void OnDocumentSet()
        {
        }

        public override void ResetModel()
        {
        }
        #endregion Public properties and methods

        #region Protected properties and methods
        protected override void ForceDocumentUpdate()
        {
        }

        public override void OnDocumentChangedUIThread(
            IDocument SenderDocument, DocumentChangedEventArgs changedArgs)
        {
            base.OnDocumentChangedUIThread(SenderDocument, changedArgs);
            DocumentChangeType changetype = changedArgs.ChangeType;

            // Ignore these specific types
            switch (changetype)
            {
                case DocumentChangeType.ObjectIdsForTitleReplaced:
                case DocumentChangeType.ObjectIdsForTitleRecreated:
                    return;
            }

            // Every change type other than the two above re-reads the three presets, subject to
            // the checks in RefreshPresets.
            RefreshPresets();
        }

        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            base.OnTitleChangedUIThread(changedArgs);

            // Only AddMotion entries act. Each one queues a closure on the dispatcher at Send
            // priority, so the span is computed after this notification handler returns.
            foreach (var change in changedArgs.ChangedObjectIds)
            {
                switch (change.type)
                {
                    case TitlerNotificationTypes.AddMotion:
                        System.Action delayMotionPlay = () =>
                        {
                            // The first queued closure clears the flag, so when several AddMotion
                            // entries arrive together only the first one can schedule playback.
                            if (_startPlayingMotion)
                            {
                                _startPlayingMotion = false;

                                if (Adapter == null)
                                    return;

                                IIMGPlayerModel pm = _imgPlayerModel;

                                double tStart = 0;
                                double tEnd = 0;

                                bool validChange = false;

                                // Example with StartPos 10 s: an enter motion on an object
                                // starting at 2 s and lasting 1 s gives 12 to 13 s. An exit motion
                                // on an object ending at 8 s and lasting 1.5 s gives 16.5 to 18 s.
                                // Emphasis covers the object's whole start-to-end range.
                                switch (change.Parameter)
                                {
                                    case "Enter":
                                        tStart = pm.StartPos.Seconds + Adapter.Titler.GetObjectTimeStart(change.ObjectId1);
                                        tEnd = tStart + Adapter.Titler.GetEnterMotionDuration(change.ObjectId1);
                                        validChange = true;
                                        break;

                                    case "Emphasis":
                                        tStart = pm.StartPos.Seconds + Adapter.Titler.GetObjectTimeStart(change.ObjectId1);
                                        tEnd = pm.StartPos.Seconds + Adapter.Titler.GetObjectTimeEnd(change.ObjectId1);
                                        validChange = true;
                                        break;

                                    case "Exit":
                                        tEnd = pm.StartPos.Seconds + Adapter.Titler.GetObjectTimeEnd(change.ObjectId1);
                                        tStart = tEnd - Adapter.Titler.GetExitMotionDuration(change.ObjectId1);
                                        validChange = true;
                                        break;

                                    default:
                                        // Unknown motion types are logged and produce no playback.
                                        String errMsg = "TitleEditorModel::Titler_Changed - unexpected motion type received: " + change.Parameter;
                                        ResDebug.wPrintf(RD.User, RD.Error, errMsg + "\n");

                                        validChange = false;
                                        break;
                                }

                                // Both ends are shifted by _recIn; with RecIn 100, the enter
                                // example above plays from 112 to 113 s.
                                if (validChange)
                                {
                                    // NOTE: There is some delay before playhead can be set to motion
                                    //       after the command is finished
                                    _startTimeMotionPlay = _recIn + tStart;
                                    _endTimeMotionPlay = _recIn + tEnd;
                                    _delayMotionPlay = true;

                                    // Stop followed by Start restarts the 250 ms wait. A newer
                                    // AddMotion therefore overwrites a pending span instead of
                                    // both being played.
                                    if (_delayMotionPlayTimer == null)
                                    {
                                        _delayMotionPlayTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher);
                                        _delayMotionPlayTimer.Interval = TimeSpan.FromMilliseconds(250);
                                        _delayMotionPlayTimer.Tick += OnDelayMotionPlayTimerUp;
                                    }

                                    _delayMotionPlayTimer.Stop();
                                    _delayMotionPlayTimer.Start();
                                }
                            }
                        };

                        Application.Current.Dispatcher.BeginInvoke(delayMotionPlay, DispatcherPriority.Send);
                        break;
                }
            }
        }

        private void OnDelayMotionPlayTimerUp(object sender, EventArgs e)
        {
            // Only fire this once
            _delayMotionPlayTimer.Stop();

            DelayMotionPlay();
        }

        /// <summary>
        /// The flag makes a tick with no pending span do nothing. Playback starts only when the
        /// player has a transport model with a player; otherwise the span is dropped.
        /// </summary>
        private void DelayMotionPlay()
        {
            if (!_delayMotionPlay)
                return;
            _delayMotionPlay = false;

            if ((_imgPlayerModel.TransportModel != null) &&
                (_imgPlayerModel.TransportModel.Player != null))
            {
                _imgPlayerModel.Play((MTime)_startTimeMotionPlay, (MTime)_endTimeMotionPlay, 1.0, true);
            }
        }


        /// <summary>
        /// Reads the selected text layer's three motions from the titler and writes them into the
        /// existing items. It returns without changes when the model is inactive, when there is no
        /// adapter or titler, or when no text layer is selected (-1).
        /// </summary>
        private void RefreshPresets()
        {
            if (!_isActive)
                return;

            if (Adapter == null || Adapter.Titler == null)
                return;

            int selectedLayer = SequenceHelper.GetSelectTextLayer(Adapter);

            if (selectedLayer == -1)
                return;

            bool hasEnter = Adapter.Titler.HasEnterMotion(selectedLayer);
            bool hasEmphasis = Adapter.Titler.HasEmphasisMotion(selectedLayer);
            bool hasExit = Adapter.Titler.HasExitMotion(selectedLayer);

            string enterName = Adapter.Titler.GetEnterMotionName(selectedLayer);
            string empName = Adapter.Titler.GetEmphasisMotionName(selectedLayer);
            string exitName = Adapter.Titler.GetExitMotionName(selectedLayer);

            _enterPreset.HasPreset = hasEnter;
            _enterPreset.PresetName = enterName;

            _emphasisPreset.HasPreset = hasEmphasis;
            _emphasisPreset.PresetName = empName;

            _exitPreset.HasPreset = hasExit;
            _exitPreset.PresetName = exitName;
        }

        protected override void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {
            _isCommandExecutingInSimulation = e.CustomCommandInfo.Simulate;
            base.OnCommandExecuting(sender, e);
        }

        /// <summary>
        /// Takes a DbObject, makes sure it's the right type, and applies
        /// the motion preset it describes. When no DbObject is given, a running
        /// simulation is cancelled. WARNING!! THIS CALL ISSUES
        /// A COMMAND TO A TITLER PLUGIN!!
        /// </summary>
        public void ApplyMotion(Braveren.TaltaNia.AssetDb.IDbObject obj, bool isSimulate)
        {
            if (obj == null)
            {
                if (_isCommandExecutingInSimulation)
                {
                    CommandSequence.CancelSimulation();
                    _isCommandExecutingInSimulation = false;
                }
                return;
            }

            // Only a DbFxRecord carries the engine, effect and UI guids the command needs; any
            // other record type is ignored.
            DbFxRecord record = obj.Record as DbFxRecord;
            if (record == null)
                return;

            IAddMotionTitleCommand addCmd = CreateTitleCommand<IAddMotionTitleCommand>();

            if (addCmd == null)
                return;

            // This is set for simulations too, and it arms the AddMotion handler so the resulting
            // titler notice schedules playback of the new motion.
            _startPlayingMotion = true;

            // Motion applied results in a re-shuffle of layers and fxs for quite some time. This results in transient black frames
            // in the title editor. To account for that, let's stop playing in the audio trim controller.
            if (_imgPlayerModel != null && _imgPlayerModel.IsPlaying && !isSimulate)
            {
                // Stopping the timer keeps a pending delayed playback from firing while the player
                // is paused.
                if (_delayMotionPlayTimer != null)
                    _delayMotionPlayTimer.Stop();
                _imgPlayerModel.Pause();
            }

            Braveren.TaltaNia.OperatorId op = new OperatorId(record.EngineGuid, record.EffectGuid, record.UIGuid);
            addCmd.Operator = op;
            addCmd.MotionName = record.DisplayName;
            addCmd.Simulate = isSimulate;

            // Simulations run through ExecuteAsync with no callbacks, and a later
            // ApplyMotion(null) can end them through CancelSimulation. Real applies run through
            // Execute.
            if (isSimulate)
                CommandSequence.ExecuteAsync(addCmd, null, null);
            else
                CommandSequence.Execute(addCmd);
        }

        #endregion Protected properties and methods

        #region Properties
        /// <summary>
        /// Setting this to true refreshes at once, picking up changes missed while inactive.
        /// Setting it to false only stops later refreshes.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (_isActive)
                    RefreshPresets();
            }
        }

        /// <summary>
        /// The three items are created once and never replaced, so bindings to them stay valid
        /// while refreshes change them in place.
        /// </summary>
        public LegacyPresetItem EnterPreset
        {
            get { return _enterPreset; }
        }

        public LegacyPresetItem EmphasisPreset
        {
            get { return _emphasisPreset; }
        }

        public LegacyPresetItem ExitPreset
        {
            get { return _exitPreset; }
        }

        /// <summary>
        /// Write-only; ApplyMotion, the AddMotion closure and DelayMotionPlay read it.
        /// </summary>
        public IIMGPlayerModel IMGPlayerModel
        {
            set { _imgPlayerModel = value; }
        }

        public double RecIn
        {
            set { _recIn = value; }
        }
        #endregion Properties
    }
}
