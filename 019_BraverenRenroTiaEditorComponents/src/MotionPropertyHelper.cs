using System;
using System.Reflection;

using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public partial class MotionPropertyHelper
    {
        /// <summary>
        /// The current value of a value property (the Value of its ValueProperty&lt;T&gt;), or null
        /// when the property holds none.
        /// </summary>
        public static object GetValueFromValueProperty(ValuePropertyBase property)
        {
            for (Type type = property == null ? null : property.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo info = type.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null && info.GetIndexParameters().Length == 0)
                {
                    return info.GetValue(property, null);
                }
            }
            return null;
        }
    }
}
