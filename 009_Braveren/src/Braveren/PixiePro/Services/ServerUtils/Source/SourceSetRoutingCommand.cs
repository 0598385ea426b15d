/*
 * Holds a video routing and an audio routing value for a source, each starting at uint.MaxValue to
 * mean "not given". The command is ready once at least one of them has been set to something else.
 * Its can-do check returns whatever OnDoEditSource gives for the same source.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

namespace Braveren.PixiePro.Services.ServerUtils.Source
{
    [Serializable]
    class SourceSetRoutingCommand : BaseSourceCommand,
        ISourceSetRoutingCommand
    {
        #region Private Fields

        /// <summary>
        /// Stored as uint although the setters take int; uint.MaxValue marks "not given".
        /// </summary>
        private uint _RoutingVideo;
        private uint _RoutingAudio;

        #endregion

        #region BaseServerCommands

        public override bool ProvidesProgress
        {
            get {
                return false;
            }
        }
            public override bool SubCommand
        {
            get {
                return false;
            }
        }
         public override bool ProtectDocumentVesion{
            get {
                return false;
            }
        }

        public override string Name { get { return "\"Set source Routing\""; } }
        public override string Description { get { return "\"Set source Routing\""; } }
        #endregion

        #region Construction

        public SourceSetRoutingCommand()
        {
            // Both start at the "not given" marker, so a new command is not initialized.
            _RoutingVideo = UInt32.MaxValue;
            _RoutingAudio = UInt32.MaxValue;
        }
        #endregion

        #region Virtual Implementation

        public override Type GetPublicType()
        {
            return typeof(ISourceSetRoutingCommand);
        }
        public virtual int RoutingVideo
        {
            set
            {
                // In the default unchecked context a cast of -1 becomes 4294967295, which equals
                // the "not given" marker.
                _RoutingVideo = (uint)value;
            }
        }

        public virtual int RoutingAudio
        {
            set
            {
                _RoutingAudio = (uint)value;
            }
        }

        #endregion

        #region State Methods
        [return: MarshalAs(UnmanagedType.I1)]
        public unsafe override bool OnCanDoEditSource(vfcore.TileRef* iSource)
        {
            // Whether the edit can be done is what OnDoEditSource returns for this source.
            return OnDoEditSource(iSource);
        }
        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // Either routing is enough; for example, RoutingVideo = 2 alone gives true, and only
            // both left at the marker gives false.
            if ((_RoutingVideo == UInt32.MaxValue && _RoutingAudio == UInt32.MaxValue))
            {
                return false;
            }
            else {
                return true;
            }
        }
        #endregion
    }
}
