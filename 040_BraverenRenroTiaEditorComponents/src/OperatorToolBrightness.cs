namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// This is a class that represents the brightness and editing range of an element.
    /// </summary>
    public class OperatorToolBrightness : OperatorToolBase
    {
        /// <summary>
        /// Returns the name of brightness operator.
        /// </summary>
        public override string name
        {
            // The string is constant, so every instance of this tool reports the same name.
            get
            {
                return "Brightness";
            }
        }
    }
}
