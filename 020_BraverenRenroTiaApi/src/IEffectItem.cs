using System.ComponentModel;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// A container for an item which may length be amplified with property bags and previews.
    /// </summary>
    public interface IEffectItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Display name of the effect item.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Identifies the operator behind this effect; PresetID picks a preset of it.
        /// </summary>
        OperatorId EffectID { get; }

        int PresetID { get; }

        /// <summary>
        /// Describes what this effect is intended for; defaults to unknown, typically used for transitions.
        /// </summary>
        EffectUsage Usage { get; }

        /// <summary>
        /// Describes the category of media that this effect produces; defaults to "none specified".
        /// </summary>
        SourceCategories Category { get; }

        /// <summary>
        /// Amount of the effect, held as a double value property.
        /// </summary>
        ValuePropertyDouble Amount { get; }

        /// <summary>
        /// Gets or sets the parameters for this effect item.
        /// </summary>
        ValuePropertyBag Parameters { get; }

        /// <summary>
        /// A preview used to show this item; i.e., a thumbnail.
        /// </summary>
        BitmapSource Preview { get; }

        /// <summary>
        /// Get / set the IOoperatorProperty associated with this item
        /// </summary>
        IOperatorProperty EffectProperty { get; set; }

        /// <summary>
        /// Specifies whether the effect item is a Braveren effect and can be used when rendering with Pixie effects disabled.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Raised when the effect parameters have changed.
        /// </summary>
        event EffectParametersChangedEventHandler EffectParametersChanged;

        /// <summary>
        /// Fill in effect parameters based on a supplied IOperatorProperty; set up various keyframable parameters
        /// and attributes.
        /// </summary>
        /// <param name="iOperatorProperty">Effect property to add from. May be supplied as null which causes a call to <see void="ResetToDefault() "/></param>
        void UpdateParameters(IOperatorProperty iOperatorProperty);

        /// <summary>
        /// Reset this item to its default parameters.
        /// </summary>
        void ResetToDefault();
    }
}
