/*
 * Represents one drive path and probes it with a DiscImporterWrapper to classify what it holds,
 * exposing title data once a disc is open. Activate replaces the importer, tries the path first as
 * a disc and then as a plain folder, and stores the outcome in ReadResult. It marks the drive
 * activated only when a disc both opens and validates. The title helpers return empty defaults
 * while no disc is open. Equality compares name, id and path only, which is what the owning device
 * uses when it merges detector lists.
 */
using System;
using System.IO;

using Braveren.RenroTia.ElromexTools;

using DiscImporter;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class DVDBDSubdevice : MediaDevice, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Created in the constructor, replaced on each Activate, and set to null by Dispose.
        /// </summary>
        private DiscImporterWrapper _discImporter;

        /// <summary>
        /// Stays Error until Activate classifies the path.
        /// </summary>
        private DVDBDReadResult _readResult = DVDBDReadResult.Error;

        private uint _ID;
        private string _devicePath;
        #endregion

        #region Constructors

        public DVDBDSubdevice( string name, uint ID, string devicePath )
            : base( name, devicePath )
        {
            _name = name;
            _ID = ID;
            _devicePath = devicePath;

            _discImporter = new DiscImporterWrapper();
        }
        #endregion

        #region Properties
        public string DevicePath
        {
            get { return _devicePath; }
        }

        public DVDBDReadResult ReadResult
        {
            get { return _readResult; }
        }
        #endregion
        
        #region MediaDevice Overrides

        public override DeviceType Type
        {
            get { return DeviceType.DVDBD; }
        }

        public override DeviceGroup Group
        {
            get { return DeviceGroup.AbstractDeviceGroup; }
        }

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        /// <summary>
        /// Outcomes in order: importer invalid gives Error; no disc type gives FileSystem for a
        /// non-empty folder, otherwise Error; AVCHD or AVCHD_3D without JalreVia.GetIPPRegistration
        /// gives Purchase; a failed OpenDisc gives CanNotBeOpened; an invalid first title gives
        /// Protected; anything else gives OK.
        /// </summary>
        public override void Activate()
        {
            if ( _discImporter != null )
                _discImporter.Dispose();

            _discImporter = new DiscImporterWrapper();

            // This return and the file-system return below leave _isActivated at its previous
            // value.
            if ( !_discImporter.IsValid )
            {
                _readResult = DVDBDReadResult.Error;
                return;
            }

            DiskType diskType = _discImporter.CheckPath( _devicePath );

            if ( diskType == DiskType.None )
            {
                if ( CheckForFileSystem() )
                    _readResult = DVDBDReadResult.FileSystem;
                else
                    _readResult = DVDBDReadResult.Error;
                return;
            }

            if ( diskType == DiskType.AVCHD || diskType == DiskType.AVCHD_3D )
            {
                if ( !JalreVia.GetIPPRegistration() )
                {
                    _readResult = DVDBDReadResult.Purchase;
                    _isActivated = false;
                    return;
                }
            }

            // In order to improve subctl discovery 
            // check for the return value of OpenDisc
            if ( !_discImporter.OpenDisc( _devicePath ) )
            {
                if (diskType == DiskType.None)
                    _readResult = DVDBDReadResult.Error;
                else
                    _readResult = DVDBDReadResult.CanNotBeOpened;

                _isActivated = false;
                return;
            }

            // A valid first title is taken to mean the disc is readable.
            if ( !IsDiscValid() )
            {
                _readResult = DVDBDReadResult.Protected;
                _isActivated = false;
                return;
            }
            _readResult = DVDBDReadResult.OK;
            _isActivated = true;
        }

        /// <summary>
        /// Clearing activation makes the owning device raise ReactivationRequired on its next list
        /// change while this drive is selected.
        /// </summary>
        public void Update( string newName )
        {
            _name = newName;
            _isActivated = false;
        }


        /// <summary>
        /// Activate creates a new importer, so a disposed subdevice can be activated again.
        /// </summary>
        public void Dispose()
        {
            if ( _discImporter != null )
            {
                _discImporter.Dispose();
                _discImporter = null;
            }
        }
        #endregion

        #region Helper Methods for DVDBD Import
        public string GetTitleVirtualFilename( int titleIndex )
        {
            if ( _discImporter.IsDiscOpened == false )
                return string.Empty;
            return _discImporter.GetTitleVirtualFilename( titleIndex );
        }

        /// <summary>
        /// Also handles a disposed importer and returns 0.
        /// </summary>
        public int GetTitlesCount()
        {
            if ( _discImporter == null || _discImporter.IsDiscOpened == false )
                return 0;
            return _discImporter.TitlesCount;
        }

        /// <summary>
        /// Größe eines Titles in Byte
        /// </summary>
        public Int64 GetTitleSize( int titleIndex )
        {
            if ( _discImporter.IsDiscOpened == false )
                return 0;
            return _discImporter.GetTitleSize( titleIndex );
        }

        /// <summary>
        /// Dauer eines Titles in Frames
        /// </summary>
        public double TitleDuration( int titleNumber )
        {
            if ( _discImporter.IsDiscOpened == false )
                return 0;
            return _discImporter.GetTitleDuration( titleNumber );
        }

        /// <summary>
        /// Aufnahmezeit eines Titles in UTC
        /// </summary>
        public DateTime GetTitleRecordingTime( int titleIndex )
        {
            // A default DateTime, which equals DateTime.MinValue, stands for no disc.
            if ( _discImporter.IsDiscOpened == false )
                return new DateTime();
            return _discImporter.GetTitleRecordingTime( titleIndex );
        }

        public string GetTitleExtension( int titleIndex )
        {
            if ( _discImporter.IsDiscOpened == false )
                return string.Empty;
            return _discImporter.GetTitleExtension( titleIndex );
        }

        public DiscImporterWrapper DiscImporter
        {
            get { return _discImporter; }
        }
        #endregion

        /// <summary>
        /// Unlike Equals, this also treats a different title count or a different first-title
        /// virtual filename as a change; an object that is not a subdevice always counts as
        /// changed.
        /// </summary>
        public bool IsChanged( object obj )
        {
            if ( obj is DVDBDSubdevice )
            {
                DVDBDSubdevice device = obj as DVDBDSubdevice;
                return ( device._name != _name || device._ID != _ID || device._devicePath != _devicePath
                      || device._discImporter.TitlesCount != _discImporter.TitlesCount
                      || device._discImporter.GetTitleVirtualFilename( 0 ) != _discImporter.GetTitleVirtualFilename( 0 ) );
            }
            return true;
        }

        #region PrivatMethods
        private bool IsDiscValid()
        {
            if ( !_discImporter.IsValid || !_discImporter.IsDiscOpened )
                return false;

            return _discImporter.IsTitleValid( 0 );
        }

        /// <summary>
        /// A path counts as a file system only if it is an existing directory with at least one
        /// file or subfolder.
        /// </summary>
        private bool CheckForFileSystem()
        {
            if ( !Directory.Exists( _devicePath ) )
                return false;

            string[] devicEntries = Directory.GetFileSystemEntries( _devicePath );

            if ( devicEntries == null || devicEntries.Length == 0 )
                return false;

            return true;
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            if ( !string.IsNullOrEmpty( _name ) )
                return _name;
            return base.ToString();
        }
        #endregion
        #region Object Overrides
        /// <summary>
        /// Importer state is left out, so two instances for the same drive compare equal whatever
        /// disc is inserted.
        /// </summary>
        public override bool Equals( object obj )
        {
            if ( obj is DVDBDSubdevice )
            {
                DVDBDSubdevice device = obj as DVDBDSubdevice;
                return ( device._name == _name && device._ID == _ID && device._devicePath == _devicePath );
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() | _name.GetHashCode() | _ID.GetHashCode() | _devicePath.GetHashCode();
        }
        #endregion
    }
}
