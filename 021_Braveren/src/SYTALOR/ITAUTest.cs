/*
 * Describes a test by its name and its TAUTestGroup.
 */
namespace SYTALOR
{
    public interface ITAUTest
    {
        string Name { get; }

        TAUTestGroup Group { get; }
    }
}
