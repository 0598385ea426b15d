/*
 * Exposes the property bag, property, preset and editor description of an operator preset, and
 * applies a batch of interpolation actions together with a commit flag.
 */
using System.ComponentModel;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat
{
    public interface IPresetFormatModel :
        IModel,
        INotifyPropertyChanged
    {
        OperatorPropertyBag PropertyBag { get; }
        IOperatorProperty OperatorProperty { get; }
        IOperatorPreset OperatorPreset { get; }
        IOperatorEditorDescription OperatorEditorDescription { get; }

        void Interpolation(OperatorInterpolationAction[] actions, bool commit);
    }
}
