namespace Braveren.TaltaNia
{
    /// <summary>
    /// Base of the engine's object interfaces: asks an object for another interface on it.
    /// </summary>
    public interface IQueryInterface
    {
        /// <summary>
        /// The object seen as T, or default(T) when it does not support T.
        /// </summary>
        T As<T>();

        bool Is<T>();
    }
}
