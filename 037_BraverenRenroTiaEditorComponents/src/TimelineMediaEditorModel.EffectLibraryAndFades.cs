/*
 * Drives the clip editor's effect panel and its effect library for one timeline clip.
 * RefreshVisible_Clip derives which tabs are visible from the clip's object type and
 * library-editor mode, then picks the current tab and category and remembers them per edit ID.
 * Library taps, executes and hovers are routed by asset type to add a filter, a transition or an
 * effect composition, committed or only simulated. Hovering restarts a 250 ms timer whose tick
 * previews the hovered item as a simulation, and cancels the preview when nothing is hovered any
 * more. Fade-in and fade-out edits clamp and frame-align the new point, send a transition-duration
 * command, and raise the property notifications the bound views rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Markup;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using Braveren.AppFramework.WPF;
using AssetDb = Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    // TimelineMediaEditorModel

    public partial class TimelineMediaEditorModel
    {
        /// <summary>
        /// Runs in three stages: visibility flags from the clip's ObjectType and from whether the
        /// sequence is a library editor; then the current tab and category, restored for a known
        /// _curEditID or else chosen by a fallback chain and stored; then the tab flags and the
        /// video-scope check, which read the tab chosen in stage two.
        /// </summary>
        private void RefreshVisible_Clip()
        {
            bool bLib = _seq.IsLibraryEditorSeq;

            IBaseClip baseClip = _source.As<IBaseClip>();
            ObjectType t = baseClip.ObjectType;
            // Clip, Sequence and ContainerClip count as both visual and audio; Title, Still and
            // ColorMatteGenerator are visual only; Audio_Clip is audio only; Filler is neither.
            bool isClip = (t == ObjectType.Clip
                        || t == ObjectType.Sequence
                        || t == ObjectType.ColorMatteGenerator
                        || t == ObjectType.Title
                        || t == ObjectType.Still
                        || t == ObjectType.ContainerClip);
            bool hasAudio = (t == ObjectType.Clip
                          || t == ObjectType.Sequence
                          || t == ObjectType.ContainerClip
                          || t == ObjectType.Audio_Clip);

            VideoVisible = isClip;
            AudioVisible = hasAudio;

            // Pan-and-zoom and panorama need a visual clip and are hidden in the library editor;
            // pan-and-zoom also needs CanDisplayPanAndZoom.
            PanAndZoomVisible = CanDisplayPanAndZoom && isClip && !bLib;
            PanoramaVisible = isClip && !bLib;

            // Time remapping is open only to Clip, Title and Audio_Clip among the listed types,
            // and never in the library editor.
            TimeRemappingEnable = (t != ObjectType.Sequence
                                && t != ObjectType.ColorMatteGenerator
                                && t != ObjectType.Filler
                                && t != ObjectType.Still
                                && t != ObjectType.ContainerClip
                                && !bLib);
            IsColorVis = t == ObjectType.Clip 
                     || t == ObjectType.Still
                     || t == ObjectType.Title;
            IsCorrectionsVis = t != ObjectType.ColorMatteGenerator 
                            && t != ObjectType.Sequence 
                            && t != ObjectType.Filler
                            && t != ObjectType.ContainerClip;
            // The library editor gets its own label for the corrections tab.
            CorrectionsText = bLib ?
                StringTranslator.GetString("TimelineMediaEditorControl.ClipCorrectionString") :
                StringTranslator.GetString("TimelineMediaEditorControl.CorrectionString");
            // A pair stored earlier for this edit ID wins over every fallback below; Item1 is the
            // category and Item2 the tab. The tab is written to the backing field, so the change
            // is announced by hand.
            if ((_curEditID != null) && _clipEditStateDictonary.ContainsKey(_curEditID))
            {
                _curEditEffect = _clipEditStateDictonary[_curEditID].Item2;
                EffectCategories = _clipEditStateDictonary[_curEditID].Item1;
                OnPropertyChanged("CurEditEffect");
            }
            else
            {
                // Only the first matching branch runs. For example, an Audio_Clip opened while the
                // category is Video has isClip false and hasAudio true, so it becomes Audio with
                // ChannelMixer; a Still opened while the category is Audio becomes Video with
                // Property.
                if ((EffectCategories == SourceCategories.Audio) && isClip)
                {
                    EffectCategories = SourceCategories.Video;
                    _curEditEffect = CurEditEffectType.Property;
                }
                else if ((EffectCategories == SourceCategories.Video && !isClip) && hasAudio)
                {
                    EffectCategories = SourceCategories.Audio;
                    _curEditEffect = CurEditEffectType.ChannelMixer;
                }
                else if (_curEditEffect == CurEditEffectType.TimeRemapping && !TimeRemappingEnable)
                {
                    _curEditEffect = EffectCategories == SourceCategories.Video ? CurEditEffectType.Property : CurEditEffectType.ChannelMixer;
                }
                else if (t == ObjectType.Filler)
                {
                    if ((_curEditEffect != CurEditEffectType.TransitionIn) && (_curEditEffect != CurEditEffectType.Effect) && (_curEditEffect != CurEditEffectType.TransitionOut))
                    {
                        _curEditEffect = CurEditEffectType.Effect;
                    }
                    EffectCategories = SourceCategories.Audio;
                }
                else if (!IsColorVis && (_curEditEffect == CurEditEffectType.Color))
                {
                    if ((EffectCategories == SourceCategories.Audio) && hasAudio)
                    {
                        _curEditEffect = CurEditEffectType.ChannelMixer;
                    }
                    else
                    {
                        _curEditEffect = CurEditEffectType.Property;
                    }
                }
                else if (!IsCorrectionsVis && (_curEditEffect == CurEditEffectType.Corrections))
                {
                    if ((EffectCategories == SourceCategories.Audio) && hasAudio)
                    {
                        _curEditEffect = CurEditEffectType.ChannelMixer;
                    }
                    else
                    {
                        _curEditEffect = CurEditEffectType.Property;
                    }
                }
                else if (_curEditEffect == CurEditEffectType.TransitionIn)
                {
                    if ((EffectCategories == SourceCategories.Audio) && hasAudio)
                    {
                        _curEditEffect = CurEditEffectType.ChannelMixer;
                    }
                    else
                    {
                        _curEditEffect = CurEditEffectType.Property;
                    }
                }

                // In the library editor the video side offers only Color and Corrections, so any
                // other tab becomes Corrections; for example, a Title opened on Property ends on
                // Corrections.
                if (bLib && (EffectCategories == SourceCategories.Video))
                {
                    _curEditEffect = (IsColorVis && (_curEditEffect == CurEditEffectType.Color)) ? CurEditEffectType.Color : CurEditEffectType.Corrections;
                }

                OnPropertyChanged("CurEditEffect");
                // This branch runs only when the ID is not yet stored, so Add never meets a
                // duplicate key; later refreshes for the same ID take the restore path above
                // instead of running the fallbacks again.
                if (_curEditID != null)
                    _clipEditStateDictonary.Add(_curEditID, new Tuple<SourceCategories, CurEditEffectType>(EffectCategories, CurEditEffect));
            }

            // Filler has neither property nor channel-mixer tab; the library editor hides the
            // property and effect tabs.
            IsPropertyVis = (t != ObjectType.Filler && !bLib);
            IsChannelMixerVis = (t != ObjectType.Filler);
            IsEffectVis = !bLib;
            IsTransitionVis = false;

            // [Im&T-166449]
            if (_isShowVideoScope
            && (_curEditEffect != CurEditEffectType.Color))
            {
                // The video scope is kept on only while the Color tab is current.
                IsShowVideoScope = false;
            }

            // IsAudioGridShow is not set here, but its value can change with the tab and flags set
            // above.
            OnPropertyChanged("IsAudioGridShow");
        }

        /// <summary>
        /// Does nothing until the effect library model exists.
        /// </summary>
        private void SetEffectLibFilter()
        {
            if (this.M_EffectLib != null)
            {
                // The library lists the effects a clip takes as its filter, of the editor's kind:
                // for example, Video gives UseAsFilter | Video.
                this.M_EffectLib.CurrentViewFilter.EffectFlags = ((this.IsEffectEditorMode || this.IsTransitionInMode || this.IsTransitionOutMode) ? AssetDb.DbEffectTypeFlags.EffectFlagApplyTimeline : (AssetDb.DbEffectTypeFlags.EffectFlagApplyTimeline | AssetDb.DbEffectTypeFlags.EffectFlagApplyMedia)) | ((EffectCategories == SourceCategories.Video) ? AssetDb.DbEffectTypeFlags.EffectFlagVideo : AssetDb.DbEffectTypeFlags.EffectFlagAudio);
                // Raised after the filter change so views bound to ShowEffectLibrary re-read it.
                OnPropertyChanged("ShowEffectLibrary");
            }
        }

        /// <summary>
        /// Resolves the library item to an effect record, either directly or through a sub-record's
        /// SuperRecord. For a sub-record the first entry of SubIdPath becomes the preset id, for
        /// example 3 for a path starting with 3; otherwise the preset id is 0. If no DbFxRecord can
        /// be found, nothing is added.
        /// </summary>
        private void AddEffectImpl(IDbObject dbo, bool bCommit)
        {
            int paramId = 0;
            DbFxRecord rec = dbo.Record as DbFxRecord;
            if (rec == null)
            {
                DbSubRecord srec = dbo.Record as DbSubRecord;
                if (srec != null)
                {
                    rec = srec.SuperRecord as DbFxRecord;

                    if (srec.SubIdPath.Length > 0)
                        paramId = srec.SubIdPath[0];
                }
            }
            if (rec != null)
            {
                OperatorId effectId = new OperatorId(rec.EngineGuid, rec.EffectGuid, rec.UIGuid);
                AddEffectImpl(effectId, paramId, bCommit);
            }
        }

        private void AddEffectImpl(OperatorId effectId, int presetid, bool bCommit)
        {
            // Recorded before the add so OnHoverTimerUp knows whether a preview is pending and
            // must be cancelled.
            _SimulatingAddEffect = !bCommit;

            if (bCommit)
            {
                // On commit in effect-editor mode the category list is rebuilt and the library
                // filter cleared; outside that mode the quick-effects view is closed.
                if (IsEffectEditorMode)
                {
                    RebuildFxCategories();
                    SetFXLibraryFilter(null);
                }
                else
                {
                    ShowingQuickEffects = false;
                }
            }

            // Set for previews as well as for commits.
            _UserInvokedAddEffect = true;

            AddEffect(effectId, presetid, bCommit);
        }

        private void AddEffect(OperatorId effectId, int presetid, bool bCommit)
        {
            // The Effect and transition tabs add to the clip's effect stack through Add_Effect;
            // every other tab, such as Property, Color or Corrections, goes through
            // Add_SourceEffect.
            if ((_curEditEffect == CurEditEffectType.Effect) || (_curEditEffect == CurEditEffectType.TransitionIn) || (_curEditEffect == CurEditEffectType.TransitionOut))
            {
                _effects.Add_Effect(effectId, presetid, bCommit);
            }
            else
            {
                _effects.Add_SourceEffect(effectId, presetid, bCommit);
            }
        }

        private void AddTransitionImpl(IDbObject dbo, bool bCommit)
        {
            // Returns at once for a missing object or an empty record Guid. Record resolution and
            // preset id follow the same rules as AddEffectImpl.
            if (dbo == null || dbo.Record.Guid == Guid.Empty) return;

            int paramId = 0;
            DbFxRecord rec = dbo.Record as DbFxRecord;
            if (rec == null)
            {
                DbSubRecord srec = dbo.Record as DbSubRecord;
                if (srec != null)
                {
                    rec = srec.SuperRecord as DbFxRecord;

                    if (srec.SubIdPath.Length > 0)
                        paramId = srec.SubIdPath[0];
                }
            }
            if (rec != null)
            {
                OperatorId effectId = new OperatorId(rec.EngineGuid, rec.EffectGuid, rec.UIGuid);

                // Unlike AddEffectImpl, this path does not set _UserInvokedAddEffect.
                _SimulatingAddEffect = !bCommit;

                if (bCommit)
                {
                    // On commit, the categories are rebuilt only while a transition tab is
                    // current; otherwise the quick-effects view is closed.
                    if ((_curEditEffect == CurEditEffectType.TransitionIn) || (_curEditEffect == CurEditEffectType.TransitionOut))
                    {
                        RebuildFxCategories();
                        SetFXLibraryFilter(null);
                    }
                    else
                    {
                        ShowingQuickEffects = false;
                    }
                }

                AddTransition(effectId, paramId, bCommit);
            }
        }

        /// <summary>
        /// An effect composition is added by its record Guid directly, with no effect-record
        /// resolution or preset id.
        /// </summary>
        private void AddEffectListImpl(IDbObject dbo, bool bCommit)
        {
            if (dbo == null || dbo.Record.Guid == Guid.Empty) return;

            _SimulatingAddEffect = !bCommit;

            if (bCommit)
            {
                if (IsEffectEditorMode)
                {
                    RebuildFxCategories();
                    SetFXLibraryFilter(null);
                }
                else
                {
                    ShowingQuickEffects = false;
                }
            }

            _UserInvokedAddEffect = true;

            AddEffectList(dbo.Record.Guid, bCommit);
        }

        protected void AddEffectList(Guid dbEffectListGuid, bool bCommit)
        {
            this._effects.Add_EffectList(dbEffectListGuid, bCommit);
        }

        protected void AddTransition(OperatorId effectId, int presetid, bool bCommit)
        {
            // Falls back to a zero default duration when the project settings panel model is not
            // available.
            MTime transDuration = 0;

            IProjectSettingsInspectorControlPanelModel model = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            if (model != null)
                transDuration = (MTime)model.DefaultTransitionsDuration;

            // IsEditTransIn decides whether the transition goes to the clip's start or its end.
            TransitionType transType = IsEditTransIn ? TransitionType.FadeIn : TransitionType.FadeOut;
            InvokeTransitionApply(transType, effectId, presetid, transDuration, bCommit);
        }

        /// <summary>
        /// Builds a set-transition command for the clip at _trackIndex and _clipIndex in _seq, in
        /// overwrite mode, and runs it as a simulation unless committing. Returns silently when the
        /// registry or the command is missing.
        /// </summary>
        private void InvokeTransitionApply(TransitionType type, OperatorId effectId, int presetid, MTime defaultDuration, bool bCommit)
        {
            if (_cmdRegistry == null) return;
            ISequenceSetTransitionCommand _cmd = _cmdRegistry.CreateCommand<ISequenceSetTransitionCommand>();
            if (_cmd == null) return;

            // Uses the cached indices, whereas InvokeTransitionUpdate looks the clip's indices up
            // again in the sequence.
            uint trackIndex = _trackIndex;
            uint clipIndex = _clipIndex;

            _cmd.EngGuid = effectId.Engine;
            _cmd.FxGuid = effectId.Operator;
            _cmd.UiGuid = effectId.UI;
            _cmd.PresetID = presetid;
            _cmd.ObjectIndex = clipIndex;
            _cmd.TrackIndex = trackIndex;
            _cmd.Type = type;
            // The default duration is aligned to the frame length before it is sent.
            _cmd.DefaultDuration = defaultDuration.Aligned(FrameLength);
            _cmd.Simulate = !bCommit;
            _cmd.SetEditMode(SequenceEditMode.Overwrite);
            _cmd.SetSequence(_seq.ObjectId);

            try
            {
                CommandSequence.Execute(_cmd);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the shown name and description, then looks _CurrentCategory up in the category
        /// list of the current mode. Each entry is an ArrayList with the name at index 0 and an
        /// optional description at index 1. Tabs other than the effect editor and the transitions
        /// leave both fields empty.
        /// </summary>
        private void ResetEffectDescription()
        {
            CurretEffectName = string.Empty;
            CurretEffectDescription = string.Empty;
            ArrayList categories;
            if (IsEffectEditorMode)
            {
                categories = this.FxCategoriesList;
            }
            else if ((_curEditEffect == CurEditEffectType.TransitionIn) || (_curEditEffect == CurEditEffectType.TransitionOut))
            {
                categories = this.FxTransitionsList;
            }
            else
            {
                return;
            }
            if (!string.IsNullOrEmpty(_CurrentCategory))
            {
                if (categories != null)
                {
                    foreach (ArrayList item in categories)
                    {
                        if ((item[0] as string) == _CurrentCategory)
                        {
                            this.CurretEffectName = item[0] as string;
                            if (item.Count > 1)
                            {
                                this.CurretEffectDescription = item[1] as string;
                            }
                            return;
                        }
                    }
                }
                // Phase 2 effect compositions also have effects
                if (FxCategoriesMyEffectCompositions != null)
                {
                    if ((FxCategoriesMyEffectCompositions[0] as string) == _CurrentCategory)
                    {
                        this.CurretEffectName = FxCategoriesMyEffectCompositions[0] as string;
                        if (FxCategoriesMyEffectCompositions.Count > 3)
                        {
                            this.CurretEffectDescription = FxCategoriesMyEffectCompositions[3] as string;
                        }
                        return;
                    }
                }
            }
        }

        void EffectLibrary_SelectionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Stops any pending hover preview first so its tick cannot fire after the commit. Acts
        /// only when the library is shown and exactly one item was executed, dispatching on the
        /// record's asset type id.
        /// </summary>
        void EffectsLibrary_BrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            if (_hoverTimer != null) _hoverTimer.Stop();

            if (ShowEffectLibrary && (e.ExecutedDbObjects.Count == 1))
            {
                IDbObject dbo = e.ExecutedDbObjects[0];
                if (dbo != null)
                {
                    if (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Filter"))
                    {
                        AddEffectImpl(dbo, true);
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                    {
                        AddTransitionImpl(dbo, true);
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                    {
                        AddEffectListImpl(dbo, true);
                    }
                }
            }
        }

        /// <summary>
        /// Hovering over a filter or transition shows its name and description, and hovering over
        /// an effect composition builds a summary; both restart the preview timer. A HoverRecord of
        /// uint.MaxValue means nothing is hovered; then nothing happens here, and an already
        /// running timer finds the same value on its tick and cancels the preview.
        /// </summary>
        void EffectsLibrary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HoverRecord")
            {
                IMediaLibraryModel library = sender as IMediaLibraryModel;
                uint record = library.HoverRecord;
                if (record != uint.MaxValue)
                {
                    IDbObject dbo = library.GetDbObject(record);
                    // Name and description come from the effect manager's operator description; if
                    // the record or the description cannot be found, ResetEffectDescription shows
                    // the category text instead.
                    if ((dbo.Record.AssetType == AssetDbHelper.GetTypeId("Filter")) ||
                        (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                        )
                    {
                        DbFxRecord rec = dbo.Record as DbFxRecord;
                        if (rec == null)
                        {
                            DbSubRecord srec = dbo.Record as DbSubRecord;
                            if (srec != null)
                            {
                                rec = srec.SuperRecord as DbFxRecord;
                            }
                        }
                        bool found = false;

                        if (rec != null)
                        {
                            OperatorId effectId = new OperatorId(rec.EngineGuid, rec.EffectGuid, rec.UIGuid);

                            IEffectManager manager = PublicInterface.Get<IEffectManager>();
                            if (manager != null)
                            {
                                IOperatorTypeDescription effectD;
                                effectD = manager.GetOperatorTypeDescription(effectId);
                                if (effectD != null)
                                {
                                    CurretEffectName = effectD.name;
                                    CurretEffectDescription = effectD.description;
                                    found = true;
                                }
                            }
                        }

                        if (!found)
                        {
                            ResetEffectDescription();
                        }

                        // The timer is created once, with a 250 ms interval at Send priority on
                        // the application dispatcher. Stop then Start restarts the countdown, so
                        // only an item the pointer rests on for 250 ms is previewed; hovering
                        // three items 100 ms apart previews only the last one.
                        _hoverLibrary = library;

                        if (_hoverTimer == null)
                        {
                            _hoverTimer = new System.Windows.Threading.DispatcherTimer(
                                System.Windows.Threading.DispatcherPriority.Send,
                                System.Windows.Application.Current.Dispatcher);
                            _hoverTimer.Interval = TimeSpan.FromMilliseconds(250);

                            _hoverTimer.Tick += new EventHandler(OnHoverTimerUp);
                        }

                        _hoverTimer.Stop();
                        _hoverTimer.Start();
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                    {
                        // Get name, description
                        CurretEffectName = dbo.Record.DisplayName;
                        // The description is the comment, a carriage return, the created label
                        // with the short modification date, then a carriage return, the effects
                        // label and the effect names. All but the last name get a trailing ", ",
                        // so ["Blur", "Glow"] yields "Blur, Glow"; the count check keeps the
                        // last-index read in range.
                        string description = dbo.Record.Comment + "\r";
                        description += System.Windows.Application.Current.Resources["MediaEditor.EffectComposition.Created"]?.ToString() 
                            + dbo.Record.ModificationTime.ToShortDateString();
                        // Get effects
                        List<string> effectNames = EffectCompositionModel.EffectNamesFromDBItem(dbo.Record.Guid);
                        if ((effectNames != null) && (effectNames.Count > 0))
                        {
                            description += "\r";
                            description += System.Windows.Application.Current.Resources["MediaEditor.EffectComposition.Effects"]?.ToString();
                            for (int index = 0; index < (effectNames.Count - 1); index++)
                            {
                                description += effectNames[index] + ", ";
                            }
                            description += effectNames[effectNames.Count - 1];
                        }
                        CurretEffectDescription = description;

                        _hoverLibrary = library;

                        if (_hoverTimer == null)
                        {
                            _hoverTimer = new System.Windows.Threading.DispatcherTimer(
                                System.Windows.Threading.DispatcherPriority.Send,
                                System.Windows.Application.Current.Dispatcher);
                            _hoverTimer.Interval = TimeSpan.FromMilliseconds(250);

                            _hoverTimer.Tick += new EventHandler(OnHoverTimerUp);
                        }

                        _hoverTimer.Stop();
                        _hoverTimer.Start();
                    }
                    else
                    {
                        // Other asset types reset the text and do not restart the preview timer.
                        ResetEffectDescription();
                    }
                }
            }
        }

        /// <summary>
        /// Stops the timer so each countdown fires once, then re-reads HoverRecord at fire time
        /// rather than using the record seen when the hover began. A filter, transition or
        /// composition still under the pointer is added with bCommit false, which only simulates
        /// it.
        /// </summary>
        private void OnHoverTimerUp(object sender, EventArgs e)
        {
            _hoverTimer.Stop();

            bool bCancelSimulation = true;

            if (_hoverLibrary != null)
            {
                if ((_hoverLibrary.HoverRecord != uint.MaxValue))
                {
                    IDbObject dbo = _hoverLibrary.GetDbObject(_hoverLibrary.HoverRecord);

                    if (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Filter"))
                    {
                        AddEffectImpl(dbo, false);
                        bCancelSimulation = false;
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                    {
                        AddTransitionImpl(dbo, false);
                        bCancelSimulation = false;
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                    {
                        AddEffectListImpl(dbo, false);
                        bCancelSimulation = false;
                    }
                }
            }

            // Cleared so a later tick without a new hover finds no library to preview from.
            _hoverLibrary = null;

            // When nothing was previewed on this tick but an earlier preview is still simulated,
            // the command sequence's simulation is cancelled and the flag reset.
            if (bCancelSimulation && _SimulatingAddEffect)
            {
                CommandSequence.CancelSimulation();
                _SimulatingAddEffect = false;
            }
        }

        /// <summary>
        /// Same routing as a library execute, for a single tapped item and without the one-item
        /// count check.
        /// </summary>
        private void EffectsLibrary_BrowserItemTapped(object sender, BrowserItemTappedEventArgs e)
        {
            if (_hoverTimer != null) _hoverTimer.Stop();

            if (ShowEffectLibrary)
            {
                IDbObject dbo = e.TappedDbObject;
                if (dbo != null)
                {
                    if (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Filter"))
                    {
                        AddEffectImpl(dbo, true);
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId("Transition"))
                    {
                        AddTransitionImpl(dbo, true);
                    }
                    else if (dbo.Record.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                    {
                        AddEffectListImpl(dbo, true);
                    }
                }
            }
        }

        /// <summary>
        /// Transition tabs load transition categories for the current video or audio side; all
        /// other tabs load filter categories plus the user's effect-composition category.
        /// </summary>
        public void RebuildFxCategories()
        {
            if ((_curEditEffect == CurEditEffectType.TransitionIn) || (_curEditEffect == CurEditEffectType.TransitionOut))
            {
                uint transitionType = AssetDbHelper.GetTypeId("Transition");
                this.Categories = FxCategoriesCollection.GetCategories((_effectCategories == SourceCategories.Video) ? AssetDb.DbEffectTypeFlags.Video : AssetDb.DbEffectTypeFlags.Audio, transitionType, SelectCategoryCommand, FxTransitionsList, FxTransitionsAddon);
            }
            else
            {
                uint filterType = AssetDbHelper.GetTypeId("Filter");
                FxCategoriesCollection temp = FxCategoriesCollection.GetCategories((_effectCategories == SourceCategories.Video) ? AssetDb.DbEffectTypeFlags.Video : AssetDb.DbEffectTypeFlags.Audio, filterType, SelectCategoryCommand, FxCategoriesList, FxCategoriesAddon);
                // Add the users effect compositions
                temp.AddMyEffectCompositionsCategory(FxCategoriesMyEffectCompositions);
                this.Categories = temp;
            }
        }

        /// <summary>
        /// Commits the channel mixer and then rebuilds its stack from the current corrections.
        /// </summary>
        private void OnChannelMixerIsActiveChanged(object sender, EventArgs e)
        {
            AddChannelMixer(null, null, true);
            RebuildChannelMixerStackImpl(_effects.Corrections, _fxChannelMixer);
        }

        private void ExecuteSeek(object parameter)
        {
            double delta = 0.0;
            if (parameter is string)
            {
                delta = System.Convert.ToDouble(parameter as string);
            }
            else
            {
                return;
            }

            if (this.CurEditEffect == CurEditEffectType.TransitionIn)
            {
                // In fade-in editing, delta is an offset from _recIn: _recIn 100 and delta 20 give
                // UpdateFadeIn(120). Otherwise delta is the fade-out length, turned into a
                // duration from _fadeIn: _recOut 500, _fadeIn 120 and delta 30 give 350, which
                // UpdateFadeOut turns back into a fade-out start at 470.
                if (this.IsEditTransIn)
                    UpdateFadeIn((MTime)(delta + _recIn), false);
                else
                    UpdateFadeOut((MTime)(_recOut - delta - _fadeIn), false);
            }
        }

        /// <summary>
        /// Command to handle clicking on the red marks on the in/out slider.
        /// </summary>
        /// <param name="parameter">Time for new position</param>
        private void ExecuteMarkSeek(object parameter)
        {
            double t = 0.0;
            if (parameter is string)
            {
                t = System.Convert.ToDouble(parameter as string);
            }
            else
            {
                return;
            }

            // t is measured from the mark-in point and is moved to record time; for example,
            // _recIn 1000, _markIn 200 and t 250 give position 1050.
            this.SetPosition(t + _recIn - _markIn);
        }

        /// <summary>
        /// Looks up the clip's current track and index in the sequence and does nothing if it is
        /// not found. Simulate follows bChanging: true only previews the new duration, false
        /// commits it.
        /// </summary>
        private void InvokeTransitionUpdate(TransitionType type, MTime duration, bool bChanging)
        {
            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            if (cmdRegistry == null) return;
            ISequenceSetTransitionDurationCommand cmd =
                cmdRegistry.CreateCommand<ISequenceSetTransitionDurationCommand>();
            if (cmd == null) return;

            uint trackIndex;
            uint clipIndex;
            if (!_seq.GetTrackAndIndex(_source.ObjectId, out trackIndex, out clipIndex))
            {
                return;
            }
            cmd.ObjectIndex = clipIndex;
            cmd.TrackIndex = trackIndex;
            cmd.Type = type;
            cmd.Duration = duration;
            cmd.Simulate = bChanging;
            cmd.SetEditMode(SequenceEditMode.Overwrite);
            cmd.SetSequence(_seq.ObjectId);

            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Clamps the new fade-in point to the range from _recIn to _fadeOut, aligns it to the
        /// frame length and stores it, then sends its distance from _recIn as the fade-in duration.
        /// For example, _recIn 100, _fadeOut 400 and start 450 give 400 and a duration of 300.
        /// </summary>
        public void UpdateFadeIn(MTime start, bool bChanging)
        {
            start = (MTime)Math.Max(start, _recIn);
            start = (MTime)Math.Min(start, _fadeOut);
            start = start.Align(this.FrameLength);

            _fadeIn = start;

            InvokeTransitionUpdate(TransitionType.FadeIn, start - (MTime)_recIn, bChanging);

            UpdateSectionProperties();
        }

        /// <summary>
        /// The duration is measured from _fadeIn. The resulting start is clamped to the range from
        /// _fadeIn to _recOut and frame-aligned, and the fade-out length sent is _recOut minus that
        /// start; for example, _fadeIn 120, duration 350 and _recOut 500 send 30.
        /// </summary>
        public void UpdateFadeOut(MTime duration, bool bChanging)
        {
            MTime start = (MTime)(_fadeIn + duration);
            start = (MTime)Math.Min(start, _recOut);
            start = (MTime)Math.Max(start, _fadeIn);
            start = start.Align(this.FrameLength);

            _fadeOut = start;

            InvokeTransitionUpdate(TransitionType.FadeOut, (MTime)_recOut - start, bChanging);

            UpdateSectionProperties();
        }

        /// <summary>
        /// Refreshes every bound value that a fade change can move; the transition-specific values
        /// are raised only while a transition tab is current.
        /// </summary>
        private void UpdateSectionProperties()
        {
            OnPropertyChanged("RecIn");
            OnPropertyChanged("RecOut");
            OnPropertyChanged("RangeEnd");
            OnPropertyChanged("Duration");
            OnPropertyChanged("MarkIn");

            OnPropertyChanged("IntroStartTime");
            OnPropertyChanged("IntroDuration");
            OnPropertyChanged("EmphasisStartTime");
            OnPropertyChanged("EmphasisDuration");
            OnPropertyChanged("ExtroStartTime");
            OnPropertyChanged("ExtroDuration");

            OnPropertyChanged("FrameRate");

            OnPropertyChanged("TransitionDuration");
            OnPropertyChanged("OpacityFadeIn") ;
            OnPropertyChanged("OpacityFadeOut");

            OnPropertyChanged("AdjustFadeIn");
            OnPropertyChanged("AdjustFadeOut");

            OnPropertyChanged("EffectsActive");
            OnPropertyChanged("HasEffect");

            if ((this.CurEditEffect == CurEditEffectType.TransitionIn) ||
				(this.CurEditEffect == CurEditEffectType.TransitionOut))
            {
                UpdateTransitionProperties() ;
            }
        }

        /// <summary>
        /// Announces the transition views' timing, alignment and overlap values so they re-read
        /// them after a fade or transition change.
        /// </summary>
        private void UpdateTransitionProperties()
        {
            OnPropertyChanged("TransitionPreClipDuration");
            OnPropertyChanged("TransitionPreClipRecIn");
            OnPropertyChanged("TransitionPreClipRecOut");
            OnPropertyChanged("TransitionPreClipTransitionStartTime");
            OnPropertyChanged("TransitionPreClipStillStartOrEndMoment");
            OnPropertyChanged("TransitionThumbDuration");
            OnPropertyChanged("TransitionDuration");
            OnPropertyChanged("TransitionIn");
            OnPropertyChanged("TransitionOut");
            OnPropertyChanged("TransitionNextClipDuration");
            OnPropertyChanged("TransitionNextClipRecIn");
            OnPropertyChanged("TransitionNextClipRecOut");
            OnPropertyChanged("TransitionNextClipTransitionEndTime");
            OnPropertyChanged("TransitionNextClipStillStartOrEndMoment");
            OnPropertyChanged("TransitionCTDuration");
            OnPropertyChanged("TransitionCTIn");
            OnPropertyChanged("CurrentTransitionAlignmentIndex");
            OnPropertyChanged("IsAlignmentComboBoxEnable");
            OnPropertyChanged("IsOverlap");
        }
    }
}
