namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// This is a class that represents the size and editing range of an element.
    /// </summary>
    public class OperatorToolSize : OperatorToolBase
    {
        /// <summary>
        /// Display name of this tool. The getter always returns the same constant string.
        /// </summary>
        public override string name
        {
            get
            {
                return "Size";
            }
        }
    }
}
