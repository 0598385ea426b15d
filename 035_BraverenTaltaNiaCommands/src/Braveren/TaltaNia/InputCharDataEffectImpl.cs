/*
 * Declares the enums and the struct that command inputs use, then a set of command contracts, each
 * an interface whose properties are all write-only, so a caller fills in a command's inputs but
 * cannot read them back through it. Clip effect commands pick a source by SourceId and a list by
 * EffectUsage. Track effect commands inherit ISequenceEditCommand and ITrackEffectBaseCommand, and
 * every IDVD command takes a DVDProjectId. Some inputs come as list setters, others through
 * methods called once per item, such as AddTrackIndex, AddMenu or AddInsertInfo. Those
 * AddInsertInfo methods take RecordInsertInfo or SceneInsertInfo objects.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using System.Collections;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Values run in declaration order from Lefts = 0 to Unknown = 8, with Both at 7;
    /// IAlignObjectsTitleCommand.AlignType takes one of them, and an unset field reads as Lefts.
    /// </summary>
    public enum AlignTypes
    {
        Lefts = 0,
        Centers,
        Rights,
        Tops,
        Middles,
        Baselines,
        Bottoms,
        Both,
        Unknown
    };

    /// <summary>
    /// A serializable value type pairing a uint clip index with a track ID;
    /// IDVDBucketClipsSelectCommand.SetClips takes a list of them, and because it is a struct, an
    /// element read from that list is a copy, so changing it leaves the list unchanged.
    /// </summary>
    [Serializable]
    public struct ClipTrackInfo
    {
        /// <summary>
        /// Unsigned, so a negative index cannot be stored; a default-constructed ClipTrackInfo has
        /// ClipIndex 0.
        /// </summary>
        public uint ClipIndex;
        public ID TrackID;
    }

    /// <summary>
    /// Only the first four names, 0 to 3, are distinct list kinds; later names either share one of
    /// those values or continue counting from 4. Because aliases share a value, a switch cannot
    /// list both Correction and Corrections as case labels, and ToString on an aliased value may
    /// return either name.
    /// </summary>
    public enum EffectUsage
    {
        Effects = 0,
        Corrections,
        PropertyOverrides,
        Colors,

        // Spellings used by several parts.
        Correction = Corrections,
        /// <summary>
        /// Evaluates to 2, the same as PropertyOverrides, so equality and Enum.IsDefined treat the
        /// two spellings as one value.
        /// </summary>
        PropertyOverride = PropertyOverrides,
        /// <summary>
        /// Normal is 0, so a zero-initialised EffectUsage field reads as Effects and Normal at
        /// once.
        /// </summary>
        Normal = Effects,
        // The channel mixer and the default corrections, which sit in the corrections list.
        Audio = Corrections,

        // Kinds the movie editor's corrections, property stack and motion tracks name; GetCollection lists none of them.
        Replace = Colors + 1,
        /// <summary>
        /// Counting on from Replace = Colors + 1 = 4: Duplicate is 5, Reset 6, None 7,
        /// TaskDefinition 8, Arbitrary 9 and kSecondaryEffect 10.
        /// </summary>
        Duplicate,
        Reset,
        /// <summary>
        /// None is 7, not 0; a default EffectUsage is Effects, so a test for None only matches when
        /// None was set explicitly.
        /// </summary>
        None,
        TaskDefinition,
        Arbitrary,
        kSecondaryEffect
    }

    /// <summary>
    /// Three modes numbered 0 to 2; an unset field of this type reads as Static.
    /// </summary>
    public enum FormatterInterpolationMode
    {
        Static,
        StartEnd,
        Keyframes
    }

    /// <summary>
    /// None = 0 is what an unset HandleType holds, as on IAdjustObjectTitleCommand. Values rise by
    /// one up to Unknown = 14, and the circle and reference handles continue after it, so a range
    /// test that treats Unknown as the last value leaves them out.
    /// </summary>
    public enum HandleTypes
    {
        None = 0,
        Move,
        Rotate,
        ScaleLB,
        ScaleCB,
        ScaleRB,
        ScaleRC,
        ScaleRT,
        ScaleCT,
        ScaleLT,
        ScaleLC,
        ScaleCC,
        MovePivot,
        Shear,
        Unknown,
        // The inner (circle) handles of a shape other than its bottom one, and its reference handle.
        Circle8,
        /// <summary>
        /// The digit in each name is not its value: Circle8 is 15, Circle0 is 16, Circle3 17,
        /// Circle4 18 and RefHandle 19.
        /// </summary>
        Circle0,
        Circle3,
        Circle4,
        RefHandle
    }

    #region IActivateAllClipEffectCommand
    /// <summary> Activates or deactivates all the effects, protocols or overrides in a source. - VTR + HTML </summary>
    public interface IActivateAllClipEffectCommand : ICommand
    {
        /// <summary>
        /// Write-only like every property here; a caller that needs the chosen source again must
        /// keep its own copy.
        /// </summary>
        ID SourceId { set; }

        /// <summary>
        /// Any EffectUsage value fits this type, including the kinds numbered 4 and up; the
        /// interface does not narrow it to the four list kinds.
        /// </summary>
        EffectUsage ListType { set; }

        bool SubCommand { set; }

        bool Active { set; }
    }
    #endregion

    #region IActivateAllTrackEffectCommand
    /// <summary> Activates or deactivates all the effects, protocols or overrides in a track - HTML </summary>
    public interface IActivateAllTrackEffectCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        /// <summary>
        /// This interface adds only the flag to its inherited members and has no Position, which is
        /// all that separates it from IActivateTrackEffectCommand.
        /// </summary>
        bool Active { set; }
    }
    #endregion

    #region IActivateClipEffectCommand
    /// <summary> Activates the specified effect, overrides or protocol in a source - VTR + HTML </summary>
    public interface IActivateClipEffectCommand : ICommand
    {
        /// <summary>
        /// Same setters as IActivateAllClipEffectCommand plus Position; the two derive only from
        /// ICommand, so neither can stand where the other is expected.
        /// </summary>
        ID SourceId { set; }

        EffectUsage ListType { set; }

        bool SubCommand { set; }

        bool Active { set; }

        /// <summary>
        /// An int, so negative values can be set; the interface enforces no range.
        /// </summary>
        int Position { set; }
    }
    #endregion

    #region IActivateTrackEffectCommand
    /// <summary> IActivateTrackEffectCommand. </summary>
    public interface IActivateTrackEffectCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        /// <summary>
        /// Active and Position are the only members this interface declares; the track and list
        /// inputs come from its two base interfaces.
        /// </summary>
        bool Active { set; }
        int Position { set; }
    }
    #endregion

    #region IActivateTrackExternEffectCommand
    /// <summary> IActivateTrackExternEffectCommand. </summary>
    public interface IActivateTrackExternEffectCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        /// <summary>
        /// Matches IActivateTrackEffectCommand's setters and adds per-call AddTrackIndex and
        /// AddClipIndex; neither interface derives from the other.
        /// </summary>
        bool Active { set; }
        int Position { set; }
        /// <summary>
        /// Each call adds one uint index; the interface does not tie any AddTrackIndex call to a
        /// particular AddClipIndex call.
        /// </summary>
        void AddTrackIndex(uint trackIndex);
        void AddClipIndex(uint clipIndex);
    }
    #endregion

    #region IAddChapterMarkerCommand
    /// <summary>
    /// Position is an MTime and ChapterName a string; IDeleteChapterMarkerCommand, on the same
    /// base, takes a list of ChapterUIDs instead.
    /// </summary>
    public interface IAddChapterMarkerCommand : IBaseChapterMarkerCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand
    {
        MTime Position { set; }
        string ChapterName { set; }
    }
    #endregion

    #region IAddClipSceneCommand
    /// <summary>
    /// Carries only the source and an MTime start; the interface has no end or duration member.
    /// </summary>
    public interface IAddClipSceneCommand : ICommand
    {
        ID SourceId { set; }
        MTime SceneStart { set; }
    }
    #endregion

    #region IAddDefaultClipEffectCommand
    /// <summary>
    /// Offers both a single OperatorId and an OperatorIdList, plus PresetId and an Actions array;
    /// the interface states no rule for when both operator forms are set. IAddEffectSceneCommand
    /// inherits every one of these setters.
    /// </summary>
    public interface IAddDefaultClipEffectCommand : ICommand
    {
        ID SourceId { set; }

        EffectUsage ListType { set; }

        bool SubCommand { set; }

        int Position { set; }

        /// <summary>
        /// A property named the same as its type is legal in C#; inside an implementation the name
        /// OperatorId is resolved to the type or the member by context.
        /// </summary>
        OperatorId OperatorId { set; }

        List<OperatorId> OperatorIdList { set; }

        int PresetId { set; }

        /// <summary>
        /// An array, unlike the IList setters elsewhere in this file; both null and an empty array
        /// can be passed.
        /// </summary>
        OperatorInterpolationAction[] Actions { set; }
    }
    #endregion

    #region IAddDefaultCorrectionsCommand
    /// <summary> Adds a new correction(s) to a timeline or a source. - VTR + HTML </summary>
    public interface IAddDefaultCorrectionsCommand : ICommand
    {
        /// <summary>
        /// Only these two inputs; unlike the other clip effect commands there is no Position or
        /// SubCommand.
        /// </summary>
        EffectUsage ListType { set; }

        ID SourceId { set; }
    }
    #endregion

    #region IAddDefaultEffectCommand
    /// <summary> Command Interface. </summary>
    public interface IAddDefaultEffectCommand : ICommand
    {
        /// <summary>
        /// Targets an effect list by EffectListId rather than by a source and list kind, and adds a
        /// Count; IAddEffectCommand uses the same addressing.
        /// </summary>
        ID EffectListId { set; }
        int Position { set; }
        OperatorId EffectId { set; }
        int PresetId { set; }
        int Count { set; }
    }
    #endregion

    #region IAddDetailTitleCommand
    /// <summary> IAddDetailTitleCommand. </summary>
    public interface IAddDetailTitleCommand : ITitleCommand
    {
        /// <summary>
        /// The only member added to ITitleCommand; IDeleteDetailTitleCommand removes a detail by a
        /// numeric DetailId instead.
        /// </summary>
        DetailTypes DetailType { set; }
    }
    #endregion

    #region IAddEffectCommand
    /// <summary> Adds the specified Effect node to the specified EffectList. - VTR </summary>
    public interface IAddEffectCommand : ICommand
    {
        ID EffectListId { set; }

        /// <summary>
        /// Typed ID, while IAddDefaultEffectCommand.EffectId is an OperatorId, so the two commands
        /// take different identifier types.
        /// </summary>
        ID OperatorId { set; }

        int Position { set; }
    }
    #endregion

    #region IAddEffectSceneCommand
    /// <summary> Adds a new clip effect scene to a source. </summary>
    public interface IAddEffectSceneCommand : IAddDefaultClipEffectCommand
    {
        /// <summary>
        /// A uint scene index; with the inherited setters this one command also carries the source,
        /// list kind, position, operator, preset and actions.
        /// </summary>
        uint SceneIdx { set; }
    }
    #endregion

    #region IAddMotion3DCommand
    public interface IAddMotion3DCommand : ITitleCommand
    {
        /// <summary>
        /// Same single Int32 input as IAddMotionCommand; neither of the two interfaces derives from
        /// the other.
        /// </summary>
        Int32 IMGObjectID { set; }
    }
    #endregion

    #region IAddMotionCommand
    public interface IAddMotionCommand : ITitleCommand
    {
        Int32 IMGObjectID { set; }
    }
    #endregion

    #region IAddMotionTitleCommand
    /// <summary> IAddMotionTitleCommand. </summary>
    public interface IAddMotionTitleCommand : ITitleCommand
    {
        /// <summary>
        /// The ids come as an IList, so null and an empty list are both representable; the
        /// interface sets no rule on either.
        /// </summary>
        OperatorId Operator { set; }
        string MotionName { set; }
        IList<int> ObjectIds { set; }
    }
    #endregion

    #region IAddParameterClipEffectCommand
    /// <summary> Adds the specified effect, protocol or override to a source - VTR + HTML </summary>
    public interface IAddParameterClipEffectCommand : ICommand
    {
        // The source to add an override or effect to.
        ID SourceId { set; }

        // Adds the data to the specified list.
        EffectUsage ListType { set; }

        // When true use SubEffectList of the soure.
        bool SubCommand { set; }

        // Position is used for RT effects to specify the index where the effect should be inserted in the list.
        int Position { set; }

        // The operator properties.
        IOperatorProperty Properties { set; }

        // The operator input data.
        IOperatorInputs Inputs { set; }

        // The init data.
        IOperatorInitializationData InitData { set; }
    }
    #endregion

    #region IAddParameterTrackEffectCommand
    /// <summary> IAddParameterTrackEffectCommand. </summary>
    public interface IAddParameterTrackEffectCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        int Position { set; }   // position is used to specify where the effect should be inserted in the list
        /// <summary>
        /// These are the same three payload types IAddParameterClipEffectCommand takes, so the clip
        /// and track forms can be filled the same way.
        /// </summary>
        IOperatorProperty Properties { set; }
        IOperatorInputs Inputs { set; }
        IOperatorInitializationData InitData { set; }
    }
    #endregion

    #region IAddSplitGraphCommand
    /// <summary>
    /// ISequenceEditCommand already comes through IBaseSplitGraphCommand, so naming it again adds
    /// no members; SplitGraph is the only new input.
    /// </summary>
    public interface IAddSplitGraphCommand : IBaseSplitGraphCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand
    {
        SplitGraph AddGraph { set; }
    }
    #endregion

    #region IAddTrackEffectCommand
    /// <summary>
    /// An effect is supplied one of two ways, by OperatorId with a preset id or by a Guid; the two
    /// AddInsertInfo overloads differ only in parameter type, so the argument chooses which one
    /// runs.
    /// </summary>
    public interface IAddTrackEffectCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        // position is used to specify where the effect should be inserted in the list, default is MaxValue.
        int Position { set; }

        // global timeline prefader (ie. Dissolve), Enable position toggle.
        bool EnablePosition { set; }

        //Apply Mask Background
        bool ToMaskBackground { set; }

        //support new multi track, fx ripple selection
        bool bRippleSelection
        {
            // Declared with a block body but still only a setter, the same as the one-line form.
            set;
        }
        // EffectName or ProtocolName will be returned
        string EffectName { set; }

        // Add default effect to a composition by OperatorId
        void AddInsertInfo(OperatorId operatorId, int presetId);

        // Copy and paste from attribute bin panel
        void AddInsertInfo(System.Guid dbEffectCompositionGuid);

        /// <summary>
        /// Each call adds one uint index, so negative indices cannot be passed.
        /// </summary>
        void AddTrackIndex(uint trackIndex);
        void AddClipIndex(uint clipIndex);
    }
    #endregion

    #region IAddTrackExternEffectCommand
    /// <summary>
    /// Same members as IAddTrackEffectCommand minus EnablePosition, ToMaskBackground and
    /// EffectName; neither interface derives from the other.
    /// </summary>
    public interface IAddTrackExternEffectCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        // position is used to specify where the effect should be inserted in the list, default is MaxValue.
        int Position { set; }

        //support new multi track, fx ripple selection
        bool bRippleSelection
        {
            set;
        }

        // Add default effect to a composition by OperatorId
        void AddInsertInfo(OperatorId operatorId, int presetId);

        // Copy and paste from attribute bin panel
        void AddInsertInfo(System.Guid dbEffectCompositionGuid);

        void AddTrackIndex(uint trackIndex);
        void AddClipIndex(uint clipIndex);
    }
    #endregion

    #region IAdjustObjectTitleCommand
    /// <summary> IAdjustObjectTitleCommand. </summary>
    public interface IAdjustObjectTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Time, the current X and Y, the Shift and AltMode flags and the HandleType are set
        /// together; a HandleType left unset is None = 0.
        /// </summary>
        double Time { set; }
        double CurrentX { set; }
        double CurrentY { set; }
        bool Shift { set; }
        bool AltMode { set; }
        HandleTypes HandleType { set; }
    }
    #endregion

    #region IAdjustSelectionRectangleTitleCommand
    /// <summary> IAdjustSelectionRectangleTitleCommand. </summary>
    public interface IAdjustSelectionRectangleTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Two points as doubles, start and mouse; nothing here requires one to lie above or to the
        /// left of the other, so either order can be set.
        /// </summary>
        double StartPositionX { set; }
        double StartPositionY { set; }
        double MousePositionX { set; }
        double MousePositionY { set; }
    }
    #endregion

    #region IAdjustmentsEffectPropertyPresetCommand
    /// <summary> IAdjustmentsEffectPropertyPresetCommand. </summary>
    public interface IAdjustmentsEffectPropertyPresetCommand : IEffectPropertyPresetCommand
    {
        /// <summary>
        /// Adds only a source ID to the members of IEffectPropertyPresetCommand.
        /// </summary>
        ID SourceId { set; }

    } // IAdjustmentsEffectPropertyPresetCommand
    #endregion

    #region IAlignObjectsTitleCommand
    /// <summary> IAlignObjectsTitleCommand. </summary>
    public interface IAlignObjectsTitleCommand : ITitleCommand
    {
        /// <summary>
        /// AlignType accepts every AlignTypes value, including Both and Unknown.
        /// </summary>
        IList<Int32> ObjectIds { set; }
        AlignTypes AlignType { set; }
    }
    #endregion

    #region IApplyImageToFaceDetailTitleCommand
    /// <summary>
    /// Has two AddInsertInfo overloads. SceneInsertInfo derives from RecordInsertInfo, so an
    /// argument whose static type is SceneInsertInfo binds to the scene overload, while the same
    /// object held in a RecordInsertInfo variable binds to the record overload.
    /// </summary>
    public interface IApplyImageToFaceDetailTitleCommand : ITitleCommand
    {
        int ObjectId { set; }

        string MediaPath { set; }

        /// <summary>
        /// Pixel sizes are int, so zero and negative values are representable.
        /// </summary>
        int PixelWidth { set; }

        int PixelHeight { set; }

        FillSpreadTypes FillSpreadType { set; }

        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);

        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.SceneInsertInfo info);
    }
    #endregion

    #region IApplyLookTitleCommand
    /// <summary> IApplyLookTitleCommand. </summary>
    public interface IApplyLookTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Takes an operator, a look id and the target object ids as an IList.
        /// </summary>
        OperatorId Operator { set; }
        Int32 LookId { set; }
        IList<Int32> ObjectIds { set; }
    }
    #endregion

    #region IApplyTrackTransparencyCommand
    /// <summary> IApplyTrackTransparencyCommand. </summary>
    public interface IApplyTrackTransparencyCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ITrackEffectBaseCommand
    {
        /// <summary>
        /// A double with no range declared here.
        /// </summary>
        double Transparency { set; }
    }
    #endregion

    #region IBaseSplitGraphCommand
    /// <summary>
    /// Declares one insert-info adder, current time, duration and a feature flag. The adder takes
    /// RecordInsertInfo, so a SceneInsertInfo is accepted too, and its start and duration stay
    /// MTime.Unassigned unless its constructor set them.
    /// </summary>
    public interface IBaseSplitGraphCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ICommand
    {
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
        MTime CurrentTime { set; }
        MTime Duration { set; }
        bool DynamicSplitScreenFeatureEnable { set; }
    }
    #endregion

    #region IClipSpeedCommand
    /// <summary>
    /// Base for the three clip speed commands, each of which needs these two uint indices besides
    /// its own inputs; negative indices cannot be set.
    /// </summary>
    public interface IClipSpeedCommand : Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand, ICommand
    {
        uint TrackIndex { set; }
        uint ClipIndex { set; }
    }
    #endregion

    #region IClipSpeedSetModeCommand
    public interface IClipSpeedSetModeCommand : IClipSpeedCommand
    {
        SpeedMode Mode { set; }
    }
    #endregion

    #region IClipSpeedSetOptions
    public interface IClipSpeedSetOptionsCommand : IClipSpeedCommand
    {
        /// <summary>
        /// Three independent flags, so all eight combinations can be set.
        /// </summary>
        bool Reverse { set; }
        bool Smooth { set; }
        bool HoldPitch { set; }
    }
    #endregion

    #region IClipSpeedSetSpeedCommand
    public interface IClipSpeedSetSpeedCommand : IClipSpeedCommand
    {
        MTime AnchorPosition { set; }
        /// <summary>
        /// A double with no bound declared here.
        /// </summary>
        double Speed { set; }
    }
    #endregion

    #region ICreateDVDButtonFromSelectionTitleCommand
    public interface ICreateDVDButtonFromSelectionTitleCommand : ITitleCommand
    {
        DVDButtonType ButtonType { set; }
    }
    #endregion

    #region ICreateDVDButtonLayersTitleCommand
    public interface ICreateDVDButtonLayersTitleCommand : ITitleCommand
    {
        /// <summary>
        /// The AfterObjectId and ParentId pair also appears on ICreateMediaLayersTitleCommand and
        /// ICreateTextLayerTitleCommand.
        /// </summary>
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
        double PositionX { set; }
        double PositionY { set; }
        int AfterObjectId { set; }
        int ParentId { set; }
    }
    #endregion

    #region ICreateMediaLayersTitleCommand
    public interface ICreateMediaLayersTitleCommand : ITitleCommand
    {
        IList<IMediaLayerParameters> MediaLayersParameters { set; }
        int AfterObjectId { set; }
        int ParentId { set; }
    }
    #endregion

    #region ICreateShapeLayerTitleCommand
    public interface ICreateShapeLayerTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Unlike the other layer-creating commands here, it has Width and Height but no
        /// AfterObjectId or ParentId.
        /// </summary>
        ShapeTypes ShapeType { set; }
        Int32 LookId { set; }
        double PositionX { set; }
        double PositionY { set; }
        double Width { set; }
        double Height { set; }
        string LayerName { set; }
    }
    #endregion

    #region ICreateShapeLayersWithMediaTitleCommand
    public interface ICreateShapeLayersWithMediaTitleCommand : ITitleCommand
    {
        IList<IShapeLayerMediaParameters> ShapeLayersMediaParameters { set; }
        ShapeTypes ShapeType { set; }
        FillSpreadTypes FillSpreadType { set; }
        string LayerName { set; }
        double PositionX { set; }
        double PositionY { set; }
        /// <summary>
        /// Binds by static argument type as on IApplyImageToFaceDetailTitleCommand: the scene
        /// overload is chosen only when the argument is typed SceneInsertInfo.
        /// </summary>
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.SceneInsertInfo info);
    }
    #endregion

    #region ICreateTextLayerTitleCommand
    public interface ICreateTextLayerTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Has the most inputs of the layer commands here: text, font, look, colour sync, position,
        /// alignment, flow and two placement ids.
        /// </summary>
        string InitialText { set; }
        Int32 FontId { set; }
        Int32 LookId { set; }
        bool SyncFillColor { set; }
        double PositionX { set; }
        double PositionY { set; }
        TextAlignTypes TextAlignType { set; }
        TextFlowTypes TextFlowType { set; }
        int AfterObjectId { set; }
        int ParentId { set; }
    }
    #endregion

    #region IDVDAddItemsCommand
    public interface IDVDAddItemsCommand : ICommand
    {
        /// <summary>
        /// BucketName, BucketMetadata and the insert adder match IDVDLinkNewItemsCommand; this one
        /// adds InstanceID and InsertBeforeIndex, that one BucketId and LinkUID.
        /// </summary>
        string BucketName { set; }
        string BucketMetadata { set; }
        ID DVDProjectId { set; }
        uint TrackIndex { set; }
        MTime Duration { set; }
        MTime DefaultDuration { set; }
        int InstanceID { set; }
        uint InsertBeforeIndex { set; }
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
    }
    #endregion

    #region IDVDAdjustProgramCommand
    public interface IDVDAdjustProgramCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        uint AnchorUID { set; }
        MTime NewPosition { set; }
        bool AdjustStart { set; }
        /// <summary>
        /// An int, so zero and negative snap values are representable.
        /// </summary>
        int SnapFrames { set; }
    }
    #endregion

    #region IDVDBucketAddClipsCommand
    public interface IDVDBucketAddClipsCommand : ICommand
    {
        /// <summary>
        /// Shaped like IDVDAddItemsCommand without the bucket naming, taking an existing BucketId
        /// and a Position instead.
        /// </summary>
        ID BucketId { set; }
        MTime Position { set; }
        ID DVDProjectId { set; }
        uint TrackIndex { set; }
        MTime Duration { set; }
        MTime DefaultDuration { set; }
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
    }
    #endregion

    #region IDVDBucketAnchorMoveCommand
    public interface IDVDBucketAnchorMoveCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        /// <summary>
        /// A single uint AnchorUID, while IDVDBucketAnchorSelectCommand takes AnchorIndices; both
        /// are uint, so the compiler will not catch one passed for the other.
        /// </summary>
        uint AnchorUID { set; }
        MTime Position { set; }
        int SnapFrames { set; }
        int InstanceID { set; }
    }
    #endregion

    #region IDVDBucketAnchorSelectCommand
    public interface IDVDBucketAnchorSelectCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        IList<uint> AnchorIndices { set; }
        SelectionType AnchorSelectionType { set; }
        int InstanceID { set; }
    }
    #endregion

    #region IDVDBucketAnchorSetCommand
    public interface IDVDBucketAnchorSetCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        MTime Position { set; }
        string AnchorName { set; }
        /// <summary>
        /// PTT and Pinned are separate flags set alongside the anchor's position and name.
        /// </summary>
        bool PTT { set; }
        bool Pinned { set; }
        int InstanceID { set; }
    }
    #endregion

    #region IDVDBucketAnchorsDeleteCommand
    /// <summary>
    /// Same three setters as IDVDBucketChaptersDeleteCommand, yet as separate interface types an
    /// object implementing one is not usable as the other unless it implements both.
    /// </summary>
    public interface IDVDBucketAnchorsDeleteCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        IList<uint> AnchorUids { set; }
    }
    #endregion

    #region IDVDBucketAnchorsLockCommand
    public interface IDVDBucketAnchorsLockCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        bool Locked { set; }
    }
    #endregion

    #region IDVDBucketChaptersDeleteCommand
    /// <summary> IDVDBucketChaptersDeleteCommand. </summary>
    public interface IDVDBucketChaptersDeleteCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        IList<uint> AnchorUids { set; }
    }
    #endregion

    #region IDVDBucketClipSelectRegionCommand
    public interface IDVDBucketClipSelectRegionCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        /// <summary>
        /// The regions, selection type and include flag arrive together in one call rather than as
        /// separate properties.
        /// </summary>
        void SetRegion(IList<RegionTrackInfo> regions, SelectionType selectionType, bool includeStartEnd);
    } // IDVDBucketClipSelectRegionCommand
    #endregion

    #region IDVDBucketClipsDeleteSelectedCommand
    public interface IDVDBucketClipsDeleteSelectedCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
    }
    #endregion

    #region IDVDBucketClipsSelectCommand
    public interface IDVDBucketClipsSelectCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        /// <summary>
        /// Takes the ClipTrackInfo pairs and the selection type in one call.
        /// </summary>
        void SetClips(IList<ClipTrackInfo> clipIndices, SelectionType selectionType);
    }
    #endregion

    #region IDVDBucketMoveSelectedClipsCommand
    /// <summary>
    /// Carries no clip list, only the destination bucket, position and track.
    /// </summary>
    public interface IDVDBucketMoveSelectedClipsCommand : ICommand
    {
        ID BucketId { set; }
        MTime Position { set; }
        ID DVDProjectId { set; }
        uint TrackIndex { set; }
    }
    #endregion

    #region IDVDChangeLinkOriginCommand
    public interface IDVDChangeLinkOriginCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        ID TargetBucketId { set; }
        MTime Position { set; }
    }
    #endregion

    #region IDVDChangeLinkToAnchorCommand
    /// <summary>
    /// The three IDVDChangeLinkTo commands each pair a LinkUID with one kind of new target: an
    /// anchor uid, a menu link uid, or a position together with a bucket.
    /// </summary>
    public interface IDVDChangeLinkToAnchorCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        uint NewTargetAnchorUID { set; }
    }
    #endregion

    #region IDVDChangeLinkToMenuCommand
    public interface IDVDChangeLinkToMenuCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        uint NewTargetLinkUID { set; }
    }
    #endregion

    #region IDVDChangeLinkToPositionCommand
    public interface IDVDChangeLinkToPositionCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        MTime NewTargetPosition { set; }
        ID NewTargetBucketId { set; }
    }
    #endregion

    #region IDVDCreateLinkToAnchorCommand
    /// <summary>
    /// The create-link commands take the same targets as the change-link commands, with the New
    /// prefix dropped from their setter names.
    /// </summary>
    public interface IDVDCreateLinkToAnchorCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        uint TargetAnchorUID { set; }
    }
    #endregion

    #region IDVDCreateLinkToMenuCommand
    public interface IDVDCreateLinkToMenuCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        uint TargetLinkUID { set; }
    }
    #endregion

    #region IDVDCreateLinkToPositionCommand
    public interface IDVDCreateLinkToPositionCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        MTime TargetPosition { set; }
        ID TargetBucketId { set; }
    }
    #endregion

    #region IDVDDeleteItemsCommand
    public interface IDVDDeleteItemsCommand : ICommand
    {
        ID DVDProjectId { set; }
        /// <summary>
        /// A list of IDs, so several items go in one command.
        /// </summary>
        IList<ID> ItemId { set; }
        int InstanceID { set; }
    }
    #endregion

    #region IDVDDeleteReturnCommand
    public interface IDVDDeleteReturnCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint AnchorUID { set; }
    }
    #endregion

    #region IDVDLinkAnchorToLayerCommand
    /// <summary>
    /// Mixes uint indices for menu, page and button with an int LayerID; the three uint indices can
    /// be swapped without a compile error.
    /// </summary>
    public interface IDVDLinkAnchorToLayerCommand : ICommand
    {
        ID DVDProjectId { set; }
        int InstanceID { set; }
        uint MenuIndex { set; }
        int LayerID { set; }
        uint AnchorUID { set; }
        uint PageIndex { set; }
        uint ButtonIndex { set; }
    }
    #endregion

    #region IDVDLinkButtonToMenuCommand
    public interface IDVDLinkButtonToMenuCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndex { set; }
        uint LinkUID { set; }
    }
    #endregion

    #region IDVDLinkButtonToPositionCommand
    public interface IDVDLinkButtonToPositionCommand : ICommand
    {
        ID DVDProjectId { set; }
        int InstanceID { set; }
        ID BucketId { set; }
        uint LinkUID { set; }
        MTime Position { set; }
        int SnapFrames { set; }
    }
    #endregion

    #region IDVDLinkDeleteCommand
    public interface IDVDLinkDeleteCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
    }
    #endregion

    #region IDVDLinkNewItemsCommand
    public interface IDVDLinkNewItemsCommand : ICommand
    {
        string BucketName { set; }
        string BucketMetadata { set; }
        ID DVDProjectId { set; }
        uint TrackIndex { set; }
        MTime Duration { set; }
        MTime DefaultDuration { set; }
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
        ID BucketId { set; }
        uint LinkUID { set; }
    }
    #endregion

    #region IDVDMenuActivateNextPreviousButtonCommand
    public interface IDVDMenuActivateNextPreviousButtonCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndex { set; }
        bool Next { set; }
        bool Active { set; }
    }
    #endregion

    #region IDVDMenuAddPageCommand
    public interface IDVDMenuAddPageCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndex { set; }
    }
    #endregion

    #region IDVDMenuInsertLinkCommand
    public interface IDVDMenuInsertLinkCommand : ICommand
    {
        ID DVDProjectId { set; }
        ID BucketId { set; }
        uint LinkUID { set; }
        MTime Position { set; }
        int SnapFrames { set; }

    }
    #endregion

    #region IDVDMenuMoveCommand
    /// <summary>
    /// Menus are added one per AddMenu call, and InsertBeforeIndex names the destination; both use
    /// uint menu indices.
    /// </summary>
    public interface IDVDMenuMoveCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint InsertBeforeIndex { set; }
        bool AddMenu(uint MenuIndex);
    }
    #endregion

    #region IDVDMenuSelectButtonCommand
    public interface IDVDMenuSelectButtonCommand : ICommand
    {
        ID DVDProjectId { set; }
        int InstanceID { set; }
        uint MenuIndex { set; }
        int RefID { set; }
        SelectionType ButtonSelectionType { set; }
        uint PageIndex { set; }
        uint ButtonIndex { set; }
    }
    #endregion

    #region IDVDMenuSetButtonNameCommand
    public interface IDVDMenuSetButtonNameCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        string ButtonName { set; }
    }
    #endregion

    #region IDVDMenuSetButtonThumbnailCommand
    public interface IDVDMenuSetButtonThumbnailCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint LinkUID { set; }
        MTime ThumbnailPosition { set; }
    }
    #endregion

    #region IDVDMenuSetSceneLinkingModeCommand
    public interface IDVDMenuSetSceneLinkingModeCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndex { set; }
        bool Auto { set; }
    }
    #endregion

    #region IDVDMenuSortCommand
    public interface IDVDMenuSortCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndex { set; }
    }
    #endregion

    #region IDVDMenusConnectCommand
    public interface IDVDMenusConnectCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndexA { set; }
        uint MenuIndexB { set; }
        /// <summary>
        /// Both true and false are valid settings alongside the two menu indices.
        /// </summary>
        bool Connected { set; }
    }
    #endregion

    #region IDVDPopulateSceneSelectionCommand
    /// <summary>
    /// The largest DVD command here: many independent flags and three int second counts, none given
    /// a range or an exclusivity rule in the interface, so a combination such as both
    /// OptimalInterval and FixedSeconds can be set.
    /// </summary>
    public interface IDVDPopulateSceneSelectionCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint InsertBeforeIndex { set; }
        bool StartNewSequence { set; }
        bool SelectedClipsOnly { set; }
        bool KeepLinks { set; }
        int OptimalInterval { set; }
        int MinSeconds { set; }
        int FixedSeconds { set; }
        bool TimelineMarkers { set; }
        bool ClipMarkers { set; }
        bool DeleteLinks { set; }
        bool MovieEndReturn { set; }
        uint MenuIndex { set; }
        bool ChaptersOnly { set; }
        bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info);
    }
    #endregion

    #region IDVDProgramChainDeleteCommand
    public interface IDVDProgramChainDeleteCommand : ICommand
    {
        /// <summary>
        /// Only a project id; no chain list is set on this command.
        /// </summary>
        ID DVDProjectId { set; }
    }
    #endregion

    #region IDVDProgramChainSelectCommand
    public interface IDVDProgramChainSelectCommand : ICommand
    {
        ID DVDProjectId { set; }
        SelectionType AnchorSelectionType { set; }
        /// <summary>
        /// Each call adds one anchor uid; AddProgramChain also takes one bool per entry.
        /// </summary>
        bool AddProgramChain(uint AnchorUID, bool bSelectStart);
        bool AddAnchor(uint AnchorUID);
    }
    #endregion

    #region IDVDSelectMenuCommand
    public interface IDVDSelectMenuCommand : ICommand
    {
        ID DVDProjectId { set; }
        int InstanceID { set; }
        SelectionType MenuSelectionType { set; }
        /// <summary>
        /// Shares the per-call AddMenu(uint) pattern with IDVDMenuMoveCommand.
        /// </summary>
        bool AddMenu(uint MenuIndex);
    }
    #endregion

    #region IDVDSetMenuTemplateCommand
    public interface IDVDSetMenuTemplateCommand : ICommand
    {
        ID DVDProjectId { set; }
        uint MenuIndex { set; }
        int InstanceID { set; }
        /// <summary>
        /// Typed RecordInsertInfo, so a SceneInsertInfo can be assigned too; start and duration
        /// stay MTime.Unassigned unless given to its constructor.
        /// </summary>
        Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo MenuTemplate { set; }
    }
    #endregion

    #region IDVDSetProgramChainReturnCommand
    public interface IDVDSetProgramChainReturnCommand : ICommand
    {
        ID DVDProjectId { set; }
        IList<uint> LinkUIDs { set; }
        uint MenuIndex { set; }
        uint TargetLinkUID { set; }
    }
    #endregion

    #region IDeleteChapterMarkerCommand
    public interface IDeleteChapterMarkerCommand : IBaseChapterMarkerCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand
    {
        /// <summary>
        /// A list of uint ids, so several markers go in one command.
        /// </summary>
        IList<uint> ChapterUIDs { set; }
    }
    #endregion

    #region IDeleteClipEffectCommand
    public interface IDeleteClipEffectCommand : ICommand
    {
        ID SourceId { set; }

        EffectUsage ListType { set; }

        bool SubCommand { set; }

        /// <summary>
        /// Position picks the entry, while ListType and SubCommand pick the list, as on the other
        /// clip effect commands.
        /// </summary>
        int Position { set; }
    }
    #endregion

    #region IDeleteClipScenesCommand
    public interface IDeleteClipScenesCommand : ICommand
    {
        ID SourceId { set; }
        /// <summary>
        /// Indexes arrive through a method taking a uint array instead of a setter; an empty array
        /// and null are both representable.
        /// </summary>
        bool SetSceneIndexes(uint[] Indexes);
    }
    #endregion

    #region IDeleteDetailTitleCommand
    public interface IDeleteDetailTitleCommand : ITitleCommand
    {
        /// <summary>
        /// An Int32, so zero and negative ids can be set.
        /// </summary>
        Int32 DetailId { set; }
    }
    #endregion
}
