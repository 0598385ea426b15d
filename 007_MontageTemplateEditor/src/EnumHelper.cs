/*
 * Extension method that finds an enum value's field by name and returns the text of its first
 * StringValueAttribute, or null when the field has none.
 */
using System;
using System.Reflection;

namespace MontageTemplateEditor
{
    public static class EnumHelper
    {
        public static string GetStringValue(this Enum value)
        {
            Type type = value.GetType();
            FieldInfo fieldInfo = type.GetField(value.ToString());
            StringValueAttribute[] attribs =
              fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

            // Only this attribute type is asked for, and inherited attributes are not.
            if (attribs.Length == 0) {
              return null;
            }

            return attribs[0].StringValue;
        }
    }
}
