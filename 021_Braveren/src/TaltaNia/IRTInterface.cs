namespace Braveren.TaltaNia
{
    /// <summary>
    /// Base of the real-time interfaces that a player opens on an item of its sequence.
    /// </summary>
    public interface IRTInterface
    {
    }
}
