using System;

namespace Braveren.RenroTia.Editors.DVDEditorNS
{
    /// <summary>
    /// The column widths of the disc editor's layout grid in one preview mode (single or dual),
    /// kept in the settings between sessions. The widths are star factors; the minimums are pixels.
    /// </summary>
    [Serializable]
    public class GridLayoutProfile
    {
        public double libraryColWidth = 1;
        public double previewColWidth = 1;
        public double mainTabColWidth = 1;
        public double secondTabColWidth = 1;
        public double minLibraryColWidth = 0;
        public double minPreviewColWidth = 0;
        public double minSecondTabColWidth = 0;
    }
}
