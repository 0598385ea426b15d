namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using System.ComponentModel;

    /// <summary>
    /// Player model that previews an animated parameter snapshot through an external waveform
    /// player, together with the clip that supplies its content.
    /// </summary>
    public interface IPreviewEWPInputPlayerModel : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Sets the external waveform player for the given Animated Parameter
        /// </summary>
        /// <param name="iEWP">Animated Parameter</param>
        /// <param name="iBC">Clip Content</param>
        void SetEWPInput(IObjectSnapshot iEWP, IBaseClip iBC);

        /// <summary>
        /// Sets the external waveform player for the given Animated Parameter
        /// </summary>
        /// <param name="iEWP">Animated Parameter</param>
        /// <param name="iBC">Clip Content</param>
        /// <param name="InitialPosition">the initial playing position of this document</param>
        void SetEWPInput(IObjectSnapshot iEWP, IBaseClip iBC, MTime InitialPosition);
    }
}
