namespace Braveren.AppFramework
{
    /// <summary>
    /// The base of the requests that a value property's view hands to its editor's QueryCommand;
    /// each kind of request derives from it and carries its own values.
    /// </summary>
    public abstract class ValuePropertyQueryCommandBaseParameter
    {
    }
}
