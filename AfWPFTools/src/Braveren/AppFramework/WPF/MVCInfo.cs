namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Handed to models and views when they are initialized.
    /// </summary>
    public class MVCInfo
    {
    }
}
