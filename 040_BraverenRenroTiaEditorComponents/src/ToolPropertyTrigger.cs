/*
 * Wraps an operator editor tool as a value trigger whose Value is the tool's label: the name from
 * GetName followed by " Tool", with " *" appended while Active is true. The name is computed in
 * the constructor and reused whenever Active flips. Collapse and Tool are plain accessors.
 */
namespace Braveren.RenroTia.EditorComponents.Util
{
    using Braveren.AppFramework;
    using Braveren.TaltaNia;

    public class ToolPropertyTrigger : ValuePropertyTrigger
    {
        public ToolPropertyTrigger(IOperatorEditorToolDescription tool, string hint, ChangeEventHandler change) : base(
            GetName(tool), hint, "", true, true, false, null, change)
        {
            // GetName runs twice for the same tool, once for the base name and once here, and
            // gives the same string both times.
            this.mName = GetName(tool);
            this.Value = this.mName + " Tool";
            this.mTool = tool;
        }

        private string mName;
        private bool mActive;
        private bool mCollapse;
        private IOperatorEditorToolDescription mTool;

        public bool Active
        {
            get => this.mActive;
            set
            {
                // Returns early on an unchanged value, so Value is rewritten only on a real flip;
                // for example, a crop tool shows "Crop Tool" and then "Crop Tool *".
                if (value == this.mActive) return;

                if (value)
                {
                    this.Value = this.mName + " Tool *";
                    this.mActive = true;
                }
                else
                {
                    this.Value = this.mName + " Tool";
                    this.mActive = false;
                }
            }
        }

        public bool Collapse
        {
            get => this.mCollapse;
            set => this.mCollapse = value;
        }

        public IOperatorEditorToolDescription Tool => this.mTool;

        private static string GetName(IOperatorEditorToolDescription tool)
        {
            // Maps each of the nine listed tool types to its label; any other type falls through
            // the switch to "Unknown".
            switch (tool.Type)
            {
                case ToolType.Position:
                    return "Position";
                case ToolType.Size:
                    return "Size";
                case ToolType.Rotate:
                    return "Rotate";
                case ToolType.Border:
                    return "Border";
                case ToolType.Crop:
                    return "Crop";
                case ToolType.Shadow:
                    return "Shadow";
                case ToolType.Transparency:
                    return "Transparency";
                case ToolType.Brightness:
                    return "Brightness";
                case ToolType.Contrast:
                    return "Contrast";
                default:
                    break;
            }

            return "Unknown";
        }
    }
}
