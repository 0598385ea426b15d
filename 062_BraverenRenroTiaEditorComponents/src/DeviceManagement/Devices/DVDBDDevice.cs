/*
 * Presents the disc drives reported by a detector as one import device whose items are per-drive
 * subdevices, and forwards activation and title queries to whichever subdevice is current. The
 * constructor captures the creating thread's dispatcher, fills the item list from the detector,
 * and subscribes to the detector's change event and to its own selection event. Every non-null
 * SelectedItem change makes that item current through OnSelectedItemChanged, so SelectActualDevice
 * both moves the list selection and picks the drive that later calls use. Detector changes are
 * marshalled onto the captured dispatcher, where the list is merged and ReactivationRequired may
 * be raised. The title helpers assume Activate or CheckForValidDevice has already set a current
 * drive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;

using System.Windows.Threading;

using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;

using DiscImporter;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class DVDBDDevice : ImportDevice
    {
        #region Member Variables
        /// <summary>
        /// Cast from the constructor argument; the subdevice lists come from it, and drive renames
        /// are announced through it.
        /// </summary>
        private DVDBDDeviceDetector _deviceDetector;

        /// <summary>
        /// The drive that activation and all title queries go to; set by the selection handler, by
        /// Activate when none is set yet, and by CheckForValidDevice.
        /// </summary>
        private DVDBDSubdevice _currentSubdevice;

        /// <summary>
        /// Dispatcher of the constructing thread; list updates from detector events run on it.
        /// </summary>
        private Dispatcher _dispatcher;
        #endregion

        #region Events
        /// <summary>
        /// Raised on the dispatcher thread when the detector reports a change while the selected
        /// drive is not activated.
        /// </summary>
        public event EventHandler ReactivationRequired;
        #endregion

        #region Constructors
        public DVDBDDevice( string name, string identifier, DeviceDetector deviceDetector )
            : base( name, identifier )
        {
            // Dispatcher.FromThread returns null when the thread has no dispatcher, so the device
            // must be built on a thread that has one for OnSubdevicesListChanged to work.
            _dispatcher = Dispatcher.FromThread( Thread.CurrentThread );

            // The as cast yields null for any other detector type, and the next line dereferences
            // it, so callers must pass a DVDBDDeviceDetector.
            _deviceDetector = deviceDetector as DVDBDDeviceDetector;
            SetSubdevices( _deviceDetector.GetSubdevices() );
            _deviceDetector.DeviceChanged += OnSubdevicesListChanged;
            SelectedItemChanged += OnSelectedItemChanged;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Falls back to the device name while no drive is current.
        /// </summary>
        public string DevicePath
        {
            get
            {
                if ( _currentSubdevice != null )
                    return _currentSubdevice.DevicePath;
                return Name;
            }
        }

        /// <summary>
        /// FileSystem is only reported while the current drive is still listed; a drive that has
        /// left the list reads as Error, as does having no current drive.
        /// </summary>
        public DVDBDReadResult ReadResult
        {
            get
            {
                if ( _currentSubdevice != null )
                {
                    DVDBDReadResult readResult = _currentSubdevice.ReadResult;
                    if ( readResult == DVDBDReadResult.FileSystem && !Items.Contains( _currentSubdevice ) )
                        readResult = DVDBDReadResult.Error;
                    return readResult;
                }
                return DVDBDReadResult.Error;
            }
        }
        #endregion

        #region MediaDevice Overrides

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        public override DeviceType Type
        {
            get { return DeviceType.DVDBD; }
        }

        public override ItemActions[] ItemActions
        {
            get { return new ItemActions[] { Api.Import.DeviceManagement.ItemActions.Import }; }
        }

        public override DeviceGroup Group
        {
            get { return DeviceGroup.AbstractDeviceGroup; }
        }

        public override void Activate()
        {

            // With nothing current, the first listed drive becomes current; with an empty list the
            // method returns below and leaves the activation flag as it was.
            if ( _currentSubdevice == null && _items.Count > 0 && _items[0] != null )
                _currentSubdevice = (DVDBDSubdevice)_items[0];

            SelectActualDevice( _currentSubdevice );

            if ( _currentSubdevice == null )
                return;

            
            // Activation is tried once; a drive that stays inactive leaves the whole device
            // inactive.
            if ( !_currentSubdevice.IsActivated )
                _currentSubdevice.Activate();

            if ( !_currentSubdevice.IsActivated )
            {
                _isActivated = false;
                return;
            }

            // Workaround: Umbenennung des Laufwerks prüfen
            string DeviceName = DriveInfoEx.GetDriveName( _currentSubdevice.DevicePath );
            // If the drive name changed, Update renames the subdevice and clears its flag, and the
            // detector event then re-runs OnSubdevicesListChanged, which raises
            // ReactivationRequired if that drive is selected, because it is now inactive.
            if ( !_currentSubdevice.Name.Equals( DeviceName ) )
            {
                _currentSubdevice.Update( DeviceName );

                // Benachrigung ans Tab...
                _deviceDetector.FireDivicesChangedEvent();
            }
            // Set even after a rename, although the renamed subdevice's own flag was just cleared.
            _isActivated = true;
        }


        public override void Deactivate()
        {
            _isActivated = false;

            if ( _currentSubdevice != null )
                _currentSubdevice.Deactivate();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Uses the listed drive with exactly this path, or builds an unlisted one with id 0 and
        /// the path as its name, then disposes the old drive's importer, selects, activates and
        /// returns whether activation succeeded.
        /// </summary>
        public bool CheckForValidDevice( string path )
        {
            DVDBDSubdevice device = GetSubdevice( path );
            if ( device == null )
                device = new DVDBDSubdevice( path, 0, path );

            // Disposing is harmless even when the old and new drive are the same, because Activate
            // creates a fresh importer.
            if ( _currentSubdevice != null && _currentSubdevice.DiscImporter != null )
                _currentSubdevice.Dispose();

            // An unlisted drive selects the listed drive whose path is a prefix of its own, or
            // clears the selection if none matches.
            SelectActualDevice( device );

            // After the selection, whose handler makes the selected drive current.
            _currentSubdevice = device;

            if ( !device.IsActivated )
                device.Activate();

            if ( !device.IsActivated )
            {
                _isActivated = false;
                return false;
            }

            _isActivated = true;
            return true;
        }

        /// <summary>
        /// Compares whole paths ignoring case, unlike GetSubdevice, which compares them exactly.
        /// </summary>
        public bool IsActualDevice( string devicePath )
        {
            foreach ( var item in _items )
            {
                DVDBDSubdevice device = item as DVDBDSubdevice;
                if ( device != null )
                {
                    if ( device.DevicePath.ToLower().Equals( devicePath.ToLower() ) )
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the first listed drive whose path is a prefix of the given path; for example, a
        /// listed "E:\" matches "E:\VIDEO". The given device and every item must be subdevices,
        /// because both are cast without a type check.
        /// </summary>
        public void SelectActualDevice( MediaDevice device )
        {
            DVDBDSubdevice actDevice = device as DVDBDSubdevice;
            foreach ( var item in _items )
            {
                // Laufwerk sieht am Anfang des Windows Device Path gleich aus
                if ( actDevice.DevicePath.StartsWith( ( (DVDBDSubdevice)item ).DevicePath ) )
                {
                    SelectedItem = item;
                    return;
                }
            }
            SelectedItem = null;
        }

        /// <summary>
        /// Needs a current drive; after that drive is disposed, this returns null.
        /// </summary>
        public DiscImporterWrapper GetCurrentDiscImporter()
        {
            return _currentSubdevice.DiscImporter;
        }

        #region Helper Methods for DVDBDAssetSource
        public string GetTitleVirtualFilename( int titleIndex )
        {
            return _currentSubdevice.GetTitleVirtualFilename( titleIndex );
        }

        public int GetTitlesCount()
        {
            return _currentSubdevice.GetTitlesCount();
        }

        public Int64 GetTitleSize( int titleIndex )
        {
            return _currentSubdevice.GetTitleSize( titleIndex );
        }

        public double TitleDuration( int titleIndex )
        {
            return _currentSubdevice.TitleDuration( titleIndex );
        }

        public DateTime GetTitleRecordingTime( int titleIndex )
        {
            return _currentSubdevice.GetTitleRecordingTime( titleIndex );
        }

        public string GetTitleExtension( int titleIndex )
        {
            return _currentSubdevice.GetTitleExtension( titleIndex );
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// A null selection is ignored, so clearing the selection keeps the previous drive current.
        /// </summary>
        private void OnSelectedItemChanged( object sender, EventArgs e )
        {
            DVDBDSubdevice subDevice = SelectedItem as DVDBDSubdevice;
            if ( subDevice == null )
                return;

            _currentSubdevice = subDevice;
        }

        /// <summary>
        /// Invoke with Send priority blocks the detector's thread until the update has run on the
        /// dispatcher thread.
        /// </summary>
        private void OnSubdevicesListChanged( object sender, EventArgs e )
        {
            // 'FireDivicesChangedEvent' kann von einem anderen Thread als dem GUI-Thread kommen
            _dispatcher.Invoke( DispatcherPriority.Send, new ThreadStart( delegate()
            {
                // Anpassung der Gerätliste des Tab-Imports
                SetSubdevices( _deviceDetector.GetSubdevices() );

                // Anpassung des Devices
                DVDBDSubdevice subDevice = SelectedItem as DVDBDSubdevice;
                if ( subDevice == null )
                    return;

                // Blu-Ray-Device erkennen und entsprechend reagieren
                if ( !subDevice.IsActivated && ReactivationRequired != null )
                    ReactivationRequired.Invoke( this, EventArgs.Empty );
            } ) );
        }

        /// <summary>
        /// Removes entries missing from the fresh list and appends new ones, then rebuilds the list
        /// and restores the old selection.
        /// </summary>
        private void SetSubdevices( List<DVDBDSubdevice> subdevices )
        {
            object oldSelectedItem = SelectedItem;
            var oldSubDevices = _items.ToArray();
            var newSubDevices = subdevices.ToArray();

            // Except uses Equals and GetHashCode and returns distinct elements, so duplicates
            // within either list collapse.
            IEnumerable<object> removedDevices = oldSubDevices.Except( newSubDevices );
            IEnumerable<object> addedDevices = newSubDevices.Except( oldSubDevices );

            foreach ( var device in removedDevices )
                _items.Remove( device );

            foreach ( var device in addedDevices )
                _items.Add( device );

            RefreshItems();

            // Restores the old selection only if it survived the merge and SelectedItem no longer
            // refers to it; the reassignment also makes it current again through the selection
            // handler.
            if ( _items.Contains( oldSelectedItem ) && SelectedItem != oldSelectedItem )
                SelectedItem = _items[_items.IndexOf( oldSelectedItem )];
        }

        private void RefreshItems()
        {
            var tmp = _items.ToList();
            _items.Clear();

            foreach ( var item in tmp )
                _items.Add( item );
        }

        /// <summary>
        /// Returns null when no listed drive has exactly this path, including its case.
        /// </summary>
        private DVDBDSubdevice GetSubdevice( string devicePath )
        {
            foreach ( var item in _items )
            {
                DVDBDSubdevice device = item as DVDBDSubdevice;
                if ( device != null )
                {
                    if ( device.DevicePath == devicePath )
                        return device;
                }
            }
            return null;
        }

        #endregion        

        #region ImportDevice Overrides
        public event EventHandler Refreshed;

        /// <summary>
        /// Only raises Refreshed; it does not query the detector again.
        /// </summary>
        public override void Refresh()
        {
            if ( Refreshed != null )
                Refreshed( this, EventArgs.Empty );
        }
        #endregion
    }
}
