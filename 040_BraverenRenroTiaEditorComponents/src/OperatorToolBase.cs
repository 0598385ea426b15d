namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// This is the base class for operator editing tools.
    /// </summary>
    public abstract class OperatorToolBase
    {
        /// <summary>
        /// Stays null until a caller assigns a tool description, so readers of Tool must allow for
        /// null.
        /// </summary>
        private Braveren.TaltaNia.IOperatorEditorToolDescription mTool = null;
        /// <summary>
        /// Each concrete tool supplies its own fixed name string.
        /// </summary>
        public abstract string name
        {
            get;
        }
        public Braveren.TaltaNia.IOperatorEditorToolDescription Tool
        {
            get
            {
                return mTool;
            }
            set
            {
                mTool = value;
            }
        }
    }
}
