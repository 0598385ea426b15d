using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Sequence;
using System.Windows;

#region DeleteEffectCommand

namespace Braveren.TaltaNia
{
    // Delete a single effect from a clip
    public interface IDeleteEffectCommand : ICommand
    {
        /// <summary>
        /// ClipEffectList or TrackEffectList
        /// </summary>
        ID EffectListId
        {
            // Write-only, like every command parameter here: the value is handed to the command
            // before it runs, and it cannot be read back through this interface.
            set;
        }

        /// <summary>
        /// the position of the effect to delete
        /// </summary>
        Int32 Position
        {
            // A signed position into the effect list named by EffectListId, counted in that list's
            // own order.
            set;
        }
    }
}
#endregion

#region DeleteEffectSceneCommand

namespace Braveren.TaltaNia
{
    // Delete a single effect from a clip
    public interface IDeleteEffectSceneCommand : IDeleteClipEffectCommand, ICommand
    {
        // the scene index to the effect to delete
        UInt32 SceneIdx
        {
            // Adds a scene index to the members of IDeleteClipEffectCommand. The index is
            // unsigned, so it cannot carry a negative "no scene" value.
            set;
        }
    }
}
#endregion

//Title Commands
#region DeleteMotionTitleCommand

namespace Braveren.TaltaNia
{
    // Deletes specific motion(s) of an object
    public interface IDeleteMotionTitleCommand : ITitleCommand, ICommand
    {
        // Set the object motion is being deleted
        Int32 ObjectId
        {
            // Identifies the title object whose motions are removed. The same object id space is
            // used by the other title commands in this file.
            set;
        }

        // Set the motions to delete
        MotionTypes Motions
        {
            // MotionTypes is passed as one value, so all the motions the caller picks are removed
            // in a single command.
            set;
        }
    }
}
#endregion

#region DeleteSplitGraphCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// The split-graph commands share their context through IBaseSplitGraphCommand; only the index
    /// of the graph to delete is added here.
    /// </summary>
    public interface IDeleteSplitGraphCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 待删除的分割索引
        /// </summary>
        Int32 DeleteGraphIndex
        {
            // A signed index into the split graphs, unlike the unsigned track and clip indices
            // used elsewhere.
            set;
        }
    }
}
#endregion

//Track Effect Commands
#region DeleteTrackEffectCommand

namespace Braveren.TaltaNia
{
    // Delete a single Track effect from a Track
    public interface IDeleteTrackEffectCommand : ISequenceEditCommand, ITrackEffectBaseCommand, ICommand
    {
        // the position of the Track effect to delete
        int Position
        {
            // A signed position in the track effect list. The track itself comes from
            // ITrackEffectBaseCommand.
            set;
        }
        /// <summary>
        /// Marks whether the effect being deleted is a mask background.
        /// </summary>
        bool IsMaskBg
        {
            // Has no default shown here, so callers that care about the mask case should set it
            // explicitly.
            set;
        }
    }
}
#endregion

#region DeleteTrackExternEffectCommand

namespace Braveren.TaltaNia
{
    // Delete a single External effect from a Track
    public interface IDeleteTrackExternEffectCommand : ISequenceEditCommand, ITrackEffectBaseCommand, ICommand
    {
        // the position of the track effect to delete
        Int32 Position
        {
            // A signed position into the external effect list of the track.
            set;
        }

        /// <summary>
        /// Track indices are supplied one per call rather than through a setter, so one command can
        /// be given more than one.
        /// </summary>
        void AddTrackIndex(UInt32 trackIndex);
        /// <summary>
        /// Clip indices are supplied the same way, one per call, next to the track indices.
        /// </summary>
        void AddClipIndex(UInt32 clipIndex);
    }
}
#endregion

#region DeleteTrackTransparencyCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Removes transparency from a track. The track is identified through ITrackEffectBaseCommand.
    /// </summary>
    public interface IDeleteTrackTransparencyCommand : ISequenceEditCommand, ITrackEffectBaseCommand, ICommand
    {
        //transparency
        double Transparency
        {
            // A double with no range stated here; the range is set by whatever runs the command.
            set;
        }
    }
}
#endregion

#region DestroyObjectsTitleCommand

namespace Braveren.TaltaNia
{
    // Destroy object(s) which are currently selected.
    public interface IDestroyObjectsTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 要销毁选中对象的 ObjectId 的列表
	    /// </summary>
	    IList<int> ObjectIds
	    {
		    // A list rather than a single id, so one command can destroy several selected objects
		    // at once.
		    set;
	    }
    }
}
#endregion

#region DetailDeleteKeyframeCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A keyframe is addressed by three parts together: the detail id, the parameter name and the
    /// time. All three are needed to find it.
    /// </summary>
    public interface IDetailDeleteKeyframeCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Detail 的 ID
	    /// </summary>
	    Int32 DetailId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// The name is matched as a string, so it has to be spelled exactly as the detail's
	    /// parameter is named.
	    /// </summary>
	    String ParameterName
	    {
		    set;
	    }

        /// <summary>
        /// Time is a double here, while the sequence-level commands use MTime.
        /// </summary>
        Double Time
	    {
		    set;
	    }
    }
}
#endregion

#region DetailSetKeyframeEnabledCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Addresses a keyframe the same way as IDetailDeleteKeyframeCommand, then switches it on or
    /// off instead of removing it.
    /// </summary>
    public interface IDetailSetKeyframeEnabledCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Detail 的 ID
	    /// </summary>
	    Int32 DetailId
	    {
		    set;
	    }
	    
	    String ParameterName
	    {
		    set;
	    }

        Double Time
	    {
		    set;
	    }

        /// <summary>
        /// True enables the keyframe at the given time; false disables it without deleting it.
        /// </summary>
        Boolean IsKeyframeEnable
        {
            set;
        }
    }
}
#endregion

#region DuplicateObjectTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Duplicates exactly one object, unlike the commands that take lists of ObjectIds.
    /// </summary>
    public interface IDuplicateObjectTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 要复制的对象的 ID
	    /// </summary>
	    Int32 ObjectId
	    {
		    set;
	    }
    }
}
#endregion

#region EffectBaseCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A shared base for effect commands. It carries only the sub-command flag.
    /// </summary>
    public interface IEffectBaseCommand
    {
        /// <summary>
        /// Marks the command as a sub-command, meaning it runs as part of a parent or group command
        /// rather than on its own.
        /// </summary>
        Boolean SubCommand
	    {
		    set;
	    }
    }
}
#endregion

#region EffectInterpolationCommand

namespace Braveren.TaltaNia
{
    // Update effect Interpolation.

    public interface IEffectInterpolationCommand : IEffectBaseCommand, ICommand
    {
        // The effect List Id in document Sequence
        new ID EffectId
        {
            // The new modifier hides an inherited member of the same name. Callers going through
            // this interface set this EffectId.
            set;
        }

        /// <summary>
        /// The effect's duration is passed in alongside the actions rather than looked up.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        /// <summary>
        /// Asks for the keyframes to be kept in sync while the interpolation is updated.
        /// </summary>
        bool SyncKeyframes
        {
            set;
        }

        /// <summary>
        /// The time window within which keys snap together, given in MTime units.
        /// </summary>
        MTime KeySnapTolerance
        {
            set;
        }

        /// <summary>
        /// Returns a bool, so callers should check whether the action list was accepted before
        /// running the command.
        /// </summary>
        bool SetActions(OperatorInterpolationAction[] actions);
    }
}
#endregion

#region EffectPropertyParameterCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The parameter-level counterpart of IEffectInterpolationCommand. It shares the same EffectId,
    /// duration and sync members.
    /// </summary>
    public interface IEffectPropertyParameterCommand : ICommand, IEffectBaseCommand
    {
        // The effect list ID in document Sequence
        new ID EffectId
        {
            // Hides an inherited EffectId in the same way as IEffectInterpolationCommand.
            set;
        }
        /// <summary>
        /// The duration of the effect being edited, supplied by the caller.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        /// <summary>
        /// Same meaning as SyncKeyframes in IEffectInterpolationCommand.
        /// </summary>
        bool SyncKeyframes
        {
            set;
        }

        /// <summary>
        /// Returns a bool, so a rejected action can be seen before the command runs.
        /// </summary>
        bool SetAction(OperatorParameterAction action);

        /// <summary>
        /// The ints are parameter ids; the array can name several parameters at once.
        /// </summary>
        bool SetParameterIDs(int[] IDs);

        /// <summary>
        /// Sets the time position of the parameter change within the effect.
        /// </summary>
        bool SetPosition(MTime pos);

        /// <summary>
        /// Controls how the point time is interpreted, through ParameterPointTimeTypes.
        /// </summary>
        bool SetParameterPointTimeType(ParameterPointTimeTypes value);
    }
}
#endregion

