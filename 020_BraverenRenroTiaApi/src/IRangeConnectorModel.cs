namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using System.ComponentModel;

    /// <summary>
    /// Defines an interface for a model that supports connecting ranges on a linear scale with another reference model (a "connector").
    /// </summary>
    /// <typeparam name="T">the type of the range marker</typeparam>
    public interface IRangeConnectorModel<out T> : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether the model is connected with another model or not
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the connection start marker
        /// </summary>
        T ConnectionStart { get; }

        /// <summary>
        /// Gets the connection end marker
        /// </summary>
        T ConnectionEnd { get; }

        /// <summary>
        /// Gets the id of the connection sender, or an empty string if there is none
        /// </summary>
        string ConnectionSenderId { get; }
    }
}
