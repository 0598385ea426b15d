namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// This is a class that represents the transparency and editing range of an element.
    /// </summary>
    public class OperatorToolTransparency : OperatorToolBase
    {
        /// <summary>
        /// Display name of this tool. The getter always returns a constant string and never null.
        /// </summary>
        public override string name
        {
            get
            {
                return "Transparency";
            }
        }
    }
}
