/*
 * Deletes every panner key for one object on one track. The caller does not have to supply a
 * position, because the constructor assigns time zero. Readiness then depends only on the track
 * and object indices, which the inherited OnIsInitialized checks.
 */
#region Using directives
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
#endregion

namespace Braveren.TaltaNia.Commands.Sequence
{
    [Serializable]
    class SequenceTrackPanningDeleteAllCommand : BaseSequenceTrackPanningCommand, ISequenceTrackPanningDeleteAllCommand 
    {
        #region BaseCommand overrides

        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            get { return false; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get
            {
                return "\"Delete all panner keys\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Delete all panner keys\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.ISequenceTrackPanningDeleteAllCommand);
        }
        #endregion

        public SequenceTrackPanningDeleteAllCommand()
        {
            // The base constructor runs first and leaves the position unassigned. This assignment
            // through the virtual setter then marks it assigned, so callers never have to set it.
            Position = new MTime(0d);
        }

        public virtual UInt32 TrackIndex
        {
            // This index and ObjectIndex are the only values left for the inherited readiness
            // check.
            set { _trackIndex = value; }
        }

        public virtual UInt32 ObjectIndex
        {
            set { _objIndex = value; }
        }
    }
}
