/*
 * Pairs an element's old id with its new id, both unsigned.
 */
namespace Braveren.TaltaNia
{
    public struct UInt32Vector
    {
        public uint OldElementId;
        public uint NewElementId;
    }
}
