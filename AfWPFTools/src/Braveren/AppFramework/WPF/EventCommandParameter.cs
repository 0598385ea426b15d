namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The sender and the arguments of an event handed to a command as its parameter.
    /// </summary>
    public class EventCommandParameter<TSender, TEventArgs> : CommandParameter<TSender>
    {
        public EventCommandParameter(TSender sender, TEventArgs eventArgs)
            : base(sender)
        {
            EventArgs = eventArgs;
        }

        public TEventArgs EventArgs { get; private set; }

        /// <summary>
        /// The parameter as event parameter; null when it is none of these types.
        /// </summary>
        public static EventCommandParameter<TSender, TEventArgs> Cast(object parameter)
        {
            return parameter as EventCommandParameter<TSender, TEventArgs>;
        }
    }
}
