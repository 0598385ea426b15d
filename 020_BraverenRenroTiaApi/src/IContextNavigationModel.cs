/*
 * Model exposing the current active object, with an event passing the model, the object and an
 * info string.
 */
using System;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using Braveren.TaltaNia;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IContextNavigationModel : IModel, INotifyPropertyChanged
    {
        object CurrentActiveObject
        {
            get;
        }

        event Action<IContextNavigationModel, object, string /*dbObjectInfo*/> EditingObjectChanged;
    }
}
