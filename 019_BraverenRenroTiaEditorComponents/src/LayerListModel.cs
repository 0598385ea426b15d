/*
 * Keeps a tree of HierarchicalLayer nodes that mirrors the titler's object hierarchy under the
 * scene object. It turns list actions into title commands run through the command sequence:
 * selecting, moving, renaming, hiding, dropping assets and editing layer times. Titler
 * notifications arrive in OnTitleChangedUIThread, which either rebuilds the whole tree or patches
 * single nodes by object id, then resyncs selection at most once per batch. Selection flows both
 * ways: edits to SelectedItems become select commands, while titler-driven updates lower
 * _selectionCmdAllowed so those edits are not sent back as commands. Node times are titler times
 * plus StartPos, so changing StartPos refreshes every node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;


namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents {
    public class LayerListModel : BaseTitleEditorModel, ILayerListModel {

        /// <summary>
        /// Playhead, plus the start and end of the edited range on the timeline. StartPos is also
        /// the offset added to titler times to give the absolute times stored in each node.
        /// </summary>
        private MTime _position = MTime.Zero;
        private MTime _startPos = MTime.Zero;
        private MTime _endPos = MTime.Zero;
        /// <summary>
        /// Smallest allowed length, in seconds, for a layer's span and for each open or close
        /// motion. ValidateLayerTime enforces it, and its setter raises no change notification.
        /// </summary>
        private double _minimumMotionTime = 0.1;

        /// <summary>
        /// Sets up the rename command and a tree builder with sorting turned off, so the order
        /// CreateLayers and InsertLayer produce is kept as is. It also creates the selection model
        /// and forwards its SelectedItems changes to the titler. Asset type ids are looked up once
        /// here so that record types can later be compared by number.
        /// </summary>
        public LayerListModel()
        {
            this._RenameActiveLayerCommand = new ModelCommand(new ModelCommandExecute(this.RenameActiveLayerExec), null);
            this._treeBuilder = new TreeBuilder<HierarchicalLayer>();
            this._treeBuilder.IsSorted = false;
            this.LayerSelectionModel = new SelectionModel<HierarchicalLayer>();
            base.AddNestedModel(this._layerSelectionModel);
            this.LayerSelectionModel.SelectedItems.CollectionChanged += new NotifyBraverenCollectionChangedEventHandler(this.SelectedItems_CollectionChanged);
            this._titleLookAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook);
            this._titleMotionAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion);
            this._pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            this._videoAssetType = AssetDbHelper.GetTypeId("Video");
            this._menuButtonAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.MenuButton);
        }

        public IIMGPlayerModel IMGPlayerModel {
            get { return this._imgPlayerModel; }
            set {
                // The VideoFormatChanged subscription moves from the old player to the new one
                // only when the reference really changes, so assigning the same player twice adds
                // no second handler.
                if (this._imgPlayerModel != value) {
                    if (this._imgPlayerModel != null) {
                        this._imgPlayerModel.VideoFormatChanged -= new VideoFormatChangedDelegate(this.OnVideoFormatChanged);
                    }
                    this._imgPlayerModel = value;
                    this.OnPropertyChanged("IMGPlayerModel");
                    if (this._imgPlayerModel != null) {
                        this._imgPlayerModel.VideoFormatChanged += new VideoFormatChangedDelegate(this.OnVideoFormatChanged);
                    }
                }
            }
        }
        private IIMGPlayerModel _imgPlayerModel;

        /// <summary>
        /// Rebuilds the whole tree once the new format has a frame length; a format without one is
        /// ignored.
        /// </summary>
        private void OnVideoFormatChanged(object sender, VideoFormat newVideoFormat) {
            if (newVideoFormat.FrameLength.IsAssigned) {
                this.InitializeModel();
            }
        }

        public ITransportModel Transport {
            get { return this._transport; }
            set { this._transport = value; }
        }
        private ITransportModel _transport;

        public MTime Position {
            get {
                return _position;
            }
            set {
                _position = value;
                this.OnPropertyChanged("Position");
            }
        }

        public MTime StartPos {
            get {
                return _startPos;
            }
            set {
                // Every node stores its titler time plus StartPos, so a new start means every
                // node's times must be reread. EndPos needs no such pass, since no node depends on
                // it. Duration is re-announced because it is EndPos minus StartPos.
                _startPos = AlignedTime(value);
                this.OnPropertyChanged("StartPos");
                this.OnPropertyChanged("Duration");
                this.UpdateLayerStartEndTimeOnEntireTree();
            }
        }

        public MTime EndPos {
            get { return _endPos; }
            set {
                _endPos = AlignedTime(value);
                this.OnPropertyChanged("EndPos");
                this.OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// With StartPos 10 s and EndPos 30 s this is 20 s. ValidateLayerTime uses StartPos plus
        /// Duration, which equals EndPos, as the upper bound for layer times.
        /// </summary>
        public MTime Duration {
            get { return _endPos - _startPos; }
        }


        bool _isPlaying;

        public bool IsPlaying {
            get { return _isPlaying; }
            set {
                _isPlaying = value;
                this.OnPropertyChanged("IsPlaying");
            }
        }


        public double MinimumMotionTime {
            get { return this._minimumMotionTime; }
            set { this._minimumMotionTime = value; }
        }

        private bool _isScrubberVisible = true;

        /// <summary>
        /// UpdateItemSelection sets this to the layer when exactly one object is selected and found
        /// in the tree, and to null when nothing or several objects are selected.
        /// </summary>
        public HierarchicalLayer ScrollItemIntoView {
            get { return this._scrollItemIntoView; }
            private set {
                this._scrollItemIntoView = value;
                this.OnPropertyChanged("ScrollItemIntoView");
            }
        }
        private HierarchicalLayer _scrollItemIntoView;


        /*
         * Command
         */

        public System.Windows.Input.ICommand RenameActiveLayerCommand {
            get { return this._RenameActiveLayerCommand; }
        }

        /// <summary>
        /// Only flags the current item for in-place editing; the argument is not used, and nothing
        /// happens when no item is current.
        /// </summary>
        private void RenameActiveLayerExec(object LayerObj) {
            if (this.LayerSelectionModel.CurrentItem != null) {
                this.LayerSelectionModel.CurrentItem.IsEditing = true;
            }
        }


        /// <summary>toggle a layer visibility
        /// Command
        /// </summary>
        public void ToggleLayerVisibilityCommand(HierarchicalLayer layer) {
            // The adapter is checked first because the DVD button test below queries the titler.
            if (this.Adapter == null) {
                return;
            }
            if (layer == null) {
                return;
            }
            // In menu mode a member of a DVD button keeps its visibility: the user sees a
            // translated warning and no command runs.
            if (IsMenuMode && this.Adapter.Titler.IsDVDButtonMember(layer.ID)) {
                string str = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.LayerList.CanNotToggleLayerVisibilityHeader");
                string text = StringTranslator.GetString("Braveren.RenroTia.EditorsComponents.TitleEditorComponents.LayerList.CanNotToggleLayerVisibilityMsg");
                BraverenMessageBox.Show(Application.Current.MainWindow, text, str, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            ISetObjectVisibilityTitleCommand command = this.CreateTitleCommand<ISetObjectVisibilityTitleCommand>();
            if (command == null) {
                return;
            }

            // The new state is the inverse of the node's cached IsVisible. The node itself is not
            // changed here; it is refreshed when the Visibility notification reaches
            // UpdateLayersVisibilty, which applies the titler's value to the whole subtree.
            command.ObjectId = layer.ID;
            command.IsVisible = !layer.IsVisible;
            this.CommandSequence.Execute(command);
        }


        /// <summary>
        /// Command
        /// </summary>
        public void DeleteMotionCommand(int layerId, MotionTypes type) {
            // The type is passed as Motions to pick what is removed. The node's motion flags
            // change only when the TransitionsRemoved notification reaches UpdateMotions.
            IDeleteMotionTitleCommand command = this.CreateTitleCommand<IDeleteMotionTitleCommand>();
            if (command == null) {
                return;
            }

            command.ObjectId = layerId;
            command.Motions = type;
            this.CommandSequence.Execute(command);
        }


        /// <summary>
        /// Root node of the tree. InitializeModel gives it the scene object's id, and every other
        /// layer is a descendant of it.
        /// </summary>
        public HierarchicalLayer LayerTree {
            get { return this._treeBuilder.RootNode; }
        }

        /// <summary>
        /// TimeLine Scrubber has been visibility
        /// </summary>
        public bool IsScrubberVisible {
            // UpdateNaturalPosition sets this to false while the titler renders at natural
            // position; ResetModel sets it back to true.
            get { return this._isScrubberVisible; }
            private set {
                this._isScrubberVisible = value;
                this.OnPropertyChanged("IsScrubberVisible");
            }
        }


        public SelectionModel<HierarchicalLayer> LayerSelectionModel {
            get { return this._layerSelectionModel; }
            private set { this._layerSelectionModel = value; }
        }

        // Pixie Features to enable / disable Grouping

        public Visibility GroupingMenuItemVisibility {
            // The feature flag is queried on every read, so the menu entry follows the flag's
            // current state. It is Collapsed while the object-drag feature is off.
            get {
                IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.PIXIE_FEATURE_TITLER_OBJECT_DRAG_UI))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Description that can be used for memory debugging
        /// </summary>
        public override string Description {
            get { return "Layer List Model"; }
        }

        public override bool Shutdown() {
            // Detaches both handlers this class subscribed, so neither the player nor the
            // selection model keeps a reference back to this model, then marks the instance for
            // the memory-debug collector. The result is true whatever the base call returned.
            base.Shutdown();
            if (this._imgPlayerModel != null) {
                this._imgPlayerModel.VideoFormatChanged -= new VideoFormatChangedDelegate(this.OnVideoFormatChanged);
            }


            if (this.LayerSelectionModel != null) {
                this.LayerSelectionModel.SelectedItems.CollectionChanged -= new NotifyBraverenCollectionChangedEventHandler(this.SelectedItems_CollectionChanged);
            }
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(LayerListModel).Name + " Model");
            return true;
        }



        /// <summary>
        /// SelectLayer: a transaction to select layer (append selected layer)
        /// </summary>
        public void SelectLayer(HierarchicalLayer Node) {
            // Sends a one-id select command with Toggle off, so the layer is selected rather than
            // flipped. The tree's IsSelected flags are not set here.
            if (Node == null) {
                return;
            }

            List<int> ids = new List<int>();
            ids.Add(Node.ID);

            ISelectObjectsTitleCommand command = this.CreateTitleCommand<ISelectObjectsTitleCommand>();
            if (command == null) {
                return;
            }
            command.Toggle = false;

            command.ObjectIds = ids;
            this.CommandSequence.Execute(command);
        }


        /// <summary>
        /// SelectLayers: a transaction to select layers (append selected layers)
        /// </summary>
        public void SelectLayers(BraverenObservableCollection<HierarchicalLayer> Nodes) {
            // An empty collection becomes a clear-selection command rather than a select command
            // with no ids.
            if (Nodes.Count == 0) {
                IClearObjectSelectionTitleCommand command1 = this.CreateTitleCommand<IClearObjectSelectionTitleCommand>();
                if (command1 == null) {
                    return;
                }
                this.CommandSequence.Execute(command1);
                return;
            }

            // All node ids go into one command in collection order; nodes 4 and 7 give ObjectIds
            // [4, 7].
            List<int> ids = new List<int>();
            foreach (HierarchicalLayer layer in Nodes) {
                ids.Add(layer.ID);
            }

            ISelectObjectsTitleCommand command = this.CreateTitleCommand<ISelectObjectsTitleCommand>();
            if (command == null) {
                return;
            }
            command.Toggle = false;

            command.ObjectIds = ids;
            this.CommandSequence.Execute(command);
        }



        /// <summary>
        /// CanMoveSelectedLayers
        /// <returns>true - if allow move</returns>
        /// </summary>
        public bool QueryMoveSelectedLayers(HierarchicalLayer targetLayer, AddLayerLocation Location) {
            // Every selected layer must pass every rule, and the first failure refuses the whole
            // move.
            foreach (HierarchicalLayer sourceLayer in this.LayerSelectionModel.SelectedItems) {
                // can not be drop on its child
                if (targetLayer.IsChildOf(sourceLayer)) {
                    return false;
                }
                // can not be drop on self
                if (sourceLayer.ID == targetLayer.ID) {
                    return false;
                }
                // can not  add 2 groups togather
                if (!sourceLayer.IsLeafNode) {
                    // Parent.Parent is null only when the target sits directly under the root, so
                    // a group may only be placed among top-level items.
                    if (targetLayer.Parent.Parent != null) {
                        return false;
                    }
                    // can not add layer on a layer
                    if (!targetLayer.IsLeafNode && Location == AddLayerLocation.Onto) {
                        return false;

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// MoveSelectedLayers: a transaction to move selected layers
        /// </summary>
        public void MoveSelectedLayers(HierarchicalLayer targetLayer, AddLayerLocation Location) {
            // The rules are checked again here, so a direct call is refused in the same cases
            // QueryMoveSelectedLayers refuses.
            if (!this.QueryMoveSelectedLayers(targetLayer, Location)) {
                return;
            }

            HierarchicalLayer target = targetLayer.Parent;
            int oldParent = target.ID;

            IReconnectObjectTitleCommand command = this.CreateTitleCommand<IReconnectObjectTitleCommand>();
            if (command == null) {
                return;
            }

            // No object ids are set; only the new parent and predecessor from GetDropTarget are
            // filled in. An unsupported Location leaves the command unexecuted.
            command.ObjectIds = null;
            DropTarget? newTarget = this.GetDropTarget(targetLayer, Location);
            if (!newTarget.HasValue)
                return;

            command.NewParentId = newTarget.Value.ParentID;
            command.AfterObjectId = newTarget.Value.AfterObjectID;
            this.CommandSequence.Execute(command);
        }

        /// <summary>
        /// RenameLayer: a transcation to rename layer with specify ID
        /// </summary>
        public void RenameLayer(string NewName, int ID) {
            // Null or empty names, negative ids and a missing adapter end the call before any
            // command is built.
            if (NewName == null || NewName == "" || ID < 0 || this.Adapter == null) {
                return;
            }
            ISetParameterTitleCommand command = this.CreateTitleCommand<ISetParameterTitleCommand>();
            if (command == null) {
                return;
            }
            command.ObjectId = ID;
            command.ParameterName = "Name";
            command.ParameterValue = NewName;

            this.CommandSequence.Execute(command);

            // A text layer that does not use its name yet gets UseName set to 1 by running the
            // same command object again with its parameter fields changed. Other object types get
            // only the Name change.
            bool useName = this.Adapter.Titler.TextLayer_GetUseName(ID);
            if (!useName) {
                TitlerObjectTypes objType = this.Adapter.Titler.GetObjectType(ID);

                if (objType == TitlerObjectTypes.Text) {
                    command.ParameterName = "UseName";
                    command.ParameterValue = "1";

                    this.CommandSequence.Execute(command);
                }
            }
        }


        /// <summary>
        /// can add DbObjects to layer list
        /// </summary>
        public bool CanAddDbObjectsToLayerList(HierarchicalLayer TargetLayer, IList<IDbObject> DbObjects, AddLayerLocation Location) {
            // Only the first record's asset type decides, so a mixed drop is judged as if every
            // item had that type.
            if (TargetLayer == null)
                return false;

            if (DbObjects != null && DbObjects.Count > 0) {
                IDbObject dbObj = DbObjects[0];

                // A look needs the Onto location and a target that accepts looks.
                if (dbObj.Record.AssetType == this._titleLookAssetType) {
                    if (Location == AddLayerLocation.Onto) {
                        if (this.DoesLayerAcceptLooks(TargetLayer)) {
                            return true;
                        }
                    }
                } else if (dbObj.Record.AssetType == this._titleMotionAssetType) {
                    // A motion is accepted on any target, but only with the Onto location.
                    if (Location == AddLayerLocation.Onto) {
                        return true;
                    }
                } else if (dbObj.Record.AssetType == this._pictureAssetType || dbObj.Record.AssetType == this._videoAssetType) {
                    // Pictures and videos fit any location, except Onto a DVD button's media
                    // object in menu mode.
                    if (IsMenuMode && Location == AddLayerLocation.Onto) {
                        if (this.Adapter.Titler.IsDVDButtonMedia(TargetLayer.ID)) {
                            return false;
                        }
                    }
                    return true;
                } else if (IsMenuMode && dbObj.Record.AssetType == this._menuButtonAssetType) {
                    if (this.Adapter.Titler.IsDVDButtonMember(TargetLayer.ID)) {
                        if (this.Adapter.Titler.IsDVDButton(TargetLayer.ID)) {
                            return true;
                        }
                    } else {
                        return true;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// add DbObject to layer list, here is the way to add a motion
        /// </summary>
        public void AddDbObjectsToLayerList(HierarchicalLayer TargetLayer, IList<IDbObject> DbObjects, AddLayerLocation Location) {
            // Takes one of three paths. With Onto, a look or motion record is applied to the
            // target and the method stops. In menu mode, a menu-button record creates DVD button
            // layers. Otherwise, picture and video files become media layers.
            if (DbObjects.Count == 0) {
                return;
            }

            if (Location == AddLayerLocation.Onto) {
                IDbObject dbObj = DbObjects[0];
                DbFxRecord fxRecord = dbObj.Record as DbFxRecord;
                // Only the first record is considered for looks and motions. The look goes to the
                // target alone, with Simulate off.
                if (fxRecord != null && fxRecord.AssetType == this._titleLookAssetType) {

                    IApplyLookTitleCommand command = this.CreateTitleCommand<IApplyLookTitleCommand>();
                    if (command == null) {
                        return;
                    }

                    IEffectManager effectManager = PublicInterface.Get<IEffectManager>();

                    OperatorId opId = new OperatorId(fxRecord.EngineGuid, fxRecord.EffectGuid, fxRecord.UIGuid);

                    command.Operator = opId;
                    command.Simulate = false;

                    List<int> ids = new List<int>();
                    ids.Add(TargetLayer.ID);

                    command.ObjectIds = ids;

                    this.CommandSequence.Execute(command);
                    return;
                } else if (fxRecord != null && fxRecord.AssetType == this._titleMotionAssetType) {
                    this.AddMotion(TargetLayer, dbObj);
                    return;
                }
            }

            if (IsMenuMode) {
                // The first menu-button record triggers a single command carrying every dropped
                // object that has a record, whatever its type, and the method returns after it.
                // Picture and video records in that drop are therefore not added as media layers.
                foreach (IDbObject dbObj in DbObjects)
                {
                    if (dbObj.Record.AssetType == this._menuButtonAssetType) {
                        ICreateDVDButtonLayersTitleCommand command = this.CreateTitleCommand<ICreateDVDButtonLayersTitleCommand>();
                        if (command == null) {
                            return;
                        }

                        foreach (IDbObject insertObj in DbObjects) {
                            if (insertObj.Record != null) {
                                command.AddInsertInfo(new RecordInsertInfo(insertObj.Record.Guid));
                            }
                        }
                        // Button layers are created at position 0, 0.
                        command.PositionX = 0f;
                        command.PositionY = 0f;

                        DropTarget? target = this.GetDropTarget(TargetLayer, Location);
                        if (!target.HasValue)
                            return;
                        command.ParentId = target.Value.ParentID;
                        command.AfterObjectId = target.Value.AfterObjectID;
                        this.CommandSequence.Execute(command);
                        return;
                    }
                }
            }

            // Each media layer is 0.1 wide and high and is cascaded by 0.02: the first at (-0.5,
            // 0.5), the second at (-0.48, 0.48), the third at (-0.46, 0.46). Records that are not
            // picture or video files are skipped and do not advance the offset.
            double offset = 0f;
            List<IMediaLayerParameters> mediaLayers = new List<IMediaLayerParameters>();
            foreach (IDbObject dbObj in DbObjects) {
                DbFileRecord fileRecord = dbObj.Record as DbFileRecord;
                if (fileRecord != null) {
                    if (fileRecord.AssetType == this._pictureAssetType || fileRecord.AssetType == this._videoAssetType) {
                        IMediaLayerParameters layer = ClassTypeImplementingInterface.CreateInstance<IMediaLayerParameters>();
                        layer.MediaFileName = fileRecord.FullPath;
                        layer.Width = 0.1;
                        layer.Height = 0.1;
                        layer.PositionX = offset - 0.5f;
                        layer.PositionY = 1f - offset - 0.5f;
                        mediaLayers.Add(layer);
                        offset += 0.02;
                    }
                }
            }
            // Nothing is sent when no picture or video file was dropped. All accepted files share
            // one command and one drop target.
            if (mediaLayers.Count > 0) {
                ICreateMediaLayersTitleCommand command = this.CreateTitleCommand<ICreateMediaLayersTitleCommand>();
                if (command == null) {
                    return;
                }
                command.MediaLayersParameters = mediaLayers;

                DropTarget? target = this.GetDropTarget(TargetLayer, Location);
                if (!target.HasValue)
                    return;
                command.ParentId = target.Value.ParentID;
                command.AfterObjectId = target.Value.AfterObjectID;
                this.CommandSequence.Execute(command);
            }
        }

        /// <summary>
        /// AddMotion
        /// </summary>
        public void AddMotion(HierarchicalLayer TargetLayer, IDbObject DbObject) {
            DbFxRecord fxRecord = DbObject.Record as DbFxRecord;
            // Records that are not motions are ignored without notice. The motion goes to the
            // target layer only and is named with the record's display name.
            if (fxRecord != null && fxRecord.AssetType == this._titleMotionAssetType) {
                IAddMotionTitleCommand command = this.CreateTitleCommand<IAddMotionTitleCommand>();
                if (command == null) {
                    return;
                }

                IList<int> ids = new List<int>();
                ids.Add(TargetLayer.ID);
                command.ObjectIds = ids;

                IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
                OperatorId opId = new OperatorId(fxRecord.EngineGuid, fxRecord.EffectGuid, fxRecord.UIGuid);
                command.Operator = opId;

                command.MotionName = fxRecord.DisplayName;
                this.CommandSequence.Execute(command);
            }
        }

        /// <summary>
        /// Returns false without an adapter; otherwise the titler decides per object id.
        /// </summary>
        public bool DoesLayerAcceptLooks(HierarchicalLayer TargetLayer) {
            if (this.Adapter == null)
                return false;

            return this.Adapter.Titler.DoesObjectAcceptLooks(TargetLayer.ID);
        }






        private double AlignedTime(double time) {
            if (this._imgPlayerModel == null || this._imgPlayerModel.FrameRate <= 0) {
                return time;
            }
            return time;
        }


        private double GetAlignedOpenMotionDuration(double alignedStartTime, double unalignedOpenMotionDuration) {
            if (unalignedOpenMotionDuration <= 0)
                return unalignedOpenMotionDuration;

            return unalignedOpenMotionDuration;
        }

        private double GetAlignedCloseMotionDuration(double alignedEndTime, double unalignedCloseMotionDuration) {
            if (unalignedCloseMotionDuration <= 0)
                return unalignedCloseMotionDuration;

            return unalignedCloseMotionDuration;
        }


        /// <summary>
        /// ChangeLayerTime
        /// </summary>
        public bool ChangeLayerTime(double DeltaTime, double NewStartTime, double NewEndTime, double NewOpenMotionDuration, double NewCloseMotionDuration, HierarchicalLayer Layer, bool Simulate, TimeChangeTypes TimeChangeType) {
            // align times
            NewStartTime = AlignedTime(NewStartTime);
            NewEndTime = AlignedTime(NewEndTime);

            NewOpenMotionDuration = GetAlignedOpenMotionDuration(NewStartTime, NewOpenMotionDuration);
            NewCloseMotionDuration = GetAlignedCloseMotionDuration(NewEndTime, NewCloseMotionDuration);

            // fix times so they are in the required range
            this.ValidateLayerTime(Layer, TimeChangeType, ref NewStartTime, ref NewEndTime, ref NewOpenMotionDuration, ref NewCloseMotionDuration);
            ResDebug.wPrintf(RD.User, RD.Info, "new times: TimeChange = " + DeltaTime + " start = " + NewStartTime + " end = " + NewEndTime + " NewOpenMotionDur = " + NewOpenMotionDuration + " NewCloseMotionDur = " + NewCloseMotionDuration + "\n");
            // Validation works in absolute timeline seconds. From here the times become relative
            // to StartPos, which is how the titler holds them (see UpdateStartEndTime). Example:
            // StartPos 10 and validated times 12..15 are sent as 2..5.
            NewStartTime -= this.StartPos;
            NewEndTime -= this.StartPos;
            // Descendant changes are only built for a translated group. They use the relative new
            // start, so children move with the group in the titler's frame.
            List<ILayerTimeChange> DescendentsTranslation = this.GetDecendentsTranslation(Layer, TimeChangeType, NewStartTime, NewEndTime);

            ISetLayerTimesTitleCommand command = this.CreateTitleCommand<ISetLayerTimesTitleCommand>();
            // Layer is checked only here, after ValidateLayerTime and GetDecendentsTranslation,
            // both of which accept a null Layer.
            if (command == null || Layer == null) {
                return false;
            }

            command.ObjectId = Layer.ID;
            // Each change type fills only the fields it affects. Translation sets both ends and
            // moves the open and close starts. StartTime and EndTime set both ends but move only
            // their own edge's motion. The duration types set only the motion they change.
            switch (TimeChangeType) {
                case TimeChangeTypes.Translation:
                    command.StartTime = NewStartTime;
                    command.EndTime = NewEndTime;
                    if (Layer.HasBodyMotion) {
                        // A body motion fills the whole layer, so its duration is end minus start.
                        command.BodyMotionDuration = NewEndTime - NewStartTime;
                    }
                    if (Layer.HasOpenMotion) {
                        command.OpenMotionStartTime = NewStartTime;
                    }
                    if (Layer.HasCloseMotion) {
                        // A close motion keeps its length and ends at the layer end: end 5 with a
                        // close of 1.5 starts it at 3.5.
                        command.CloseMotionStartTime = NewEndTime - NewCloseMotionDuration;
                    }
                    break;
                case TimeChangeTypes.StartTime:
                    // The end is sent too, because validation may have moved it while the start
                    // was being dragged.
                    command.StartTime = NewStartTime;
                    command.EndTime = NewEndTime;
                    if (Layer.HasBodyMotion) {
                        command.BodyMotionDuration = NewEndTime - NewStartTime;
                    }
                    if (Layer.HasOpenMotion) {
                        command.OpenMotionStartTime = NewStartTime;
                    }
                    break;
                case TimeChangeTypes.EndTime:
                    command.StartTime = NewStartTime;
                    command.EndTime = NewEndTime;
                    if (Layer.HasBodyMotion) {
                        command.BodyMotionDuration = NewEndTime - NewStartTime;
                    }
                    if (Layer.HasCloseMotion) {
                        command.CloseMotionStartTime = NewEndTime - NewCloseMotionDuration;
                    }
                    break;
                case TimeChangeTypes.OpenDuration:
                    command.OpenMotionDuration = NewOpenMotionDuration;
                    break;
                case TimeChangeTypes.CloseDuration:
                    command.CloseMotionDuration = NewCloseMotionDuration;
                    // Changing the close duration also moves its start, so the motion still ends
                    // at the layer end.
                    command.CloseMotionStartTime = NewEndTime - NewCloseMotionDuration;
                    break;
                default:
                    // Unknown change types are logged and nothing is sent.
                    string s = "unknown TimeChangeType received: " + TimeChangeType.ToString();
                    ResDebug.wPrintf(RD.User, RD.Error, s + "\n");
                    return false;
            }

            if (DescendentsTranslation != null && DescendentsTranslation.Count != 0) {
                command.LayerTimeChanges = DescendentsTranslation;
            }


            this.AllowCancel();
            command.DeltaTime = DeltaTime;
            command.Simulate = Simulate;
            command.ObjectId = Layer.ID;
            // Simulate is both set on the command and used to choose ExecuteAsync over Execute.
            if (Simulate) {
                this.CommandSequence.ExecuteAsync(command, null, null);
            } else {
                this.CommandSequence.Execute(command);
            }

            return true;
        }


        public override void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs) {
            base.OnTitleChangedUIThread(changedArgs);

            // Entries are handled in order, and the selection resync runs at most once after the
            // loop if any entry asked for it.
            bool selectionChanged = false;
            foreach (TitleChangedInfo info in changedArgs.ChangedObjectIds) {
                switch (info.type) {
                    case TitlerNotificationTypes.TitlerChanged:
                        this.InitializeModel();
                        break;

                    //	Parameter Changed
                    case TitlerNotificationTypes.Parameter:
                        // Any parameter change other than on the "input" parameter asks for a
                        // selection resync.
                        if (info.Parameter != "input") {
                            selectionChanged = true;
                        }
                        break;

                    case TitlerNotificationTypes.ParameterBatch:
                        if (info.Parameter != "input") {
                            selectionChanged = true;
                        }
                        break;

                    case TitlerNotificationTypes.Name:
                        // Only a change of the Name parameter renames the node.
                        if (info.Parameter == "Name") {
                            this.UpdateLayerName(info.ObjectId1);
                        }
                        break;
                    case TitlerNotificationTypes.NameBatch:
                        // For batched name changes, the node is renamed only when the titler
                        // reports that the layer does not use its name.
                        if (this.Adapter != null) {
                            bool useName = this.Adapter.Titler.TextLayer_GetUseName(info.ObjectId1);
                            if (!useName) {
                                this.UpdateLayerName(info.ObjectId1);
                            }
                        }
                        break;

                    case TitlerNotificationTypes.Selected:
                        // A selection change on "layers" rebuilds the whole tree instead of
                        // patching it.
                        if (info.Parameter == "layers") {
                            this.InitializeModel();
                        }
                        break;

                    case TitlerNotificationTypes.Disconnected:
                        // The node and its subtree are dropped, then selection is resynced so
                        // removed layers leave SelectedItems.
                        this.DeleteLayer(info.ObjectId1);
                        selectionChanged = true;
                        break;

                    case TitlerNotificationTypes.Connected:
                        this.AddConnection(info.ObjectId1, info.ObjectId2, info.ObjectId3);
                        selectionChanged = true;
                        break;

                    case TitlerNotificationTypes.Reconnected:
                        this.RemoveConnection(info.ObjectId1, info.ObjectId2);
                        selectionChanged = true;
                        break;

                    case TitlerNotificationTypes.ReconnectedMultiple:
                        // The ids are passed in swapped order: ObjectId2 is the parent and
                        // ObjectId1 the moved layer, matching ChangeConnection's parameters.
                        this.ChangeConnection(info.ObjectId2, info.ObjectId1, info.ObjectId3);
                        selectionChanged = true;
                        break;

                    case TitlerNotificationTypes.Ordered:
                        // Reordering looks up the parent itself and then uses the same
                        // delete-and-reinsert path as a reconnect.
                        this.OrderConnection(info.ObjectId1, info.ObjectId2);
                        selectionChanged = true;
                        break;

                    case TitlerNotificationTypes.StartEndTime:
                        this.UpdateStartEndTime(info.ObjectId1);
                        break;

                    case TitlerNotificationTypes.TransitionsAdded:
                        this.UpdateMotions(info.ObjectId1);
                        break;

                    case TitlerNotificationTypes.TransitionsRemoved:
                        this.UpdateMotions(info.ObjectId1);
                        break;

                    case TitlerNotificationTypes.TransitionDurationsChanged:
                        this.UpdateMotionsDuration(info.ObjectId1);
                        break;

                    case TitlerNotificationTypes.Visibility:
                        this.UpdateLayersVisibilty(info.ObjectId1);
                        break;

                    case TitlerNotificationTypes.NaturalPosition:
                        this.UpdateNaturalPosition();
                        break;
                }
            }

            if (selectionChanged) {
                this.UpdateItemSelection();
            }
        }

        public override void ResetModel() {
            // Empties the tree but keeps the root node. Selection flags and SelectedItems are
            // cleared with _selectionCmdAllowed lowered, so no clear command reaches the titler.
            if (this._treeBuilder != null && this._treeBuilder.RootNode != null) {
                this._treeBuilder.RootNode.Children.Clear();
            }

            this.IsScrubberVisible = true;

            this.ClearSelection(this.LayerTree);

            this._selectionCmdAllowed = false;
            this.LayerSelectionModel.ClearSelectedItems();
            this._selectionCmdAllowed = true;
        }

        /// <summary>
        /// Load All layers
        /// </summary>
        public override void InitializeModel() {
            // Without an adapter the current tree is left as it is.
            if (this.Adapter == null) {
                return;
            }

            if (this._treeBuilder != null && this._treeBuilder.RootNode != null) {

                // EnumSubTree includes the root, so the root is removed from the list. Every other
                // old node is shut down before the children are cleared, and the root object is
                // reused with a new id.
                List<HierarchicalLayer> allLayers = TreeBuilder<HierarchicalLayer>.EnumSubTree(this._treeBuilder.RootNode);
                allLayers.Remove(this._treeBuilder.RootNode);

                foreach (HierarchicalLayer layer in allLayers) {
                    layer.Shutdown();
                }

                this._treeBuilder.RootNode.Children.Clear();
            }

            int RootLayerID = this.Adapter.Titler.GetScene();
            // A negative scene id leaves the tree empty and is logged; selection and scrubber
            // state are not refreshed in that case.
            if (RootLayerID < 0) {
                ResDebug.wPrintf(RD.User, RD.Error, "invalid IMG scene object id: -1\n");
                return;
            }

            this.LayerTree.ID = RootLayerID;

            // Layers are first collected into a flat list with each parent ahead of its children,
            // and only then added to the tree. This way a parent's path is added before the paths
            // beneath it.
            List<HierarchicalLayer> addedLayers = new List<HierarchicalLayer>();
            this.CreateLayers("", RootLayerID, addedLayers);
            this.UpdateLayers(addedLayers);

            this.UpdateNaturalPosition();
            this.UpdateItemSelection();
        }

        public override void OnDocumentSet() {

        }

        protected override void ForceDocumentUpdate() {
        }

        /// <summary>
        /// Where a new or moved object goes: ParentID is the titler parent and AfterObjectID is the
        /// object it follows, or -1 when there is no predecessor.
        /// </summary>
        private struct DropTarget {
            public int AfterObjectID;
            public int ParentID;
        }

        /// <summary>
        /// Onto a group puts the objects inside it with no predecessor. Onto any other layer, or
        /// onto anything when there is no adapter, acts like Below: after the target within the
        /// target's parent. Above uses the target's previous sibling in the tree as predecessor, so
        /// with children [A, B, C], Above B gives after A and Above A gives -1. An unknown Location
        /// returns null, and callers then send nothing.
        /// </summary>
        private DropTarget? GetDropTarget(HierarchicalLayer TargetLayer, AddLayerLocation Location) {
            HierarchicalLayer target = TargetLayer.Parent;
            DropTarget newTarget = new DropTarget();

            switch (Location) {
                case AddLayerLocation.Onto:
                    if (this.Adapter != null && this.Adapter.Titler.GetObjectType(TargetLayer.ID) == TitlerObjectTypes.Group) {
                        newTarget.AfterObjectID = -1;
                        newTarget.ParentID = TargetLayer.ID;
                    } else {
                        newTarget.AfterObjectID = TargetLayer.ID;
                        newTarget.ParentID = target.ID;
                    }
                    break;

                case AddLayerLocation.Below:
                    newTarget.AfterObjectID = TargetLayer.ID;
                    newTarget.ParentID = target.ID;
                    break;

                case AddLayerLocation.Above:
                    HierarchicalLayer sibling = this.FindSiblingLayer(target, TargetLayer, false);
                    if (sibling != null) {
                        newTarget.AfterObjectID = sibling.ID;
                    } else {
                        newTarget.AfterObjectID = -1;
                    }
                    newTarget.ParentID = target.ID;
                    break;

                default: {
                        string message = "LayerListModel::GetTarget - un-implemented AddLayerLocation type received: " + Location.ToString();
                        ResDebug.wPrintf(RD.User, RD.Error, message + "\n");
                        return null;
                    }
            }

            return newTarget;
        }

        private HierarchicalLayer FindLayer(HierarchicalLayer StartNode, string LayerNameToFind) {
            if (StartNode == null)
                return null;

            if (StartNode.Name == LayerNameToFind)
                return StartNode;

            foreach (HierarchicalLayer node in StartNode.Children) {
                HierarchicalLayer foundNode = this.FindLayer(node, LayerNameToFind);
                if (foundNode != null)
                    return foundNode;
            }

            return null;
        }

        /// <summary>
        /// Retrive Sibling Layer
        /// </summary>
        private HierarchicalLayer FindSiblingLayer(HierarchicalLayer Parent, HierarchicalLayer Node, bool After) {
            // Returns the neighbour after or before Node among Parent's children, or null at that
            // end. With three children, index 2 has no next child and index 0 no previous one.
            int index = Parent.Children.IndexOf(Node);
            if (After) {
                if (index == Parent.Children.Count - 1) {
                    return null;
                }
                return Parent.GetChild(index + 1);
            }

            if (index == 0) {
                return null;
            }
            return Parent.GetChild(index - 1);
        }

        /// <summary>
        /// Retrive Corresponding Layer by object ID
        /// </summary>
        private HierarchicalLayer FindLayer(HierarchicalLayer StartNode, int IDToFind) {
            if (StartNode == null) {
                return null;
            }

            if (StartNode.ID == IDToFind) {
                return StartNode;
            }

            foreach (HierarchicalLayer node in StartNode.Children) {
                HierarchicalLayer foundNode = this.FindLayer(node, IDToFind);
                if (foundNode != null) {
                    return foundNode;
                }
            }

            return null;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyBraverenCollectionChangedEventArgs e) {
            // Forwards UI selection edits to the titler as one SelectLayers call with the full
            // current set, not just the items that changed. It does nothing while this class is
            // editing SelectedItems itself, because those edits already mirror the titler.
            if (!this._selectionCmdAllowed)
                return;

            if (e.Action == NotifyBraverenCollectionChangedAction.Move)
                return;     // we can ignore move notification on ordered list

            this.SelectLayers(this.LayerSelectionModel.SelectedItems); // update title item selection
        }

        /// <summary>
        /// Lowered around the programmatic edits of SelectedItems in UpdateItemSelection,
        /// DeleteLayer and ResetModel.
        /// </summary>
        private bool _selectionCmdAllowed = true;
        

        private void UpdateItemSelection() {
            if (this.Adapter == null) {
                return;
            }
            // Rebuilds selection from the titler. All IsSelected flags are cleared, the titler's
            // selected ids are marked and added to SelectedItems, and items the titler no longer
            // lists are removed. Ids with no node in the tree are skipped.
            uint count = this.Adapter.Titler.GetSelectedObjectCount();

            this._selectionCmdAllowed = false;
            //use recursive to avoid cyclic refs
            this.ClearSelection(this.LayerTree);
            if (count == 0) {
                this.ScrollItemIntoView = null;
                this.LayerSelectionModel.ClearSelectedItems();
            } else {
                List<int> selectedIds = new List<int>();
                bool firstItem = false;
                // If exactly one object is selected but its node is not in the tree,
                // ScrollItemIntoView keeps its previous value.
                if (count > 1) // do not bring more then one selection to view
                    this.ScrollItemIntoView = null;
                for (uint i = 0; i < count; i++) {
                    int id = this.Adapter.Titler.GetSelectedObject(i);
                    HierarchicalLayer node = this.FindLayer(this.LayerTree, id);
                    if (node != null) {
                        if (count == 1 && firstItem == false) {
                            this.ScrollItemIntoView = node; // scroll first selected item into view
                            firstItem = true;
                        }
                        selectedIds.Add(node.ID);
                        node.IsSelected = true;

                        // Only missing items are added, so items that are already selected stay in
                        // place instead of being removed and added again.
                        if (!this.LayerSelectionModel.IsSelected(node)) {
                            this.LayerSelectionModel.AddItem(node);
                        }
                    }
                }

                List<HierarchicalLayer> itemToRemove = new List<HierarchicalLayer>();
                foreach (HierarchicalLayer layer in this.LayerSelectionModel.SelectedItems) {
                    // can not remove foreach selection here if change happens within the forearch loop , like removing an selected element
                    // do remove after foreach loop
                    if (!selectedIds.Contains(layer.ID)) {
                        itemToRemove.Add(layer);
                    }
                }
                foreach (HierarchicalLayer layer in itemToRemove) {
                    this.LayerSelectionModel.RemoveItem(layer);
                }
            }
            this._selectionCmdAllowed = true;
        }


        private void ClearSelection(HierarchicalLayer StartNode) {
            if (StartNode == null) {
                return;
            }

            // Clears IsSelected on StartNode and every descendant; SelectedItems is not touched.
            StartNode.IsSelected = false;
            foreach (HierarchicalLayer Node in StartNode.Children) {
                this.ClearSelection(Node);
            }
        }

        private HierarchicalLayer UpdateLayerName(int LayerID) {

            // Returns null for non-layer objects and for ids with no node; otherwise the name is
            // reread from the titler.
            if (!this.IsObjectLayerType(LayerID)) {
                return null;
            }

            HierarchicalLayer node = this.FindLayer(this.LayerTree, LayerID);
            if (node == null) {
                return null;
            }

            node.Name = this.GetLayerName(LayerID);
            return node;
        }

        private void DeleteLayer(int LayerID) {
            HierarchicalLayer node = this.FindLayer(this.LayerTree, LayerID);
            if (node == null) {
                return;
            }

            // The parent is captured first because the node leaves the tree. Group times above it
            // are then reread without it.
            HierarchicalLayer Parent = node.Parent;

            this.RemoveLayer(node);

            this._selectionCmdAllowed = false;
            this.LayerSelectionModel.RemoveItem(node);
            this._selectionCmdAllowed = true;

            this.UpdateGroupLifeTimes(Parent);
            // The colour picker is hidden after every removal, and removal also runs for
            // reconnects and reorders through ChangeConnection.
            HideColorPicker();

        }


        /// <summary>
        /// connect ChildID with ParentID, and insert to DestID
        /// </summary>
        private void AddConnection(int ParentID, int ChildID, int DestID) {
            // Non-layer children and unknown parents are skipped. A child of the scene uses the
            // parent's Path as its prefix, any other child the parent's FullPath, and CreateLayer
            // appends the child's id to it.
            if (!this.IsObjectLayerType(ChildID)) {
                return;
            }
            if (this.Adapter == null) {
                return;
            }

            HierarchicalLayer parentNode = this.FindLayer(this.LayerTree, ParentID);
            if (parentNode == null) {
                return;
            }
            string path;
            if (ParentID == this.Adapter.Titler.GetScene()) {
                path = parentNode.Path;
            } else {
                path = parentNode.FullPath;
            }

            HierarchicalLayer childLayer = this.CreateLayer(ChildID, path);

            // A DestID of -1 puts the child ahead of the parent's current first child, or makes it
            // the only child. Any other DestID puts it right after that layer's node.
            if (DestID == -1) // append to end
            {
                if (parentNode.Children.Count > 0) // insert before
                {
                    this.InsertLayer(childLayer, parentNode.GetChild(0), true);
                } else {
                    this.AddLayer(childLayer);
                }
            } else {
                HierarchicalLayer destNode = this.FindLayer(this.LayerTree, DestID); // insert after
                this.InsertLayer(childLayer, destNode, false);
            }

            // Times of the ancestor groups are reread from the titler now that the child is in
            // place.
            this.UpdateGroupLifeTimes(childLayer.Parent);
        }

        private void RemoveConnection(int ParentID, int ChildID) {
            this.DeleteLayer(ChildID);
        }

        /// <summary>
        /// changed connection same as removing 2 stamps and adding back to sequence
        /// </summary>
        private void ChangeConnection(int ParentID, int ChangedLayerID, int DestLayerID) {
            // Moving a layer relative to itself does nothing.
            if (ChangedLayerID == DestLayerID) {
                return;
            }

            if (!this.IsObjectLayerType(ChangedLayerID)) {
                return;
            }

            if (this.Adapter == null) {
                return;
            }

            // The move is a delete followed by a re-add. DeleteLayer drops the whole subtree but
            // AddConnection creates only the moved node, so a group's children are re-created
            // under its new label.
            this.DeleteLayer(ChangedLayerID);
            this.AddConnection(ParentID, ChangedLayerID, DestLayerID);

            if (this.Adapter.Titler.GetObjectType(ChangedLayerID) == TitlerObjectTypes.Group) {
                HierarchicalLayer changedLayerNode = this.FindLayer(this.LayerTree, ChangedLayerID);
                List<HierarchicalLayer> addedLayers = new List<HierarchicalLayer>();
                this.CreateLayers(changedLayerNode.Label, ChangedLayerID, addedLayers);
                this.UpdateLayers(addedLayers);
            }
        }

        private void OrderConnection(int ChangedLayerID, int DestLayerID) {
            if (this.Adapter == null) {
                return;
            }

            // The parent comes from the titler, so a reorder within the same parent reuses
            // ChangeConnection unchanged.
            int ParentID = this.Adapter.Titler.GetParent(ChangedLayerID);

            this.ChangeConnection(ParentID, ChangedLayerID, DestLayerID);
        }

        private void UpdateStartEndTime(int LayerID) {
            if (!this.IsObjectLayerType(LayerID)) {
                return;
            }

            HierarchicalLayer node = this.FindLayer(this.LayerTree, LayerID);
            if (node == null) {
                return;
            }
            this.UpdateStartEndTime(node);
        }

        /// <summary>
        /// UpdateLayerStartEndTimeOnEntireTree - update global start/end times of layers
        /// </summary>
        private void UpdateLayerStartEndTimeOnEntireTree()
        {
            // EnumSubTree includes the root, so the scene node's times are refreshed along with
            // every layer.
            List<HierarchicalLayer> LayerList = this.GetDecendents(this.LayerTree);

            foreach (HierarchicalLayer layer in LayerList) {
                this.UpdateStartEndTime(layer);
            }
        }

        private void UpdateStartEndTime(HierarchicalLayer Node) {
            if (this.Adapter == null) {
                return;
            }

            // Stores timeline times: the aligned titler time plus StartPos, so an aligned titler
            // start of 2 with StartPos 10 gives 12.
            Node.StartTime = AlignedTime(this.Adapter.Titler.GetObjectTimeStart(Node.ID)) + StartPos;
            Node.EndTime = AlignedTime(this.Adapter.Titler.GetObjectTimeEnd(Node.ID)) + StartPos;
        }

        private void UpdateMotions(int LayerID) {
            if (!this.IsObjectLayerType(LayerID)) {
                return;
            }

            HierarchicalLayer node = this.FindLayer(this.LayerTree, LayerID);
            if (node == null) {
                return;
            }

            this.UpdateMotions(node);
        }

        private void UpdateMotions(HierarchicalLayer Node) {
            if (this.Adapter == null) {
                return;
            }

            // Enter, emphasis and exit motions are each reread. Durations and names are read only
            // for motions that exist, and names go through TranslateMotionName.
            Node.HasOpenMotion = this.Adapter.Titler.HasEnterMotion(Node.ID);
            if (Node.HasOpenMotion) {
                double StartTime = AlignedTime(Node.StartTime);
                Node.OpenMotionDuration = GetAlignedOpenMotionDuration(StartTime, this.Adapter.Titler.GetEnterMotionDuration(Node.ID));
                string layerName = this.Adapter.Titler.GetEnterMotionName(Node.ID);
                Node.OpenMotionName = TranslateMotionName(layerName);
            }

            Node.HasBodyMotion = this.Adapter.Titler.HasEmphasisMotion(Node.ID);
            if (Node.HasBodyMotion) {
                string layerName = this.Adapter.Titler.GetEmphasisMotionName(Node.ID);
                Node.BodyMotionName = TranslateMotionName(layerName);
            }

            Node.HasCloseMotion = this.Adapter.Titler.HasExitMotion(Node.ID);
            if (Node.HasCloseMotion) {
                double StartTime = AlignedTime(Node.StartTime);
                Node.CloseMotionDuration = GetAlignedCloseMotionDuration(StartTime, this.Adapter.Titler.GetExitMotionDuration(Node.ID));
                string layerName = this.Adapter.Titler.GetExitMotionName(Node.ID);
                Node.CloseMotionName = TranslateMotionName(layerName);
            }
        }

        private void UpdateMotionsDuration(int LayerID) {
            HierarchicalLayer node = this.FindLayer(this.LayerTree, LayerID);
            if (node == null || this.Adapter == null) {
                return;
            }

            // Only motions already flagged on the node get a new duration; their presence is not
            // checked again here.
            if (node.HasOpenMotion) {
                double StartTime = AlignedTime(node.StartTime);
                node.OpenMotionDuration = GetAlignedOpenMotionDuration(StartTime, this.Adapter.Titler.GetEnterMotionDuration(node.ID));
            }

            if (node.HasCloseMotion) {
                double StartTime = AlignedTime(node.EndTime);
                node.CloseMotionDuration = GetAlignedCloseMotionDuration(StartTime, this.Adapter.Titler.GetExitMotionDuration(node.ID));
            }
        }

        private void UpdateLayersVisibilty(int LayerID) {
            if (!this.IsObjectLayerType(LayerID)) {
                return;
            }

            HierarchicalLayer node = this.FindLayer(this.LayerTree, LayerID);
            if (node == null) {
                return;
            }

            if (this.Adapter == null) {
                return;
            }

            // The titler's value for this object is applied to the node and to every descendant.
            bool visibility = this.Adapter.Titler.IsObjectVisible(node.ID);

            List<HierarchicalLayer> nodes = this.GetDecendents(node);
            foreach (HierarchicalLayer subNode in nodes) {
                subNode.IsVisible = visibility;
            }
        }

        private void UpdateLayerVisibility(HierarchicalLayer Node) {
            if (this.Adapter == null) {
                return;
            }

            Node.IsVisible = this.Adapter.Titler.IsObjectVisible(Node.ID);
        }

        private void UpdateNaturalPosition() {
            if (this.Adapter == null) {
                return;
            }

            // The scrubber is hidden while the titler renders at natural position.
            this.IsScrubberVisible = !this.Adapter.Titler.GetRenderNaturalPosition();
        }

        private void UpdateGroupLifeTimes(HierarchicalLayer Node) {
            HierarchicalLayer Parent = Node;

            if (this.Adapter == null) {
                return;
            }

            // Walks from Node up through its ancestors, stopping at the scene root or at the top,
            // and rereads times only for nodes that still have children. Removing a layer from
            // group G inside group H refreshes G, if it keeps a child, and then H.
            int SceneID = this.Adapter.Titler.GetScene();
            while (Parent != null && Parent.ID != SceneID) {
                if (Parent.Children.Count != 0) {
                    this.UpdateStartEndTime(Parent);
                }
                Parent = Parent.Parent;
            }
        }


        private void CreateLayers(string Path, int ID, List<HierarchicalLayer> AddedLayers) {
            if (this.Adapter == null || ID < 0) {
                return;
            }

            // Visits the titler children of ID from the last index down, adding each layer-type
            // child and then, depth first, its own children with the child's label as path.
            // Non-layer children are skipped together with everything below them. Scene children 0
            // and 1 yield child 1 and its subtree before child 0.
            int ChildrenCount = (int)this.Adapter.Titler.GetChildCount(ID);
            if (ChildrenCount <= 0) {
                return;
            }

            for (int Index = ChildrenCount - 1; Index >= 0; Index--) {
                int ChildID = this.Adapter.Titler.GetChild(ID, (uint)Index);
                if (this.IsObjectLayerType(ChildID)) {
                    HierarchicalLayer LayerObject = this.CreateLayer(ChildID, Path);
                    AddedLayers.Add(LayerObject);


                    if (this.Adapter.Titler.GetChildCount(ChildID) > 0) {
                        this.CreateLayers(LayerObject.Label, ChildID, AddedLayers);
                    }
                }
            }
        }

        private HierarchicalLayer CreateLayer(int ID, string ParentPath) {
            HierarchicalLayer layer = this.CreateLayer();

            layer.ID = ID;

            // The label is the id, prefixed by the parent path and TreeNode.PathSeparator when
            // there is a path: id 9 under path "5" gives "5", the separator, then "9".
            string layerName = this.GetLayerName(ID);
            layer.Name = layerName;

            string id = ID.ToString();

            if (ParentPath == null || ParentPath == "") {
                //ID is string instead of int to avoid sorting in TreeBuilder together with path.
                layer.Label = id;
            } else {
                layer.Label = ParentPath + TreeNode.PathSeparator + id;
            }

            if (this.Adapter == null) {
                layer.IsSelected = false;
            } else {
                layer.IsSelected = this.Adapter.Titler.IsObjectSelected(ID);
            }

            // Times, visibility and motions are read from the titler before the node is returned,
            // so its times include the current StartPos.
            this.UpdateStartEndTime(layer);
            this.UpdateLayerVisibility(layer);
            this.UpdateMotions(layer);

            return layer;
        }

        private HierarchicalLayer CreateLayer() {
            return new HierarchicalLayer(this);
        }

        private string GetLayerName(int LayerID) {
            // Without an adapter the name is empty.
            if (this.Adapter == null) {
                return String.Empty;
            }

            return this.Adapter.Titler.GetObjectName(LayerID);
        }

        /// <summary>
        /// GetDecendents()
        /// </summary>
        public List<HierarchicalLayer> GetDecendents(HierarchicalLayer Layer) {
            List<HierarchicalLayer> retVal;

            // The list includes Layer itself; callers that want only descendants remove it.
            retVal = TreeBuilder<HierarchicalLayer>.EnumSubTree(Layer);

            return retVal;
        }

        private void UpdateLayers(List<HierarchicalLayer> addedLayers) {
            if (addedLayers != null) {
                foreach (HierarchicalLayer layer in addedLayers) {
                    this.AddLayer(layer);
                }
            }
        }

        private void AddLayer(HierarchicalLayer layer) {
            // A label already in the tree is skipped, so adding it again is a no-op.
            if (this._treeBuilder.FindNode(layer.Label) == null)
                this._treeBuilder.AddNodeInstance(layer.Label, layer);
        }

        private void RemoveLayer(HierarchicalLayer layerToRemove) {
            // Every node in the subtree is shut down before any of them leaves the tree.
            List<HierarchicalLayer> subTree = TreeBuilder<HierarchicalLayer>.EnumSubTree(layerToRemove);
            foreach (HierarchicalLayer layer in subTree) {
                layer.Shutdown();
            }

            // remove from innermost out
            for (int i = subTree.Count - 1; i >= 0; i--) {
                this._treeBuilder.RemoveNode(subTree[i].FullPath);
            }
        }

        private void InsertLayer(HierarchicalLayer Layer, HierarchicalLayer InsertRelativeLayer, bool InsertBefore) {
            // Uses the same duplicate check as AddLayer. InsertBefore decides which side of
            // InsertRelativeLayer the node lands on.
            if (this._treeBuilder.FindNode(Layer.Label) == null) {
                this._treeBuilder.InsertNodeInstance(Layer.Label, Layer, InsertRelativeLayer, InsertBefore);
            }
        }

        #region Title Movement


        /// <summary>
        /// Clamps the requested absolute times in a fixed order: first into the StartPos to EndPos
        /// window, then to the minimum span, then to leave room for the open and close motions.
        /// TimeChangeType decides which value gives way, and a translation keeps its span length
        /// while it is shifted into the window.
        /// </summary>
        private void ValidateLayerTime(HierarchicalLayer Layer, TimeChangeTypes TimeChangeType, ref double NewStartTime, ref double NewEndTime,ref double NewOpenMotionDuration, ref double NewCloseMotionDuration)
        {
            if(NewStartTime < this.StartPos.Seconds)
            {
                // With a window of [10, 30], a translation to 8..14 is pushed to 10..16, while a
                // StartTime drag to 8 simply becomes 10.
                double timeChange = this.StartPos.Seconds - NewStartTime;
                NewStartTime = this.StartPos.Seconds;

                if(TimeChangeType == TimeChangeTypes.Translation)
                {
                    NewEndTime += timeChange;
                }
            }

            if(NewEndTime > (this.StartPos + this.Duration).Seconds)
            {
                // Here timeChange is negative and pulls the end back: a translation to 27..33
                // becomes 24..30.
                double timeChange = (this.StartPos + this.Duration).Seconds - NewEndTime;
                NewEndTime += timeChange;

                if(TimeChangeType == TimeChangeTypes.Translation)
                {
                    NewStartTime += timeChange;
                }
            }

            if(NewEndTime - NewStartTime < this.MinimumMotionTime)
            {
                // A StartTime drag gives way at the start and every other change at the end. With
                // a minimum of 0.1, a StartTime drag to 5.00..5.05 becomes 4.95..5.05, and an
                // EndTime drag to 5.00..5.05 becomes 5.00..5.10.
                if(TimeChangeType == TimeChangeTypes.StartTime)
                {
                    NewStartTime = NewEndTime - MinimumMotionTime;
                }
                else
                {
                    NewEndTime = NewStartTime + MinimumMotionTime;
                }
            }

            if(Layer != null)
            {
                if(Layer.HasOpenMotion)
                {
                    if(NewOpenMotionDuration < this.MinimumMotionTime)
                    {
                        NewOpenMotionDuration = this.MinimumMotionTime;
                    }

                    // The open motion needs its own length plus a minimum gap before the end. With
                    // start 10, end 12, minimum 0.1 and open 1.95, the total 12.05 exceeds 12.
                    // OpenDuration then becomes 1.9, a StartTime drag moves the start to 9.95, and
                    // any other change moves the end to 12.05.
                    if(NewStartTime + NewOpenMotionDuration + this.MinimumMotionTime > NewEndTime)
                    {
                        if(TimeChangeType == TimeChangeTypes.OpenDuration)
                        {
                            NewOpenMotionDuration = NewEndTime - NewStartTime - this.MinimumMotionTime;
                        }
                        else if(TimeChangeType == TimeChangeTypes.StartTime)
                        {
                            NewStartTime = NewEndTime - NewOpenMotionDuration - this.MinimumMotionTime;
                        }
                        else
                        {
                            NewEndTime = NewStartTime + NewOpenMotionDuration + this.MinimumMotionTime;
                        }
                    }
                }

                if(Layer.HasCloseMotion)
                {
                    if(NewCloseMotionDuration < this.MinimumMotionTime)
                    {
                        NewCloseMotionDuration = this.MinimumMotionTime;
                    }

                    // The same rule for the close motion, measured back from the end. With start
                    // 10, end 12 and close 1.95, CloseDuration becomes 1.9, a StartTime drag moves
                    // the start to 9.95, and an EndTime or translation change moves the end to
                    // 12.05.
                    if(NewEndTime - NewCloseMotionDuration - this.MinimumMotionTime < NewStartTime)
                    {
                        if(TimeChangeType == TimeChangeTypes.CloseDuration)
                        {
                            NewCloseMotionDuration = NewEndTime - NewStartTime - this.MinimumMotionTime;
                        }
                        else if(TimeChangeType == TimeChangeTypes.StartTime)
                        {
                            NewStartTime = NewEndTime - NewCloseMotionDuration - this.MinimumMotionTime;
                        }
                        else
                        {
                            NewEndTime = NewStartTime + NewCloseMotionDuration + this.MinimumMotionTime;
                        }
                    }
                }

                if(Layer.HasOpenMotion && Layer.HasCloseMotion)
                {
                    // With both motions, their sum must fit inside the span. Start 10, end 12,
                    // open 1.2 and close 1.0 exceed 2: an OpenDuration change cuts open to 1.0, a
                    // StartTime drag moves the start to 9.8, and an EndTime or translation change
                    // moves the end to 12.2.
                    if(NewCloseMotionDuration + NewOpenMotionDuration > NewEndTime - NewStartTime)
                    {
                        if(TimeChangeType == TimeChangeTypes.CloseDuration)
                        {
                            NewCloseMotionDuration = NewEndTime - NewStartTime - NewOpenMotionDuration;
                        }

                        if(TimeChangeType == TimeChangeTypes.OpenDuration)
                        {
                            NewOpenMotionDuration = NewEndTime - NewStartTime - NewCloseMotionDuration;
                        }
                        else if(TimeChangeType == TimeChangeTypes.StartTime)
                        {
                            NewStartTime = NewEndTime - NewOpenMotionDuration - NewCloseMotionDuration;
                        }
                        else
                        {
                            NewEndTime = NewStartTime + NewOpenMotionDuration + NewCloseMotionDuration;
                        }
                    }
                }
            }
        }

        private List<ILayerTimeChange> GetDecendentsTranslation(HierarchicalLayer Layer, TimeChangeTypes TimeChangeType, double NewStartTime, double NewEndTime)
        {
            // Only a translated group yields changes; every other case returns null.
            if(Layer == null || Layer.IsLeafNode)
            {
                return null;
            }

            if(TimeChangeType != TimeChangeTypes.Translation)
            {
                return null;
            }

            List<HierarchicalLayer> decendents = this.GetDecendents(Layer);
            decendents.Remove(Layer);

            List<ILayerTimeChange> decendentsChanges = new List<ILayerTimeChange>();

            // Each descendant, at every depth, keeps its offset from the group start and its
            // length. Its motions are anchored to its new start and its close motion to its new
            // end. Example: the group starts at 5, a child spans 7..9 and the new relative group
            // start is 3, so the child gets 5..7.
            foreach(HierarchicalLayer decendent in decendents)
            {
                double RelativeStart = decendent.StartTime - Layer.StartTime;

                ILayerTimeChange layerTimeChange = ClassTypeImplementingInterface.CreateInstance<ILayerTimeChange>();
                layerTimeChange.ObjectId = decendent.ID;

                double Duration = decendent.EndTime - decendent.StartTime;

                layerTimeChange.StartTime = NewStartTime + RelativeStart;
                layerTimeChange.EndTime = layerTimeChange.StartTime + Duration;

                layerTimeChange.HasBodyMotion = decendent.HasBodyMotion;
                if(layerTimeChange.HasBodyMotion)
                {
                    layerTimeChange.BodyMotionStartTime = layerTimeChange.StartTime;
                }

                layerTimeChange.HasOpenMotion = decendent.HasOpenMotion;
                if(layerTimeChange.HasOpenMotion)
                {
                    layerTimeChange.OpenMotionStartTime = layerTimeChange.StartTime;
                }

                layerTimeChange.HasCloseMotion = decendent.HasCloseMotion;
                if(layerTimeChange.HasCloseMotion)
                {
                    layerTimeChange.CloseMotionStartTime = layerTimeChange.EndTime - decendent.CloseMotionDuration;
                }

                decendentsChanges.Add(layerTimeChange);
            }

            return decendentsChanges;
        }


        #endregion

        private void HideColorPicker()
        {
            // Runs the named remote command with no argument.
            RemoteModelCommand hideColorPickerCommand = new RemoteModelCommand() { RemoteCommandName = "TitleEditor.HideColorPicker" };
            hideColorPickerCommand.Execute(null);
        }

        /// <summary>
        /// Motion names from the SDK are prefixed with "__AUTO__".  Prefixing the untranslated name restores the translated string.
        /// </summary>
        private string TranslateMotionName(string motionName) {
            string translationKey = "__AUTO__" + motionName;
            string translation = StringTranslator.GetString(translationKey);

            return translation;
        }

        /// <summary>
        /// MinMax
        /// </summary>
        private struct MinMax<MinValue, MaxValue> {
            public MinMax(MinValue Min, MaxValue Max) {
                this._min = Min;
                this._max = Max;
            }

            public MinValue Min {
                get { return this._min; }
            }

            public MaxValue Max {
                get { return this._max; }
            }

            private MinValue _min;
            private MaxValue _max;
        }

        /// <summary>
        /// Holds the node tree and finds nodes by label path; LayerTree is its RootNode.
        /// </summary>
        private TreeBuilder<HierarchicalLayer> _treeBuilder;
        private SelectionModel<HierarchicalLayer> _layerSelectionModel;

        /// <summary>
        /// Asset type ids looked up in the constructor and compared with each record's AssetType.
        /// </summary>
        private uint _titleLookAssetType;
        private uint _titleMotionAssetType;
        private uint _pictureAssetType;
        private uint _videoAssetType;
        private uint _menuButtonAssetType;

        private ModelCommand _RenameActiveLayerCommand;
    }
}
