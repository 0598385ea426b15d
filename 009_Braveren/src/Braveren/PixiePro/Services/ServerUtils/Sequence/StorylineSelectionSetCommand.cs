/*
 * Describes a storyline selection range by start grid index, end grid index and selection type.
 * Callers set these through write-only properties. Readiness needs the start index and the type,
 * while the end index may stay unset.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.PixiePro.Services.ServerUtils.Sequence
{
    [Serializable]
    class StorylineSelectionSetCommand : BaseSequenceCommand,
        IStorylineSelectionSetCommand
    {
        #region Private Fields

        /// <summary>
        /// All three are nullable so each can be told apart from an assigned 0 or first enum value.
        /// </summary>
        uint? _uStartGridIndex;
        uint? _uEndGridIndex;
        SelectionType? _selectType;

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
        public override string Name { get { return "\"Set Storyline Selection Range\""; } }
        public override string Description { get { return "\"Set Storyline Selection Range\""; } }
        #endregion

        #region Construction
        #endregion

        #region Virtual Implementation

        public override Type GetPublicType()
        {
            return typeof(IStorylineSelectionSetCommand);
        }

        #endregion

        #region State Methods
        #endregion

        #region IStorylineSelectionSetCommand Implementation

        public override bool OnIsInitialized()
        {
            // The end index is not checked; for example, StartGridIndex = 2 plus a SelectType is
            // ready even if EndGridIndex was never set.
            return _uStartGridIndex.HasValue && _selectType.HasValue;
        }

        public virtual uint StartGridIndex
        {
            set
            {
                _uStartGridIndex = value;
            }
        }

        /// <summary>
        /// Optional; _uEndGridIndex stays null when this is never assigned.
        /// </summary>
        public virtual uint EndGridIndex
        {
            set
            {
                _uEndGridIndex = value;
            }
        }
        
        public virtual SelectionType SelectType
        {
            set
            {
                _selectType = value;
            }
        }
        #endregion
    }
}
