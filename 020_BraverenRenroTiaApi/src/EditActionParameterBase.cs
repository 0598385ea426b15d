namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Base of the extra parameters that an edit action takes; each action defines its own.
    /// </summary>
    public abstract class EditActionParameterBase
    {
    }
}
