using System;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Names an enum field with a string (read by EnumHelper.GetStringValue).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            StringValue = value;
        }

        public string StringValue { get; private set; }
    }
}
