namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;

    /// <summary>
    /// Implement this interface to provides ValueBag and select items mixin logic to titler KeyframeEditorModel
    /// </summary>
    public interface ITitleKeyframeEditorModel
    {
        /// <summary>
        /// Clean items selected from another opposite items control
        /// </summary>
        void ClearAnotherKeyframeSelect();

        /// <summary>
        /// Get the selected itmes include self and opposite items's corresponding model
        /// </summary>
        /// <returns>array of corresponding model</returns>
        object GetSelectPropertiesIncludeAnotherModel();

        /// <summary>
        /// Get the opposite root bag of the titler
        /// </summary>
        /// <returns>ValuePropertyBag object</returns>
        ValuePropertyBag GetAnotherRootBag();
    }
}