#region EffectPropertyPresetCommand

namespace Braveren.TaltaNia
{
    // Update effect Preset, may reset property parameters 

    public interface IEffectPropertyPresetCommand : ICommand
    {
        // The effect list ID in document Sequence
        ID EffectId
        {
            // Selects the effect by its list id. Unlike IEffectPropertyParameterCommand, this
            // interface does not derive from IEffectBaseCommand.
            set;
        }

        /// <summary>
        /// The effect duration, passed along with the preset.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        /// <summary>
        /// The preset is chosen by name, so the string has to match an existing preset name.
        /// </summary>
        bool SetPresetName(string PresetName);
    }
}
#endregion

#region EffectPropertySetCommand

namespace Braveren.TaltaNia
{
    // Update effect property set
    public interface IEffectPropertySetCommand : ICommand
    {
        // The effect list ID in document Sequence
        ID EffectId
        {
            // The effect list id of the effect whose whole property set is replaced.
            set;
        }

        /// <summary>
        /// The effect duration, passed along with the new property set.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        /// <summary>
        /// Replaces the whole property object. Returns false when the property is not accepted.
        /// </summary>
        bool SetNewProp(IOperatorProperty NewProp);
    }
}
#endregion

#region EnterTextEditModeTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Puts one text layer into text-edit mode. The layer is chosen by its object id.
    /// </summary>
    public interface IEnterTextEditModeTitleCommand : ITitleCommand, ICommand
    {
	    /// ID of the text layer to start editing.
	    Int32 ObjectId
	    {
		    set;
	    }
    }
}
#endregion

#region FormatterInterpolationCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Works on a clip found by track index plus clip index rather than by an effect id.
    /// </summary>
    public interface IFormatterInterpolationCommand : ISequenceEditCommand, ICommand
    {
        // Idx of editing Track
        UInt32 TrackIndex
        {
            // Unsigned, so a track index cannot be negative.
            set;
        }

        // Idx of editing clip in is Track
        UInt32 ClipIndex
        {
            // Refers to a clip position inside the track chosen by TrackIndex; the two only make
            // sense together.
            set;
        }

        /// <summary> 
        /// Duration of Interpolation effect
        /// </summary>
        MTime EffectDuration
        {
            // The duration of the formatter's interpolation effect.
            set;
        }

        /// <summary> 
        ///  Set Action list of effect Interpolation
        /// </summary>
        bool SetActions(OperatorInterpolationAction[] actions);
    }
}
#endregion

#region FormatterPropertyInterpolationModeCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Picks the formatter's interpolation mode for the clip addressed by track and clip index.
    /// </summary>
    public interface IFormatterPropertyInterpolationModeCommand : ISequenceEditCommand, ICommand
    {
        // Idx of Track in Sequence
        UInt32 TrackIndex
        {
            set;
        }

        // Idx of clip in this Track
        UInt32 ClipIndex
        {
            set;
        }
        /// <summary>
        /// The effect duration, supplied by the caller with the mode.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        // Interpolation Mode
        FormatterInterpolationMode InterpolationMode
        {
            // The mode itself; the FormatterInterpolationMode values are defined elsewhere.
            set;
        }
    }
}
#endregion

#region FormatterPropertyParameterCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Addresses the formatter by clip position instead of by an effect id.
    /// </summary>
    public interface IFormatterPropertyParameterCommand : ISequenceEditCommand, ICommand
    {
        // Index of the Track
        UInt32 TrackIndex
        {
            set;
        }

        // Index of the clip in this Track
        UInt32 ClipIndex
        {
            set;
        }
        /// <summary>
        /// The effect duration, supplied by the caller.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        // Set Action list of effect property Preset -- duplicated functions
        bool SetAction(OperatorParameterAction action);

        // Set Parameter IDs of effect -- duplicated function
        bool SetParameterIDs(int[] IDs);

        // Set position of effect --- duplicated function
        bool SetPosition(MTime pos);
    }
}
#endregion

#region FormatterPropertyPresetCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Applies a named preset to the formatter of the clip at TrackIndex and ClipIndex.
    /// </summary>
    public interface IFormatterPropertyPresetCommand : ISequenceEditCommand, ICommand
    {
        // Idx of Track in Sequence
        UInt32 TrackIndex
        {
            set;
        }

        // Idx of clip in the Track
        UInt32 ClipIndex
        {
            set;
        }

        /// <summary>
        /// The effect duration, supplied along with the preset name.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        // Set effect property Preset Name
        bool SetPresetName(string PresetName);
    }
}
#endregion

#region FormatterPropertySetCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Replaces the formatter property set of one clip, addressed by track and clip index.
    /// </summary>
    public interface IFormatterPropertySetCommand : ISequenceEditCommand, ICommand
    {
        // Idx of the Track in Sequence
        UInt32 TrackIndex
        {
            set;
        }

        // Idx of the clip of the Track
        UInt32 ClipIndex
        {
            set;
        }

        //  Duration of effect
        MTime EffectDuration
        {
            set;
        }

        /// <summary>
        /// Set new operator property
        /// </summary>
        /// <param name="NewProp">New effect Interpolation operator</param>
        /// <returns>True if update success, else false</returns>
        bool SetNewProp(IOperatorProperty NewProp);

        /// <summary>
        /// Builds a pan-and-zoom property from an existing one, an interpolation mode and a time
        /// interpolation. Its result can then be passed to SetNewProp.
        /// </summary>
        IOperatorProperty GetPanAndZoomProperty(IOperatorProperty OldProp, FormatterInterpolationMode mode, TimeInterpolation eTI);
    }
}
#endregion

#region GroupObjectsTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Groups several objects into one; the list order is the order the ids are given in.
    /// </summary>
    public interface IGroupObjectsTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Object Id 的列表
	    /// </summary>
	    IList<int> ObjectIds
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 群组的翻译后的名字
	    /// </summary>
	    String TranslatedGroupLayerNamePrefix
	    {
		    // A prefix for the group layer name, already translated by the caller. The command
		    // does not translate it.
		    set;
	    }

        /// <summary>
        /// 是否将群组作为新实体对象加入选中队列中
        /// </summary>
        Boolean SelectGroupObject
	    {
		    // When true, the new group is added to the selection as one object.
		    set;
	    }
    }
}
#endregion

#region HideClipSceneCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The scene is found by source id plus scene index.
    /// </summary>
    public interface IHideClipSceneCommand : ICommand
    {
        // Set the id of the source. This may be a clip or sub-clip.
        ID SourceId
        {
            // May be a clip or a sub-clip, so the scene index is read relative to that source.
            set;
        }

        // Allow clear the scene index
        UInt32 SceneIdx
        {
            set;
        }

        // Set hide or show
        Boolean HideScene
        {
            // True hides the scene; false shows it again.
            set;
        }
    }
}
#endregion

#region InsertStringIntoTextLayerTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Several flags and ids describe how the string is inserted: whether existing or selected text
    /// is deleted first, the font and look, and extra kerning.
    /// </summary>
    public interface IInsertStringIntoTextLayerTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the string to add.
	    /// </summary>
	    String Text
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set to true to delete the existing text.
	    /// </summary>
	    Boolean DeleteExisting
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Select to true to delete the selected text.
	    /// </summary>
	    Boolean DeleteSelected
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the ID of the font to set on the new text.
	    /// </summary>
	    Int32 FontId
	    {
		    // A font id, not a font name. It is applied to the inserted text only.
		    set;
	    }
	    
	    /// <summary>
	    /// Set the ID of the look to set on the new text.
	    /// </summary>
	    Int32 LookId
	    {
		    // A look id, applied to the inserted text only.
		    set;
	    }

        /// <summary>
        /// Set the amount of kerning to use when inserting the string.
        /// </summary>
        Int32 AddKerning
        {
            // Signed, so the kerning added to the inserted string can also be negative.
            set;
        }
    }
}
#endregion

