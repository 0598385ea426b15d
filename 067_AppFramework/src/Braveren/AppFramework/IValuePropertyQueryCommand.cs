namespace Braveren.AppFramework
{
    /// <summary>
    /// The published service that takes the requests of value property views
    /// (ValuePropertyQueryCommandBaseParameter) and hands them to the editor that acts on them.
    /// </summary>
    public interface IValuePropertyQueryCommand : IPublicInterface
    {
        void QueryCommand(ValuePropertyQueryCommandBaseParameter p);
    }
}
