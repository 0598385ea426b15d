/*
 * Declares the model behind a transition's editable parameters. It holds the transition and its
 * operator property, its duration, frame length, keyframe mode and condition environment. It
 * raises events when custom UI, automatic setup, tool activation or a morphing edit is requested.
 * It also takes on the effect-property and command-sequence contracts, so one implementation
 * serves both.
 */
namespace Braveren.RenroTia.Api
{
    using System;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using System.ComponentModel;


    public interface ITransitionModel : IEffectPropertyModel, IModel, INotifyPropertyChanged, IPublicInterface, ICommandSequenceHolder
    {
        EffectModelKeyframeMode AllowKeyframes { get; set; }

        bool ExtendedParameters { get; set; }

        ITransition TheTransition { get; set; }

        IOperatorProperty TheTransitionProperty { get; set; }

        SourceCategories TransitionCategory { get; }

        void UpdateValues();

        MTime Duration { get; set; }

        MTime FrameLength { get; set; }

        IConditionEnvironment Environment { get; set; }

        /// <summary>
        /// Maps a property-bag value item to the parameter ID it stands for.
        /// </summary>
        int GetParameterIDForValueProperty(ValuePropertyBase BagItem);


        event EventHandler QueryCustomUI;
        event EventHandler ChangingProperties;
        event EventHandler QueryAuto;
        event EventHandler QueryActivateTool;
        event EventHandler MorphingTransitionEdit;

        bool DisableResetPresetOnParamChange { get; set; }
        bool FeatureMatrixEffectActivate { get; }
    }
}
