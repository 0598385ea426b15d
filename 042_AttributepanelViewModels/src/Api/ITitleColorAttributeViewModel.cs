namespace Api
{
    /// <summary>
    /// The colour panel's view model, as the host's views know it.
    /// </summary>
    public interface ITitleColorAttributeViewModel
    {
    }
}
