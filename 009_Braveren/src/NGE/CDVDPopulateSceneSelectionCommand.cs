/*
 * Gathers the options for populating a scene selection: one of five spacing sources (an optimal
 * interval, a minimum or fixed count of seconds, timeline markers or clip markers), clip and link
 * flags, and where new entries go. Each option is a nullable field filled by a write-only setter,
 * and RecordInsertInfo records accumulate through AddInsertInfo. OnIsInitialized requires one
 * spacing source plus three specific flags; the other options may stay unset.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using System.Collections.Generic;
using Braveren.TaltaNia.Commands.Sequence;

namespace NGE
{
    [Serializable]
    class CDVDPopulateSceneSelectionCommand : CBaseDVDCommand, IDVDPopulateSceneSelectionCommand
    {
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
            get { return "\"Populate Scene Selection\"";}
        }

        public override string Description
        {
            get { return "\"Populate Scene Selection\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDPopulateSceneSelectionCommand);
        }

        #endregion

        public CDVDPopulateSceneSelectionCommand()
        {
            // Created here so AddInsertInfo can append without a null check; no other member of
            // this class assigns the field.
            _insertInfos = new List<RecordInsertInfo>();
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // At least one of the five interval or marker options must be set, and
            // _selectedClipsOnly, _movieEndReturn and _chaptersOnly must all be set. A bool counts
            // as set even when false: ClipMarkers=false with the three flags set passes. Setting
            // both MinSeconds and FixedSeconds is not rejected here.
            return ((_optimalInterval.HasValue || _minSeconds.HasValue || _fixedSeconds.HasValue || _timelineMarkers.HasValue || _clipMarkers.HasValue)
                && _selectedClipsOnly.HasValue && _movieEndReturn.HasValue && _chaptersOnly.HasValue);
        }

        #endregion

        /// <summary>
        /// _insertBeforeIndex, _deleteLinks, _keepLinks, _menuIndex and _startNewSequence are not
        /// part of the readiness check, so they may stay null and the command is still ready.
        /// </summary>
        protected int? _optimalInterval;
        protected uint? _insertBeforeIndex;
        protected int? _minSeconds;
        protected int? _fixedSeconds;
        protected bool? _timelineMarkers;
        protected bool? _clipMarkers;
        protected bool? _deleteLinks;
        protected bool? _movieEndReturn;
        protected bool? _selectedClipsOnly;
        protected bool? _keepLinks;
        protected uint? _menuIndex;
        protected bool? _startNewSequence;
        protected bool? _chaptersOnly;

        public virtual int OptimalInterval
        {
            set { _optimalInterval = value; }
        }

        public virtual int MinSeconds
        {
            set { _minSeconds = value; }
        }

        public virtual int FixedSeconds
        {
            set { _fixedSeconds = value; }
        }

        public virtual bool TimelineMarkers
        {
            set { _timelineMarkers = value; }
        }

        public virtual bool ClipMarkers
        {
            set { _clipMarkers = value; }
        }

        public virtual bool DeleteLinks
        {
            set { _deleteLinks = value; }
        }

        public virtual bool MovieEndReturn
        {
            set { _movieEndReturn = value; }
        }

        public virtual bool SelectedClipsOnly
        {
            set { _selectedClipsOnly = value; }
        }

        public virtual bool KeepLinks
        {
            set { _keepLinks = value; }
        }

        public virtual uint MenuIndex
        {
            set { _menuIndex = value; }
        }

        public virtual bool StartNewSequence
        {
            set { _startNewSequence = value; }
        }

        public virtual bool ChaptersOnly
        {
            set { _chaptersOnly = value; }
        }

        /// <summary>
        /// Holds the records appended by AddInsertInfo, in call order; no member of this class
        /// removes them, and they do not affect OnIsInitialized.
        /// </summary>
        private List<RecordInsertInfo> _insertInfos;
    

        public virtual uint InsertBeforeIndex
        {
            set { _insertBeforeIndex = value; }
        }

        public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
        {
            // Duplicates and null are appended as given, and the method returns true in every
            // case.
            _insertInfos.Add(info);
            return true;
        }
    }
}
