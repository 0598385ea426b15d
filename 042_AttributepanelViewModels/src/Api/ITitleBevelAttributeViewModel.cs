namespace Api
{
    /// <summary>
    /// The bevel panel's view model, as the host's views know it.
    /// </summary>
    public interface ITitleBevelAttributeViewModel
    {
    }
}
