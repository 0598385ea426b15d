/*
 * Public uint fields, grouped by name and not read-only.
 */
namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public static class RD 
    { 
        public static uint User               = 0x324; 
        public static uint Error              = 0x000; 
        public static uint Info               = 0x001; 
        public static uint DVDEditorPerformance     = 0x08; 
    }
}