#region LayerTimeChange

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A data record, not a command. Unlike the command interfaces its members have getters, so it
    /// can be filled and read back. It is the element type of
    /// ISetLayerTimesTitleCommand.LayerTimeChanges.
    /// </summary>
    public interface ILayerTimeChange : IPublicInterface
    {
	    /// <summary>
	    /// 特定对象的 ObjectId
	    /// </summary>
	    Int32 ObjectId
	    {
		    // Names which object's times this record describes.
		    get;
		    set;
	    }
	    
	    /// <summary>
	    /// 特定对象的开始时间
	    /// </summary>
	    Double StartTime
	    {
		    // Times are doubles, the same units as the title commands that use them.
		    get;
		    set;
	    }
	    
	    /// <summary>
	    /// 特定对象的结束时间
	    /// </summary>
	    Double EndTime
	    {
		    get;
		    set;
	    }
	    
	    /// <summary>
	    /// 特定对象是否拥有任何入动画
	    /// </summary>
	    Boolean HasOpenMotion
	    {
		    // When false, OpenMotionStartTime has no motion to describe.
		    get;
		    set;
	    }
	        
	    /// <summary>
	    /// 特定对象的入动画的开始时间
	    /// </summary>
	    Double OpenMotionStartTime
	    {
		    get;
		    set;
	    }

	    /// <summary>
	    /// 特定对象是否拥有任何中间动画
	    /// </summary>
	    Boolean HasBodyMotion
	    {
		    // Tells whether BodyMotionStartTime belongs to an actual body motion.
		    get;
		    set;
	    }
	
	    /// <summary>
	    /// 特定对象的中间动画的开始时间
	    /// </summary>
	    Double BodyMotionStartTime
	    {
		    get;
		    set;
	    }
	    
	    /// <summary>
	    /// 特定对象是否拥有任何出动画
	    /// </summary>
	    Boolean HasCloseMotion
	    {
		    // Tells whether CloseMotionStartTime belongs to an actual close motion.
		    get;
		    set;
	    }
	    
	    /// <summary>
	    /// 特定对象的出动画的开始时间
	    /// </summary>
	    Double CloseMotionStartTime
	    {
		    get;
		    set;
	    }
    }
}
#endregion

#region LinkContentOpacityWithSplitShapeCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Links the content opacity of one video track to a split shape.
    /// </summary>
    public interface ILinkContentOpacityWithSplitShapeCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 与分割绑定的视频层索引
        /// </summary>
        Int32 TrackIndex
        {
            // A signed track index, unlike the unsigned TrackIndex used by most commands in this
            // file.
            set;
        }
    }
}
#endregion

#region MaskFunctionCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// One command covers several mask functions. MaskFunType chooses which one runs, and FromIndex
    /// and ToIndex are used for moves.
    /// </summary>
    public interface IMaskFunctionCommand : ISequenceEditCommand, ICommand
    {
        // 要位移的源遮罩 Idx
        Int32 FromIndex
        {
            set;
        }

        //要移到的目的遮罩索引
        Int32 ToIndex
        {
            set;
        }

        //遮罩功能类型
        Int32 MaskFunType
        {
            // An int code, not an enum, so the allowed values are set by whatever runs the
            // command.
            set;
        }

        // Track Idx
        UInt32 TrackIndex
        {
            set;
        }

        // Clip Idx
        UInt32 ClipIndex
        {
            set;
        }

        //遮罩类型
        Int32 ClipMaskIndex
        {
            set;
        }

        /// <summary>
        /// A property object passed to the mask operation.
        /// </summary>
        IOperatorProperty OperatorProperty
        {
            set;
        }

        /// <summary>
        /// The sub-command flag, spelled Subcommand here while other interfaces spell it
        /// SubCommand.
        /// </summary>
        Boolean Subcommand
        {
            set;
        }
    }
}
#endregion

#region MediaLayerParameters

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A readable and writable data record for a media layer, not a command.
    /// </summary>
    public interface IMediaLayerParameters : IPublicInterface
    {
        //Set/Get MediaFile Name
        String MediaFileName
	    {
		    // The media file name, readable and writable.
		    get;
		    set;
	    }

        // Set/Get the position and the size of the media.
        Double PositionX
        {
            // Position and size are plain doubles; units and coordinate space are not given here.
            get;
            set;
        }

        Double PositionY
        {
            get;
            set;
        }

        Double Width
        {
            get;
            set;
        }

        Double Height
        {
            get;
            set;
        }
    }
}
#endregion

#region ModifyAllSplitGraphCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Changes the border of every split region together, as the interface name says.
    /// </summary>
    public interface IModifyAllSplitGraphBorderProperty : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 待修改画中画区域的边框颜色
        /// </summary>
        UInt32 BorderColor
        {
            // The colour is a packed UInt32 value.
            set;
        }

        /// <summary>
        /// 待修改画中画区域的边框宽度
        /// </summary>
        Int32 BorderWidth
        {
            // The border width as an int.
            set;
        }

        /// <summary>
        /// 待修改画中画区域的边框不透明度（取值范围0～100）
        /// </summary>
        Double BorderOpacity
        {
            set;
        }
    }
}
#endregion

#region ModifyEffectCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Turns one effect on or off by its list id and position. It does not change the effect's
    /// parameters.
    /// </summary>
    public interface IModifyEffectCommand : ICommand
    {
        // The effect list ID in document Sequence -- ClipEffectList or TrackEffectList
        ID EffectListId
        {
            set;
        }

        // Set the effect activated or not
        Boolean Active
        {
            set;
        }

        // The position of the effect to modify
        Int32 Position
        {
            set;
        }
    }
}
#endregion

#region ModifyEffectSceneCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Adds a scene index to IActivateClipEffectCommand.
    /// </summary>
    public interface IModifyEffectSceneCommand : IActivateClipEffectCommand, ICommand
    {
        // UI active the scene index of video effect before
        UInt32 SceneIdx
        {
            set;
        }
    }
}
#endregion

#region MontageClearInputCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Empties one input of a montage object.
    /// </summary>
    public interface IMontageClearInputCommand : ICommand
    {
	    /// <summary>
	    /// ID of the object whose input will be cleared
	    /// </summary>
	    ID TargetObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// input to clear, 1 or 2, meaning first or second
	    /// </summary>
	    Int32 InputId
	    {
		    set;
	    }
    }
}
#endregion

#region MontageMuteAudioInputCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Mutes or unmutes the audio of one montage input; Mute chooses which.
    /// </summary>
    public interface IMontageMuteAudioInputCommand : ICommand
    {
	    /// <summary>
	    /// ID of the object whose input will be muted
	    /// </summary>
	    ID TargetObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// input to mute, 1 or 2, meaning first or second
	    /// </summary>
	    Int32 InputId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// set mute or not
	    /// </summary>
	    Boolean Mute
	    {
		    set;
	    }
    }
}
#endregion

#region MontagePrepareForEditingCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Takes only the target id; preparing the object for editing needs nothing else from the
    /// caller.
    /// </summary>
    public interface IMontagePrepareForEditingCommand : ICommand
    {
	    /// <summary>
	    /// The id of the montage object to prepare.
	    /// </summary>
	    ID TargetObjectId
	    {
		    set;
	    }
    }
}
#endregion

#region MontageSetFiltersInputCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Replaces the filters on one montage input with the given list of properties.
    /// </summary>
    public interface IMontageSetFiltersInputCommand : ICommand
    {
	    /// <summary>
	    /// ID of the object whose input will contain the new inserts
	    /// </summary>
	    ID TargetObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// input to set, 0 or 1, meaning first or second
	    /// </summary>
	    Int32 InputId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 视频轨特性 property
	    /// </summary>
	    IList<IOperatorProperty> FilterProperties
	    {
		    set;
	    }
    }
}
#endregion

#region MontageSetInputCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Command used on Montages which set the input with the given properties.
    /// </summary>
    public interface IMontageSetInputCommand : ICommand
    {
        /// <summary>
        /// ID of the object whose input will contain the new inserts.
        /// </summary>
        ID TargetObjectId
        {
            // The montage object whose input receives the insert.
            set;
        }

        /// <summary>
        /// Input to set.
        /// </summary>
        Int32 InputId
        {
            // Chooses which input is set.
            set;
        }

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        Boolean SetInsertInfo(RecordInsertInfo info);

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        Boolean SetInsertInfo(SceneInsertInfo info);
    }
}
#endregion

