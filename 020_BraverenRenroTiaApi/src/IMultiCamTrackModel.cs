/*
 * Combines model, editor, property-change and command-sequence contracts; its editor model is
 * set-only through this type, and objects are added untyped.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IMultiCamTrackModel : IModel, IEditorModel, INotifyPropertyChanged, ICommandSequenceHolder
    {
        IMultiCamEditorModel MultiCamEditorModel
        {
            set;
        }
        void AddObject(Object objectData);
    }
}
