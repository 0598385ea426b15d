using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Assets is write-only; assigning it fills PropertyBag with the properties of the given
    /// database objects.
    /// </summary>
    public interface IAssetInspectorModel : ICommandEnabledModel, IPublicInterface
    {
        /// <summary>
        /// Gets or sets the level of detail for this control's properties.
        /// </summary>
        AssetInspectorLevelOfDetail Detail { get; set; }

        /// <summary>
        /// This bag holds properties exposed by the control when a set of Db objects are in the
        /// control's Assets collection.
        /// </summary>
        ValuePropertyBag PropertyBag { get; }

        /// <summary>
        /// Sets the control's collection of objects to inspect.
        /// </summary>
        IList<object> Assets { set; }
    }

    public interface ICommandEnabledModel : IModel, INotifyPropertyChanged, ICommandSequenceHolder
    {
        /// <summary>
        /// Builds a command of type T bound to this model; T must be a reference type that
        /// implements ICommand.
        /// </summary>
        T CreateCommand<T>() where T : class, ICommand;
    }

    public interface ICommandSequenceHolder
    {
        /// <summary>
        /// WPF Control specific property, used for binding MCommands.
        /// </summary>
        ICommandSequence CommandSequence { get; set; }
    }
}
