namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A command's parameter: the sender, and a custom object that the binding hands along beside it.
    /// </summary>
    public class CommandParameter<T>
    {
        public CommandParameter(T sender)
        {
            Sender = sender;
        }

        public T Sender { get; private set; }

        public object CustomParameter { get; set; }
    }
}
