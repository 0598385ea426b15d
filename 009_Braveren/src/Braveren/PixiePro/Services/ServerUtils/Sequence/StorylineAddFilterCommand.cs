/*
 * Gathers one or more effects to add to the storyline at a grid index, along with a ripple flag.
 * Effects collect in a single list through the two AddInsertInfo overloads. One overload stores an
 * operator/preset pair and the other a composition Guid. The command is initialized once a grid
 * index is set and at least one effect was added. Its can-do check calls OnDoEditSequence with the
 * same handle, not a separate lighter test.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia;

namespace Braveren.PixiePro.Services.ServerUtils.Sequence
{
    [Serializable]
    class StorylineAddFilterCommand : BaseSequenceCommand,
        IStorylineAddFilterCommand
    {
        /// <summary>
        /// Pairs an operator id with a preset id for one effect; it is serializable so it travels
        /// with the command.
        /// </summary>
        [Serializable]
        public struct EffectDescription
        {
            public OperatorId OperatorId;
            public int PresetId;
            public EffectDescription(OperatorId operatorId, int presetId)
            {
                OperatorId = operatorId;
                PresetId = presetId;
            }
        }
        #region Private Fields
        /// <summary>
        /// Nullable so that an unset insert position differs from grid index 0.
        /// </summary>
        uint? _uInsertGridIndex;
        bool _bRippleSelection;
        /// <summary>
        /// Typed as object so EffectDescription values and Guids share one list in the order they
        /// were added; readers must type-test each entry. Created once in the constructor and only
        /// appended to here.
        /// </summary>
        private readonly List<object> _effectList;

        #endregion

        #region BaseServerCommands

        public override bool ProvidesProgress{
            get {
                return false;
            }
        }
            public override bool SubCommand{
            get {
               return false;
            }
        }
         public override bool ProtectDocumentVesion{
            get {
                return false;
            }
        }

        public override string Name { get { return "\"Storyline Add Effect\""; } }
        public override string Description { get { return "\"Storyline Add Effect\""; } }
        #endregion

        #region Construction
        #endregion

        #region Virtual Implementation

        public override Type GetPublicType()
        {
            return typeof(IStorylineAddFilterCommand);
        }

        public StorylineAddFilterCommand()
        {
            _effectList = new List<object>();
        }
        #endregion

        #region Class Methods 

        [return: MarshalAs(UnmanagedType.I1)]
        unsafe public override bool OnCanDoEditSequence(vfcore.SequenceHandle *iSequence)
        {
            // The answer to "can this be done" is whatever OnDoEditSequence returns for this
            // handle.
            return OnDoEditSequence(iSequence);
        }
        
        #endregion

        #region IStorylineAddFilterCommand Implementation

        public override bool OnIsInitialized()
        {
            // Both parts are required; for example, InsertGridIndex = 3 with no AddInsertInfo call
            // gives false.
            return _uInsertGridIndex.HasValue && (_effectList.Count > 0);
        }
        public virtual uint InsertGridIndex
        {
            set
            {
                _uInsertGridIndex = value;
            }
        }


        
        /// <summary>
        /// Not part of readiness; it stays false unless set.
        /// </summary>
        public virtual bool bRippleSelection 
        {
            set
            {
                _bRippleSelection = value;
            }
        }

        // An effect is kept either as its operator and preset or as the database guid of a copied composition.
        public virtual void AddInsertInfo(OperatorId operatorId, int presetId)
        {
            // Duplicates are kept: adding the same operator and preset twice gives two entries.
            _effectList.Add(new EffectDescription(operatorId, presetId));
        }

        public virtual void AddInsertInfo(Guid dbEffectCompositionGuid)
        {
            // The Guid is boxed into the object list alongside any EffectDescription entries.
            _effectList.Add(dbEffectCompositionGuid);
        }
        #endregion
    }
}
