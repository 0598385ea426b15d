/*
 * A lazily created single instance that holds an IsInit flag and a lock object. IsInitChangedEvent
 * fires only when IsInit actually changes value. GetLock hands out one shared object that callers
 * can lock on.
 */
using System.Windows;

namespace Braveren.RenroTia.ElromexTools
{
    public class WelcomeHandleManager
    {
        private static WelcomeHandleManager _Instance;
        public RoutedEventHandler IsInitChangedEvent;
        private WelcomeHandleManager() { }
        bool _isInit = false;
        public bool IsInit
        {
            get { return _isInit; }
            set
            {
                // Assigning the current value again raises no event.
                if (_isInit != value)
                {
                    _isInit = value;
                    if (IsInitChangedEvent != null)
                        IsInitChangedEvent(this, new RoutedEventArgs());
                }
            }
        }
        object _lock = new object();
        public object GetLock() { return _lock; }
        public static WelcomeHandleManager Instance
        {
            get
            {
                // The instance is created on first access and then reused for every later call.
                if (_Instance == null)
                {
                    _Instance = new WelcomeHandleManager();
                }
                return _Instance;
            }
        }
    }
}