#region MontageSetSectionsCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The section times, mark in and mark out are set together on one montage.
    /// </summary>
    public interface IMontageSetSectionsCommand : ICommand
    {
	    /// <summary>
	    /// ID of the montage object whose sections will be frozen.
	    /// </summary>
	    ID TargetObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// set the section times
	    /// </summary>
	    MTime[] Times
	    {
		    set;
	    }

        /// <summary>
        /// Set the new mark in time
        /// </summary>
        MTime MarkIn
        {
            set;
        }

        /// <summary>
        /// Set the new mark out time.
        /// </summary>
        MTime MarkOut
        {
            set;
        }
    }
}
#endregion

#region MontageShiftInputCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Shifts a montage input in time.
    /// </summary>
    public interface IMontageShiftInputCommand : ICommand
    {
	    /// <summary>
	    /// ID of the object whose input will be shifted.
	    /// </summary>
	    ID TargetObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// input to shift which can be 1 or 2 for first or seocnd input
	    /// </summary>
	    Int32 InputId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the amount of time to shift the input. This will be a subtraction from the current mark in and mark out.
	    /// </summary>
	    MTime TimeShift
	    {
		    set;
	    }
    }
}
#endregion

#region MontageTemplateResetTrackCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Restores the template content of one video track.
    /// </summary>
    public interface IMontageTemplateResetTrackCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 待恢复原始模板内容的视频轨索引
        /// </summary>
        UInt32 TrackIndex
        {
            set;
        }
    }
}
#endregion

#region MotifyChapterMarkerNameCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// 编辑章节标记点的名字和描述
    /// </summary>
    public interface IMotifyChapterMarkerNameCommand : IBaseChapterMarkerCommand
    {
        /// <summary>
        /// 待编辑的章节标记点的ID
        /// </summary>
        UInt32 ChapterUID
        {
            // Chapter markers are found by a UInt32 UID, not by their position.
            set;
        }

        /// <summary>
        /// 章节名字
        /// </summary>
        String ChapterName
        {
            set;
        }

        /// <summary>
        /// 章节描述
        /// </summary>
        String ChapterDescription
        {
            set;
        }
    }
}
#endregion

#region MotifySplitGraphCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Replaces the split graph at MotifyGraphIndex with MotifyGraph.
    /// </summary>
    public interface IMotifySplitGraphCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 待修改的分割索引
        /// </summary>
        Int32 MotifyGraphIndex
        {
            set;
        }

        /// <summary>
        /// 待替换分割
        /// </summary>
        SplitGraph MotifyGraph
        {
            set;
        }
    }
}
#endregion

#region Motion3DIndexSelectCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Selects which parts of a 3D object a motion acts on, given as an array of indices.
    /// </summary>
    public interface IMotion3DIndexSelectCommand : ITitleCommand, ICommand
    {
	    ///<summary>
	    /// 待执行动作的3D对象的ObjectId
	    ///</summary>
	    Int32 IMGObjectID
	    {
		    // The id of the 3D object, with the member name kept exactly as IMGObjectID.
		    set;
	    }
	     
	    /// <summary>
	    /// 设置3D动作对象的索引列表。
	    /// </summary>
	    Int32[] Index
	    {
		    // An array, so several indices can be chosen in one command.
		    set;
	    }
    }
}
#endregion

#region Motion3DIndexSelectTypeCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// 修改多对象动画的索引值。
    /// </summary>
    public interface IMotion3DIndexSelectTypeCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 待执行动作的3D对象的ObjectId
	    /// </summary>
	    Int32 IMGObjectID
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 设置索引类型。
	    /// </summary>
	    Motion3DSelectType SelectType
	    {
		    set;
	    }
    }
}

#endregion

#region MotionTrackEffectAddCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Adds a motion or track effect to the clip at TrackIndex and ClipIndex.
    /// </summary>
    public interface IMotionTrackEffectAddCommand : ISequenceEditCommand, ICommand
    {
        // Track index in this Sequence
        UInt32 TrackIndex
        {
            set;
        }

        // clip Index in this Track
        UInt32 ClipIndex
        {
            set;
        }

        // operatorId of the track effect to add - default add operator
        OperatorId EffectID
        {
            // The operator id of the effect to add.
            set;
        }

        // use presetID to select the operator, otherwise, select the first operator as default.
        Int32 PresetID
        {
            // Chooses a preset of the operator. When no preset id is used, the first operator is
            // taken as the default.
            set;
        }

        // set subcommand flag to indicate this command may be add to group command
        Boolean SubCommand
        {
            set;
        }

        // PresetName
        String EffectName
        {
            set;
        }

        // whether add motion effect
        Boolean IsMotionEffect
        {
            set;
        }
    }
}
#endregion

#region MotionTrackEffectRemoveCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Removes an effect by its position in the clip's effect list.
    /// </summary>
    public interface IMotionTrackEffectRemoveCommand : ISequenceEditCommand, ICommand
    {
        // Track index in this Sequence
        UInt32 TrackIndex
        {
            set;
        }

        // clip Index in this Track
        UInt32 ClipIndex
        {
            set;
        }

        // position of effect to remove from list
        Int32 Position
        {
            set;
        }
    }
}
#endregion

#region MotionTrackEffectUpdateCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Updates the interpolation of several effects at once: the ids are given as an array.
    /// </summary>
    public interface IMotionTrackEffectUpdateCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Returns false when the id array is not accepted.
        /// </summary>
        bool SetEffectIds(ID[] ids);

        // Set Action List
        bool SetActions(OperatorInterpolationAction[] actions);

        /// <summary>
        /// The effect duration, shared by the update.
        /// </summary>
        MTime EffectDuration
        {
            set;
        }

        /// <summary>
        /// The time window within which keys snap together.
        /// </summary>
        MTime KeySnapTolerance
        {
            set;
        }

        // set subcommand flag
        bool Subcommand
        {
            // The sub-command flag for this update.
            set;
        }
    }
}
#endregion

#region MoveChapterMarkerCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// 移动章节标记点
    /// </summary>
    public interface IMoveChapterMarkerCommand : IBaseChapterMarkerCommand
    {
        /// <summary>
        /// 待移动的章节标记点的ID
        /// </summary>
        UInt32 ChapterUID
        {
            // The UID of the marker to move.
            set;
        }

        /// <summary>
        /// 目标位置
        /// </summary>
        MTime Position
        {
            // The target time of the marker, in MTime.
            set;
        }

        /// <summary>
        /// 吸附帧数
        /// </summary>
        Int32 SnapFrames
        {
            // A snapping distance counted in frames, not in MTime.
            set;
        }
    }
}
#endregion

#region MoveClipEffectCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Moves one clip effect from Position to TargetPosition within the list chosen by ListType.
    /// </summary>
    public interface IMoveClipEffectCommand : ICommand
    {
        /// <summary>
        /// Set the id of the source. This may be a clip or sub-clip.
        /// </summary>
        ID SourceId
        {
            set;
        }

        /// <summary>
        /// Set what type of list the effect was originally found in.
        /// </summary>
        EffectUsage ListType
        {
            set;
        }

        /// <summary>
        /// 设置子命令标记，父命令领导
        /// </summary>
        Boolean SubCommand
        {
            set;
        }

        /// <summary>
        /// Set the effect position in the clip
        /// </summary>
        Int32 Position
        {
            set;
        }

        /// <summary>
        /// Set the effect target position
        /// </summary>
        Int32 TargetPosition
        {
            set;
        }
    }
}
#endregion

#region MoveClipSceneCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Moves where a scene starts inside a source that is not a sub-clip.
    /// </summary>
    public interface IMoveClipSceneCommand : ICommand
    {
        // Set the id of the non-sub-clip source.
        ID SourceId
        {
            set;
        }

        // Set the scene changed time index
        UInt32 SceneIdx
        {
            set;
        }

        // Set the new changed of the scene start time
        MTime NewSceneStart
        {
            set;
        }
    }
}
#endregion

#region MoveEffectCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Reorders one effect within a single effect list.
    /// </summary>
    public interface IMoveEffectCommand : ICommand
    {
        // The effect list ID in document Sequence -- ClipEffectList or TrackEffectList
        ID EffectListId
        {
            set;
        }

        // The position of the effect to move
        Int32 Position
        {
            set;
        }

        /// <summary>
        /// The position the effect ends up at, in the same list.
        /// </summary>
        Int32 TargetPosition
        {
            set;
        }
    }
}
#endregion

#region MoveEffectSceneCommand

