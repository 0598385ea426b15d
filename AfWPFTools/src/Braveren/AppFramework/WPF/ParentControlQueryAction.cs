namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What a control asks of the parent that may host its external part.
    /// </summary>
    public enum ParentControlQueryAction
    {
        Add,
        Remove,
        GetParentControl,
        FreeParentControl
    }
}
