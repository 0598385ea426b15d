namespace Api
{
    /// <summary>
    /// The camera panel's view model, as the host's views know it.
    /// </summary>
    public interface ITitleCameraAttributeViewModel
    {
    }
}