namespace Braveren.TaltaNia
{
    // Move a scene effect in Effect rated list
    public interface IMoveEffectSceneCommand : IMoveClipEffectCommand, ICommand
    {
        // Scene index of the effect to reorder
        UInt32 SceneIdx
        {
            set;
        }
    }
}
#endregion

#region MoveObjectTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Nudges the selected title objects by a pixel count in one direction.
    /// </summary>
    public interface IMoveObjectTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 要移动的像素个数
	    /// </summary>
	    Int32 NumberOfPixels
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 移动方向
	    /// </summary>
	    MoveDirection Direction
	    {
		    set;
	    }
    }
}
#endregion

#region MoveTextLayerCursorTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Moves the text cursor; when DoSelect is true the move also extends the selection.
    /// </summary>
    public interface IMoveTextLayerCursorTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 移动此类型，来确定移动的准确位置
	    /// </summary>
	    CursorMoveTypes CursorMoveType
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 设置是否分段
	    /// </summary>
	    Boolean DoSelect
	    {
		    set;
	    }
    }
}
#endregion

#region MoveTrackEffectCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Reorders an effect within the track's effect list.
    /// </summary>
    public interface IMoveTrackEffectCommand : ISequenceEditCommand, ITrackEffectBaseCommand, ICommand
    {
        // the position of the track effect to Move
        Int32 Position
        {
            set;
        }

        // the target position of the track effect to Move
        Int32 TargetPosition
        {
            set;
        }
    }
}
#endregion

#region IMultiCamTrackAction

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The undo and redo steps for multi-cam track changes. Both steps take the same parameter
    /// type.
    /// </summary>
    public interface IMultiCamTrackAction
    {
        /// <summary>
        /// Returns a bool, so a failed undo can be reported to the caller.
        /// </summary>
        bool Undo(MultiCamTrackParam para);
        /// <summary>
        /// Returns a bool in the same way, for redo.
        /// </summary>
        bool Redo(MultiCamTrackParam para);
    }
}
#endregion

#region IMultiCamTrackCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Wraps an action and its parameter, so the command can undo and redo through TrackAction with
    /// TrackParam.
    /// </summary>
    public interface IMultiCamTrackCommand : ICommand
    {
        /// <summary>
        /// The action that performs the undo and redo.
        /// </summary>
        IMultiCamTrackAction TrackAction
        {
            set;
        }
        /// <summary>
        /// The parameter handed to the action's Undo and Redo.
        /// </summary>
        MultiCamTrackParam TrackParam
        {
            set;
        }
    }
}
#endregion

#region OrderObjectTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Reorders objects. AfterObjectId serves as the anchor and OrderType chooses how the
    /// reordering is done.
    /// </summary>
    public interface IOrderObjectTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// ObjectId 的列表
	    /// </summary>
	    IList<Int32> ObjectIds
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 特定对象的 ObjectId
	    /// </summary>
	    Int32 AfterObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 排序的类型
	    /// </summary>
	    OrderTypes OrderType
	    {
		    set;
	    }
    }
}
#endregion

#region IPanoramaBaseEffect

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The shared base for panorama effects: the operator id plus the clip's track and clip index.
    /// </summary>
    public interface IPanoramaBaseEffect : ISequenceEditCommand
    {
        // effect's operatorId for update
        OperatorId EffectOperatorId
        {
            set;
        }
        // track index
        UInt32 TrackIndex
        {
            set;
        }

        // clip index
        UInt32 ClipIndex
        {
            set;
        }
    }
}
#endregion

#region IPanoramaInterpolationCommand

namespace Braveren.TaltaNia
{

    /// <summary>
    /// Sets the interpolation actions of a panorama effect.
    /// </summary>
    public interface IPanoramaInterpolationCommand : IPanoramaBaseEffect, ISequenceEditCommand, ICommand
    {
        // effect duration
        MTime EffectDuration
        {
            set;
        }

        // set the action list
        bool SetActions(OperatorInterpolationAction[] actions);
    }
}
#endregion

#region IPanoramaPropertySetCommand

namespace Braveren.TaltaNia
{

    /// <summary>
    /// Replaces the property set of a panorama effect.
    /// </summary>
    public interface IPanoramaPropertySetCommand : IPanoramaBaseEffect, ISequenceEditCommand, ICommand
    {
        // effect ID
        ID EffectId
        {
            set;
        }

        //effect duration
        MTime EffectDuration
        {
            set;
        }

        // set the new operator property
        bool SetNewProp(IOperatorProperty NewProp);
    }
}
#endregion

#region PasteXMLDataTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Pastes title content supplied as an XML string.
    /// </summary>
    public interface IPasteXMLDataTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 要粘贴的XMLData内容
	    /// </summary>
	    String XMLData
	    {
		    set;
	    }
    }
}
#endregion

#region PositionCommandInfo

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Read-only information about a command. Position has only a getter.
    /// </summary>
    public interface IPositionCommandInfo : ICommandInfo
    {
	    /// <summary>
	    /// 当前时间线位置
	    /// </summary>
	    MTime Position
	    {
		    get;
	    }
    }
}
#endregion

#region PositionObjectsTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Moves objects to a handle position, for example an edge or a corner.
    /// </summary>
    public interface IPositionObjectsTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// ObjectId 的列表
	    /// </summary>
	    IList<Int32> ObjectIds
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 移动类型
	    /// </summary>
	    HandleTypes Position
	    {
		    set;
	    }
    }
}
#endregion

#region PrepareTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets up a title for a given object. Sequences and playlists need no id.
    /// </summary>
    public interface IPrepareTitleCommand : ICommand
    {
	    /// <summary>
	    /// Set the ID of the source, sequence or playlist do not need to set id.
	    /// </summary>
	    Boolean SetObject(ID id);
	    
	    /// <summary>
	    /// Set the video format type to give hints to the composition.
	    /// </summary>
	    VideoFormat VideoFormat
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the duration for the title.
	    /// </summary>
	    MTime Duration
	    {
		    set;
	    }
    }
}
#endregion

#region ReCalcSplitGraphCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Helpers that find split-graph regions by point, by track or by time.
    /// </summary>
    public interface IReCalcSplitGraphCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 通过鼠标点选的坐标获取分割区域
        /// </summary>
        /// <param name="document">编辑工程的指针</param>
        /// <param name="id">视频轨ID</param>
        /// <param name="pt">鼠标点的归一化坐标</param>
        /// <param name="rec">返回视频轨指定区域内的所有图元的坐标列表</param>
        /// <param name="uTrackIndex">对应的绑定轨道的索引</param>
        /// <returns></returns>
        Boolean GetAreaByPoint(IDocument document, ID id, TGPoint pt,ref List<TGPoint> rec,ref UInt32 uTrackIndex);

        /// <summary>
        /// The ref list is filled by the call, so callers read the region from the list after it
        /// returns.
        /// </summary>
        Boolean GetAreaByTrackIndex(IDocument document, ID id, UInt32 uTrackIndex, ref List<TGPoint> rec);

        /// <summary>
        /// The point is checked against the polygon within the given width and height.
        /// </summary>
        Boolean IsPointInPolygon(TGPoint point, List<TGPoint> polygon, double width, double height);

        /// <summary>
        /// Takes the document by ref, so the implementation may replace the caller's reference.
        /// </summary>
        Boolean SetIsEditing(ref IDocument document, ID id, bool isEditing);
        
        /// <summary>
        /// The split graph is returned through the ref argument. Check the bool result before using
        /// it.
        /// </summary>
        Boolean GetSplitGraphAtCurrentTime(IDocument document, ID id, int graphID, MTime currentTime, MTime duration, ref SplitGraph pSplitGraph);

        /// <summary>
        /// Tells whether the split graph is an external one.
        /// </summary>
        Boolean IsExternSplitGraph(IDocument document, ID id, SplitGraph splitGraph);
    }
}
#endregion

#region ReSetNumberStateCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// 修改工程内容做非子命令标记
    /// </summary>
    public interface IReSetNumberStateCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 是否为子命令
        /// </summary>
        bool IsSubCommand
        {
            // Setting this to true makes the change part of a group command.
            set;
        }

        /// <summary>
        /// 最后录制状态下放置的占位符
        /// </summary>
        bool IsPlaceHolderRecord
        {
            // Has a getter, so the placeholder state can be read back.
            get;
            set;
        }
    }
}
#endregion

