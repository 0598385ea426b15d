namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Asked whether a ModelCommand may run now.
    /// </summary>
    public delegate bool ModelCommandCanExecute(object parameter);
}
