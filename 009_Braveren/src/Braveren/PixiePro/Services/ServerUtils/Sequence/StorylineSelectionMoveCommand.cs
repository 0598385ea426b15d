/*
 * Records where the current storyline selection should go, by destination grid index, and whether
 * it should be copied instead of moved. The command is ready as soon as the destination is set.
 * The copy flag starts false and plays no part in readiness.
 */
using System;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.PixiePro.Services.ServerUtils.Sequence
{
    [Serializable]
    class StorylineSelectionMoveCommand : BaseSequenceCommand,
        IStorylineSelectionMoveCommand
    {
        #region Private Fields
        /// <summary>
        /// Nullable so that an unset destination differs from grid index 0.
        /// </summary>
        uint? _uDestGridIndex;
        bool _bCopy;
        #endregion

        #region BaseServerCommands
        public override bool ProvidesProgress
        {
            get
            {
                return false;
            }
        }
        public override bool SubCommand
        {
            get
            {
                return false;
            }
        }
        public override bool ProtectDocumentVesion
        {
            get
            {
                return false;
            }
        }
        public override string Name { get { return "\"Move Selected Storyline Clips\""; } }
        public override string Description { get { return "\"Move Storyline Selection\""; } }
        #endregion

        #region Construction
        public StorylineSelectionMoveCommand()
        {
            // Sets moving, not copying, as the starting behaviour.
            _bCopy = false;
        }

        #endregion

        #region Virtual Implementation

        public override Type GetPublicType()
        {
            return typeof(IStorylineSelectionMoveCommand);
        }
        #endregion

        #region Class Methods 
        #endregion

        #region IStorylineMoveSelectionCommand Implementation

        public override bool OnIsInitialized()
        {
            // Only the destination counts; for example, setting Copy = true alone still gives
            // false.
            return _uDestGridIndex.HasValue;
        }
        public virtual uint DestGridIndex 
        {
            set 
            {
                _uDestGridIndex = value;
            }
        }

        
        /// <summary>
        /// Write-only; it can be set before or after DestGridIndex in any order.
        /// </summary>
        public virtual bool Copy { set { _bCopy = value; } }
        #endregion

    }
}
