/*
 * Deletes one panner key for one object on one track. Unlike the delete-all command, it leaves the
 * position unassigned. The caller must therefore set Position as well as TrackIndex and
 * ObjectIndex before the inherited OnIsInitialized accepts the command.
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
    class SequenceTrackPanningDeleteCommand : BaseSequenceTrackPanningCommand, ISequenceTrackPanningDeleteCommand 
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
                return "\"Delete panner key\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Delete panner key\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.ISequenceTrackPanningDeleteCommand);
        }
        #endregion

        /// <summary>
        /// Adds no state of its own; the base constructor has already marked the position
        /// unassigned.
        /// </summary>
        public SequenceTrackPanningDeleteCommand()
        {
        }

        public virtual UInt32 TrackIndex
        {
            // Writes the base class's nullable field, where index 0 counts as set.
            set { _trackIndex = value; }
        }

        public virtual UInt32 ObjectIndex
        {
            set { _objIndex = value; }
        }
    }
}
