namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A model or view of a dialog whose changes are applied or cancelled together.
    /// </summary>
    public interface IApplyCancel
    {
        bool ApplyChanges();

        bool CancelChanges();
    }
}
