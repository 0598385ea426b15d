/*
 * Lists three burning states, each shown to users through a localizing type converter.
 */
using System.ComponentModel;

using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum BurnImageState
    {
        Ready,
        Burning,
        CancellingBurn,
    }
}
