namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;
    using System.ComponentModel;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interface defines the methods and properities for a visual transition used for transition editor.
    /// </summary>
    public interface ITransitionItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the Transition name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the transition OperatorId.
        /// </summary>
        OperatorId TransitionID { get; }

        /// <summary>
        /// Gets the transition PresetID.
        /// </summary>
        int PresetID { get; }

        /// <summary>
        /// Gets the Transition's usage.
        /// </summary>
        EffectUsage Usage { get; }

        /// <summary>
        /// Gets the Transition's category
        /// </summary>
        SourceCategories Category { get; }

        /// <summary>
        /// Gets the Transition's Amount (if any, or OL)
        /// </summary>
        ValuePropertyDouble Amount { get; }

        /// <summary>
        /// Gets the Transition's Parameters (if any, or null)
        /// </summary>
        ValuePropertyBag Parameters { get; }

        /// <summary>
        /// Gets the Transition's thumbnail.
        /// </summary>
        BitmapSource Preview { get; }

        /// <summary>
        /// Gets or sets the trasition property
        /// </summary>
        IOperatorProperty TransitionProperty { get; set;}

        /// <summary>
        /// Gets or sets the current effect's value.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Fires when one of the transition's property changed
        /// </summary>
        event EffectParametersChangedEventHandler TransitionParametersChanged;

        /// <summary>
        /// Update parameter from iOperatorProperty
        /// </summary>
        /// <param name="iOperatorProperty"></param>
        void UpdateParameters(IOperatorProperty iOperatorProperty);

        /// <summary>
        /// Reset to default transition.
        /// </summary>
        void ResetToDefault();

    }
}