#region ReconnectObjectTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Moves objects under NewParentId and places them after AfterObjectId.
    /// </summary>
    public interface IReconnectObjectTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// ObjectId 的列表
	    /// </summary>
	    IList<Int32> ObjectIds
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 新的父对象 ObjectId
	    /// </summary>
	    Int32 NewParentId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 对象插入的位置
	    /// </summary>
	    Int32 AfterObjectId
	    {
		    set;
	    }
    }
}
#endregion

#region RegroupObjectsTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// When SelectGroupObject is true, every object in the regrouped group is selected.
    /// </summary>
    public interface IRegroupObjectsTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 是否选中原群组对象内的全部
	    /// </summary>
	    Boolean SelectGroupObject
	    {
		    set;
	    }
    }
}
#endregion

#region RehideClipScenesCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Hides the scenes of a source again; the source is the only input.
    /// </summary>
    public interface IRehideClipScenesCommand : ICommand
    {
        // Set the id of the source. This may be a clip or sub-clip.
        ID SourceId
        {
            set;
        }
    }
}
#endregion

#region ReorderDetailTitleCommand

namespace Braveren.TaltaNia
{

    /// <summary>
    /// Moves a detail to just after InsertAfterDetailId within the look given by LookId.
    /// </summary>
    public interface IReorderDetailTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the ID of the detail that will be reordered.
	    /// </summary>
	    Int32 DetailId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the ID of the look that will be used.
	    /// </summary>
	    Int32 LookId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the ID of the detail to insert after.
	    /// </summary>
	    Int32 InsertAfterDetailId
	    {
		    set;
	    }
    }
}
#endregion

#region ReplaceObjectTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Swaps one object for another, both given by object id.
    /// </summary>
    public interface IReplaceObjectTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the ObjectId for the object to be replaced.
	    /// </summary>
	    Int32 OldObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the ObjectId for the object to be replaced with.
	    /// </summary>
	    Int32 NewObjectId
	    {
		    set;
	    }
    }
}
#endregion

#region ReplaceWithPlaceHolderCmd

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Replaces items with placeholders, given as an array.
    /// </summary>
    public interface IReplaceWithPlaceHolderCmd : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Returns false when the item list is not accepted.
        /// </summary>
        bool SetPlaceItemList(PlaceHolderItem[] itemList);
    }
}
#endregion

#region ResetAllClipEffectCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Resets all effects in the chosen list of one source.
    /// </summary>
    public interface IResetAllClipEffectCommand : ICommand
    {
        // Set the id of the source. This may be a clip or sub-clip.
        ID SourceId
        {
            set;
        }

        // Set what type of list the effect was originally found in.
        EffectUsage ListType
        {
            set;
        }

        // 设置子命令标记，父命令领导
        Boolean SubCommand
        {
            set;
        }
    }
}
#endregion

#region ResetDocumentDurationCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the total duration of the whole project.
    /// </summary>
    public interface IResetDocumentDurationCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 重新设置工程总时长
        /// </summary>
        MTime NewDuration
        {
            set;
        }
    }
}
#endregion

#region ResetSourceCorrectionsCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Resets the corrections of one source.
    /// </summary>
    public interface IResetSourceCorrectionsCommand : ICommand
    {
        // Set the id of the source. This may be a clip or sub-clip.
        ID SourceId
        {
            set;
        }
    }
}
#endregion

#region RoutingCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Command used to set the output and input routing of clips.
    /// </summary>
    public interface IRoutingCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Set the track index for the command. 
        /// This value needs to match the track index for the clip being modified.
        /// </summary>
        UInt32 TrackIndex
        {
            set;
        }

        /// <summary>
        /// Set the selected clip index for the command. 
        /// This value needs to match the clip index for the clip being modified.
        /// </summary>
        UInt32 ClipIndex
        {
            set;
        }

        /// <summary>
        /// Set the source categories
        /// </summary>
        SourceCategories Categories
        {
            set;
        }
    }
}
#endregion

#region SaveLookTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Saves one look to the given file.
    /// </summary>
    public interface ISaveLookTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the ID of the look to be saved.
	    /// </summary>
	    Int32 LookId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the file name to save the look into.
	    /// </summary>
	    String FileName
	    {
		    set;
	    }
    }
}
#endregion

#region SelectChapterMarkerCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// 选中指定章节标记点
    /// </summary>
    public interface ISelectChapterMarkerCommand : IBaseChapterMarkerCommand
    {
        /// <summary>
        /// 待选中的章节标记点列表
        /// </summary>
        IList<UInt32> ChapterUIDs
        {
            set;
        }
    }
}
#endregion

#region SelectObjectsTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// When Toggle is true, the listed objects switch their selection state instead of being
    /// selected.
    /// </summary>
    public interface ISelectObjectsTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 对象 ID 列表
	    /// </summary>
	    IList<Int32> ObjectIds
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 是否执行反转标记选择
	    /// </summary>
	    Boolean Toggle
	    {
		    set;
	    }
    }
}
#endregion

#region SelectRegionTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The region is given in canvas coordinates; Toggle behaves as in ISelectObjectsTitleCommand.
    /// </summary>
    public interface ISelectRegionTitleCommand : ITitleCommand, ICommand
    {
        /// <summary>
        /// 画布坐标系下区域的左边
        /// </summary>
        Double Left
        {
            set;
        }
        /// <summary>
        /// 画布坐标系下区域的顶边
        /// </summary>
        Double Top
        {
            set;
        }
        /// <summary>
        /// 画布坐标系下区域的宽度
        /// </summary>
        Double Width
        {
            set;
        }
        /// <summary>
        /// 画布坐标系下区域的高度
        /// </summary>
        Double Height
        {
            set;
        }
        /// <summary>
        /// 是否执行反转标记选择
        /// </summary>
        Boolean Toggle
        {
            set;
        }
    }
}
#endregion

#region SelectTextLayerTextTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The selection is a start character index plus a character count.
    /// </summary>
    public interface ISelectTextLayerTextTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the character index of where the selection starts.
	    /// </summary>
	    Int32 SelectStart
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the count of the selection.
	    /// </summary>
	    Int32 SelectCount
	    {
		    set;
	    }
    }
}
#endregion

#region SequenceSelectionSetDurationCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the duration through a method, not a property.
    /// </summary>
    public interface ISequenceSelectionSetDurationCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Sets one duration for the current selection.
        /// </summary>
        void SetDuration(MTime duration);
    }
}
#endregion

#region SequenceSetTransitionCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A transition is set up by three GUIDs plus a type, a preset and a default duration.
    /// </summary>
    public interface ISequenceSetTransitionCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// The track of the object that receives the transition.
        /// </summary>
        UInt32 TrackIndex
        {
            set;
        }

        /// <summary>
        /// The index of the object within that track.
        /// </summary>
        UInt32 ObjectIndex
        {
            set;
        }
        /// <summary>
        /// The duration used when none is given otherwise.
        /// </summary>
        MTime DefaultDuration
        {
            set;
        }

        /// <summary>
        /// The kind of transition, through TransitionType.
        /// </summary>
        TransitionType Type
        {
            set;
        }
        /// <summary>
        /// The three GUIDs identify the engine, the effect and the user interface parts, and are
        /// set separately.
        /// </summary>
        Guid EngGuid
        {
            set;
        }
        Guid FxGuid
        {
            set;
        }
        Guid UiGuid
        {
            set;
        }
        /// <summary>
        /// The preset of the transition, chosen by id.
        /// </summary>
        Int32 PresetID
        {
            set;
        }
    }
}
#endregion

#region SequenceTrackPanningBalanceCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the multi-channel balance at one time position on a clip's panning.
    /// </summary>
    public interface ISequenceTrackPanningBalanceCommand : ISequenceEditCommand, ICommand
    {
        // index is source track index
        UInt32 TrackIndex
        {
            set;
        }

        // index is source object index
        UInt32 ObjectIndex
        {
            set;
        }

        // the position of the point
        MTime Position
        {
            set;
        }

        // multi-channel balance
        double Balance // degrees in the sound field with a span of 360 degrees
        {
            set;
        }
    }
}
#endregion

#region SequenceTrackPanningDeleteAllCommand

namespace Braveren.TaltaNia
{

    /// <summary>
    /// Removes all panning points of one clip.
    /// </summary>
    public interface ISequenceTrackPanningDeleteAllCommand : ISequenceEditCommand, ICommand
    {
        // index is source track index
        UInt32 TrackIndex
        {
            set;
        }

        // index is source object index
        UInt32 ObjectIndex
        {
            set;
        }
    }
}
#endregion

#region SequenceTrackPanningDeleteCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Removes the panning point at Position.
    /// </summary>
    public interface ISequenceTrackPanningDeleteCommand : ISequenceEditCommand, ICommand
    {
        // index is source track index
        UInt32 TrackIndex
        {
            set;
        }

        // index is source object index
        UInt32 ObjectIndex
        {
            set;
        }

        // the position of the point
        MTime Position
        {
            set;
        }
    }
}
#endregion

#region SequenceTrackPanningRevertToSteteoCommand

namespace Braveren.TaltaNia
{

    /// <summary>
    /// Returns a clip's panning to stereo.
    /// </summary>
    public interface ISequenceTrackPanningRevertToSteteoCommand : ISequenceEditCommand, ICommand
    {
        // index is source track index
        UInt32 TrackIndex
        {
            set;
        }

        // index is source object index
        UInt32 ObjectIndex
        {
            set;
        }
    }
}
#endregion

#region SequenceTrackPanningSetCommand

namespace Braveren.TaltaNia
{

    /// <summary>
    /// One panning point at Position. Angle applies to mono clips; the other values apply to
    /// multi-channel clips.
    /// </summary>
    public interface ISequenceTrackPanningSetCommand : ISequenceEditCommand, ICommand
    {
        // index is source track index
        UInt32 TrackIndex
        {
            set;
        }

        // index is source clip index
        UInt32 ObjectIndex
        {
            set;
        }

        // the position of the point
        MTime Position
        {
            set;
        }

        // panning for mono clips with a span of 360 degrees
        double Angle
        {
            set;
        }

        // multi-channel panning base Position X
        double XPos
        {
            set;
        }

        // multi-channel panning base Position Y
        double YPos
        {
            set;
        }

        // multi-channel panning spread
        double Spread
        {
            set;
        }

        // multi-channel center
        double Center
        {
            set;
        }

        // multi-channel lfe
        double LFE
        {
            // The level of the low-frequency channel.
            set;
        }

        // multi-channel lfe only
        bool LFEonly
        {
            // When true, only the low-frequency channel is used.
            set;
        }

        // multi-channel front focus
        uint Focus
        {
            // Unsigned, so the front focus cannot be negative.
            set;
        }
    }
}
#endregion

#region SetBackgroundAudioFadeDurationTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The duration is in seconds. A value of 0 switches off the background audio fade.
    /// </summary>
    public interface ISetBackgroundAudioFadeDurationTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设置背景淡入淡出时长（单位：秒）。
	    /// 当取值为0时，表示不设置背景音频淡入淡出；
	    /// 当取值不为0时，表示设置背景音频淡入淡出
	    /// </summary>
	    Double Duration
	    {
		    set;
	    }
    }
}
#endregion

#region SetBackgroundAudioTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Interface that provide setting of the Title background with audio.
    /// </summary>
    public interface ISetBackgroundAudioTitleCommand : ITitleCommand, ICommand
    {
        /// <summary>
        /// Set the StartTime
        /// </summary>
        Double StartTime
        {
            set;
        }

        /// <summary>
        /// Set the EndTime
        /// </summary>
        Double EndTime
        {
            set;
        }

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        bool AddInsertInfo(RecordInsertInfo info);

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        bool AddInsertInfo(IDInsertInfo info);

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        bool AddInsertInfo(SceneInsertInfo info);
    }
}
#endregion

#region SetBackgroundFitModeTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Chooses how background media is fitted to the canvas.
    /// </summary>
    public interface ISetBackgroundFitModeTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设背景媒体到画布的适配模式采用三种方式：Fill（宽满，高等比变化）、Fit（高满，宽等比变化）和Stretch（宽高满足画布）
	    /// </summary>
	    BackgroundFitModeTypes BackgroundFitModeType
	    {
		    set;
	    }
    }
}
#endregion

#region SetBackgroundLumaKeyerTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// When true, black pixels in the background image are removed.
    /// </summary>
    public interface ISetBackgroundLumaKeyerTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设置移除图片背景中黑底像素
	    /// </summary>
	    Boolean UseLumaKeyer
	    {
		    set;
	    }
    }
}
#endregion

#region SetBackgroundOpacityTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The opacity of the background media.
    /// </summary>
    public interface ISetBackgroundOpacityTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设置背景媒体的不透明度
	    /// </summary>
	    Double Opacity
	    {
		    set;
	    }
    }
}
#endregion

#region SetBackgroundVideoMarkInTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Interface that provide setting of a background with movie type media.
    /// </summary>
    public interface ISetBackgroundVideoMarkInTitleCommand : ITitleCommand, ICommand
    {
        /// <summary>
        /// The mark-in point in the background video, as a double.
        /// </summary>
        Double MarkIn
        {
            set;
        }
    }
}
#endregion

#region SetBackgroundWithColorTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets a background colour at a point in time; the time runs from 0 to 1.
    /// </summary>
    public interface ISetBackgroundWithColorTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the color for the background.
	    /// </summary>
	    ISolidColorBrushParameterValue Color
	    {
		    set;
	    }

        /// <summary>
        /// 时间（0为开始，1为结束）
        /// </summary>
        double Time
        {
            set;
        }
    }
}
#endregion

#region SetBackgroundWithGradientTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the background to a linear gradient.
    /// </summary>
    public interface ISetBackgroundWithGradientTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// LinearGradient 类型参数值
	    /// </summary>
	    ILinearGradientBrushParameterValue Gradient
	    {
		    set;
	    }
    }
}
#endregion

#region SetBackgroundWithMediaTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets background media from a file path, its pixel size and an opacity.
    /// </summary>
    public interface ISetBackgroundWithMediaTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the path of the media file to use.
	    /// </summary>
	    String MediaPath
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// media's width
	    /// </summary>
	    Int32 PixelWidth
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// media's height
	    /// </summary>
	    Int32 PixelHeight
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the opacity to use on the media.
	    /// </summary>
	    Double Opacity
	    {
		    set;
	    }

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        bool AddInsertInfo(RecordInsertInfo info);

        /// <summary>
        /// set the insert info for the command.
        /// </summary>
        bool AddInsertInfo(SceneInsertInfo info);
    }
}
#endregion

#region SetBoolParameterSceneCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets a bool parameter on a scene object, chosen by parameter name.
    /// </summary>
    public interface ISetBoolParameterSceneCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 分配场景对象的ObjectId
	    /// </summary>
	    Int32 ObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 编辑场景对象的参数
	    /// </summary>
	    String ParameterName
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 参数值
	    /// </summary>
	    Boolean ParameterValue
	    {
		    set;
	    }

        /// <summary>
        /// 设置场景是否强制转换
        /// </summary>
        Boolean ForceSceneChange
	    {
		    // Forces a scene change when the parameter is set.
		    set;
	    }
    }
}
#endregion

#region SetDVDButtonAsAutoPlayFromSelectionTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// When true, the DVD button is set to auto play.
    /// </summary>
    public interface ISetDVDButtonAsAutoPlayFromSelectionTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设置为true为AUTO
	    /// </summary>
	    Boolean IsAutoPlay
	    {
		    set;
	    }
    }
}
#endregion

#region SetDVDButtonAsDefaultFromSelectionTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// When true, the DVD button becomes the default button.
    /// </summary>
    public interface ISetDVDButtonAsDefaultFromSelectionTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设为true为默认
	    /// </summary>
	    Boolean IsDefault
	    {
		    set;
	    }
    }
}
#endregion

#region SetDVDButtonColorsTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the colours for the three button states: normal, active and selected.
    /// </summary>
    public interface ISetDVDButtonColorsTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// Set the color for the normal button.
	    /// </summary>
	    ISolidColorBrushParameterValue NormalColor
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the color for the active button.
	    /// </summary>
	    ISolidColorBrushParameterValue ActiveColor
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// Set the color for the selected button.
	    /// </summary>
	    ISolidColorBrushParameterValue SelectedColor
	    {
		    set;
	    }
    }
}
#endregion

#region SetDVDButtonHighlightFromSelectionTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the highlight type of the DVD button.
    /// </summary>
    public interface ISetDVDButtonHighlightFromSelectionTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// DVD 按钮高亮的类型
	    /// </summary>
	    DVDButtonHighlightType ButtonHighlight
	    {
		    set;
	    }
    }
}
#endregion

