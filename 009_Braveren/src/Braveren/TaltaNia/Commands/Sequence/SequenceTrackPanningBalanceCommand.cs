/*
 * Sets the panning balance for one object on one track. It adds a balance value to the position
 * and indices kept by BaseSequenceTrackPanningCommand. The command is ready once the base fields
 * are all set and a balance has been given. The edit check is inherited from the base class, which
 * passes it on to OnDoEditSequence.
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
    class SequenceTrackPanningBalanceCommand : BaseSequenceTrackPanningCommand, ISequenceTrackPanningBalanceCommand 
    {
        /// <summary>
        /// This field is nullable so that a balance of 0.0 still counts as given.
        /// </summary>
        double? _balance;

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
                return "\"Set panning balance\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Set panning balance\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.ISequenceTrackPanningBalanceCommand);
        }
        #endregion

        public override bool OnIsInitialized()
        {
            // The base check runs first, so a missing position or index fails the command even
            // when a balance is set.
            if (base.OnIsInitialized() && _balance != null)
            {
                return true;    
            }
            return false;
        }

        public virtual double Balance
        {
            set
            {
                _balance = value;
            }
        }

        public SequenceTrackPanningBalanceCommand()
        {
        }

        public virtual UInt32 TrackIndex
        {
            // Writes the protected field that the base class checks in OnIsInitialized.
            set { _trackIndex = value; }
        }

        public virtual UInt32 ObjectIndex
        {
            set { _objIndex = value; }
        }
    }
}
