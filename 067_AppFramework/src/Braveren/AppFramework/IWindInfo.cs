namespace Braveren.AppFramework
{
    /// <summary>
    /// Describes a step that undo or redo would wind over.
    /// </summary>
    public interface IWindInfo
    {
        string Name { get; }

        string Description { get; }

        uint Version { get; }
    }
}
