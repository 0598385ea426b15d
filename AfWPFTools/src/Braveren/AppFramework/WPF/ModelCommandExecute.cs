namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Called when a ModelCommand runs.
    /// </summary>
    public delegate void ModelCommandExecute(object parameter);
}