#region SetDVDButtonStillThumbnailFromSelectionTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// When true, the button thumbnail is still.
    /// </summary>
    public interface ISetDVDButtonStillThumbnailFromSelectionTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设置为true为静止
	    /// </summary>
	    Boolean IsStill
	    {
		    set;
	    }
    }
}
#endregion

#region SetDVDButtonTypeFromSelectionTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the type of the DVD button.
    /// </summary>
    public interface ISetDVDButtonTypeFromSelectionTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 按钮类型
	    /// </summary>
	    DVDButtonType ButtonType
	    {
		    set;
	    }
    }
}
#endregion

#region SetDoubleParameterSceneCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The double counterpart of ISetBoolParameterSceneCommand.
    /// </summary>
    public interface ISetDoubleParameterSceneCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 场景对象的 ObjectId
	    /// </summary>
	    Int32 ObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 参数名字
	    /// </summary>
	    String ParameterName
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 参数值
	    /// </summary>
	    Double ParameterValue
	    {
		    set;
	    }

        /// <summary>
        /// 设置场景强制转换
        /// </summary>
        Boolean ForceSceneChange
	    {
		    set;
	    }
    }
}
#endregion

#region SetDurationTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The title canvas duration, in seconds.
    /// </summary>
    public interface ISetDurationTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 设置 Title 画布的时间间隔（单位秒）
	    /// </summary>
	    Double Duration
	    {
		    set;
	    }
    }
}
#endregion

#region SetExportStateCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Marks whether the sequence is being exported.
    /// </summary>
    public interface ISetExportStateCommand : ISequenceEditCommand, ICommand
    {
        // Set export state for the command.
        Boolean IsExport
        {
            set;
        }
    }
}
#endregion

#region SetFillVideoMarkInTitleCommand

namespace Braveren.TaltaNia
{
    // Interface that provide setting of a fill with movie type media.
    public interface ISetFillVideoMarkInTitleCommand : ITitleCommand, ICommand
    {
        /// <summary>
        /// The detail whose fill video is adjusted.
        /// </summary>
        Int32 DetailId
        {
            set;
        }

        /// <summary>
        /// The mark-in point of the fill video, as a double.
        /// </summary>
        Double MarkIn
        {
            set;
        }
    }
}

#endregion

#region SetFormatterModesCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Sets the formatter modes either for one clip, by TrackIndex and ClipIndex, or for several.
    /// </summary>
    public interface ISetFormatterModesCommand : ISequenceEditCommand, ICommand
    {
        // Index of source Track in Sequence
        // only support linear editing
        UInt32 TrackIndex
        {
            set;
        }

        // Index of the selected clip of a Track
        // only support linear editing
        UInt32 ClipIndex
        {
            set;
        }

        /// <summary>
        /// The list form of TrackIndex, for working on several clips at once.
        /// </summary>
        IList<UInt32> TrackIndices
        {
            set;
        }

        /// <summary>
        /// The list form of ClipIndex, read together with TrackIndices.
        /// </summary>
        IList<UInt32> ClipIndices
        {
            set;
        }

        // Set the Formatter scaler mode
        FormatterScalerModes ScalerMode
        {
            set;
        }

        // Set the Formatter alpha mode
        FormatterAlphaModes AlphaMode
        {
            set;
        }

        // Reset effect paramters
        Boolean ResetParam
        {
            set;
        }
    }
}
#endregion

#region SetInitialDataCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Supplies the data a nested montage object needs to be complete.
    /// </summary>
    public interface ISetInitialDataCommand : ICommand
    {
        //Provides the id of the source that has nested objects to be set.
        ID TargetObjectId
        {
            set;
        }

        //Provides the missing elements required to complete a valid nested montage object 
        String InitialData
        {
            set;
        }

        // 设置是否为子命令，是否可以成为组命令的一部分
        bool IsSubcommand
        {
            set;
        }
    }
}
#endregion

#region SetLayerTimesTitleCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Layer times are set either through the single-object members or as a list of
    /// LayerTimeChanges.
    /// </summary>
    public interface ISetLayerTimesTitleCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 特定对象的 ObjectId
	    /// </summary>
	    Int32 ObjectId
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 改变值
	    /// </summary>
	    Double DeltaTime
	    {
		    // The change to apply to the layer's time.
		    set;
	    }
	    
	    /// <summary>
	    /// 对象开始播放的存绝对时间位置
	    /// </summary>
	    Double StartTime
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 对象停止播放的绝对时间位置
	    /// </summary>
	    Double EndTime
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 对象中间动画的时间持续长度
	    /// </summary>
	    Double BodyMotionDuration
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 设置对象入动画的开始时间
	    /// </summary>
	    Double OpenMotionStartTime
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 设置持续时间
	    /// </summary>
	    Double OpenMotionDuration
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 设置对象出动画的开始时间
	    /// </summary>
	    Double CloseMotionStartTime
	    {
		    set;
	    }
	    
	    /// <summary>
	    /// 设置持续时间
	    /// </summary>
	    Double CloseMotionDuration
	    {
		    set;
	    }

        /// <summary>
        /// LayerTimeChange 列表
        /// </summary>
        IList<ILayerTimeChange> LayerTimeChanges
	    {
		    // Each entry is a readable ILayerTimeChange, so one command can retime several layers.
		    set;
	    }
    }
}
#endregion

#region ISetMotionTrackPathCommand
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Gets and sets motion track paths. IsCanceled has a getter, so cancellation can be read back.
    /// </summary>
    public interface ISetMotionTrackPathCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// The document the source belongs to.
        /// </summary>
        IDocument SrcDocument
        {
            set;
        }

        /// <summary>
        /// The id of the source.
        /// </summary>
        ID SrcID
        {
            set;
        }

        // 是否取消操作
        bool IsCanceled
        {
            // Readable, so callers can see whether the operation was cancelled.
            get;
            set;
        }

        /// <summary>
        /// 获取当前运动轨迹
        /// </summary>
        /// <param name="document">编辑工程的指针</param>
        /// <param name="id">视频层ID</param>
        /// <param name="uTrackIndex">视频轨索引</param>
        /// <param name="motionTrackPath">返回视频轨指定时间点的运动轨迹</param>
        /// <returns></returns>
        bool GetMotionTrackPath(IDocument document, ID id, UInt32 uTrackIndex, ref List<Tuple<List<Point>, MTime>> motionTrackPath);

        /// <summary>
        /// 设置运动轨迹
        /// </summary>
        /// <param name="document">编辑工程的指针</param>
        /// <param name="id">视频层ID</param>
        /// <param name="trackIndex">视频轨索引</param>
        /// <param name="actions">待设置的关键帧列表</param>
        /// <param name="isNeedDeleteKeyFrames">是否需要删除原有指定关键帧</param>
        /// <param name="isNeedSyncKeyFrames">是否需要同步视频轨参数关键帧</param>
        /// <param name="newAddedStartTime">新增拖尾开始关键帧时间</param>
        /// <param name="newAddedEndTime">新增拖尾结束关键帧时间</param>
        /// <param name="modifyStartTime">移动拖尾开始关键帧时间</param>
        /// <param name="modifyEndTime">移动拖尾结束关键帧时间</param>
        /// <returns></returns>
        bool SetMotionTrackPath(IDocument document, ID id, Int32 trackIndex, OperatorInterpolationAction[] actions, bool isNeedDeleteKeyFrames, bool isNeedSyncKeyFrames, MTime newAddedStartTime, MTime newAddedEndTime, MTime modifyStartTime, MTime modifyEndTime);
    }
}
#endregion

#region SetObjectMotionParameterKeyframeEnableCommand

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Enables or disables the keyframes of several parameters at one time on the object given by
    /// IMGObjectID.
    /// </summary>
    public interface ISetObjectMotionParameterKeyframeEnableCommand : ITitleCommand, ICommand
    {
	    /// <summary>
	    /// 参数 ID 列表
	    /// </summary>
	    IList<Int32> ParameterID
	    {
		    // A list, so several parameters are switched in one command.
		    set;
	    }
	    
		/// <summary>
		/// 设置关键帧的时间
		/// </summary>
		Double Time
		{
		    set;
		}
		
		/// <summary>
		/// 设置参数的关键帧是使能还是不使能
		/// </summary>
		Boolean KeyframeEnable
		{
		    set;
		}
	    
	    /// <summary>
	    /// 关键帧插值的对象ObjectId
	    /// </summary>
	    Int32 IMGObjectID
	    {
		    set;
	    }
    }
}
#endregion
