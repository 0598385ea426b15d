/*
 * Holds static numeric fields: levels 0 to 3, a single-bit mask 0x08, and a further value.
 */
namespace Braveren.RenroTia.Editors.DVDEditorNS
{
    static class RD
    {
        public static uint User = 0x324;
        public static uint CriticalError = 0;
        public static uint Error = 1;
        public static uint Warning = 2;
        public static uint Info = 3;
        public static uint DVDEditorPerformance = 0x08; // bit 3
    }
}
