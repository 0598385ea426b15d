/*
 * Declares only contracts: a typed event callback, an internal holder that exposes an
 * EventHandler<E>, and a delegate for unregistering.
 */
namespace Braveren.AppFramework
{
    public interface IWeakEventConsumer<T> where T : System.EventArgs
    {
        void OnWeakEvent(object sender, T e);
    }

    internal interface IWeakEventHandler<E> where E : System.EventArgs
    {
        System.EventHandler<E> Handler { get; }
    }

    /// <summary>
    /// Takes the handler to be detached, with the same EventArgs constraint as the interfaces
    /// above.
    /// </summary>
    public delegate void UnregisterCallback<E>(System.EventHandler<E> eventHandler) where E : System.EventArgs;
}
