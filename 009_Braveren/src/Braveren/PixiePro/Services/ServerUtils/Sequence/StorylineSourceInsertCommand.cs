/*
 * Builds a request to insert storyline clips. Descriptions of the clips to insert come from three
 * AddInsertInfo overloads, one each for ID, record and scene infos, and gather in one ordered
 * list. The request also holds an insert grid index, source categories, and flags for replacing an
 * existing clip, deducing the format from the first clip, and 3D. Because the grid index is given
 * a value in the constructor, readiness depends only on at least one insert info having been
 * added.
 */
using System;
using vfcore;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Braveren.PixiePro.Services.ServerUtils.Sequence
{
    [Serializable]
    class StorylineSourceInsertCommand : BaseSequenceCommand,
        IStorylineSourceInsertCommand
    {
        #region Private Fields

        /// <summary>
        /// Object-typed so the three kinds of insert info keep one shared order of addition;
        /// readers must type-test each entry.
        /// </summary>
        readonly List<Object> _insertInfos;
        readonly List<ID> _insertedIds;
        private uint? _uInsertGridIndex;
        Braveren.TaltaNia.Commands.Sequence.SourceCategories _sourceCategories;
        bool _bReplaceExisting;
        bool _bDeduceFormatFromFirstClip;
        bool _is3DEnable;
        #endregion

        #region BaseServerCommands

        public override bool ProvidesProgress
        {
            get {
                return false;
            }
        }
            public override bool SubCommand{
            get {
                return false;
            }
        }
         public override bool ProtectDocumentVesion
        {
            get {
                return false;
            }
        }

        public override string Name { get { return "\"Insert Storyline Clips\""; } }
        public override string Description { get { return "\"Insert Storyline Clips into Sequence\""; } }
        #endregion

        #region Construction
        public StorylineSourceInsertCommand()
        {
            _insertInfos = new List<Object>();
            _insertedIds = new List<ID>();
            // Assigning uint.MaxValue here makes HasValue true from construction on, and that
            // value stays until InsertGridIndex is set.
            _uInsertGridIndex = uint.MaxValue;
        }
        #endregion

        #region Virtual Implementation
        public override Type GetPublicType()
        {
            return typeof(IStorylineSourceInsertCommand);
        }
        #endregion

        #region IStorylineInsertCommand Implementation
        public virtual uint InsertGridIndex
        {
            set
            {
                _uInsertGridIndex = value;
            }
        }

        
        public virtual Braveren.TaltaNia.Commands.Sequence.SourceCategories Categories
        {
            set
            {
                _sourceCategories = value;
            }
        }

        
        
        /// <summary>
        /// This flag and the two below start false and are not part of readiness.
        /// </summary>
        public virtual bool ReplaceExistingClip
        {
            set
            {
                _bReplaceExisting = value;
            }
        }
        public virtual bool DeduceFormatFromFirstClip
        {
            set
            {
                _bDeduceFormatFromFirstClip = value;
            }
        }
        public virtual bool Is3DEnable
        {
            set
            {
                _is3DEnable = value;
            }
        }
        #endregion

        #region State Methods
        #endregion
        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // With the grid index always present, this comes down to the count; for example, a
            // single AddInsertInfo call with no InsertGridIndex gives true.
            return _insertInfos.Count > 0 && _uInsertGridIndex.HasValue;
        }

        public virtual bool AddInsertInfo(IDInsertInfo info)
        {
            _insertInfos.Add(info);
            // Always returns true, and duplicates are kept; the same holds for the other two
            // overloads.
            return true;
        }

        public virtual bool AddInsertInfo(RecordInsertInfo info)
        {
            _insertInfos.Add(info);
            return true;
        }

        public virtual bool AddInsertInfo(SceneInsertInfo info)
        {
            _insertInfos.Add(info);
            return true;
        }
    }
}
