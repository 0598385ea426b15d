namespace Api
{
    /// <summary>
    /// The view model of the window that picks a target title, as the host's views know it.
    /// </summary>
    public interface ISelectTargetTitleWindowViewModel
    {
    }
}
