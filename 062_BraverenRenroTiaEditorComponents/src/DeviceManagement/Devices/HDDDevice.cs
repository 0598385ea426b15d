/*
 * Treats a drive or folder root as camera-style storage and picks the folder to preselect for
 * import. GetDefaultSelectedFolder tries fixed layouts in order: a STREAM folder with files
 * reached through PRIVATE, AVCHD and BDMV; one under a top-level AVCHD; one under a top-level
 * BDMV; and finally a top-level DCIM folder or its newest subfolder. If nothing matches, it
 * returns the drive letter. FindDirectory does the case-insensitive, depth-first folder search
 * behind each step. IsHddDevice is a separate static test that a root directly contains an AVCHD
 * or DCIM folder.
 */
using System;
using System.Diagnostics;
using System.IO;

using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class HDDDevice : ImportDevice
    {
        #region Constants

        private const string PRIVATE = "PRIVATE";
        private const string BDMV = "BDMV";
        private const string AVCHD = "AVCHD";
        private const string DCIM   ="DCIM";
        private const string STREAM = "STREAM";

        #endregion

        #region Member Variables

        /// <summary>
        /// The root every search starts from; returned unchanged when no known folder is found.
        /// </summary>
        private string _driveLetter;

        #endregion

        #region Constructors
        public HDDDevice( string name, string identifier, string driveLetter )
            : base( name, identifier )
        {
            _driveLetter = driveLetter;
        }
        #endregion

        #region Properties
        public string DriveLetter
        {
            get { return _driveLetter; }
        }
        #endregion

        #region Public Methods
        public string GetDefaultSelectedFolder()
        {
            // PRIVATE must sit directly under the root, while AVCHD, BDMV and STREAM are each
            // searched at any depth below the previous hit; STREAM counts only if it directly
            // holds files.
            string streamDirectory = this.FindDirectory( this.DriveLetter, PRIVATE, false );
            if( streamDirectory != null )
            {
                streamDirectory = this.FindDirectory( streamDirectory, AVCHD, true );
                if( streamDirectory != null )
                {
                    streamDirectory = this.FindDirectory( streamDirectory, BDMV, true );
                    if( streamDirectory != null )
                    {
                        streamDirectory = this.FindDirectory( streamDirectory, STREAM, true );
                        if( streamDirectory != null && Directory.GetFiles( streamDirectory ).Length > 0 )
                        {
                            return System.IO.Path.GetFullPath( streamDirectory );
                        }
                    }
                }
            }

            streamDirectory = this.FindDirectory( this.DriveLetter, AVCHD, false );
            if( streamDirectory != null )
            {
                streamDirectory = this.FindDirectory( streamDirectory, STREAM, true );
                if( streamDirectory != null && Directory.GetFiles( streamDirectory ).Length > 0 )
                {
                    return System.IO.Path.GetFullPath( streamDirectory );
                }
            }

            streamDirectory = this.FindDirectory( this.DriveLetter, BDMV, false );
            if( streamDirectory != null )
            {
                streamDirectory = this.FindDirectory( streamDirectory, STREAM, true );
                if( streamDirectory != null && Directory.GetFiles( streamDirectory ).Length > 0 )
                {
                    return System.IO.Path.GetFullPath( streamDirectory );
                }
            }

            // A DCIM folder that holds files is returned as it is; an empty one is replaced by its
            // subfolder with the latest creation time, and on a tie the first one listed stays,
            // because the comparison is strict.
            streamDirectory = this.FindDirectory( this.DriveLetter, DCIM, false );
            if( streamDirectory != null && Directory.GetFiles( streamDirectory ).Length == 0 )
            {
                string[] dirs = Directory.GetDirectories( streamDirectory );
                if( dirs.Length > 0 )
                {
                    string selectedSubDir = null;
                    DateTime newest = DateTime.MinValue;
                    foreach( string dir in dirs )
                    {
                        DateTime creation = Directory.GetCreationTime( dir );
                        if( creation > newest )
                        {
                            newest = creation;
                            selectedSubDir = dir;
                        }
                    }

                    // If DCIM has no subfolders, DCIM itself is returned.
                    if( selectedSubDir != null )
                        streamDirectory = selectedSubDir;
                }
            }
            // Null here means none of the four layouts matched.
            if( streamDirectory != null )
                return System.IO.Path.GetFullPath( streamDirectory );
            return this.DriveLetter;
        }

        /// <summary>
        /// Checks each child in turn: a child whose name matches, ignoring case, wins at once, and
        /// when checkSubfolder is set a non-matching child is searched fully before its next
        /// sibling. Returns null if the start folder does not exist or nothing matches.
        /// </summary>
        private string FindDirectory( string directory, string searchDirectory, bool checkSubfolder )
        {
            string retValue = null;
            if( Directory.Exists( directory ) )
            {
                foreach( string subDir in Directory.GetDirectories( directory ) )
                {
                    DirectoryInfo dirInfo = new DirectoryInfo( subDir );

                    if( dirInfo.Name.Equals( searchDirectory, StringComparison.OrdinalIgnoreCase ) )
                    {
                        retValue = subDir;
                        break;
                    }

                    if( checkSubfolder )
                    {
                        retValue = this.FindDirectory( subDir, searchDirectory, checkSubfolder );
                        if( retValue != null )
                        {
                            break;
                        }
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Only immediate subfolders are checked. IO and access errors count as not a HDD device;
        /// any other exception is written to debug output, asserts in debug builds, and leaves the
        /// result found up to that point.
        /// </summary>
        public static bool IsHddDevice( DirectoryInfo dirInfo )
        {
            bool IsHDD = false;
            try
            {
                foreach( DirectoryInfo sInfo in dirInfo.GetDirectories() )
                {
                    if( sInfo.Name.Equals( AVCHD, StringComparison.OrdinalIgnoreCase )
                        || sInfo.Name.Equals( DCIM, StringComparison.OrdinalIgnoreCase ) )
                    {
                        IsHDD = true;
                        break;
                    }
                }
            }
            catch( Exception ex )
            {
                if( ex is IOException || ex is UnauthorizedAccessException )
                {
                    return false;
                }
                Debug.WriteLine( ex.ToString() );
                Debug.WriteLine( ex.StackTrace );
                Debug.Assert( false, ex.ToString() );
            }
            return IsHDD;
        }
        #endregion

        #region ImportDevice Overrides

        public override ItemActions[] ItemActions
        {
            get { return new ItemActions[] { Api.Import.DeviceManagement.ItemActions.Import }; }
        }

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        public override DeviceType Type
        {
            get { return DeviceType.HDD; }
        }

        public override DeviceGroup Group
        {
            get
            {
                // Unlike the other import devices in these files, this one reports DeviceGroup
                // rather than AbstractDeviceGroup.
                return DeviceGroup.DeviceGroup;
            }
        }
        #endregion
    }
}
