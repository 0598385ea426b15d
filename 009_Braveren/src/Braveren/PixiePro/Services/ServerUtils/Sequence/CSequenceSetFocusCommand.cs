/*
 * Records a track index and a clip index to focus in a sequence, and counts as ready only once
 * both have been given. Callers set the two write-only properties, and both the edit check and the
 * readiness check turn on that pair. It is marked as a sub-command that reports no progress and
 * does not protect the document version.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.PixiePro.Services.ServerUtils.Sequence
{
    [Serializable]
    class CSequenceSetFocusCommand : BaseSequenceCommand, ISequenceSetFocusCommand
    {

        #region Private Fields
        /// <summary>
        /// Nullable so that an unset index can be told apart from index 0; OnIsInitialized tests
        /// HasValue on both fields.
        /// </summary>
        private uint? _trackIndex;
        private uint? _clipIndex;
        #endregion

        #region Base Commands

        public override bool ProvidesProgress
        {
            get {
                return false;
            }
        }
            public override bool SubCommand
        {
            get {
                return true;
            }
        }
         public override bool ProtectDocumentVesion
        {
            get {
                return false;
            }
        }           

        public override string Name { get { return "\"Set Focus\""; } }
        public override string Description { get { return "\"Set Focus\""; } }
        #endregion

        #region Construction
        #endregion

        #region Virtual Implementation

        public override Type GetPublicType()
        {
            return typeof(ISequenceSetFocusCommand);
        }

        #endregion

        #region ISequenceSetFocusCommand Implementation
        /// <summary>
        /// Write-only, and any value, 0 included, counts as assigned.
        /// </summary>
        public virtual uint TrackIndex
        {
            set
            {
                _trackIndex = value;
            }
        }

        public virtual uint ClipIndex
        {
            set
            {
                _clipIndex = value;
            }
        }
        #endregion

        #region State Methods
        [return: MarshalAs(UnmanagedType.I1)]
        public unsafe override bool OnCanDoEditSequence(SequenceHandle* iSequence)
        {
            // Ignores the sequence handle and answers with the IsInitialized state, so the command
            // can run whenever its indices are present.
            return IsInitialized;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // Both indices must be set; for example, setting TrackIndex = 0 alone still returns
            // false.
            return (_trackIndex.HasValue && _clipIndex.HasValue);
        }
        #endregion
    }
}
