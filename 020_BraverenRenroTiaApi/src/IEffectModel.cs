using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Effect Model Keyframe mode
    /// </summary>
    public enum EffectModelKeyframeMode
    {
        /// <summary>
        /// Keyframe changes are accepted.
        /// </summary>
        Allow,
        /// <summary>
        /// Keyframe changes are ignored.
        /// </summary>
        IgnoreChanges,
        /// <summary>
        /// Keyframe changes are thrown away.
        /// </summary>
        DiscardChanges,
        /// <summary>
        /// Keyframes are offered; the user switches them on.
        /// </summary>
        Optional,

        On = Optional,
    };

    /// <summary>
    /// Interface for Effect Model (with IOperatorProperty)
    /// </summary>
    public interface IEffectModel : IEffectPropertyModel, Braveren.AppFramework.IPublicInterface, ICommandSequenceHolder
    {
        /// <summary>
        /// Whether keyframes are allowed; this may be used to ignore, and even discard, keyframe changes which are made.
        /// </summary>
        EffectModelKeyframeMode AllowKeyframes { get; set; }

        /// <summary>
        /// Whether the effect parameters should show "extended" parameters, such as the "Foreground" and "Second Position" extra parameter sets.
        /// </summary>
        bool ExtendedParameters { get; set; }

        /// <summary>
        /// The IEffect backing the source of this effect model
        /// </summary>
        IEffect TheEffect { get; set; }

        /// <summary>
        /// The IOperatorProperty backing the source of this effect model
        /// </summary>
        IOperatorProperty TheEffectProperty { get; set; }

        /// <summary>
        /// The category of the effect.
        /// </summary>
        SourceCategories EffectCategory { get; }

        /// <summary>
        /// Update the values of the model.
        /// </summary>
        void UpdateValues();

        /// <summary>
        /// The duration of the effect.
        /// </summary>
        MTime Duration { get; set; }

        /// <summary>
        /// The length of a frame.
        /// </summary>
        MTime FrameLength { get; set; }

        /// <summary>
        /// The IBaseClip holding the effect this model represents.
        /// </summary>
        IBaseClip ParentClip { get; set; }

        /// <summary>
        /// Get the parent track.
        /// </summary>
        ITrack ParentTrack { get; set; }

        /// <summary>
        /// Get the parent sequence.
        /// </summary>
        ISequence ParentSequence { get; set; }

        /// <summary>
        /// The environment for this effect.
        /// </summary>
        IConditionEnvironment Environment { get; set; }

        /// <summary>
        /// Gets or sets whether keyframing is active for this effect.
        /// </summary>
        bool KeyframesEnabled { get; set; }

        /// <summary>
        /// Determines whether the effect is a "virtual" effect, defined in EffectProps.xml.
        /// </summary>
        bool IsVirtual { get; set; }

        /// <summary>
        /// Retrieves the virtual effect property, or null if this is not a virtual effect.
        /// </summary>
        IOperatorProperty VirtualProperty { get; set; }

        /// <summary>
        /// Event for the CustomUI event in the IOperatorProperty.
        /// </summary>
        event EventHandler QueryCustomUI;

        /// <summary>
        /// Event for the CustomUIModeless event in the IOperatorProperty.
        /// </summary>
        event EventHandler QueryCustomUIModeless;

        /// <summary>
        /// Event which is triggered when the properties are about to change.
        /// </summary>
        event EventHandler ChangingProperties;

        /// <summary>
        /// Determines the parameter ID for the given value property in the bag.
        /// </summary>
        /// <param name="BagItem">Bag value</param>
        /// <returns>Parameter ID</returns>
        int GetParameterIDForValueProperty(ValuePropertyBase BagItem);

        /// <summary>
        /// Whether keyframes are kept in sync.
        /// </summary>
        bool SyncKeyframes { get; set; }

        /// <summary>
        /// Raised to request automatic processing.
        /// </summary>
        event EventHandler QueryAuto;

        /// <summary>
        /// Raised to request stabilization.
        /// </summary>
        event EventHandler QueryStabilize;

        /// <summary>
        /// Raised to request activation of a tool.
        /// </summary>
        event EventHandler QueryActivateTool;

        /// <summary>
        /// Raised when the virtual effect property changes.
        /// </summary>
        event VirtualPropertyChangedEvent VirtualPropertyChanged;

        /// <summary>
        /// Do not reset preset when Dirty : User changed param //Valid for Mixdown transition
        /// </summary>
        bool DisableResetPresetOnParamChange { get; set; } //Valid for Mixdown transition

        /// <summary>
        /// Refreshes the model; pass true to force the refresh.
        /// </summary>
        void Refresh(bool bForceRefresh);
    }

    /// <summary>
    /// Interface for an Effect of value property bags.
    /// </summary>
    public interface IEffectPropertyModel : Braveren.AppFramework.WPF.IModel, System.ComponentModel.INotifyPropertyChanged, Braveren.AppFramework.IPublicInterface
    {
        /// <summary>
        /// Gets or sets the current position of the clock; i.e., the scrub time within the effect.
        /// </summary>
        MTime CurrentPos { get; set; }

        /// <summary>
        /// The bag itself containing the value properties.
        /// </summary>
        ValuePropertyBag TheBag { get; }

        /// <summary>
        /// Event raised when the effect parameters have changed.
        /// </summary>
        event EffectParametersChangedEventHandler EffectParametersChanged;

        /// <summary>
        /// Event raised when the effect parameters have changed; this is used in DVE Editing.
        /// </summary>
        event EffectParametersChanged2EventHandler EffectParametersChanged2;

        /// <summary>
        /// Update the effect with new parameters
        /// </summary>
        /// <param name="iOperatorProperty">A IOperatorProperty containing the new effect parameters; if this parameter is set to null, the effect settings are reset to default</param>
        void UpdateValues(IOperatorProperty iOperatorProperty);

        /// <summary>
        /// Reset the effect parameter to default
        /// </summary>
        void ResetToDefault();

        /// <summary>
        /// Sent when the user expands an effect property group or collapesses one.
        /// </summary>
        event Action<string> GroupExpanded;

        /// <summary>
        /// Raised when a default property is created.
        /// </summary>
        event PropertyCreatedHandler DefaultPropertyCreated;

        /// <summary>
        /// Raised when a property is queried.
        /// </summary>
        event PropertyQueriedHander PropertyQueried;

        /// <summary>
        /// Raised when a property is set.
        /// </summary>
        event PropertySettedHandler PropertySetted;

        /// <summary>
        /// General-purpose event channel for the effect model.
        /// </summary>
        event EffectModelEventHandler EffectModelEvent;

        /// <summary>
        /// Parameter IDs for the model to ignore; may be null.
        /// </summary>
        int[] IgnoreParameterIDs { get; set; }

        /// <summary>
        /// Returns the actual presets, filtered by SetRealPresetsFilter.
        /// </summary>
        System.Collections.Generic.IList<IOperatorPreset> GetRealPresets();

        /// <summary>
        /// Restricts the presets returned by GetRealPresets to the given IDs.
        /// </summary>
        void SetRealPresetsFilter(System.Collections.Generic.List<int> filter_presets_ids);

        /// <summary>
        /// Works out the preset name that matches the given parameters.
        /// </summary>
        string RefreshPresetNameFromParameters(IOperatorProperty iEP, IEffectManager iEM);

        /// <summary>
        /// Expanded state of each property group, in group order; feed it back to
        /// SetExpandedStates.
        /// </summary>
        System.Collections.Generic.IList<bool> GetExpandedStates();

        void SetExpandedStates(System.Collections.Generic.IList<bool> states);
    };
}
