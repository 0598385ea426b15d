/*
 * Turns a changed value property into a TitlerValue plus the ID it belongs to, and declares the
 * code-behind for the motion attributes control. An extended parameter property is unwrapped to
 * its inner value property, so the reported ID is the inner one, not the wrapper's.
 */
#region Using Directives

using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util;

#endregion

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public partial class MotionPropertyHelper
    {
        /// <summary>
        /// When no value is obtained it returns null and leaves id as the caller passed it, so
        /// callers must check for null before using id.
        /// </summary>
        public static TitlerValue GetMotionParameterChanged(ValuePropertyBase sender, ref string id)
        {
            // Special Extended property??
            if (sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty vp = (ExtendedParameterValueProperty)sender;
                object Value = GetValueFromValueProperty(vp.ValueProperty);
                if (Value == null)
                {
                    return null;
                }
                // The ID comes from the wrapped property, which is also the one whose value was
                // read.
                id = vp.ValueProperty.ID;
                return new TitlerValue(Value);
            }
            else // A regular value property.
            {
                object Value = GetValueFromValueProperty(sender);
                if (Value == null)
                {
                    return null;
                }
                id = sender.ID;
                return new TitlerValue(Value);
            }
        }
    }

    /// <summary>
    /// Interaction logic for MotionAttributesControl.xaml
    /// </summary>
    public partial class MotionAttributesControl : UserControl
    {
        public MotionAttributesControl()
        {
            InitializeComponent();
        }
    }
}
