namespace Api
{
    /// <summary>
    /// The light panel's view model, as the host's views know it.
    /// </summary>
    public interface ITitleLightAttributeViewModel
    {
    }
}
