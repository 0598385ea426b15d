    /// <summary>
    /// Gives each of seven update kinds its own pair of boolean flags, both false at first,
    /// gathered as fields of one DispatchQueue object.
    /// </summary>
    public class DispatchQueueItem
    {
        public bool Changed = false;
        public bool Queued = false;
    }

    public class DispatchQueue
    {
        /// <summary>
        /// Readonly fixes which item each field refers to for the queue's lifetime, while that
        /// item's flags stay writable in place.
        /// </summary>
        public readonly DispatchQueueItem State = new DispatchQueueItem();
        public readonly DispatchQueueItem Position = new DispatchQueueItem();
        public readonly DispatchQueueItem Peaks = new DispatchQueueItem();
        public readonly DispatchQueueItem PeaksFA = new DispatchQueueItem();
        public readonly DispatchQueueItem SliceInfo = new DispatchQueueItem();
        public readonly DispatchQueueItem Volume = new DispatchQueueItem();
        public readonly DispatchQueueItem Mute = new DispatchQueueItem();
    }
