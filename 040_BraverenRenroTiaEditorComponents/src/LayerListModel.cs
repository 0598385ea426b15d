/*
 * Keeps a tree of HierarchicalLayer nodes that mirrors the titler's scene objects, and turns
 * layer-list actions into title commands. Selecting, renaming, hiding, moving, dropping assets and
 * retiming each build a command with CreateTitleCommand and run it through CommandSequence; none
 * of these touch the tree directly. The tree is changed only in OnTitleChangedUIThread, which
 * either patches it or rebuilds it when the titler reports a change. Selection flows both ways:
 * changes to SelectedItems become select commands, and the titler's selection is copied back while
 * _selectionCmdAllowed is false, so the copy is not sent back out as a new command. Node times are
 * titler times plus StartPos, and ChangeLayerTime subtracts StartPos again before it sends a
 * command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Node IDs are titler object IDs. A node's Label is the chain of IDs from below the scene,
    /// joined by TreeNode.PathSeparator, and that Label is the key the node has in _treeBuilder.
    /// For example, object 9 inside group 5 gets the label "5", the separator, then "9".
    /// </summary>
    public class LayerListModel : BaseTitleEditorModel, ILayerListModel
    {
        #region Member Variables

        /// <summary>
        /// Source of VideoFormatChanged. Assign it through IMGPlayerModel so the event subscription
        /// moves along with the reference.
        /// </summary>
        private IIMGPlayerModel _imgPlayerModel;
        private ITransportModel _transport;
        private MTime _position = MTime.Zero;
        private MTime _startPos = MTime.Zero;
        private MTime _endPos = MTime.Zero;
        private bool _isPlaying = false;
        /// <summary>
        /// Smallest span, in seconds, that ValidateLayerTime lets a layer or a single motion take.
        /// It also sets how much room a motion must leave inside its layer.
        /// </summary>
        private double _minimumMotionTime = 0.1;

        /// <summary>
        /// Set by UpdateItemSelection only when exactly one titler object is selected and that
        /// object has a node in the tree. Otherwise it is null.
        /// </summary>
        private HierarchicalLayer _scrollItemIntoView;

        private ModelCommand _RenameActiveLayerCommand;

        /// <summary>
        /// Owns every layer node, keyed by Label. Because IsSorted is false, nodes keep the order
        /// in which they are added or inserted.
        /// </summary>
        private TreeBuilder<HierarchicalLayer> _treeBuilder;

        private SelectionModel<HierarchicalLayer> _layerSelectionModel;

        /// <summary>
        /// While false, SelectedItems_CollectionChanged sends nothing to the titler. Code that
        /// edits SelectedItems to mirror the titler sets it false first and true again afterwards,
        /// so the edit does not echo back as a select command.
        /// </summary>
        private bool _selectionCmdAllowed = true;
        private bool _isScrubberVisible = true;

        // Asset type IDs for the various DB items.
        private uint _titleLookAssetType;
        /// <summary>
        /// These IDs are resolved once in the constructor. CanAddDbObjectsToLayerList and
        /// AddDbObjectsToLayerList compare them with each dropped record's AssetType.
        /// </summary>
        private uint _titleMotionAssetType;
        private uint _pictureAssetType;
        private uint _videoAssetType;
        private uint _menuButtonAssetType;

        #endregion

        #region Properties

        public IIMGPlayerModel IMGPlayerModel
        {
            get { return _imgPlayerModel; }
            // The handler is removed from the old player before the field is replaced and added to
            // the new one afterwards. Only the current player can then trigger a rebuild, and the
            // old player's event no longer holds a reference to this model.
            set
            {
                if (_imgPlayerModel != value)
                {
                    if (_imgPlayerModel != null)
                        _imgPlayerModel.VideoFormatChanged -= OnVideoFormatChanged;

                    _imgPlayerModel = value;
                    OnPropertyChanged(nameof(IMGPlayerModel));

                    if (_imgPlayerModel != null)
                        _imgPlayerModel.VideoFormatChanged += OnVideoFormatChanged;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree through InitializeModel. A format whose FrameLength is not
        /// assigned causes no rebuild.
        /// </summary>
        private void OnVideoFormatChanged(object sender, VideoFormat newVideoFormat)
        {
            if (newVideoFormat.FrameLength.IsAssigned)
                InitializeModel();
        }

        public ITransportModel Transport
        {
            get { return _transport; }
            set { _transport = value; }
        }

        /// <summary>
        /// The setter stores the value and raises a change notification. Nothing else in this class
        /// reacts to the value.
        /// </summary>
        public MTime Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        public MTime StartPos
        {
            get { return _startPos; }
            // Besides StartPos, Duration is notified because it is computed as EndPos minus
            // StartPos. Every node is also refreshed, because node times are stored as titler time
            // plus StartPos. For example, with StartPos 10 s, an object that starts at 2 s in the
            // titler shows StartTime 12 s.
            set
            {
                _startPos = (MTime)AlignedTime((double)value);
                OnPropertyChanged(nameof(StartPos));
                OnPropertyChanged(nameof(Duration));
                UpdateLayerStartEndTimeOnEntireTree();
            }
        }

        public MTime EndPos
        {
            get { return _endPos; }
            // Unlike StartPos, this setter does not refresh the nodes, because node times depend
            // only on StartPos. It still notifies Duration.
            set
            {
                _endPos = (MTime)AlignedTime((double)value);
                OnPropertyChanged(nameof(EndPos));
                OnPropertyChanged(nameof(Duration));
            }
        }

        /// <summary>
        /// Computed on every read. For example, StartPos 10 s and EndPos 25 s give 15 s.
        /// ValidateLayerTime uses StartPos plus Duration as the latest allowed end time.
        /// </summary>
        public MTime Duration => _endPos - _startPos;

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged(nameof(IsPlaying));
            }
        }

        public double MinimumMotionTime
        {
            get { return _minimumMotionTime; }
            set { _minimumMotionTime = value; }
        }

        /// <summary>
        /// Returns the first entry of SelectedItems, or null when there is no selection model or
        /// nothing is selected. It has no backing field, so UpdateItemSelection raises its change
        /// notification explicitly.
        /// </summary>
        public HierarchicalLayer CurrentSelectLayer
        {
            get
            {
                if (LayerSelectionModel != null &&
                    LayerSelectionModel.SelectedItems != null &&
                    LayerSelectionModel.SelectedItems.Count > 0)
                    return LayerSelectionModel.SelectedItems[0];

                return null;
            }
        }

        /// <summary>
        /// The setter is private and raises a change notification on every assignment, including
        /// repeated null.
        /// </summary>
        public HierarchicalLayer ScrollItemIntoView
        {
            get { return _scrollItemIntoView; }
            private set
            {
                _scrollItemIntoView = value;
                OnPropertyChanged(nameof(ScrollItemIntoView));
            }
        }

        public ICommand RenameActiveLayerCommand => _RenameActiveLayerCommand;

        /// <summary>
        /// Ignores its argument. It sets IsEditing on the selection model's CurrentItem, and does
        /// nothing when there is no current item.
        /// </summary>
        private void RenameActiveLayerExec(object LayerObj)
        {
            if (LayerSelectionModel.CurrentItem != null)
                LayerSelectionModel.CurrentItem.IsEditing = true;
        }

        /// <summary>
        /// In menu mode, a layer that belongs to a DVD button cannot be hidden; a message box is
        /// shown and no command is sent. Otherwise the command asks for the opposite of the node's
        /// IsVisible. The node itself is updated later, when the ObjectsVisibleChange notification
        /// reaches UpdateLayersVisibilty.
        /// </summary>
        public void ToggleLayerVisibilityCommand(HierarchicalLayer layer)
        {
            if (Adapter == null || layer == null)
                return;

            if (IsMenuMode && Adapter.Titler.IsDVDButtonMember(layer.ID))
            {
                string windowTitle = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.LayerList.CanNotToggleLayerVisibilityHeader");
                string message = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.LayerList.CanNotToggleLayerVisibilityMsg");
                BraverenMessageBox.Show(Application.Current.MainWindow, message, windowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // CreateTitleCommand can return null. Every command path in this class returns quietly
            // in that case.
            var command = CreateTitleCommand<ISetObjectVisibilityTitleCommand>();
            if (command == null) return;

            command.ObjectId = layer.ID;
            command.IsVisible = !layer.IsVisible;
            CommandSequence.Execute(command);
        }

        /// <summary>
        /// Sends the layer ID and the motion kinds unchecked. The node's motion flags change later,
        /// when the DeleteMotion notification reaches UpdateMotions.
        /// </summary>
        public void DeleteMotionCommand(int layerId, MotionTypes type)
        {
            var command = CreateTitleCommand<IDeleteMotionTitleCommand>();
            if (command == null) return;

            command.ObjectId = layerId;
            command.Motions = type;
            CommandSequence.Execute(command);
        }

        /// <summary>
        /// The root node of the builder. InitializeModel sets its ID to the scene object ID, so
        /// FindLayer(LayerTree, sceneId) matches the root.
        /// </summary>
        public HierarchicalLayer LayerTree => _treeBuilder.RootNode;

        public bool IsScrubberVisible
        {
            get { return _isScrubberVisible; }
            private set
            {
                _isScrubberVisible = value;
                OnPropertyChanged(nameof(IsScrubberVisible));
            }
        }

        public SelectionModel<HierarchicalLayer> LayerSelectionModel
        {
            get { return _layerSelectionModel; }
            private set { _layerSelectionModel = value; }
        }

        /// <summary>
        /// Asks the feature handler on every read and raises no change notification. A feature
        /// switched on later shows up only on the next read.
        /// </summary>
        public Visibility GroupingMenuItemVisibility
        {
            get
            {
                var pixieHandler = PublicInterface.Get<IPixieHandler>();
                return pixieHandler.IsFeatureEnabled(PixieFeatureenum.TITLE_EDITOR_GROUP_COMMANDS__17)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructor

        public LayerListModel()
        {
            // The selection model is created before its SelectedItems.CollectionChanged is
            // subscribed. The asset type IDs are fetched once here for later drop checks.
            _RenameActiveLayerCommand = new ModelCommand(RenameActiveLayerExec, null);
            _treeBuilder = new TreeBuilder<HierarchicalLayer>();
            _treeBuilder.IsSorted = false;
            LayerSelectionModel = new SelectionModel<HierarchicalLayer>();
            AddNestedModel(_layerSelectionModel);

            LayerSelectionModel.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;

            _titleLookAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook);
            _titleMotionAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion);
            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _menuButtonAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.MenuButton);
        }

        #endregion

        #region BaseModel overrides

        public override string Description => "Layer List Model";

        /// <summary>
        /// Removes both event subscriptions so that the player and the selection collection stop
        /// calling into this model. It returns true whatever the base call reports.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();
            if (_imgPlayerModel != null)
                _imgPlayerModel.VideoFormatChanged -= OnVideoFormatChanged;

            if (LayerSelectionModel != null)
                LayerSelectionModel.SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;

            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(LayerListModel).Name + " Model");
            return true;
        }

        #endregion

        #region public methods

        /// <summary>
        /// A null node is ignored. The select command carries the single node ID with Toggle off.
        /// The tree's IsSelected flags follow later through UpdateItemSelection.
        /// </summary>
        public void SelectLayer(HierarchicalLayer Node)
        {
            if (Node == null) return;

            var objectId_selected = new List<int> { Node.ID };
            var commandObject = CreateTitleCommand<ISelectObjectsTitleCommand>();
            if (commandObject == null) return;

            commandObject.Toggle = false;
            commandObject.ObjectIds = objectId_selected;
            CommandSequence.Execute(commandObject);
        }

        /// <summary>
        /// An empty collection sends a clear-selection command instead of an empty select.
        /// Otherwise all node IDs are sent in collection order with Toggle off.
        /// SelectedItems_CollectionChanged calls this with the whole current selection.
        /// </summary>
        public void SelectLayers(BraverenObservableCollection<HierarchicalLayer> Nodes)
        {
            if (Nodes.Count == 0)
            {
                var clearCommand = CreateTitleCommand<IClearObjectSelectionTitleCommand>();
                if (clearCommand == null) return;

                CommandSequence.Execute(clearCommand);
                return;
            }

            var objectIds = new List<int>();
            foreach (var layer in Nodes) objectIds.Add(layer.ID);

            var command = CreateTitleCommand<ISelectObjectsTitleCommand>();
            if (command == null) return;

            command.Toggle = false;
            command.ObjectIds = objectIds;
            CommandSequence.Execute(command);
        }

        /// <summary>
        /// Checks every selected layer and fails if the target is that layer or IsChildOf reports
        /// the target is a child of it. A non-leaf layer may only be placed where the target's
        /// parent is the root (target.Parent.Parent is null), and never Onto a non-leaf target.
        /// With an empty selection the result is true. The target must have a Parent.
        /// </summary>
        public bool QueryMoveSelectedLayers(HierarchicalLayer targetLayer, AddLayerLocation Location)
        {
            foreach (var layerToMove in LayerSelectionModel.SelectedItems)
            {
                if (targetLayer.IsChildOf(layerToMove) || layerToMove.ID == targetLayer.ID)
                    return false;

                if (!layerToMove.IsLeafNode)
                {
                    if (targetLayer.Parent.Parent != null)
                        return false;

                    if (!targetLayer.IsLeafNode && Location == AddLayerLocation.Onto)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same check as QueryMoveSelectedLayers before sending anything. The new parent
        /// and the object to insert after both come from GetDropTarget. When no drop target can be
        /// resolved, nothing is sent.
        /// </summary>
        public void MoveSelectedLayers(HierarchicalLayer targetLayer, AddLayerLocation Location)
        {
            if (!QueryMoveSelectedLayers(targetLayer, Location)) return;

            var parent = targetLayer.Parent;
            int objectId = parent.ID;

            var command = CreateTitleCommand<IReconnectObjectTitleCommand>();
            if (command == null) return;

            command.ObjectIds = null;
            var targetInfo = GetDropTarget(targetLayer, Location);
            if (!targetInfo.HasValue) return;

            command.NewParentId = targetInfo.Value.ParentID;
            command.AfterObjectId = targetInfo.Value.AfterObjectID;
            CommandSequence.Execute(command);
        }

        public void RenameLayer(string NewName, int ID)
        {
            // Empty names, negative IDs and a missing adapter end the call before any command is
            // created.
            if (string.IsNullOrEmpty(NewName) || ID < 0 || Adapter == null)
                return;

            var nameSetter = CreateTitleCommand<ISetParameterTitleCommand>();
            if (nameSetter == null) return;

            nameSetter.ObjectId = ID;
            nameSetter.ParameterName = "Name";
            nameSetter.ParameterValue = NewName;
            CommandSequence.Execute(nameSetter);

            // MX quirk: UseName parameter is not kept up to date
            bool useName = Adapter.Titler.TextLayer_GetUseName(ID);
            // UseName is read after the Name command has run. For text layers with UseName off,
            // the same command object is reused to set UseName to "1" in a second execution. This
            // keeps the layer showing the new name.
            if (!useName)
            {
                var objectType = Adapter.Titler.GetObjectType(ID);
                if (objectType == TitlerObjectTypes.Text)
                {
                    nameSetter.ParameterName = "UseName";
                    nameSetter.ParameterValue = "1";
                    CommandSequence.Execute(nameSetter);
                }
            }
        }

        /// <summary>
        /// Decides only from the first object's AssetType, and returns false for a null or empty
        /// list. A look is accepted only Onto a layer that accepts looks, and a motion Onto any
        /// layer. Pictures and videos are accepted anywhere, except Onto DVD button media in menu
        /// mode. In menu mode a menu button is accepted unless the target belongs to a DVD button
        /// without being the button itself.
        /// </summary>
        public bool CanAddDbObjectsToLayerList(HierarchicalLayer TargetLayer,
            IList<IDbObject> DbObjects, AddLayerLocation Location)
        {
            if (TargetLayer == null) return false;

            if (DbObjects != null && DbObjects.Count > 0)
            {
                var item = DbObjects[0];

                if (item.Record.AssetType == _titleLookAssetType &&
                    Location == AddLayerLocation.Onto &&
                    DoesLayerAcceptLooks(TargetLayer))
                    return true;

                if (item.Record.AssetType == _titleMotionAssetType && Location == AddLayerLocation.Onto)
                    return true;

                if (item.Record.AssetType == _pictureAssetType || item.Record.AssetType == _videoAssetType)
                {
                    if (IsMenuMode && Location == AddLayerLocation.Onto && Adapter.Titler.IsDVDButtonMedia(TargetLayer.ID))
                        return false;
                    return true;
                }

                if (IsMenuMode && item.Record.AssetType == _menuButtonAssetType)
                {
                    if (Adapter.Titler.IsDVDButtonMember(TargetLayer.ID))
                    {
                        if (Adapter.Titler.IsDVDButton(TargetLayer.ID))
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// DbObjects must not be null. The cases are tried in order. If the location is Onto and
        /// the first record is a look or a motion, it is applied to the target and nothing else is
        /// created. Next, in menu mode, any menu button in the list turns the whole list into one
        /// create-buttons command. Otherwise each picture and video becomes a new media layer.
        /// </summary>
        public void AddDbObjectsToLayerList(HierarchicalLayer TargetLayer,
            IList<IDbObject> DbObjects, AddLayerLocation Location)
        {
            if (DbObjects.Count == 0) return;

            if (Location == AddLayerLocation.Onto)
            {
                var item = DbObjects[0];
                var dbFx = item.Record as DbFxRecord;
                if (dbFx != null && dbFx.AssetType == _titleLookAssetType)
                {
                    // The look goes through IApplyLookTitleCommand with Simulate false. The
                    // operator is built from the record's engine, effect and UI GUIDs.
                    var lookCommand = CreateTitleCommand<IApplyLookTitleCommand>();
                    if (lookCommand == null) return;

                    var effectManager = PublicInterface.Get<IEffectManager>();
                    var op = new OperatorId(dbFx.EngineGuid, dbFx.EffectGuid, dbFx.UIGuid);
                    lookCommand.Operator = op;
                    lookCommand.Simulate = false;

                    IList<int> objectIds = new List<int> { TargetLayer.ID };
                    lookCommand.ObjectIds = objectIds;
                    CommandSequence.Execute(lookCommand);
                    return;
                }
                else if (dbFx != null && dbFx.AssetType == _titleMotionAssetType)
                {
                    AddMotion(TargetLayer, item);
                    return;
                }
            }

            if (IsMenuMode)
            {
                // The first menu button found triggers a single command, then returns, so the
                // outer loop never reaches a second iteration that sends anything.
                foreach (var dbobject in DbObjects)
                {
                    if (dbobject.Record.AssetType == _menuButtonAssetType)
                    {
                        var command = CreateTitleCommand<ICreateDVDButtonLayersTitleCommand>();
                        if (command == null) return;

                        // Every record in the list is queued, not only menu buttons. Entries with
                        // a null Record are skipped.
                        foreach (var srcButton in DbObjects)
                            if (srcButton.Record != null) command.AddInsertInfo(new RecordInsertInfo(srcButton.Record.Guid));

                        command.PositionX = 0.0;
                        command.PositionY = 0.0;

                        var targetInfo = GetDropTarget(TargetLayer, Location);
                        if (!targetInfo.HasValue) return;

                        command.ParentId = targetInfo.Value.ParentID;
                        command.AfterObjectId = targetInfo.Value.AfterObjectID;
                        CommandSequence.Execute(command);
                        return;
                    }
                }
            }

            // dropOffset staggers the new layers, each 0.1 wide and 0.1 high. The first lands at
            // (-0.5, 0.5), the second at (-0.48, 0.48) and the third at (-0.46, 0.46). Records
            // that are not pictures or videos take no offset step.
            double dropOffset = 0.0;
            var layers = new List<IMediaLayerParameters>();

            foreach (var dbobject in DbObjects)
            {
                if (dbobject.Record is DbFileRecord dbFile &&
                    (dbFile.AssetType == _pictureAssetType || dbFile.AssetType == _videoAssetType))
                {
                    var layer = ClassTypeImplementingInterface.CreateInstance<IMediaLayerParameters>();
                    layer.MediaFileName = dbFile.FullPath;
                    layer.Width = 0.1;
                    layer.Height = 0.1;
                    layer.PositionX = dropOffset - 0.5;
                    layer.PositionY = 1.0 - dropOffset - 0.5;
                    layers.Add(layer);
                    dropOffset += 0.02;
                }
            }

            // When the list holds no picture or video, no command is created.
            if (layers.Count > 0)
            {
                var command = CreateTitleCommand<ICreateMediaLayersTitleCommand>();
                if (command == null) return;

                command.MediaLayersParameters = layers;
                var targetInfo = GetDropTarget(TargetLayer, Location);
                if (!targetInfo.HasValue) return;

                command.ParentId = targetInfo.Value.ParentID;
                command.AfterObjectId = targetInfo.Value.AfterObjectID;
                CommandSequence.Execute(command);
            }
        }

        /// <summary>
        /// Returns false without an adapter; otherwise the titler decides by object ID. TargetLayer
        /// must not be null.
        /// </summary>
        public bool DoesLayerAcceptLooks(HierarchicalLayer TargetLayer)
        {
            if (Adapter == null) return false;
            return Adapter.Titler.DoesObjectAcceptLooks(TargetLayer.ID);
        }

        #endregion

        #region Lifetime methods

        /// <summary>
        /// The result equals the input. StartPos, EndPos, ChangeLayerTime and the node time updates
        /// all pass their times through here.
        /// </summary>
        private double AlignedTime(double time)
        {
            if (_imgPlayerModel != null)
            {
                var rate = _imgPlayerModel.FrameRate;
            }
            return time;
        }

        /// <summary>
        /// Returns the given duration. The aligned start time does not take part in the result.
        /// </summary>
        private double GetAlignedOpenMotionDuration(double alignedStartTime, double unalignedOpenMotionDuration)
        {
            return unalignedOpenMotionDuration;
        }

        /// <summary>
        /// Returns the given duration. The aligned end time does not take part in the result.
        /// </summary>
        private double GetAlignedCloseMotionDuration(double alignedEndTime, double unalignedCloseMotionDuration)
        {
            return unalignedCloseMotionDuration;
        }

        /// <summary>
        /// Takes absolute times, on the same scale as node StartTime, that is, including StartPos.
        /// It clamps them with ValidateLayerTime and converts start and end to titler time by
        /// subtracting StartPos. For a group translation it collects descendant shifts, then fills
        /// only the command fields that match TimeChangeType. It returns false for an unknown type,
        /// a null layer or no command.
        /// </summary>
        public bool ChangeLayerTime(double DeltaTime, double NewStartTime, double NewEndTime,
            double NewOpenMotionDuration, double NewCloseMotionDuration, HierarchicalLayer Layer,
            bool Simulate, TimeChangeTypes TimeChangeType)
        {
            NewStartTime = AlignedTime(NewStartTime);
            NewEndTime = AlignedTime(NewEndTime);
            NewOpenMotionDuration = GetAlignedOpenMotionDuration(NewStartTime, NewOpenMotionDuration);
            NewCloseMotionDuration = GetAlignedCloseMotionDuration(NewEndTime, NewCloseMotionDuration);

            ValidateLayerTime(Layer, TimeChangeType, ref NewStartTime, ref NewEndTime,
                ref NewOpenMotionDuration, ref NewCloseMotionDuration);

            // For example, StartPos 10 s and a clamped start of 12.5 s send 2.5 s to the titler.
            // The motion durations are lengths, so they need no conversion.
            NewStartTime = (double)((MTime)NewStartTime - StartPos);
            NewEndTime = (double)((MTime)NewEndTime - StartPos);

            // Computed before the null check on the command. GetDecendentsTranslation returns null
            // itself for a null layer, a leaf, or any type other than Translation.
            var TimeChanges = GetDecendentsTranslation(Layer, TimeChangeType, NewStartTime, NewEndTime);

            var command = CreateTitleCommand<ISetLayerTimesTitleCommand>();
            if (command == null || Layer == null) return false;

            command.ObjectId = Layer.ID;
            switch (TimeChangeType)
            {
                // The whole span moves. The close motion is re-anchored so it still ends at the
                // new end: end 8 s with a 1 s close motion gives a close start of 7 s. The body
                // motion spans the full layer.
                case TimeChangeTypes.Translation:
                    command.StartTime = NewStartTime;
                    command.EndTime = NewEndTime;
                    if (Layer.HasBodyMotion)
                        command.BodyMotionDuration = NewEndTime - NewStartTime;
                    if (Layer.HasOpenMotion)
                        command.OpenMotionStartTime = NewStartTime;
                    if (Layer.HasCloseMotion)
                        command.CloseMotionStartTime = NewEndTime - NewCloseMotionDuration;
                    break;
                // Only the open motion follows the dragged start. The close motion's start time is
                // not sent.
                case TimeChangeTypes.StartTime:
                    command.StartTime = NewStartTime;
                    command.EndTime = NewEndTime;
                    if (Layer.HasBodyMotion)
                        command.BodyMotionDuration = NewEndTime - NewStartTime;
                    if (Layer.HasOpenMotion)
                        command.OpenMotionStartTime = NewStartTime;
                    break;
                // Only the close motion follows the dragged end. The open motion's start time is
                // not sent.
                case TimeChangeTypes.EndTime:
                    command.StartTime = NewStartTime;
                    command.EndTime = NewEndTime;
                    if (Layer.HasBodyMotion)
                        command.BodyMotionDuration = NewEndTime - NewStartTime;
                    if (Layer.HasCloseMotion)
                        command.CloseMotionStartTime = NewEndTime - NewCloseMotionDuration;
                    break;
                // Changes only the open duration. Start and end times are left unset in the
                // command.
                case TimeChangeTypes.OpenDuration:
                    command.OpenMotionDuration = NewOpenMotionDuration;
                    break;
                // The close motion grows or shrinks toward the start, because its start is
                // recomputed from the fixed end. End 8 s with a 1.5 s duration gives a start of
                // 6.5 s.
                case TimeChangeTypes.CloseDuration:
                    command.CloseMotionDuration = NewCloseMotionDuration;
                    command.CloseMotionStartTime = NewEndTime - NewCloseMotionDuration;
                    break;
                default:
                    string message = "unknown TimeChangeType received: " + TimeChangeType.ToString();
                    return false;
            }

            // Child time changes are attached only when there are some, that is, only for a
            // translated non-leaf layer.
            if (TimeChanges != null && TimeChanges.Count > 0) command.LayerTimeChanges = TimeChanges;
            AllowCancel();
            command.DeltaTime = DeltaTime;
            command.Simulate = Simulate;
            command.ObjectId = Layer.ID;

            // Simulated changes use ExecuteAsync with no callbacks. Real changes execute
            // synchronously.
            if (Simulate) CommandSequence.ExecuteAsync(command, null, null);
            else CommandSequence.Execute(command);
            return true;
        }

        /// <summary>
        /// Only a DbFxRecord of the title-motion type is handled; any other record is ignored. The
        /// motion name sent is the record's DisplayName, and the operator is built from its three
        /// GUIDs.
        /// </summary>
        public void AddMotion(HierarchicalLayer TargetLayer, IDbObject DbObject)
        {
            var dbFx = DbObject.Record as DbFxRecord;
            if (dbFx != null && dbFx.AssetType == _titleMotionAssetType)
            {
                var motionCommand = CreateTitleCommand<IAddMotionTitleCommand>();
                if (motionCommand == null) return;

                var objectIds = new List<int> { TargetLayer.ID };
                motionCommand.ObjectIds = objectIds;

                var effectManager = PublicInterface.Get<IEffectManager>();
                var motionOp = new OperatorId(dbFx.EngineGuid, dbFx.EffectGuid, dbFx.UIGuid);
                motionCommand.Operator = motionOp;
                motionCommand.MotionName = dbFx.DisplayName;
                CommandSequence.Execute(motionCommand);
            }
        }

        /// <summary>
        /// Handles each notification in arrival order. Scene changes, and layer changes tagged
        /// "layers", rebuild the whole tree; other structural changes patch it. Add, create, delete
        /// and connection changes only set a flag, and selection is resynced once after the loop.
        /// Object additions tagged "input" do not trigger that resync.
        /// </summary>
        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
        {
            base.OnTitleChangedUIThread(changedArgs);

            bool deleteSelectionUpdate = false;
            foreach (var info in changedArgs.ChangedObjectIds)
            {
                switch (info.type)
                {
                    case TitlerNotificationTypes.SceneChange:
                        InitializeModel();
                        break;
                    case TitlerNotificationTypes.ObjectAdded:
                        if (info.Parameter != "input") deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ObjectsCreated:
                        if (info.Parameter != "input") deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ParameterChange:
                        if (info.Parameter == "Name") UpdateLayerName(info.ObjectId1);
                        break;
                    case TitlerNotificationTypes.TextChange:
                        // The layer name follows the text content only while UseName is off.
                        if (Adapter != null && !Adapter.Titler.TextLayer_GetUseName(info.ObjectId1))
                            UpdateLayerName(info.ObjectId1);
                        break;
                    case TitlerNotificationTypes.LayersChange:
                        if (info.Parameter == "layers") InitializeModel();
                        break;
                    case TitlerNotificationTypes.ObjectDeleted:
                        DeleteLayer(info.ObjectId1);
                        deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ConnectionAdded:
                        AddConnection(info.ObjectId1, info.ObjectId2, info.ObjectId3);
                        deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ConnectionRemoved:
                        RemoveConnection(info.ObjectId1, info.ObjectId2);
                        deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ConnectionChanged:
                        // ObjectId2 is passed as the parent and ObjectId1 as the changed layer,
                        // which is the opposite order from ConnectionAdded.
                        ChangeConnection(info.ObjectId2, info.ObjectId1, info.ObjectId3);
                        deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ConnectionMoved:
                        OrderConnection(info.ObjectId1, info.ObjectId2);
                        deleteSelectionUpdate = true;
                        break;
                    case TitlerNotificationTypes.ObjectTime:
                        UpdateStartEndTime(info.ObjectId1);
                        break;
                    case TitlerNotificationTypes.AddMotion:
                    case TitlerNotificationTypes.DeleteMotion:
                        UpdateMotions(info.ObjectId1);
                        break;
                    case TitlerNotificationTypes.ChangeMotionDuration:
                        UpdateMotionsDuration(info.ObjectId1);
                        break;
                    case TitlerNotificationTypes.ObjectsVisibleChange:
                        UpdateLayersVisibilty(info.ObjectId1);
                        break;
                    case TitlerNotificationTypes.NaturalPosition:
                        UpdateNaturalPosition();
                        break;
                }
            }

            if (deleteSelectionUpdate) UpdateItemSelection();
        }

        #endregion

        #region Model Overrides, Helpers, and IBaseTitleEditorModel implementation

        /// <summary>
        /// Empties the tree below the root and clears all selection state without sending commands.
        /// The guard is lowered while ClearSelectedItems runs, so the clear is not forwarded to the
        /// titler as a clear-selection command.
        /// </summary>
        public override void ResetModel()
        {
            if (_treeBuilder != null && _treeBuilder.RootNode != null)
            {
                _treeBuilder.RootNode.Children.Clear();
                LayerSelectionModel.SelectedItems.Clear();
            }
            IsScrubberVisible = true;
            ClearSelection(LayerTree);
            _selectionCmdAllowed = false;
            LayerSelectionModel.ClearSelectedItems(true);
            _selectionCmdAllowed = true;
        }

        /// <summary>
        /// Shuts down every node except the root, then rebuilds the tree from the titler's scene.
        /// With a negative scene ID the tree stays empty. CreateLayers collects nodes with each
        /// parent before its children, UpdateLayers adds them by Label, and finally the scrubber
        /// state and selection are read back.
        /// </summary>
        public override void InitializeModel()
        {
            if (Adapter == null) return;

            if (_treeBuilder != null && _treeBuilder.RootNode != null)
            {
                var nodes = TreeBuilder<HierarchicalLayer>.EnumSubTree(_treeBuilder.RootNode);
                // EnumSubTree includes its start node, so the root is taken out here to keep it
                // alive for the rebuild.
                nodes.Remove(_treeBuilder.RootNode);
                foreach (var node in nodes) node.Shutdown();

                _treeBuilder.RootNode.Children.Clear();
                LayerSelectionModel.SelectedItems.Clear();
            }

            int sceneObjectID = Adapter.Titler.GetScene();
            if (sceneObjectID < 0) return;

            LayerTree.ID = sceneObjectID;
            var sceneList = new List<HierarchicalLayer>();
            CreateLayers("", sceneObjectID, sceneList);
            UpdateLayers(sceneList);
            UpdateNaturalPosition();
            UpdateItemSelection();
        }

        public override void OnDocumentSet() { }

        protected override void ForceDocumentUpdate() { }

        /// <summary>
        /// Where new or moved objects go: the parent object and the sibling to follow. An
        /// AfterObjectID of -1 means there is no sibling to follow.
        /// </summary>
        private struct DropTarget
        {
            public int AfterObjectID;
            public int ParentID;
        }

        /// <summary>
        /// Onto a group places the object inside that group with AfterObjectID -1. Onto any other
        /// layer, or Below it, places it after the target in the target's parent. Above places it
        /// after the node that precedes the target in the parent's Children, or uses -1 when the
        /// target comes first. An unknown location returns null, and every caller then stops. The
        /// target needs a Parent.
        /// </summary>
        private DropTarget? GetDropTarget(HierarchicalLayer TargetLayer, AddLayerLocation Location)
        {
            var TargetParent = TargetLayer.Parent;
            var targetInfo = new DropTarget();

            switch (Location)
            {
                case AddLayerLocation.Onto:
                    if (Adapter != null && Adapter.Titler.GetObjectType(TargetLayer.ID) == TitlerObjectTypes.Group)
                    {
                        targetInfo.AfterObjectID = -1;
                        targetInfo.ParentID = TargetLayer.ID;
                    }
                    else
                    {
                        targetInfo.AfterObjectID = TargetLayer.ID;
                        targetInfo.ParentID = TargetParent.ID;
                    }
                    break;
                case AddLayerLocation.Below:
                    targetInfo.AfterObjectID = TargetLayer.ID;
                    targetInfo.ParentID = TargetParent.ID;
                    break;
                case AddLayerLocation.Above:
                    var BelowTarget = FindSiblingLayer(TargetParent, TargetLayer, false);
                    if (BelowTarget != null)
                        targetInfo.AfterObjectID = BelowTarget.ID;
                    else
                        targetInfo.AfterObjectID = -1;
                    targetInfo.ParentID = TargetParent.ID;
                    break;
                default:
                    string message = "LayerListModel::GetTarget - un-implemented AddLayerLocation type received: " + Location.ToString();
                    return null;
            }
            return targetInfo;
        }

        /// <summary>
        /// Depth-first search in pre-order that returns the first node whose Name matches, starting
        /// node included. It returns null when nothing matches.
        /// </summary>
        private HierarchicalLayer FindLayer(HierarchicalLayer StartNode, string LayerNameToFind)
        {
            if (StartNode == null) return null;
            if (StartNode.Name == LayerNameToFind) return StartNode;

            foreach (HierarchicalLayer subLayer in StartNode.Children)
            {
                var testNode = FindLayer(subLayer, LayerNameToFind);
                if (testNode != null) return testNode;
            }
            return null;
        }

        /// <summary>
        /// Returns the neighbour of Node in Parent.Children, or null when Node is at that end of
        /// the list. Node is expected to be one of Parent's children.
        /// </summary>
        private HierarchicalLayer FindSiblingLayer(HierarchicalLayer Parent, HierarchicalLayer Node, bool After)
        {
            int nodeIndex = Parent.Children.IndexOf(Node);
            if (After)
            {
                if (nodeIndex == Parent.Children.Count - 1) return null;
                return Parent.GetChild(nodeIndex + 1);
            }
            else
            {
                if (nodeIndex == 0) return null;
                return Parent.GetChild(nodeIndex - 1);
            }
        }

        /// <summary>
        /// Depth-first search by titler ID, starting node included. Each call costs time
        /// proportional to the tree size, and UpdateItemSelection makes one call per selected
        /// object.
        /// </summary>
        private HierarchicalLayer FindLayer(HierarchicalLayer StartNode, int IDToFind)
        {
            if (StartNode == null) return null;
            if (StartNode.ID == IDToFind) return StartNode;

            foreach (HierarchicalLayer subLayer in StartNode.Children)
            {
                var testNode = FindLayer(subLayer, IDToFind);
                if (testNode != null) return testNode;
            }
            return null;
        }

        /// <summary>
        /// Forwards the whole of SelectedItems to the titler unless the guard is down. Reset
        /// actions are skipped, so clearing the collection wholesale, as ResetModel and
        /// InitializeModel do, sends nothing.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            if (!_selectionCmdAllowed) return;
            if (e.Action == NotifyBraverenCollectionChangedAction.Reset) return;
            SelectLayers(LayerSelectionModel.SelectedItems);
        }

        /// <summary>
        /// Copies the titler's selection into the tree and the selection model. It first clears
        /// every node's IsSelected, then marks and adds each selected object that has a node; IDs
        /// with no node are skipped. Finally it removes model items the titler no longer selects.
        /// The guard stays down throughout, so none of these edits are sent back.
        /// </summary>
        private void UpdateItemSelection()
        {
            if (Adapter == null) return;

            uint SelectedCount = Adapter.Titler.GetSelectedObjectCount();
            _selectionCmdAllowed = false;
            ClearSelection(LayerTree);

            if (SelectedCount == 0)
            {
                ScrollItemIntoView = null;
                LayerSelectionModel.ClearSelectedItems(true);
                OnPropertyChanged(nameof(CurrentSelectLayer));
            }
            else
            {
                var IDList = new List<int>();
                bool changed = false;

                // With several objects selected there is no single item to scroll to.
                if (SelectedCount > 1) ScrollItemIntoView = null;

                bool HadScrollNode = false;
                for (uint i = 0; i < SelectedCount; i++)
                {
                    int SelectedID = Adapter.Titler.GetSelectedObject(i);
                    var SelectedNode = FindLayer(LayerTree, SelectedID);
                    if (SelectedNode != null)
                    {
                        if (SelectedCount == 1 && !HadScrollNode)
                        {
                            ScrollItemIntoView = SelectedNode;
                            HadScrollNode = true;
                        }
                        IDList.Add(SelectedNode.ID);
                        SelectedNode.IsSelected = true;

                        if (!LayerSelectionModel.IsSelected(SelectedNode))
                        {
                            LayerSelectionModel.AddItem(SelectedNode);
                            changed = true;
                        }
                    }
                }

                // Items to remove are gathered first and removed in a second loop, so
                // SelectedItems is not modified while it is being enumerated.
                var ItemsToRemove = new List<HierarchicalLayer>();
                foreach (var layer in LayerSelectionModel.SelectedItems)
                {
                    if (!IDList.Contains(layer.ID)) ItemsToRemove.Add(layer);
                }

                foreach (var item in ItemsToRemove)
                {
                    LayerSelectionModel.RemoveItem(item);
                    changed = true;
                }

                // CurrentSelectLayer is notified only when the model actually gained or lost an
                // item.
                if (changed) OnPropertyChanged(nameof(CurrentSelectLayer));
            }

            _selectionCmdAllowed = true;
        }

        /// <summary>
        /// Recursively resets the IsSelected flag on a node and all its descendants. The selection
        /// model is not touched.
        /// </summary>
        private void ClearSelection(HierarchicalLayer StartNode)
        {
            if (StartNode == null) return;
            StartNode.IsSelected = false;
            foreach (HierarchicalLayer subLayer in StartNode.Children) ClearSelection(subLayer);
        }

        /// <summary>
        /// Returns null for objects that are not layers and for IDs with no node. Otherwise it
        /// rereads the name from the titler.
        /// </summary>
        private HierarchicalLayer UpdateLayerName(int LayerID)
        {
            if (!IsObjectLayerType(LayerID)) return null;
            var Node = FindLayer(LayerTree, LayerID);
            if (Node == null) return null;
            Node.Name = GetLayerName(LayerID);
            return Node;
        }

        /// <summary>
        /// Removes the node and its whole subtree. The parent is captured before removal so that
        /// the parent's group lifetime can be recomputed afterwards. The colour picker is hidden
        /// after every successful deletion.
        /// </summary>
        private void DeleteLayer(int LayerID)
        {
            var Node = FindLayer(LayerTree, LayerID);
            if (Node == null) return;

            var ParentNode = Node.Parent;
            RemoveLayer(Node);

            // Removing the node from the selection must not issue a new select command.
            _selectionCmdAllowed = false;
            LayerSelectionModel.RemoveItem(Node);
            _selectionCmdAllowed = true;

            UpdateGroupLifeTimes(ParentNode);
            HideColorPicker();
        }

        /// <summary>
        /// Creates a node for ChildID only, without its children. When the parent is the scene, the
        /// Label prefix is the parent's Path; otherwise it is the parent's FullPath. With DestID -1
        /// the new node goes before the parent's first child, or is simply added when the parent
        /// has none; otherwise it goes after the node with DestID. Ancestor group times are
        /// refreshed afterwards.
        /// </summary>
        private void AddConnection(int ParentID, int ChildID, int DestID)
        {
            if (!IsObjectLayerType(ChildID)) return;
            if (Adapter == null) return;

            var ParentNode = FindLayer(LayerTree, ParentID);
            if (ParentNode == null) return;
            string ParentLabel = (ParentID == Adapter.Titler.GetScene()) ? ParentNode.Path : ParentNode.FullPath;

            var NewNode = CreateLayer(ChildID, ParentLabel);

            if (DestID == -1)
            {
                if (ParentNode.Children.Count > 0)
                    InsertLayer(NewNode, ParentNode.GetChild(0), true);
                else
                    AddLayer(NewNode);
            }
            else
            {
                var InsertNode = FindLayer(LayerTree, DestID);
                InsertLayer(NewNode, InsertNode, false);
            }

            UpdateGroupLifeTimes(NewNode.Parent);
        }

        /// <summary>
        /// Handled as a deletion of the child node and its subtree.
        /// </summary>
        private void RemoveConnection(int ParentID, int ChildID)
        {
            DeleteLayer(ChildID);
        }

        /// <summary>
        /// A reconnect is done as a delete followed by a re-add. AddConnection creates only the
        /// moved node, so when that node is a group its descendants are re-read from the titler
        /// under the group's new Label. When the changed and destination IDs are equal, nothing
        /// happens.
        /// </summary>
        private void ChangeConnection(int ParentID, int ChangedLayerID, int DestLayerID)
        {
            if (ChangedLayerID == DestLayerID) return;
            if (!IsObjectLayerType(ChangedLayerID)) return;
            if (Adapter == null) return;

            DeleteLayer(ChangedLayerID);
            AddConnection(ParentID, ChangedLayerID, DestLayerID);

            if (Adapter.Titler.GetObjectType(ChangedLayerID) == TitlerObjectTypes.Group)
            {
                var GroupNode = FindLayer(LayerTree, ChangedLayerID);
                var GroupSubLayers = new List<HierarchicalLayer>();
                CreateLayers(GroupNode.Label, ChangedLayerID, GroupSubLayers);
                UpdateLayers(GroupSubLayers);
            }
        }

        /// <summary>
        /// The current parent is looked up from the titler, so a reorder inside one parent runs
        /// through the same delete-and-add path as a reconnect.
        /// </summary>
        private void OrderConnection(int ChangedLayerID, int DestLayerID)
        {
            if (Adapter == null) return;
            int ParentID = Adapter.Titler.GetParent(ChangedLayerID);
            ChangeConnection(ParentID, ChangedLayerID, DestLayerID);
        }

        /// <summary>
        /// Ignores objects that are not layers and IDs that have no node.
        /// </summary>
        private void UpdateStartEndTime(int LayerID)
        {
            if (!IsObjectLayerType(LayerID)) return;
            var Node = FindLayer(LayerTree, LayerID);
            if (Node == null) return;
            UpdateStartEndTime(Node);
        }
        /// <summary>
        /// Refreshes every node, the root included, because EnumSubTree returns its start node too.
        /// </summary>
        private void UpdateLayerStartEndTimeOnEntireTree()
        {
            var Nodes = GetDecendents(LayerTree);
            foreach (var Node in Nodes) UpdateStartEndTime(Node);
        }

        /// <summary>
        /// Stores titler times shifted by StartPos. For example, titler start 3 s and end 7 s with
        /// StartPos 10 s give StartTime 13 s and EndTime 17 s.
        /// </summary>
        private void UpdateStartEndTime(HierarchicalLayer Node)
        {
            if (Adapter == null) return;
            Node.StartTime = (double)((MTime)AlignedTime(Adapter.Titler.GetObjectTimeStart(Node.ID)) + StartPos);
            Node.EndTime = (double)((MTime)AlignedTime(Adapter.Titler.GetObjectTimeEnd(Node.ID)) + StartPos);
        }

        /// <summary>
        /// Ignores objects that are not layers and IDs that have no node.
        /// </summary>
        private void UpdateMotions(int LayerID)
        {
            if (!IsObjectLayerType(LayerID)) return;
            var Node = FindLayer(LayerTree, LayerID);
            if (Node == null) return;
            UpdateMotions(Node);
        }

        /// <summary>
        /// Rereads which enter, emphasis and exit motions exist. Duration and name are set only for
        /// motions that exist; a node without a motion keeps its earlier duration and name values.
        /// Names are translated through the string table.
        /// </summary>
        private void UpdateMotions(HierarchicalLayer Node)
        {
            if (Adapter == null) return;

            Node.HasOpenMotion = Adapter.Titler.HasEnterMotion(Node.ID);
            if (Node.HasOpenMotion)
            {
                double AlignedIn = AlignedTime(Node.StartTime);
                Node.OpenMotionDuration = GetAlignedOpenMotionDuration(AlignedIn, Adapter.Titler.GetEnterMotionDuration(Node.ID));
                string OpenMotionName = Adapter.Titler.GetEnterMotionName(Node.ID);
                Node.OpenMotionName = TranslateMotionName(OpenMotionName);
            }

            Node.HasBodyMotion = Adapter.Titler.HasEmphasisMotion(Node.ID);
            if (Node.HasBodyMotion)
            {
                string BodyMotionName = Adapter.Titler.GetEmphasisMotionName(Node.ID);
                Node.BodyMotionName = TranslateMotionName(BodyMotionName);
            }

            Node.HasCloseMotion = Adapter.Titler.HasExitMotion(Node.ID);
            if (Node.HasCloseMotion)
            {
                double AlignedOut = AlignedTime(Node.StartTime);
                Node.CloseMotionDuration = GetAlignedCloseMotionDuration(AlignedOut, Adapter.Titler.GetExitMotionDuration(Node.ID));
                string CloseMotionName = Adapter.Titler.GetExitMotionName(Node.ID);
                Node.CloseMotionName = TranslateMotionName(CloseMotionName);
            }
        }

        /// <summary>
        /// Refreshes only the durations, for the motion flags the node already has. Unlike the
        /// other ID-based updates, it does not check IsObjectLayerType.
        /// </summary>
        private void UpdateMotionsDuration(int LayerID)
        {
            var Node = FindLayer(LayerTree, LayerID);
            if (Node == null || Adapter == null) return;

            if (Node.HasOpenMotion)
            {
                double AlignedIn = AlignedTime(Node.StartTime);
                Node.OpenMotionDuration = GetAlignedOpenMotionDuration(AlignedIn, Adapter.Titler.GetEnterMotionDuration(Node.ID));
            }

            if (Node.HasCloseMotion)
            {
                double AlignedEnd = AlignedTime(Node.EndTime);
                Node.CloseMotionDuration = GetAlignedCloseMotionDuration(AlignedEnd, Adapter.Titler.GetExitMotionDuration(Node.ID));
            }
        }

        /// <summary>
        /// Applies the object's visibility to its node and to every descendant node, not just to
        /// the node itself.
        /// </summary>
        private void UpdateLayersVisibilty(int LayerID)
        {
            if (!IsObjectLayerType(LayerID)) return;
            var Node = FindLayer(LayerTree, LayerID);
            if (Node == null) return;
            if (Adapter == null) return;

            bool Visible = Adapter.Titler.IsObjectVisible(Node.ID);
            var Nodes = GetDecendents(Node);
            foreach (var cNode in Nodes) cNode.IsVisible = Visible;
        }

        /// <summary>
        /// Sets the single node's IsVisible from the titler. Without an adapter it does nothing.
        /// </summary>
        private void UpdateLayerVisibility(HierarchicalLayer Node)
        {
            if (Adapter == null) return;
            Node.IsVisible = Adapter.Titler.IsObjectVisible(Node.ID);
        }

        /// <summary>
        /// The scrubber is shown only while the titler is not rendering the natural position.
        /// </summary>
        private void UpdateNaturalPosition()
        {
            if (Adapter == null) return;
            IsScrubberVisible = !Adapter.Titler.GetRenderNaturalPosition();
        }

        /// <summary>
        /// Walks up from Node, stopping at the scene root or a null parent. Each node on the way
        /// that has children rereads its times, so group lifetimes follow changes to their members.
        /// Leaf nodes on the path are skipped.
        /// </summary>
        private void UpdateGroupLifeTimes(HierarchicalLayer Node)
        {
            var ParentNode = Node;
            if (Adapter == null) return;
            int Root = Adapter.Titler.GetScene();

            while (ParentNode != null && ParentNode.ID != Root)
            {
                if (ParentNode.Children.Count != 0) UpdateStartEndTime(ParentNode);
                ParentNode = ParentNode.Parent;
            }
        }

        /// <summary>
        /// Recursively collects nodes for the children of object ID, from the highest child index
        /// down to 0, so the titler's last child comes first. Children that are not layers are
        /// skipped together with their subtrees. Each node's Label becomes the path for its own
        /// children.
        /// </summary>
        private void CreateLayers(string Path, int ID, List<HierarchicalLayer> AddedLayers)
        {
            if (Adapter == null || ID < 0) return;
            int ChildrenCount = (int)Adapter.Titler.GetChildCount(ID);
            if (ChildrenCount <= 0) return;

            for (int i = ChildrenCount - 1; i >= 0; i--)
            {
                int ChildId = Adapter.Titler.GetChild(ID, (uint)i);
                if (IsObjectLayerType(ChildId))
                {
                    var NewNode = CreateLayer(ChildId, Path);
                    AddedLayers.Add(NewNode);

                    if (Adapter.Titler.GetChildCount(ChildId) > 0)
                        CreateLayers(NewNode.Label, ChildId, AddedLayers);
                }
            }
        }

        /// <summary>
        /// Builds a node from the titler's name, selection, times, visibility and motions. With an
        /// empty path the Label is just the ID; otherwise it is the path, the separator and the ID.
        /// </summary>
        private HierarchicalLayer CreateLayer(int ID, string ParentPath)
        {
            var NewNode = CreateLayer();
            NewNode.ID = ID;

            string LayerName = GetLayerName(ID);
            NewNode.Name = LayerName;

            string IDString = ID.ToString();
            if (ParentPath == null || ParentPath == "")
                NewNode.Label = IDString;
            else
                NewNode.Label = ParentPath + TreeNode.PathSeparator + IDString;

            if (Adapter == null)
                NewNode.IsSelected = false;
            else
                NewNode.IsSelected = Adapter.Titler.IsObjectSelected(ID);

            UpdateStartEndTime(NewNode);
            UpdateLayerVisibility(NewNode);
            UpdateMotions(NewNode);
            return NewNode;
        }

        private HierarchicalLayer CreateLayer()
        {
            return new HierarchicalLayer(this);
        }

        private string GetLayerName(int LayerID)
        {
            if (Adapter == null) return string.Empty;
            return Adapter.Titler.GetObjectName(LayerID);
        }

        /// <summary>
        /// The returned list includes Layer itself.
        /// </summary>
        public List<HierarchicalLayer> GetDecendents(HierarchicalLayer Layer)
        {
            return TreeBuilder<HierarchicalLayer>.EnumSubTree(Layer);
        }

        private void UpdateLayers(List<HierarchicalLayer> addedLayers)
        {
            if (addedLayers != null)
                foreach (var layer in addedLayers) AddLayer(layer);
        }

        /// <summary>
        /// A node whose Label is already in the builder is not added again, so duplicates are
        /// dropped silently.
        /// </summary>
        private void AddLayer(HierarchicalLayer layer)
        {
            if (_treeBuilder.FindNode(layer.Label) == null)
                _treeBuilder.AddNodeInstance(layer.Label, layer);
        }

        /// <summary>
        /// Every node in the subtree is shut down first. They are then removed from the builder by
        /// FullPath, in reverse of the enumeration order.
        /// </summary>
        private void RemoveLayer(HierarchicalLayer layerToRemove)
        {
            var NodesToRemove = TreeBuilder<HierarchicalLayer>.EnumSubTree(layerToRemove);
            foreach (var Node in NodesToRemove) Node.Shutdown();
            for (int i = NodesToRemove.Count - 1; i >= 0; i--)
                _treeBuilder.RemoveNode(NodesToRemove[i].FullPath);
        }

        /// <summary>
        /// As in AddLayer, a Label that already exists prevents the insert.
        /// </summary>
        private void InsertLayer(HierarchicalLayer Layer, HierarchicalLayer InsertRelativeLayer, bool InsertBefore)
        {
            if (_treeBuilder.FindNode(Layer.Label) == null)
                _treeBuilder.InsertNodeInstance(Layer.Label, Layer, InsertRelativeLayer, InsertBefore);
        }

        /// <summary>
        /// Clamps the proposed absolute times to the range StartPos to StartPos plus Duration. A
        /// Translation shifts the opposite edge as well, to keep the span. For example, with range
        /// 0 to 10 s, translating to -2 to 3 becomes 0 to 5. Then it enforces MinimumMotionTime on
        /// the span and on each motion, and keeps open plus close motion within the span.
        /// </summary>
        private void ValidateLayerTime(HierarchicalLayer Layer, TimeChangeTypes TimeChangeType,
            ref double NewStartTime, ref double NewEndTime,
            ref double NewOpenMotionDuration, ref double NewCloseMotionDuration)
        {
            if (NewStartTime < StartPos.Seconds)
            {
                double shift = StartPos.Seconds - NewStartTime;
                NewStartTime = StartPos.Seconds;
                if (TimeChangeType == TimeChangeTypes.Translation) NewEndTime += shift;
            }

            if (NewEndTime > (StartPos + Duration).Seconds)
            {
                double shift = (StartPos + Duration).Seconds - NewEndTime;
                NewEndTime += shift;
                if (TimeChangeType == TimeChangeTypes.Translation) NewStartTime += shift;
            }

            // Whichever edge the user is not dragging gives way. For example, with a minimum of
            // 0.1 s, start 4 and end 4.05 under an EndTime drag, the end becomes 4.1. Under a
            // StartTime drag the start becomes 3.95 instead.
            if (NewEndTime - NewStartTime < MinimumMotionTime)
            {
                if (TimeChangeType == TimeChangeTypes.StartTime)
                    NewStartTime = NewEndTime - MinimumMotionTime;
                else
                    NewEndTime = NewStartTime + MinimumMotionTime;
            }

            if (Layer != null)
            {
                if (Layer.HasOpenMotion)
                {
                    if (NewOpenMotionDuration < MinimumMotionTime) NewOpenMotionDuration = MinimumMotionTime;
                    // Each motion must leave at least MinimumMotionTime of the layer free. For
                    // example, with start 2, end 3, an open motion of 1 and a minimum of 0.1, an
                    // OpenDuration change cuts the open motion to 0.9. A StartTime change moves
                    // the start to 1.9, and any other change moves the end to 3.1.
                    if (NewStartTime + NewOpenMotionDuration + MinimumMotionTime > NewEndTime)
                    {
                        if (TimeChangeType == TimeChangeTypes.OpenDuration)
                            NewOpenMotionDuration = NewEndTime - NewStartTime - MinimumMotionTime;
                        else if (TimeChangeType == TimeChangeTypes.StartTime)
                            NewStartTime = NewEndTime - NewOpenMotionDuration - MinimumMotionTime;
                        else
                            NewEndTime = NewStartTime + NewOpenMotionDuration + MinimumMotionTime;
                    }
                }

                if (Layer.HasCloseMotion)
                {
                    if (NewCloseMotionDuration < MinimumMotionTime) NewCloseMotionDuration = MinimumMotionTime;
                    // This mirrors the open-motion rule, measured back from the end. For example,
                    // with start 2, end 3, a close motion of 1 and a minimum of 0.1, a
                    // CloseDuration change cuts it to 0.9.
                    if (NewEndTime - NewCloseMotionDuration - MinimumMotionTime < NewStartTime)
                    {
                        if (TimeChangeType == TimeChangeTypes.CloseDuration)
                            NewCloseMotionDuration = NewEndTime - NewStartTime - MinimumMotionTime;
                        else if (TimeChangeType == TimeChangeTypes.StartTime)
                            NewStartTime = NewEndTime - NewCloseMotionDuration - MinimumMotionTime;
                        else
                            NewEndTime = NewStartTime + NewCloseMotionDuration + MinimumMotionTime;
                    }
                }

                // When both motions together exceed the span, the edited value absorbs the excess.
                // For example, with start 0, end 2, open 1.2 and close 1, an OpenDuration change
                // sets the open motion to 1.
                if (Layer.HasOpenMotion && Layer.HasCloseMotion &&
                    NewCloseMotionDuration + NewOpenMotionDuration > NewEndTime - NewStartTime)
                {
                    if (TimeChangeType == TimeChangeTypes.CloseDuration)
                        NewCloseMotionDuration = NewEndTime - NewStartTime - NewOpenMotionDuration;
                    if (TimeChangeType == TimeChangeTypes.OpenDuration)
                        NewOpenMotionDuration = NewEndTime - NewStartTime - NewCloseMotionDuration;
                    else if (TimeChangeType == TimeChangeTypes.StartTime)
                        NewStartTime = NewEndTime - NewOpenMotionDuration - NewCloseMotionDuration;
                    else
                        NewEndTime = NewStartTime + NewOpenMotionDuration + NewCloseMotionDuration;
                }
            }
        }

        /// <summary>
        /// Only for translating a non-leaf layer; otherwise it returns null. Each descendant keeps
        /// its offset from the layer's old start and keeps its own length. For example, a group
        /// starting at 10 s with a child from 11 to 14 s, moved to a new start of 12 s, gives the
        /// child 13 to 16 s. Open and body motions start with the child, and the close motion ends
        /// with it.
        /// </summary>
        private List<ILayerTimeChange> GetDecendentsTranslation(HierarchicalLayer Layer, TimeChangeTypes TimeChangeType,
            double NewStartTime, double NewEndTime)
        {
            if (Layer == null || Layer.IsLeafNode) return null;
            if (TimeChangeType != TimeChangeTypes.Translation) return null;

            var Nodes = GetDecendents(Layer);
            Nodes.Remove(Layer);
            var TimeChanges = new List<ILayerTimeChange>();

            foreach (var node in Nodes)
            {
                // Both start times are on the node scale, so their difference does not depend on
                // StartPos. That lets it be added to the titler-relative NewStartTime.
                double LayerShift = node.StartTime - Layer.StartTime;
                var NewTimeChange = ClassTypeImplementingInterface.CreateInstance<ILayerTimeChange>();
                NewTimeChange.ObjectId = node.ID;
                double Duration = node.EndTime - node.StartTime;
                NewTimeChange.StartTime = NewStartTime + LayerShift;
                NewTimeChange.EndTime = NewTimeChange.StartTime + Duration;
                NewTimeChange.HasBodyMotion = node.HasBodyMotion;
                if (NewTimeChange.HasBodyMotion) NewTimeChange.BodyMotionStartTime = NewTimeChange.StartTime;
                NewTimeChange.HasOpenMotion = node.HasOpenMotion;
                if (NewTimeChange.HasOpenMotion) NewTimeChange.OpenMotionStartTime = NewTimeChange.StartTime;
                NewTimeChange.HasCloseMotion = node.HasCloseMotion;
                if (NewTimeChange.HasCloseMotion)
                    NewTimeChange.CloseMotionStartTime = NewTimeChange.EndTime - node.CloseMotionDuration;
                TimeChanges.Add(NewTimeChange);
            }

            return TimeChanges;
        }

        /// <summary>
        /// Sends the hide request by command name through a RemoteModelCommand with no argument.
        /// </summary>
        private void HideColorPicker()
        {
            RemoteModelCommand HideColorPickerCommand = new RemoteModelCommand();
            HideColorPickerCommand.RemoteCommandName = "TitleEditor.HideColorPicker";
            HideColorPickerCommand.Execute(null);
        }

        /// <summary>
        /// The lookup key is the motion name prefixed with "__AUTO__". Whatever the string table
        /// returns for that key is used as the display name.
        /// </summary>
        private string TranslateMotionName(string motionName)
        {
            string stringTableID = "__AUTO__" + motionName;
            string translatedMotionName = StringTranslator.GetString(stringTableID);
            return translatedMotionName;
        }

        /// <summary>
        /// Immutable pair of a minimum and a maximum whose types can differ, set only through the
        /// constructor.
        /// </summary>
        private struct MinMax<MinValue, MaxValue>
        {
            private MinValue _min;
            private MaxValue _max;

            public MinMax(MinValue Min, MaxValue Max)
            {
                _min = Min;
                _max = Max;
            }

            public MinValue Min => _min;
            public MaxValue Max => _max;
        }

        #endregion
    }
}
