using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// Class used to select the style based on the given item
    /// </summary>
    public class DetailsContainerSelector : StyleSelector
    {
        /// <summary>
        /// SelectStyle
        /// </summary>
        /// <param name="item"></param>
        /// <returns>style- based on controltype</returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Exact type match only: a subclass of ValuePropertyBag falls through to the item
            // style below. A null item throws here.
            Type type = item.GetType();
            if (Type.Equals(type, typeof(ValuePropertyBag)))
            {
                return (Style)Application.Current.Resources["Skin05_Export_Custom_InspectorFrame_Style"];
            }

            ValuePropertyBase vpb = item as ValuePropertyBase;
            // Fills an empty hint with the property name so the inspector row always shows some
            // hint text; this mutates the item, so the change persists beyond styling.
            if (vpb != null && string.IsNullOrEmpty(vpb.Hint))
            {
                vpb.Hint = vpb.Name;
            }
            return (Style)Application.Current.Resources["SkinInspectorFrameItem"];
        }
    }
}
