namespace Braveren.TaltaNia
{
    /// <summary>
    /// Inputs of an operator, each with its own filter list and range.
    /// </summary>
    public interface IInputList
    {
        /// <summary>
        /// returns the number of Inputs
        /// </summary>
        uint InputCount { get; }

        /// <summary>
        /// index goes from 0 to InputCount - 1 for all per-input methods.
        /// </summary>
        ID GetInput(uint index);

        ID GetFilterList(uint index);

        /// <summary>
        /// Returns the mark-in and duration of the input at index.
        /// </summary>
        bool GetInputRange(uint index, out MTime MarkIn, out MTime Duration);

        /// <summary>
        /// Get the clipboard for the entire link that matches the index (including Input, filter list, and main spec).
        /// </summary>
        IClipboardObject GetClipboard(uint index, bool bFilterListOnly);

        /// <summary>
        /// True if the input is a placeholder that may be replaced with a clip object with external media.
        /// </summary>
        bool IsPlaceholderInput(uint index);

        /// <summary>
        /// Reverse lookups from a main clip id or filter list id to an input index.
        /// </summary>
        int GetIndexFromMainClip(ID ClipId);

        int GetIndexFromFilterList(ID FilterListId);
    }
}
