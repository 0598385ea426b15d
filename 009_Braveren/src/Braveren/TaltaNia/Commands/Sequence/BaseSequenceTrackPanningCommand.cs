/*
 * Keeps the state shared by the panning commands: a time position, a track index and an object
 * index, each unset at first. The command counts as initialized only once all three have values.
 * Derived classes add the index setters and their own extra checks, and the edit check is passed
 * on to OnDoEditSequence.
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
    abstract class BaseSequenceTrackPanningCommand : BaseSequenceCommand
    {
        protected MTime _Position;
        protected UInt32? _trackIndex;
        protected UInt32? _objIndex;

        public BaseSequenceTrackPanningCommand()
        {
            // MTime.Unassigned keeps OnIsInitialized false until a caller sets Position.
            _Position = MTime.Unassigned;
        }

        #region BaseCommand overrides

        public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
        {
            return OnDoEditSequence(iSequence);
        }

        public override bool OnIsInitialized()
        {
            return _Position.IsAssigned && _trackIndex.HasValue && _objIndex.HasValue;
        }
        #endregion

        #region Public Methods

        public virtual MTime Position
        {
            set
            {
                _Position = value;
            }
        }

        #endregion
    }
}
