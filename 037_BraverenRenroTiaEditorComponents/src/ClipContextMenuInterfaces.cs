/*
 * Contracts for the models behind clip-related context menus: clip, transitions, effects, filters
 * and keyframes. Every menu model except the keyframe one derives from IBaseClipContextMenuModel,
 * so it is tied to one ISequenceClipModel that says which clip the menu acts on. The clip menu
 * model exposes three kinds of read-only state for binding (visibility flags, checked flags for
 * toggle or radio items, and enabled flags), plus caption text and one ICommand per action.
 * Transition and effect submenus hang off parent models: the clip menu holds a fade-in and a
 * fade-out transition model, and the filters menu holds an effects menu model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Shared base: ClipModel is settable, so one menu model can be pointed at another clip.
    /// </summary>
    public interface IBaseClipContextMenuModel : IModel, INotifyPropertyChanged
    {
        ISequenceClipModel ClipModel { get; set; }
    }

    /// <summary>
    /// IModel and INotifyPropertyChanged also reach it through the base interface.
    /// </summary>
    public interface IClipContextMenuModel : IBaseClipContextMenuModel, IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The Is...Visible members decide which items and separators appear, while the
        /// Is...Checked and Is...Enabled members further down give item state. All are get-only, so
        /// change comes through PropertyChanged.
        /// </summary>
        bool IsEditClipVisible { get; }
        bool IsOpenMotionTrackEditorVisible { get; }
        bool IsOpen3DMotionTrackEditorVisible { get; }
        bool IsOpenEffectsEditorVisible { get; }
        bool IsSpeedVisible { get; }
        bool IsScalingVisible { get; }
        bool IsActiveStreamsVisible { get; }
        bool IsDetachAudioVisible { get; }
        bool IsRippleBothTransitionsVisible { get; }
        bool IsRippleSingleTransitionVisible { get; }
        bool IsRemoveTransitionsVisible { get; }
        bool IsAdjustDurationVisible { get; }
        bool IsTimeFreezeVisible { get; }
        bool IsGroupVisible { get; }
        bool IsCloseGapsVisible { get; }
        bool IsCutVisible { get; }
        bool IsCopyVisible { get; }
        bool IsPasteVisible { get; }
        bool IsDeleteVisible { get; }
        bool IsGroupSeparatorVisible { get; }
        bool IsCutSeparatorVisible { get; }
        bool IsTransitionSeparatorVisible { get; }
        bool IsTransitionInVisible { get; }
        bool IsTransitionOutVisible { get; }
        bool IsEffectCutAllVisible { get; }
        bool IsEffectCopyAllVisible { get; }
        bool IsEffectSaveEffectCollectionVisible { get; }
        bool IsChangeCameraVisible { get; }
        /// <summary>
        /// Each camera slot 1 to 6 has both a visibility flag here and a checked flag below.
        /// </summary>
        bool IsCamera1Visible { get; }
        bool IsCamera2Visible { get; }
        bool IsCamera3Visible { get; }
        bool IsCamera4Visible { get; }
        bool IsCamera5Visible { get; }
        bool IsCamera6Visible { get; }
        bool IsFadeInTransitionAssigned { get; }
        bool IsFadeOutTransitionAssigned { get; }
        bool IsActivateVideoStreamChecked { get; }
        bool IsActivateAudioStreamChecked { get; }
        bool IsSetFitScalingChecked { get; }
        bool IsSetFillScalingChecked { get; }
        bool IsGenerateAlphaScalingChecked { get; }
        bool IsKeepAlphaScalingChecked { get; }
        bool IsRemoveAlphaScalingChecked { get; }
        bool IsCamera1Checked { get; }
        bool IsCamera2Checked { get; }
        bool IsCamera3Checked { get; }
        bool IsCamera4Checked { get; }
        bool IsCamera5Checked { get; }
        bool IsCamera6Checked { get; }
        bool IsGroupMenuEnabled { get; }
        bool IsGroupEnabled { get; }
        bool IsUngroupEnabled { get; }
        /// <summary>
        /// Caption text that can change with the clip, bound instead of fixed in markup.
        /// </summary>
        string SpeedActionText { get; }
        string EditClipText { get; }
        ICommand OpenMontageTemplateEditorCommand { get; }
        ICommand OpenPanAndZoomEditorCommand { get; }
        ICommand EditClipCommand { get; }
        ICommand OpenMotionTrackEditorCommand { get; }
        ICommand OpenEffectsEditorCommand { get; }
        ICommand EditSpeedCommand { get; }
        ICommand RemoveSpeedCommand { get; }
        ICommand SetFitScalingCommand { get; }
        ICommand SetFillScalingCommand { get; }
        ICommand KeepAlphaScalingCommand { get; }
        ICommand RemoveAlphaScalingCommand { get; }
        ICommand GenerateAlphaScalingCommand { get; }
        ICommand ActivateVideoStreamCommand { get; }
        ICommand ActivateAudioStreamCommand { get; }
        ICommand AdjustDurationCommand { get; }
        ICommand DetachAudioCommand { get; }
        ICommand FindSourceCommand { get; }
        ICommand DisplayInformationCommand { get; }
        ICommand CutCommand { get; }
        ICommand CopyCommand { get; }
        ICommand PasteCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand RemoveRippleTransitionCommand { get; }
        ICommand RippleFadeInTransitionCommand { get; }
        ICommand RippleFadeOutTransitionCommand { get; }
        ICommand RippleSingleTransitionCommand { get; }
        ICommand GroupCommand { get; }
        ICommand UngroupCommand { get; }
        ICommand RotateRightCommand { get; }
        ICommand RotateLeftCommand { get; }
        ICommand CustomizeCommand { get; }
        /// <summary>
        /// Fade-in and fade-out each get a full transition menu model, so both submenus share one
        /// contract.
        /// </summary>
        IClipTransitionMenuModel FadeInModel { get; }
        IClipTransitionMenuModel FadeOutModel { get; }
    }

    /// <summary>
    /// Effects submenu: EffectList and NoPropertyEffectList are two separate sequences of the same
    /// item type, alongside bulk cut, copy and delete commands for all effects.
    /// </summary>
    public interface IClipEffectsMenuModel : IBaseClipContextMenuModel, IModel, INotifyPropertyChanged
    {
        bool IsEffectsVisible { get; }
        ICommand EffectCutAllCommand { get; }
        ICommand EffectCopyAllCommand { get; }
        ICommand EffectDeleteAllCommand { get; }
        ICommand EffectSaveEffectCollectionCommand { get; }
        IEnumerable<IEffectItemModel> EffectList { get; }
        IEnumerable<IEffectItemModel> NoPropertyEffectList { get; }
    }

    /// <summary>
    /// Actions on one transition; the clip menu exposes two of these (fade-in and fade-out).
    /// </summary>
    public interface IClipTransitionMenuModel : IBaseClipContextMenuModel, IModel, INotifyPropertyChanged
    {
        ICommand EditTransitionCommand { get; }
        ICommand CopyTransitionCommand { get; }
        ICommand RemoveTransitionCommand { get; }
        ICommand RippleTransitionCommand { get; }
        ICommand FindSourceTransitionCommand { get; }
        ICommand ReplaceTransitionCommand { get; }
    }

    /// <summary>
    /// One effect entry in a menu; ID identifies the operator behind it, and each entry carries its
    /// own edit, delete and find-source commands.
    /// </summary>
    public interface IEffectItemModel
    {
        string Name { get; }
        OperatorId ID { get; }
        ICommand EditCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand FindSourceCommand { get; }
    }

    /// <summary>
    /// Same members as IEffectItemModel except ID.
    /// </summary>
    public interface IEffectMenuItemView
    {
        string Name { get; }
        ICommand EditCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand FindSourceCommand { get; }
    }

    /// <summary>
    /// Filters menu: correction commands plus a nested effects menu model.
    /// </summary>
    public interface IFiltersContextMenuModel : IBaseClipContextMenuModel, IModel, INotifyPropertyChanged
    {
        bool IsCorrectionsVisible { get; }
        ICommand CorrectionsEditCommand { get; }
        ICommand CorrectionsRevertToOriginalCommand { get; }
        IClipEffectsMenuModel ClipEffectsMenuModel { get; }
    }

    /// <summary>
    /// Each keyframe action takes a testOnly flag and returns a bool.
    /// </summary>
    public interface IKeyframeContextMenuImplementation
    {
        bool AddKeyframe(bool testOnly);
        bool DeleteKeyframe(bool testOnly);
        bool DeleteAllKeyframes(bool testOnly);
    }

    /// <summary>
    /// Unlike the other menu models, it does not derive from IBaseClipContextMenuModel, so it
    /// carries no ClipModel.
    /// </summary>
    public interface IKeyframeContextMenuModel : IModel, INotifyPropertyChanged
    {
        ICommand AddKeyframeCommand { get; }
        ICommand DeleteKeyframeCommand { get; }
        ICommand DeleteAllKeyframesCommand { get; }
    }
}
