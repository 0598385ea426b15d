/*
 * Base for every device in the import list. It holds the display name and identifier, an
 * observable Items collection, activation state, and a selection that can be vetoed. Setting
 * SelectedItem first raises SelectedItemChanging with the proposed value, so a handler can clear
 * IsSelectionChangingValid to refuse the change; UpdateSelectedItem sets the selection with no
 * such check. Two devices are equal when their names and identifiers match, and ToString shows the
 * type and name.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public abstract class MediaDevice
    {       
        #region Members

        protected String                        _name;
        protected String                        _identifier;
        protected Boolean                       _isActivated;
        private Object                          _selectedItem;
        /// <summary>
        /// Follows _selectedItem on every accepted change, but the TmpSelectedItem setter stores
        /// its value even when the change is refused.
        /// </summary>
        private Object                          _tmpSelectedItem;
        private Dispatcher                      _dispatcher; 
        
        #endregion

        public delegate void AutoFocusChangedEventHandler(Boolean state);
        /// <summary>
        /// A public delegate field rather than an event, so any holder can assign or invoke it
        /// directly; AutoFocusChanged invokes it when it is set.
        /// </summary>
        public AutoFocusChangedEventHandler AutoFocusChangedEvent;
        #region Properties

        protected ObservableCollection<Object> _items = new ObservableCollection<Object>();
        public ObservableCollection<Object> Items
        {
            get => _items;
        }

        public Object SelectedItem
        {
            get => _selectedItem;

            set
            {
                // Objects are compared by reference, so an equal but distinct object still counts
                // as a change, and assigning the same instance does nothing.
                if (value != _selectedItem)
                {
                    // The sender argument here is the proposed value, not this device.
                    SelectedItemChanging?.Invoke(value, EventArgs.Empty);
                    // The flag is not reset here. Once a handler sets it false, every later change
                    // is refused until something sets it true again.
                    if (IsSelectionChangingValid)
                    {
                        _selectedItem = value;
                        _tmpSelectedItem = _selectedItem;
                        SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        private bool _isSelectionChangingValid = true;
        public bool IsSelectionChangingValid
        {
            get => _isSelectionChangingValid;
            set => _isSelectionChangingValid = value;
        }

        public String Name
        {
            get => _name;
            protected set => _name = value;
        }

        public String Identifier
        {
            get => _identifier;
        }

        public virtual String RecognitionIdentifier
        {
            // Example: a Volume-type device named "USB" gives "Volume USB".
            get => $"{Type} {_name}";
        }

        public virtual Boolean IsActivated
        {
            get => _isActivated;
        }

        public Object TmpSelectedItem
        {
            get => _tmpSelectedItem;

            set
            {
                _tmpSelectedItem = value;
                // The value is stored first, so TmpSelectedItem keeps it even if the SelectedItem
                // setter refuses it or sees no change.
                SelectedItem = value;
            }
        }

        public abstract Api.Import.DeviceManagement.DeviceType Type
        {
            get;
        }

        #endregion
        #region Constructor

        public MediaDevice(String name, String identifier)
        {
            _name = name;
            _identifier = identifier;
            // FromThread returns null when the constructing thread has no WPF dispatcher.
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
        }

        #endregion

        #region Events

        public event EventHandler DeviceChanged;

        public event EventHandler SelectedItemChanging;

        public event EventHandler SelectedItemChanged;

        public event EventHandler DeviceRefresh;

        public event EventHandler DeviceItemsRefresh;

        #endregion

        #region Public methods

        /// <summary>
        /// Skips both the reference check and the SelectedItemChanging veto, and raises
        /// SelectedItemChanged even when the value is unchanged.
        /// </summary>
        public void UpdateSelectedItem(Object value)
        {
            _selectedItem = value;
            _tmpSelectedItem = _selectedItem;
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AutoFocusChanged(Boolean status)
        {
            AutoFocusChangedEvent?.Invoke(status);
        }

        #endregion

        #region Overrided methods

        public override int GetHashCode()
        {
            // Both name and identifier must be non-null for hashing.
            return _name.GetHashCode() ^
                _identifier.GetHashCode();
        }

        public override Boolean Equals(object obj)
        {
            // Equality ignores the concrete type: any two MediaDevice objects with the same name
            // and identifier are equal unless a subclass overrides this.
            if (obj is MediaDevice)
            {
                MediaDevice device = obj as MediaDevice;
                return device._name == _name && device._identifier == _identifier;
            }

            return false;
        }

        public override String ToString()
        {
            return RecognitionIdentifier;
        }

        #endregion

        #region Virtual methods

        public abstract DeviceGroup Group
        {
            get;
        }

        public virtual void Activate()
        {
            _isActivated = true;
        }

        public virtual void Deactivate()
        {
            _isActivated = false;
        }

        /// <summary>
        /// The base Refresh only raises DeviceRefresh; ScanForMediaDevice overrides it to raise its
        /// own Refreshed event instead.
        /// </summary>
        public virtual void Refresh()
        {
            DeviceRefresh?.Invoke(this, EventArgs.Empty);
        }

        public abstract Boolean OnlyItemsWorkable
        {
            get;
        }
        #endregion

        #region Protected methods

        protected void RaiseDeviceChanged()
        {
            DeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void RaiseDeviceItemsRefresh()
        {
            DeviceItemsRefresh?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
