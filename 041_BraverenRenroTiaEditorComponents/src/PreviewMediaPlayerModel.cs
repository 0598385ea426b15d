/*
 * A WPF preview player model that loads files, clips, track clips, EWP snapshots, documents or
 * asset database records into a nested player model and keeps a nested transport model bound to
 * it. Changes on the player are mirrored into this model's position, start/end range, full-screen
 * state and waveform. Changes on the transport push the position back to the player and record the
 * clip's mark-in/out in a history. That history is a dictionary plus an insertion-order list
 * capped at iHistoryEntries, stored as binary objects under SettingsSection. Initialize must run
 * before database records are previewed, because it obtains the asset type registry and the
 * command sequence. Shutdown pauses playback, saves the history, releases the player input, closes
 * any owned document and unhooks every handler it attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Delegates playback to M_Player and timeline controls (marks, position, range) to
    /// M_Transport. Both are created in the constructor and may be null, so many members test them
    /// before use.
    /// </summary>
    public class PreviewMediaPlayerModel : Model, IPreviewMediaPlayerModel
    {
        /// <summary>
        /// Created per instance in Initialize. Its CommandExecuted event sets eLastCommandExecuted,
        /// which Shutdown and SetClip(IDbObject) wait on.
        /// </summary>
        private ICommandSequence CommandSequence;

        public virtual string Description
        {
            get { return "Preview Media Player Model"; }
        }

        /// <summary>
        /// Must run before SetClip(IDbObject): this is where _assetTypeReg is filled, and that
        /// method calls it without a null check.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            ICommandSequenceManager commandSequenceManger = PublicInterface.Get<ICommandSequenceManager>();
            // Adding GetHashCode to the name gives each instance its own sequence. Command
            // notifications are dispatched on the WPF application dispatcher, so
            // Application.Current must be non-null when this runs.
            ICommandSequence cs = commandSequenceManger.CreateCommandSequence("Preview command sequence " + GetHashCode(), new WPFCommandNotificationDispatcher(System.Windows.Application.Current.Dispatcher));
            CommandSequence = cs;
            CommandSequence.CommandExecuted += OnCommandExecuted;

            _assetTypeReg = PublicInterface.Get<IAssetTypeRegistry>();
        }

        /// <summary>
		/// Save Settings
		/// Close the Document
		/// </summary>
        public override bool Shutdown()
        {
            // Playback is paused before the history is saved and the input is released, so the
            // player is not running while its source is cleared.
            if (M_Player != null && M_Player.Player != null)
            {
                M_Player.Player.Pause();
            }

            SaveSettings();

            // WaitOne blocks until eLastCommandExecuted is signaled. It is created signaled, and
            // OnCommandExecuted sets it after each command of the sequence.
            eLastCommandExecuted.WaitOne();

            if (M_Player != null && M_Player.Player != null)
            {
                // A loaded file is released with SetFile(""). Without a file, the clip input is
                // cleared with SetClip(null), which also releases document and clip sources.
                if (String.IsNullOrEmpty(_Filename))
                {
                    M_Player.SetClip(null);
                }
                else
                {
                    M_Player.SetFile("");
                }
            }
            if (_document != null)
            {
                // CloseDocument asks the document manager to close the document only when this
                // model owns it (_bCloseDocument). Otherwise it just drops the reference.
                CloseDocument();
            }

            // Every handler attached in Initialize and the constructor is detached here, so the
            // nested models and the command sequence stop calling into this instance.
            CommandSequence.CommandExecuted -= OnCommandExecuted;

            if (M_Player != null)
            {
                M_Player.PropertyChanged -= PlayerPropertyChanged;
            }
			
            if (M_Transport != null)
            {
                M_Transport.PropertyChanged -= TransportPropertyChanged;
            }

            if (null != ContentControlModel)
            {
                ContentControlModel.PropertyChanged -= OnContentControlModelPropertyChanged;
            }

            return (base.Shutdown());
        }

        /// <summary>
        /// _document is cleared even when the document is not owned, so a later SetDocument or
        /// TryEditAndPreviewPath sees no current document. Name is reset even when there was no
        /// document.
        /// </summary>
        public void CloseDocument()
        {
            if (_document != null)
            {
                if (_bCloseDocument)
                {
                    IDocumentManager docMngr = PublicInterface.Get<IDocumentManager>();
                    if (docMngr != null)
                    {
                        docMngr.CloseDocument(_document.DocumentId);
                    }
                }
                _document = null;
            }
            Name = "";
        }

        /// <summary>
        /// Restores the default preview state for the loaded media: marks span StartPos..EndPos
        /// with both mark states off. The source category is chosen from the media's streams; for
        /// example, video without audio gives Video, and media with neither falls back to AV.
        /// Setting SourceCategoryMode can write a history entry when ClipGuid is non-empty.
        /// </summary>
        private void ResetPreviewClipSettings()
        {
            if (M_Player != null && M_Transport != null)
            {
                M_Transport.MarkIn = M_Player.StartPos;
                M_Transport.MarkOut = M_Player.EndPos;
                M_Transport.MarkInState = false;
                M_Transport.MarkOutState = false;

                if (M_Player.IsVideo && M_Player.HasAudio)
                {
                    SourceCategoryMode = SourceCategories.AV;
                }
                else if (M_Player.IsVideo)
                {
                    SourceCategoryMode = SourceCategories.Video;
                }
                else if (M_Player.HasAudio)
                {
                    SourceCategoryMode = SourceCategories.Audio;
                }
                else
                {
                    SourceCategoryMode = SourceCategories.AV;
                }
            }
        }

        /// <summary>
        /// Previews a plain file path. Any previous file is released first, and an empty or null
        /// Filename only unloads. Clearing ClipGuid means transport changes caused here are not
        /// recorded in the mark history.
        /// </summary>
        public void SetFile(string Filename)
        {
            ClipGuid = Guid.Empty;

            // The earlier file is released only when one was loaded through this method, which
            // _Filename tracks.
            if (!string.IsNullOrEmpty(_Filename))
            {
                if (M_Player != null)
                {
                    M_Player.SetFile("");
                }
                _Filename = "";
            }

            if (!string.IsNullOrEmpty(Filename))
            {
                _Filename = Filename;
                // The second block uses M_Player and M_Transport without null checks, so both
                // nested models must exist whenever a non-empty file is passed.
                M_Player.SetFile(_Filename);
                // Rebinding the transport after each load is needed because M_Player.Player can be
                // a new player instance for the new source.
                M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable);
                M_Transport.IsPlayable = M_Player.IsPlayable;

                ResetPreviewClipSettings();

                Name = Filename;
            }
        }

        /// <summary>
        /// Returns null when doc is null or no IPlayerController is registered. Otherwise the
        /// controller decides which player settings fit the document.
        /// </summary>
        protected object GetCustomInfoForDocument(IDocument doc)
        {
            object customInfo = null;

            if (doc != null)
            {
                IPlayerController playerController = PublicInterface.Get<IPlayerController>();
                if (playerController != null)
                {
                    customInfo = playerController.GetDefaultCustomInfo(doc);
                }
            }
            return customInfo;
        }

        /// <summary>
        /// Forwards to the player, which takes sequence and track in the opposite order, and then
        /// rebinds the transport starting at firstSeekPos. ClipGuid and Name are left unchanged.
        /// </summary>
        public void SetTrack(ISequence sequence, ITrack track, MTime firstSeekPos, VideoFormat videoFormat, bool display3D, bool isMaskObjectPreviewMode, bool isShowWholeObject, bool isMaskObjectSemiTransparent, bool forceNew)
        {
            M_Player.SetTrack(track, sequence, firstSeekPos, videoFormat, display3D, isMaskObjectPreviewMode, isShowWholeObject,
            isMaskObjectSemiTransparent, forceNew);
            M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable, firstSeekPos);
            M_Transport.IsPlayable = M_Player.IsPlayable;
        }

        /// <summary>
        /// Switches the preview to a document and an edit path ID. Calling it again with the same
        /// pair does nothing, so repeated calls from the UI do not reload the player.
        /// </summary>
        public virtual void TryEditAndPreviewPath(IDocument doc, ID id, MTime initialPos)
        {
            if ((_document == doc) && (_editPathID == id)) return;

            IsFxClip = false;

            ClipGuid = Guid.Empty;

            // Documents arriving here are never owned, so CloseDocument only drops the reference
            // instead of closing them through the document manager.
            _bCloseDocument = false;

            if (_document != doc)
            {
                // PropertyChanging("Document") is raised before the field changes, so listeners
                // can still read the old document.
                this.OnPropertyChanging("Document");
                _document = doc;
                if (doc == null)
                {
                    // A null document only clears the player. The transport keeps its previous
                    // player binding and IsPlayable value.
                    M_Player.SetDocument(null);
                }
                else
                {
                    object customInfo = GetCustomInfoForDocument(doc);

                    // With an assigned initialPos, both player and transport start there;
                    // otherwise each uses its own default start.
                    if (initialPos.IsAssigned)
                    {
                        M_Player.SetDocument(doc, null, initialPos, customInfo);
                        M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable, initialPos);
                    }
                    else
                    {
                        M_Player.SetDocument(doc, customInfo);
                        M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable);
                    }
                    M_Transport.IsPlayable = M_Player.IsPlayable;
                }
            }

            if (_editPathID != id)
                _editPathID = id;

            // Raised whenever the document or the ID changed, because the early return above
            // filters out calls where neither changed.
            OnPropertyChanged("PathDocumentAndID");
        }

        /// <summary>
        /// Same pattern as SetTrack: the player loads the colour-grade clip, then the transport is
        /// rebound at firstSeekPos and takes over the playable flag.
        /// </summary>
        public void SetColorGradeClip(ITrack track, IBaseClip clip, VideoFormat videoFormat, MTime firstSeekPos, bool forceNew)
        {
            M_Player.SetColorGradeClip(track, clip, videoFormat, firstSeekPos, forceNew);
            M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable, firstSeekPos);
            M_Transport.IsPlayable = M_Player.IsPlayable;
        }

        /// <summary>
        /// Core document loader for all SetDocument overloads. Nothing is loaded when M_Player or
        /// document is null, though IsFxClip and ClipGuid are reset before that test.
        /// bCloseDocument makes this model the owner, so CloseDocument later closes the document
        /// through the document manager.
        /// </summary>
        public void SetDocument(IDocument document, object customPlayerInfo, bool bCloseDocument, MTime initialPos)
        {
            IsFxClip = false;

            ClipGuid = Guid.Empty;

            if ((M_Player != null) && (document != null))
            {
                _bCloseDocument = bCloseDocument;
                _document = document;
                Name = "";
                // An Auto display mode on the player is replaced by the transport's current mode
                // before loading, so the document opens in a concrete mode.
                if (M_Player.PlaybackDisplayMode == PlaybackDisplayMode.Auto)
                {
                    M_Player.PlaybackDisplayMode = M_Transport.PlaybackDisplayMode;
                }

                if (initialPos.IsAssigned)
                {
                    M_Player.SetDocument(document, null, initialPos, customPlayerInfo);
                    M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable, initialPos);
                }
                else
                {
                    M_Player.SetDocument(document, customPlayerInfo);
                    M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable);
                }
                
				M_Transport.IsPlayable = M_Player.IsPlayable;
                // Play() sets _bPlayScheduled when it is called before an asset has loaded. The
                // deferred request is honoured here, once the new document is bound.
                if (_bPlayScheduled)
                {
                    Play();
                    _bPlayScheduled = false;
                }

                // Without an initial position, the player is rewound to this model's mirrored
                // StartPos. StartPos may still hold the previous source's value if the player has
                // not yet reported a new one.
                if (!initialPos.IsAssigned)
                    M_Player.Player.Seek(StartPos, false);

            }
        }

        /// <summary>
        /// Convenience overloads: missing custom info comes from GetCustomInfoForDocument,
        /// ownership defaults to false, and the initial position stays unassigned.
        /// </summary>
        public void SetDocument(IDocument document, object customPlayerInfo, bool bCloseDocument)
        {
            this.SetDocument(document, customPlayerInfo, bCloseDocument, MTime.Unassigned);
        }

        public void SetDocument(IDocument document)
        {
            this.SetDocument(document, GetCustomInfoForDocument(document), false);
        }

        public void SetDocument(IDocument document, bool bCloseDocument)
        {
            this.SetDocument(document, GetCustomInfoForDocument(document), bCloseDocument);
        }

        public void SetDocument(IDocument document, object customPlayerInfo)
        {
            this.SetDocument(document, customPlayerInfo, false);
        }

        public void SetClip(IBaseClip Clip)
        {
            SetClip(Clip, MTime.Unassigned);
        }

        /// <summary>
        /// A null clip only clears the player, leaving the transport and Name as they were. An
        /// invalid clip, or a missing player, leaves everything unchanged.
        /// </summary>
        public void SetClip(IBaseClip Clip, MTime InitialPosition)
        {
            IsFxClip = false;

            if (Clip == null)
            {
                M_Player.SetClip(null);
                return;
            }

            if (Clip.Valid && M_Player != null)
            {
                // The player is cleared before the new clip is set, so the previous source is
                // released even when the same clip object is passed again.
                M_Player.SetClip(null);
                if (InitialPosition.IsUnassigned)
                {
                    M_Player.SetClip(Clip);
                }
                else
                {
                    M_Player.SetClip(Clip, InitialPosition);
                }
                M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable);
                M_Transport.IsPlayable = M_Player.IsPlayable;

                // The transport position is set after binding, which moves the player through
                // TransportPropertyChanged: to StartPos by default or to InitialPosition when
                // given.
                if (InitialPosition.IsUnassigned)
                {
                    M_Transport.Position = StartPos;
                }
                else
                {
                    M_Transport.Position = InitialPosition;
                }

                IMediaObject mediaObj = null;

                ICategories catClip = Clip.As<ICategories>();
                if (catClip != null)
                {
                    IMediaExtern extObj = Clip.As<IMediaExtern>();
                    if ((extObj != null) && (catClip != null))
                    {
                        // A clip whose categories include the Video flag is looked up as Video
                        // alone, so a clip with both streams names itself after its video media
                        // object.
                        SourceCategories category = catClip.Categories;
                        if ((category & SourceCategories.Video) > 0)
                        {
                            category = SourceCategories.Video;
                        }

                        mediaObj = extObj.GetMediaObject(category);
                    }
                }

                // Name prefers the file name of the media object's TargetPath, for example
                // "C:\media\take1.mp4" gives "take1.mp4". Clips without such an object use
                // Clip.Name.
                if (mediaObj != null)
                {
                    Name = Path.GetFileName(mediaObj.TargetPath);
                }
                else
                {
                    Name = Clip.Name;
                }
            }
        }

        /// <summary>
        /// Reports a "purchaseItem" user action carrying the record's PurchasedID with the
        /// "UIState=preview" tag. It does so only when the database object maps to a purchase item
        /// and an IPurchaseMusicManager is registered.
        /// </summary>
        private void PreviewTrackUserAction(IDbObject dbObject)
        {
            PurchaseMusicItem purchaseItem = PurchaseMusicItem.Create(dbObject);
            if (purchaseItem != null)
            {
                IPurchaseMusicManager purchaseMusicManager = PublicInterface.Get<IPurchaseMusicManager>();
                if (purchaseMusicManager != null)
                {
                    List<string> items = new List<string>();
                    items.Add(dbObject.Record.PurchasedID);
                    purchaseMusicManager.TrackUserAction("purchaseItem", items, 0, "UIState=preview");
                }
            }
        }

        /// <summary>
        /// Previews an asset database record. The steps are: clear the previous document; open a
        /// new document when the asset type options allow it; mark unsupported types as unplayable;
        /// then set ClipGuid and restore the stored marks. ClipGuid stays empty until the end, so
        /// transport changes made while loading are not written into the history for this record.
        /// </summary>
        public void SetClip(IDbObject dbObject)
        {
            // Computed first because two later branches test it: purchase items only open a
            // document and touch settings when IsHttpWebConnection is true.
            PurchaseMusicItem purchaseItem = PurchaseMusicItem.Create(dbObject);

            IsFxClip = false;

            // Blocks until eLastCommandExecuted is signaled, before the current document is torn
            // down.
            eLastCommandExecuted.WaitOne();

            // The player clip is cleared before CloseDocument, so the player no longer references
            // the document when the document manager closes it.
            if (_document != null)
            {
                if (M_Player != null)
                {
                    M_Player.SetClip(null);
                }
                CloseDocument();
            }

            ClipGuid = Guid.Empty;

            // A null record or a missing player stops here, after the old document was closed and
            // ClipGuid cleared, so the preview is left empty.
            if ((dbObject == null) || (dbObject.Record == null) || (M_Player == null)) return;

            // The history is reloaded from settings before it is read for initialPos, so entries
            // written by other instances with the same SettingsSection are seen.
            LoadSettings();

            DbRecord rec = dbObject.Record;

            // Asset type options are a bit set from the registry. Only records whose options share
            // a bit with 768 get a playable document; the others go straight to the playability
            // check below.
            int assetTypeOpt = (int)_assetTypeReg.GetAssetTypeOptions(rec.AssetType);
            if ((assetTypeOpt & 768) != 0)
            {
                IDocumentManager docMngr = PublicInterface.Get<IDocumentManager>();
                if (docMngr != null)
                {
                    IDocument doc = null;

                    // Sub-records are resolved to their super record, which decides the asset type
                    // and the FX kind. A sub-record without a super record ends the method with no
                    // document and ClipGuid left empty.
                    DbRecord superRecord = rec;
                    DbSubRecord subRecord = rec as DbSubRecord;
                    if (subRecord != null)
                        superRecord = subRecord.SuperRecord;
                    if (superRecord == null) return;

                    // IsFxClip turns transport mark-in/out off for FX records, whatever
                    // EnableMarkInOut is set to.
                    IsFxClip = superRecord is DbFxRecord;

                    if ((superRecord.AssetType == _assetTypeReg.GetTypeIdByName("Transition")) ||
                        (superRecord.AssetType == _assetTypeReg.GetTypeIdByName("Filter")))
                    {
                        DbFxRecord fxRecord = superRecord as DbFxRecord;
                        // The effect stage is the first element of the sub-record's ID path. For
                        // example, a sub-record with SubIdPath [2, 5] opens stage 2, and a
                        // top-level FX record opens stage 0.
                        int effectStage = (subRecord == null) ? 0 : subRecord.SubIdPath[0];

                        uint newDocumentId = docMngr.NewPlayableFXDocument(fxRecord.EngineGuid, fxRecord.EffectGuid, fxRecord.UIGuid, effectStage);
                        doc = docMngr.GetDocument(newDocumentId);
                    }
                    else if (superRecord.AssetType == _assetTypeReg.GetTypeIdByName(EffectCompositionModel.AssetTypeString))
                    {
                        uint newDocumentId = docMngr.NewPlayableFXCollectionDocument(superRecord.Guid);
                        doc = docMngr.GetDocument(newDocumentId);
                    }
                    else if (subRecord != null)
                    {
                        // Other sub-records open read-only at their path inside the super record.
                        // Plain records open read-only by GUID, except purchase items that are not
                        // HTTP web connections, which get no document.
                        doc = docMngr.OpenReadOnlyDocument(subRecord.SuperRecordId, subRecord.SubIdPath);
                    }
                    else if (purchaseItem == null || purchaseItem.IsHttpWebConnection())
                    {
                        doc = docMngr.OpenReadOnlyDocument(dbObject.Record.Guid);
                    }

                    if (doc != null)
                    {
                        MTime initialPos = MTime.Unassigned;

                        // A stored Position from this record's history entry becomes the start
                        // position, so a preview reopens where it was left.
                        if (!String.IsNullOrEmpty(SettingsSection) && (rec.Guid != Guid.Empty) && (mapMarkInOut != null) && (mapMarkInOut.ContainsKey(rec.Guid)))
                        {
                            initialPos = mapMarkInOut[rec.Guid].Position;
                        }

                        object customInfoObj = GetCustomInfoForDocument(doc);
                        CustomPlayerInfo customInfo = (CustomPlayerInfo)customInfoObj;
                        if ((customInfo != null) && (customInfo.PType == PlayerType.AssetPlayer))
                        {
                            // IgnoreFirstMenu is set only around SetDocument for asset-player
                            // documents and is reset right after, so it affects only the initial
                            // load.
                            M_Player.IgnoreFirstMenu = true;

                            if (initialPos.IsAssigned)
                            {
                                // Documents created here are owned (bCloseDocument true), so the
                                // next CloseDocument, including the one at the top of this method,
                                // closes them.
                                SetDocument(doc, customInfoObj, true, initialPos);
                            }
                            else
                            {
                                SetDocument(doc, customInfoObj, true);
                            }

                            M_Player.IgnoreFirstMenu = false;
                        }
                        else
                        {
                            if (initialPos.IsAssigned)
                            {
                                SetDocument(doc, customInfoObj, true, initialPos);
                            }
                            else
                            {
                                SetDocument(doc, customInfoObj, true);
                            }
                        }
                    }
                }
            }

            // Records whose options lack bit 256 are still shown, but both player and transport
            // are marked unplayable.
            int allowedTypes = 256;
            if ((assetTypeOpt & allowedTypes) == 0)
            {
                //Not all asset types are supported by IPreviewMediaPlayer. In case of FXCompositions, effects, 
                //title (and others) we are still using IPreviewMediaPlayer but we don't support SetClip then.
                //For all remaining unsupported asset types, we call SetClip nevertheless (which will end up in 
                //an empty black window) and set IsPlayable to false.
                M_Player.IsPlayable = false;
                if (M_Transport != null)
                    M_Transport.IsPlayable = M_Player.IsPlayable;
            }           

            // ClipGuid is set only now, so history updates from this point on belong to the new
            // record. Setting it also notifies listeners before DBAssetTypeName is filled.
            ClipGuid = rec.Guid;
            DBAssetTypeName = _assetTypeReg.GetTypeNameById(rec.AssetType);

            // The history is saved and then this record's marks and category are restored.
            // Purchase items without an HTTP web connection skip this and keep the current
            // transport marks.
            if (purchaseItem == null || purchaseItem.IsHttpWebConnection())
            {
                SaveSettings();

                ReadPreviewClipSettings();
            }

            // Listeners rebind to the nested models and recheck IsMarkInOutEnabled once the new
            // record is fully loaded.
            OnPropertyChanged("M_Player");
            OnPropertyChanged("M_Transport");

            OnPropertyChanged("IsMarkInOutEnabled");

            Name = rec.DisplayName;
  
        }

        /// <summary>
        /// Plays a clip in the context of its track; with bEntireTrackToPlay the player receives
        /// the whole track. The initial position stays unassigned.
        /// </summary>
        public void SetClip(ITrack track, IBaseClip clip, bool bEntireTrackToPlay = false)
        {
            SetClip(track, clip, MTime.Unassigned, bEntireTrackToPlay);
        }

        public void SetClip(ITrack track, IBaseClip clip, MTime InitialPosition, bool bEntireTrackToPlay = false)
        {
            IsFxClip = false;

            // A missing track or clip clears the player's EWP input and the Name, leaving the
            // transport binding as it was.
            if ((track == null) || (clip == null))
            {
                M_Player.SetEWPInput(null, null);
                Name = "";
                return;
            }

            // Follows SetClip(IBaseClip, MTime): clear, load at the default or given position,
            // rebind the transport, set its position, then derive Name from the media file.
            if (clip.Valid && M_Player != null)
            {
                M_Player.SetClip(null);
                if (InitialPosition.IsUnassigned)
                {
                    M_Player.SetClip(track, clip, bEntireTrackToPlay);
                }
                else
                {
                    M_Player.SetClip(track, clip, InitialPosition, bEntireTrackToPlay);
                }
                M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable);
                M_Transport.IsPlayable = M_Player.IsPlayable;

                if (InitialPosition.IsUnassigned)
                {
                    M_Transport.Position = StartPos;
                }
                else
                {
                    M_Transport.Position = InitialPosition;
                }

                IMediaObject mediaObj = null;

                ICategories catClip = clip.As<ICategories>();
                if (catClip != null)
                {
                    IMediaExtern extObj = clip.As<IMediaExtern>();
                    if ((extObj != null) && (catClip != null))
                    {
                        SourceCategories category = catClip.Categories;
                        if ((category & SourceCategories.Video) > 0)
                        {
                            category = SourceCategories.Video;
                        }

                        mediaObj = extObj.GetMediaObject(category);
                    }
                }

                if (mediaObj != null)
                {
                    Name = Path.GetFileName(mediaObj.TargetPath);
                }
                else
                {
                    Name = clip.Name;
                }
            }
        }

        public void SetEWPInput(IObjectSnapshot iEWP, IBaseClip iBC)
        {
            this.SetEWPInput(iEWP, iBC, MTime.Unassigned);
        }

        /// <summary>
        /// Loads an EWP object snapshot together with its clip. A null snapshot or clip clears the
        /// player input and Name; an invalid clip or a missing player changes nothing else.
        /// </summary>
        public void SetEWPInput(IObjectSnapshot iEWP, IBaseClip Clip, MTime InitialPosition)
        {
            IsFxClip = false;

            if (iEWP == null || Clip == null)
            {
                M_Player.SetEWPInput(null, null);
                Name = "";
                return;
            }

            if (Clip.Valid && M_Player != null)
            {
                M_Player.SetClip(null);
                // Loading follows SetClip: clear first, then load with or without an initial
                // position, then rebind the transport and derive Name.
                if (InitialPosition.IsUnassigned)
                    M_Player.SetEWPInput(iEWP, Clip);
                else
                    M_Player.SetEWPInput(iEWP, Clip, InitialPosition);
                M_Transport.SetPlayer(M_Player.Player, M_Player.IsPlayable);
                M_Transport.IsPlayable = M_Player.IsPlayable;

                if (InitialPosition.IsUnassigned)
                    M_Transport.Position = StartPos;
                else
                    M_Transport.Position = InitialPosition;

                IMediaObject mediaObj = null;

                ICategories catClip = Clip.As<ICategories>();
                if (catClip != null)
                {
                    IMediaExtern extObj = Clip.As<IMediaExtern>();
                    if ((extObj != null) && (catClip != null))
                    {
                        SourceCategories category = catClip.Categories;
                        if ((category & SourceCategories.Video) > 0)
                        {
                            category = SourceCategories.Video;
                        }

                        mediaObj = extObj.GetMediaObject(category);
                    }
                }

                if (mediaObj != null)
                {
                    Name = Path.GetFileName(mediaObj.TargetPath);
                }
                else
                {
                    Name = Clip.Name;
                }
            }
        }

        Guid _clipGuid = Guid.Empty;
        /// <summary>
        /// Identifies the database record being previewed and keys the mark history. Guid.Empty
        /// means nothing is recorded; it also clears DBAssetTypeName, so ReadPreviewClipSettings
        /// backs that name up before blanking ClipGuid.
        /// </summary>
        public Guid ClipGuid
        {
            get
            {
                return _clipGuid;
            }
            set
            {
                if (value != _clipGuid)
                {
                    _clipGuid = value;
                    OnPropertyChanged("ClipGuid");
                    if (_clipGuid == Guid.Empty)
                    {
                        DBAssetTypeName = "";
                    }
                }
            }
        }

        string _DBAssetTypeName = "";
        /// <summary>
        /// Asset type name of the previewed record, looked up in the registry by
        /// SetClip(IDbObject). Only this class and derived classes can set it.
        /// </summary>
        public string DBAssetTypeName
        {
            get
            {
                return _DBAssetTypeName;
            }
            protected set
            {
                if (value != _DBAssetTypeName)
                {
                    _DBAssetTypeName = value;
                    OnPropertyChanged("DBAssetTypeName");
                }
            }
        }

        /// <summary>
        /// Starts playback, rewinding when playback stopped within one frame of the end. For
        /// example, with EndPos 10.0, FrameLength 0.04 and Position 9.97, 9.97 &gt;= 9.96 holds and
        /// playback restarts from StartPos. If no asset is loaded yet, the request is stored for
        /// SetDocument.
        /// </summary>
        public void Play()
        {
            if (M_Player != null)
            {
                if (M_Player.IsAssetLoaded)
                {
                    if (!M_Player.IsPlaying)
                    {
                        if (M_Player.Position >= (M_Player.EndPos - M_Player.FrameLength))
                        {
                            M_Player.Position = M_Player.StartPos;
                        }
                    }
                    M_Player.Play();
                }
                else
                {
                    _bPlayScheduled = true;
                }
            }
        }

        /// <summary>
        /// Pauses without moving the position, so a later Play resumes from the same point.
        /// </summary>
        public virtual void Stop()
        {
            if (M_Player != null && M_Player.Player != null)
            {
                M_Player.Player.Pause();
            }

        }

        /// <summary>
        /// True when the current document was created for this preview and must be closed through
        /// the document manager by CloseDocument.
        /// </summary>
        private bool _bCloseDocument;

        /// <summary>
        /// Defaults used until the player reports StartPos and EndPos; they give Duration and the
        /// scale a non-empty range of 1.0.
        /// </summary>
        private MTime _startPos = MTime.Zero;
        private MTime _endPos = new MTime(1.0);

        private bool _isJumpToStartAllowed;
        public bool IsJumpToStartAllowed
        {
            get
            {
                return _isJumpToStartAllowed;
            }
            set
            {
                if (_isJumpToStartAllowed != value)
                {
                    _isJumpToStartAllowed = value;
                    OnPropertyChanged("IsJumpToStartAllowed");
                }
            }
        }

        private bool _isFxClip = false;
        /// <summary>
        /// Write-only flag. Each change recomputes the transport's EnableMarkInOut as
        /// _enableMarkInOut &amp;&amp; !_isFxClip and raises EnableMarkInOut, so listeners reread
        /// the combined state.
        /// </summary>
        private bool IsFxClip
        {
            set
            {
                if (_isFxClip != value)
                {
                    _isFxClip = value;
                    M_Transport.EnableMarkInOut = _enableMarkInOut && !_isFxClip;
                    OnPropertyChanged("EnableMarkInOut");
                }
            }
        }

        bool _enableMarkInOut;
        /// <summary>
        /// The requested mark-in/out setting. The transport receives it only while no FX clip is
        /// loaded, and the getter returns the request, not the transport's effective value.
        /// </summary>
        public bool EnableMarkInOut
        {
            get
            {
                return _enableMarkInOut;
            }
            set
            {
                if (_enableMarkInOut != value)
                {
                    _enableMarkInOut = value;
                    M_Transport.EnableMarkInOut = _enableMarkInOut && !_isFxClip;
                    OnPropertyChanged("EnableMarkInOut");
                }
            }
        }

        /// <summary>
        /// Set by Play when no asset is loaded, and consumed and cleared by the next SetDocument
        /// that loads a document.
        /// </summary>
        bool _bPlayScheduled = false;

        bool _IsPlaying = false;
        /// <summary>
        /// Mirrors the player's IsPlaying through PlayerPropertyChanged. When playback stops at the
        /// end and IsJumpToStartAllowed is true, the transport's player is moved back to its Start
        /// before listeners are notified.
        /// </summary>
        public virtual bool IsPlaying
        {
            get
            {
                return _IsPlaying;
            }
            set
            {
                if (value != _IsPlaying)
                {
                    _IsPlaying = value;
                    if (!_IsPlaying && IsPlayerAtEndPos && IsJumpToStartAllowed)
                    {
                        if (M_Player != null)
                        {
                            M_Transport.Player.Position = M_Transport.Player.Start;
                        }
                    }
                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        public bool IsAssetLoaded
        {
            get
            {
                return ((M_Player != null) && M_Player.IsAssetLoaded);
            }
        }

        /// <summary>
        /// Constructed disabled in the constructor. Its property changes are forwarded under the
        /// same names by OnContentControlModelPropertyChanged.
        /// </summary>
        protected EditorCanvasContentControlModel _contentControlModel;
        public virtual IEditorCanvasContentControlModel ContentControlModel
        {
            get
            {
                return _contentControlModel;
            }
        }

        protected ModelCommand _toggleAudioCmd;

        /// <summary>
        /// Visible timeline window, reset by ResetScale to span StartPos..EndPos whenever either
        /// changes.
        /// </summary>
        double _visibleStartTimeValue = 0;
        double _visibleTimespanValue = 0;

        Size _originalSize;

        /// <summary>
        /// Path loaded through SetFile. Shutdown and SetFile use it to tell a file source from a
        /// clip source.
        /// </summary>
        private string _Filename = "";

        /// <summary>
        /// Most entries kept in the mark history; UpdatePreviewClipSettings drops the oldest ones
        /// first once the list grows past this count.
        /// </summary>
        private const int iHistoryEntries = 1000;

        /// <summary>
        /// One history entry per clip GUID. It is marked serializable because it is written and
        /// read with ReadObjectBin/WriteObjectBin. MarkIn and MarkOut hold MInfinity and PInfinity
        /// when the marks sit on the clip bounds.
        /// </summary>
        [Serializable]
        public struct PreviewClipSettingsInfo
        {
            public MTime MarkIn;
            public MTime MarkOut;
            public SourceCategories SourceCategory;
            public MTime Position;
        }

        /// <summary>
        /// The dictionary holds the entries; the collection holds GUIDs in the order they were
        /// first added, so trimming can remove the oldest. A GUID can remain in the list after its
        /// entry is removed from the dictionary.
        /// </summary>
        Dictionary<Guid, PreviewClipSettingsInfo> mapMarkInOut = new Dictionary<Guid, PreviewClipSettingsInfo>();
        Collection<Guid> listMarkInOut = new Collection<Guid>();


        /// <summary>
        /// Last player position, filtered by PlayerPropertyChanged; out-of-range values are stored
        /// as zero.
        /// </summary>
        protected MTime _position = MTime.Zero;

        string _SettingsSection = "";

        private MTime _previewPosition = MTime.Zero;
        /// <summary>
        /// Width of the waveform preview window around the playhead, used to compute
        /// PreviewPosition.
        /// </summary>
        private MTime _previewTimeSpan = new MTime(2.0); 

        IWaveData _wavData;

        private SourceCategories _sourceCategoryMode = SourceCategories.AV;

        private bool _enableWavePreviewScrubZoom;

        /// <summary>
        /// Creates the player and transport through ClassTypeImplementingInterface, registers them
        /// as nested models and subscribes to their changes. The defaults set at the end go through
        /// the property setters, so their change notifications are raised at construction.
        /// </summary>
        public PreviewMediaPlayerModel()
        {
            _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
            if (_M_Player != null)
            {
                AddNestedModel(_M_Player as Model);
                M_Player.PropertyChanged += PlayerPropertyChanged;
                // The player is told to force rescaling for preview output.
                M_Player.ForceRescaleForPreview = true;
            }

            _M_Transport = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
            if (_M_Transport != null)
            {
                AddNestedModel(_M_Transport as Model);
                M_Transport.PropertyChanged += TransportPropertyChanged;
            }

            _toggleAudioCmd = new ModelCommand(ExecuteToggleAudio, null);

            _contentControlModel = new EditorCanvasContentControlModel();
            if (null != ContentControlModel)
            {
                ContentControlModel.IsEnable = false;
                ContentControlModel.PropertyChanged += OnContentControlModelPropertyChanged;
            }

            EnableWavePreviewScrubZoom = true;
            IsJumpToStartAllowed = true;

            // The setter also writes M_Transport.EnableMarkInOut, so this line expects the
            // transport to have been created above.
            EnableMarkInOut = true;
        }

        //Used to sync
        System.Threading.EventWaitHandle eLastCommandExecuted = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset);
        /// <summary>
        /// Handler for the command sequence created in Initialize. The finally block sets
        /// eLastCommandExecuted even if reading the command info throws, so a thread blocked in
        /// WaitOne is released.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            try
            {
                ICommandInfo cmdInfo = e.CustomCommandInfo;
            }
            finally
            {
                eLastCommandExecuted.Set();
            }
        }

        /// <summary>
        /// Keeps this model's mirrored player state up to date and re-raises selected player
        /// notifications under this model's own names.
        /// </summary>
        protected virtual void PlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsPlaying":
                    IsPlaying = this.M_Player.IsPlaying;
                    break;
                case "Position":
                    if (_position != M_Player.Position)
                    {
                        // Positions outside the range are treated as zero. If _position is already
                        // zero, nothing is raised, so repeated out-of-range reports stay silent.
                        if ((M_Player.Position.Seconds < -10000000) || (M_Player.Position.Seconds > 10000000)) // +-115 days
                        {
                            if (_position == 0)
                                break;
                            _position = MTime.Zero;
                        }
                        else
                            _position = M_Player.Position;

                        OnPropertyChanged("Position");

                        // Centres the preview window on the playhead and keeps it inside the clip.
                        // For example, with PreviewTimeSpan 2.0, StartPos 0 and EndPos 10:
                        // position 5 gives 4, position 0.5 gives -0.5 clamped to 0, and position
                        // 9.5 gives 8.5 clamped to 8.
                        double visibleStartTimeValue = (double)_position - (PreviewTimeSpan / 2.0);
                        if (visibleStartTimeValue < StartPos.Seconds)
                            visibleStartTimeValue = StartPos.Seconds;

                        if (visibleStartTimeValue > EndPos.Seconds - PreviewTimeSpan)
                            visibleStartTimeValue = EndPos.Seconds - PreviewTimeSpan;

                        PreviewPosition = visibleStartTimeValue;
                    }
                    break;
                case "StartPos":
                    StartPos = M_Player.StartPos;
                    break;
                case "EndPos":
                    EndPos = M_Player.EndPos;
                    break;
                case "OriginalSize":
                    OriginalSize = M_Player.OriginalSize;
                    break;
                // A new clip rebuilds the waveform. A switch out of video mode rebuilds it only
                // when none is loaded yet.
                case "Clip":
                    RefreshWaveform();
                    break;
                case "VideoMode":
                    if ((_wavData == null) && !M_Player.VideoMode)
                    {
                        RefreshWaveform();
                    }
                    break;
                case "IsFullScreen":
                    OnPropertyChanged("IsFullScreen");
                    break;
                // Playability can change after loading, so the transport's flag is refreshed from
                // the player.
                case "IsPlayable":
                    if (this.M_Transport != null)
                        this.M_Transport.IsPlayable = this.M_Player.IsPlayable;
                    break;
                case "IsAssetLoaded":
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// An infinite start is stored as 0. Each assignment raises StartPos and Duration and calls
        /// ResetScale, even when the value did not change.
        /// </summary>
        public MTime StartPos
        {
            get
            {
                return _startPos;
            }
            set
            {
                _startPos = value.IsInfinity ? 0 : value;
                OnPropertyChanged("StartPos");
                OnPropertyChanged("Duration");
                ResetScale();
            }
        }

        /// <summary>
        /// Same as StartPos: an infinite end becomes 0, and every assignment notifies and rescales
        /// the transport range and the visible window.
        /// </summary>
        public MTime EndPos
        {
            get
            {
                return _endPos;
            }
            set
            {
                _endPos = value.IsInfinity ? 0 : value;
                OnPropertyChanged("EndPos");
                OnPropertyChanged("Duration");
                ResetScale(); 
            }
        }

        public bool IsFullScreen
        {
            get
            {
                return (M_Player != null) && M_Player.IsFullScreen;
            }
            set
            {
                if (M_Player != null)
                {
                    M_Player.IsFullScreen = value;
                }
            }
        }

        /// <summary>
        /// Writes the underlying player directly. This model's StartPos follows only when the
        /// player model reports a StartPos change.
        /// </summary>
        public void SetPlayerStart(MTime startPos)
        {
            M_Player.Player.Start = startPos;
        }

        public void SetPlayerEnd(MTime endPos)
        {
            M_Player.Player.End = endPos;
        }

        /// <summary>
        /// These flags are false when no transport exists, and otherwise come straight from the
        /// transport.
        /// </summary>
        public bool IsPlayerAtStartPos
        {
            get
            {
                return ((M_Transport != null) && M_Transport.IsPlayerAtStartPos);
            }
        }

        public bool IsPlayerAtEndPos
        {
            get
            {
                return ((M_Transport != null) && M_Transport.IsPlayerAtEndPos);
            }
        }

        public bool IsScrubbing
        {
            get
            {
                return ((M_Transport != null) && M_Transport.IsScrubbing);
            }
            set
            {
                if (M_Transport != null)
                {
                    M_Transport.IsScrubbing = value;
                }
            }
        }

        /// <summary>
        /// True only for the PS_Stereo_Hardware display mode. Listeners are notified when the
        /// transport reports a PlaybackDisplayMode change.
        /// </summary>
        public bool IsHardwareModeActive
        {
            get
            {
                return ((M_Transport != null) && (M_Transport.PlaybackDisplayMode == PlaybackDisplayMode.PS_Stereo_Hardware));
            }
        }

        /// <summary>
        /// Computed from the mirrored bounds; for example, StartPos 2 and EndPos 12 give 10. It is
        /// re-raised whenever either bound is set.
        /// </summary>
        public MTime Duration
        {
            get
            {
                return (_endPos - _startPos);
            }
        }

        /// <summary>
        /// Each change is recorded in the history for the current ClipGuid before listeners are
        /// notified. Assigning the current value does nothing.
        /// </summary>
        public SourceCategories SourceCategoryMode
        {
            get
            {
                return _sourceCategoryMode;
            }
            set
            {
                if (_sourceCategoryMode != value)
                {
                    _sourceCategoryMode = value;
                    UpdatePreviewClipSettings();
                    OnPropertyChanged("SourceCategoryMode");
                }
            }
        }
        

        public ICommand ToggleAudioCommand 
        {
            get
            {
                return _toggleAudioCmd;
            }
        }
        
        /// <summary>
        /// Toggles mute directly on the underlying player, so M_Player and its Player must exist
        /// when the command runs.
        /// </summary>
        protected void ExecuteToggleAudio(Object parameter)
        { 
            M_Player.Player.Mute = !M_Player.Player.Mute;
        }

        /// <summary>
        /// Makes the transport range and the visible window cover the whole clip. For example,
        /// StartPos 1 and EndPos 7 give a range of 1..7 and a visible window starting at 1 with
        /// width 6.
        /// </summary>
        protected void ResetScale()
        {
            M_Transport.Range_Start = StartPos;
            M_Transport.Range_End = EndPos;

            this.VisibleStartTimeValue = StartPos;
            VisibleTimespanValue = EndPos - StartPos;
        }
        
        /// <summary>
        /// Used in the TimelineEWPPlayer class to align the start offset
        /// </summary>
        public double VisibleStartTimeValue
        {
            get
            {
                return _visibleStartTimeValue;
            }
            set
            {
                if (_visibleStartTimeValue != value)
                {
                    _visibleStartTimeValue = value;
                    OnPropertyChanged("VisibleStartTimeValue");
                }
            }
        }

        public double VisibleTimespanValue
        {
            get
            {
                return _visibleTimespanValue;
            }
            set
            {
                if (_visibleTimespanValue != value)
                {
                    _visibleTimespanValue = value;
                    OnPropertyChanged("VisibleTimespanValue");
                }
            }
        }

        /// <summary>
        /// Pass-through to the transport; change notices for MarkIn and MarkOut come from
        /// TransportPropertyChanged.
        /// </summary>
        public MTime MarkIn
        {
            get
            {
                return M_Transport.MarkIn;
            }
            set
            {
                M_Transport.MarkIn = value;
            }
        }

        public MTime MarkOut
        {
            get
            {
                return M_Transport.MarkOut;
            }
            set
            {
                M_Transport.MarkOut = value;
            }
        }

        public Size OriginalSize 
        {
            get
            {
                return _originalSize; 
            }
            set
            {
                if (_originalSize != value)
                {
                    _originalSize = value;
                    OnPropertyChanged("OriginalSize");
                }
            }
        }

        /// <summary>
        /// Pass-through with no null check, so a transport is required.
        /// </summary>
        public bool IsAudioScrubbing
        {
            get
            {
                return (M_Transport.IsAudioScrubbing);
            }
            set
            {
                M_Transport.IsAudioScrubbing = value;
            }
        }

        /// <summary>
        /// Transport changes are written into the mark history, and the position is pushed to the
        /// player. Mark-state and set-mark events are also saved to settings at once.
        /// </summary>
        protected virtual void TransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ITransportModel transport = sender as ITransportModel;

            switch (e.PropertyName)
            {
                // History is updated before the player is moved, so the stored Position matches
                // the transport value that caused the change.
                case "Position":
                    UpdatePreviewClipSettings();
                    M_Player.Position = transport.Position;
                    break;
                case "MarkIn":
                    UpdatePreviewClipSettings();
                    OnPropertyChanged("MarkIn");
                    break;
                case "MarkOut":
                    UpdatePreviewClipSettings();
                    OnPropertyChanged("MarkOut");
                    break;
                case "IsPlayerAtEndPos":
                    OnPropertyChanged("IsPlayerAtEndPos");
                    break;
                case "IsScrubbing":
                    OnPropertyChanged("IsScrubbing");
                    break;
                // Explicit mark actions are saved at once and re-raised under the same event name.
                case "MarkInState":
                case "MarkOutState":
                case "SetMarkIn":
                case "SetMarkOut":
                case "SetMarkInOut":
                    UpdatePreviewClipSettings();
                    SaveSettings();
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "OnSeek":
                    OnPropertyChanged("OnSeek");
                    break;
                case "PlaybackDisplayMode":
                    OnPropertyChanged("IsHardwareModeActive");
                    break;
            }
        }

        /// <summary>
        /// A null or empty value keeps the current section but still raises the notification. A new
        /// non-empty section replaces the in-memory history with the one stored under it.
        /// </summary>
        public string SettingsSection
        {
            get
            {
                return _SettingsSection;
            }
            set
            {
                if (!String.IsNullOrEmpty(value) && (_SettingsSection != value))
                {
                    _SettingsSection = value;
                    LoadSettings();
                }
                OnPropertyChanged("SettingsSection");
            }
        }

        /// <summary>
        /// Sets marks from raw values, with NaN meaning "leave unchanged". MarkIn is limited to one
        /// frame before End, and when only MarkIn is given MarkOut is pushed to stay at least one
        /// frame later. For example, End 10.0, FrameLength 0.04, MarkIn 12, MarkOut NaN and a
        /// current MarkOut of 5 give MarkIn 9.96 and MarkOut 10.0. MarkOut is handled the same way
        /// against Start.
        /// </summary>
        public virtual void SetMarkInOut(double MarkIn, double MarkOut, bool Simulation)
        {
            if (!double.IsNaN(MarkIn))
            {
                MTime min = Math.Min(MarkIn, M_Transport.Player.End - M_Transport.FrameLength);

                if (double.IsNaN(MarkOut))
                {
                    if (M_Transport.MarkOut < (min + M_Transport.FrameLength))
                    {
                        //Push MarkOut
                        M_Transport.MarkOut = min + M_Transport.FrameLength;
                    }
                }

                M_Transport.MarkIn = min;

                // In simulation the transport is moved to the unclamped value and the mark follows
                // the resulting transport position. Nothing is saved in that mode.
                if (Simulation)
                {
                    M_Transport.Position = new MTime(MarkIn);
                    M_Transport.MarkIn = M_Transport.Position;
                }
            }

            if (!double.IsNaN(MarkOut))
            {
                MTime max = Math.Max(MarkOut, M_Transport.Player.Start + M_Transport.FrameLength);

                if (double.IsNaN(MarkIn))
                {
                    if (M_Transport.MarkIn > (max - M_Transport.FrameLength))
                    {
                        //Push MarkIn
                        M_Transport.MarkIn = max - M_Transport.FrameLength;
                    }
                }

                M_Transport.MarkOut = max;

                if (Simulation)
                {
                    M_Transport.Position = new MTime(MarkOut);
                    M_Transport.MarkOut = M_Transport.Position;
                }
            }

            // Only a final, non-simulated change is recorded in the history and written to
            // settings.
            if (!Simulation)
            {
                UpdatePreviewClipSettings();
                SaveSettings();
            }
        }

        /// <summary>
        /// Replaces the in-memory history with the stored one, or with empty collections when no
        /// value is stored. It does nothing when SettingsSection is empty.
        /// </summary>
        private void LoadSettings()
        {
            if (String.IsNullOrEmpty(SettingsSection))
            {
                return;
            }

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                mapMarkInOut = settings.ReadObjectBin<Dictionary<Guid, PreviewClipSettingsInfo>>(SettingsSection, "PreviewClipHistoryD", new Dictionary<Guid, PreviewClipSettingsInfo>());
                listMarkInOut = settings.ReadObjectBin<Collection<Guid>>(SettingsSection, "PreviewClipHistoryL", new Collection<Guid>());
            }

            // A null result for either value resets both, so the dictionary and the order list
            // start empty together.
            if (mapMarkInOut == null || listMarkInOut == null)
            {
                mapMarkInOut = new Dictionary<Guid, PreviewClipSettingsInfo>();
                listMarkInOut = new Collection<Guid>();                
            }
        }

        /// <summary>
        /// Writes both history values under SettingsSection; with no section set nothing is
        /// written, and the history exists only in memory.
        /// </summary>
        private void SaveSettings()
        {
            if (String.IsNullOrEmpty(SettingsSection))
            {
                return;
            }

            ISettings settings = PublicInterface.Get<ISettings>();
            if ((settings != null) && !String.IsNullOrEmpty(SettingsSection))
            {
                settings.WriteObjectBin(SettingsSection, "PreviewClipHistoryD", mapMarkInOut);
                settings.WriteObjectBin(SettingsSection, "PreviewClipHistoryL", listMarkInOut);
            }
        }

        /// <summary>
        /// Restores the stored marks and category for ClipGuid. Without a section, or with no entry
        /// for the clip, the defaults from ResetPreviewClipSettings apply. A stored mark that is
        /// infinite or outside StartPos..EndPos falls back to the bound with its state off.
        /// </summary>
        private void ReadPreviewClipSettings()
        {
            if (String.IsNullOrEmpty(SettingsSection))
            {
                ResetPreviewClipSettings();
            }
            else
            {
                if ((ClipGuid != Guid.Empty) && (mapMarkInOut != null) && (M_Transport != null) && mapMarkInOut.ContainsKey(ClipGuid))
                {
                    MTime MarkIn = mapMarkInOut[ClipGuid].MarkIn;
                    MTime MarkOut = mapMarkInOut[ClipGuid].MarkOut;
                    SourceCategories sourceCategory = mapMarkInOut[ClipGuid].SourceCategory;

                    //Backup
                    Guid bakGuid = this.ClipGuid;
                    string bakVal = this.DBAssetTypeName;
                    //avoid update puf (for position!)
                    ClipGuid = Guid.Empty;

                    // While ClipGuid is empty, the transport changes below reach
                    // UpdatePreviewClipSettings but are not recorded, so a partly restored entry
                    // cannot overwrite the stored one.
                    if (MarkIn.IsAssigned && !MarkIn.IsInfinity && (MarkIn >= StartPos) && (MarkIn <= EndPos))
                    {
                        M_Transport.MarkIn = MarkIn;
                        M_Transport.MarkInState = true;
                    }
                    else
                    {
                        M_Transport.MarkIn = StartPos;
                        M_Transport.MarkInState = false;
                    }

                    if (MarkOut.IsAssigned && !MarkOut.IsInfinity && (MarkOut >= StartPos) && (MarkOut <= EndPos))
                    {
                        M_Transport.MarkOut = MarkOut;
                        M_Transport.MarkOutState = true;
                    }
                    else
                    {
                        M_Transport.MarkOut = EndPos;
                        M_Transport.MarkOutState = false;
                    }

                    // Passing through None forces the setter's change path, so SourceCategoryMode
                    // is raised even when the stored category equals the current one.
                    SourceCategoryMode = SourceCategories.None;
                    SourceCategoryMode = sourceCategory;

                    //Restore
                    this.ClipGuid = bakGuid;
                    this.DBAssetTypeName = bakVal;
                }
                else
                {
                    ResetPreviewClipSettings();
                }
            }
        }

        /// <summary>
        /// Records the current marks, category and position under ClipGuid. Marks that sit on the
        /// clip bounds are stored as infinities. For example, StartPos 0, EndPos 10, MarkIn 0 and
        /// MarkOut 6 give MInfinity and 6. An existing entry is removed once both mark states are
        /// off; new entries are added whatever the states are.
        /// </summary>
        private void UpdatePreviewClipSettings()
        {
            if ((ClipGuid != Guid.Empty) && (M_Transport != null) && (M_Player != null))
            {
                PreviewClipSettingsInfo clipHistory = new PreviewClipSettingsInfo();

                clipHistory.MarkIn = (M_Transport.MarkIn == StartPos) ? MTime.MInfinity : M_Transport.MarkIn;
                clipHistory.MarkOut = (M_Transport.MarkOut == EndPos) ? MTime.PInfinity : M_Transport.MarkOut;

                clipHistory.SourceCategory = SourceCategoryMode;
                clipHistory.Position = M_Transport.Position;

                if (mapMarkInOut.ContainsKey(ClipGuid))
                {
                    if (!M_Transport.MarkInState && !M_Transport.MarkOutState)
                    {
                        mapMarkInOut.Remove(ClipGuid);
                    }
                    else
                    {
                        mapMarkInOut[ClipGuid] = clipHistory;
                    }
                }
                else
                {
                    mapMarkInOut.Add(ClipGuid, clipHistory);
                    if (!listMarkInOut.Contains(ClipGuid))
                    {
                        listMarkInOut.Add(ClipGuid);
                    }

                    // Trimming removes the oldest GUIDs from the list together with their entries.
                    // With 1000 allowed, adding the 1001st clip drops the first one.
                    while (listMarkInOut.Count > iHistoryEntries)
                    {
                        mapMarkInOut.Remove(listMarkInOut[0]);
                        listMarkInOut.RemoveAt(0);
                    }
                }
            }
        }

        public virtual void Seek(MTime pos)
        {
            Seek(pos, 0, false);
        }

        /// <summary>
        /// Seeks only through the transport; with no transport the call does nothing.
        /// </summary>
        public void Seek(MTime pos, int seekId, bool bFirstSeek)
        {
            if (M_Transport != null)
            {
                M_Transport.Seek(pos, seekId, bFirstSeek);
            }

        }

        /// <summary>
        /// The getter returns the filtered position mirrored from the player. The setter goes
        /// through the transport, whose Position change moves the player and updates the history.
        /// </summary>
        public virtual MTime Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (M_Transport != null)
                {
                    M_Transport.Position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// Start of the waveform preview window, recomputed by PlayerPropertyChanged on each
        /// position change.
        /// </summary>
        public MTime PreviewPosition
        {
            get
            {
                return _previewPosition;
            }
            set
            {
                if (_previewPosition != value)
                {
                    _previewPosition = value;
                    OnPropertyChanged("PreviewPosition");
                }
            }
        }

        public MTime PreviewTimeSpan
        {
            get
            {
                return _previewTimeSpan;
            }
            set
            {
                if (value != _previewTimeSpan)
                {
                    _previewTimeSpan = value;
                    OnPropertyChanged("PreviewTimeSpan");
                }
            }
        }
        /// <summary>
        /// Unlike most setters here, WavData notifies on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public IWaveData WavData
        {
            get
            {
                return _wavData;
            }
            set
            {
                _wavData = value;
                OnPropertyChanged("WavData");
            }
        }

        public bool EnableWavePreviewScrubZoom
        {
            get
            {
                return _enableWavePreviewScrubZoom;
            }
            set
            {
                if (_enableWavePreviewScrubZoom != value)
                {
                    _enableWavePreviewScrubZoom = value;
                    OnPropertyChanged("EnableWavePreviewScrubZoom");
                }
            }
        }

        /// <summary>
        /// A waveform is built only when a clip is loaded, the player is not in video mode and the
        /// clip exposes ICategories; otherwise WavData is cleared. If the clip has no ISource,
        /// GetWaveData returns early and WavData keeps its previous value.
        /// </summary>
        private void RefreshWaveform()
        {
            if ((M_Player.Clip != null) && !M_Player.VideoMode)
            {
                ICategories catClip = M_Player.Clip.As<ICategories>();
                if (catClip != null)
                {
                    GetWaveData(M_Player.Clip.As<ISource>());
                    
                    return;
                }
            }
            this.WavData = null;
        }

        private void GetWaveData(IWavform wf)
        {
            if (wf == null)
                return; 

            WavData = new Wavform2Wavedata(wf);
        }

        /// <summary>
        /// Nested player created in the constructor; it can be null if no implementation of
        /// IBasePlayerModel is available.
        /// </summary>
        public IBasePlayerModel M_Player
        {
            get
            {
                return _M_Player;
            }
        }
        protected IBasePlayerModel _M_Player;

        public ITransportModel M_Transport
        {
            get
            {
                return _M_Transport;
            }
        }
        protected ITransportModel _M_Transport;

        //IPreviewMediaPlayerModel
        protected IDocument _document;

        /// <summary>
        /// The edit path ID last set by TryEditAndPreviewPath; it starts as ID.InvalidId.
        /// </summary>
        public ID EditPathID { get { return _editPathID; } }
        protected ID _editPathID = ID.InvalidId;
        private IAssetTypeRegistry _assetTypeReg;

        bool _showDuration = false;
        public bool ShowDuration
        {
            get
            {
                return _showDuration;
            }
            set
            {
                if (_showDuration != value)
                {
                    _showDuration = value;
                    OnPropertyChanged("ShowDuration");
                }
            }
        }

        #region IPreviewEWPInputPlayerModel Members

        /// <summary>
        /// TryEditAndPreviewPath raises this with "Document" before replacing the current document.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        public void OnPropertyChanging(string name)
        {
            if (this.PropertyChanging != null)
                this.PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        string _name = "";
        /// <summary>
        /// Display name of the current source; depending on the load path it is a file path, a
        /// media file name, a clip name or a record's display name.
        /// </summary>
        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion

        /// <summary>
        /// Re-raises every content control change under the same property name on this model, so
        /// bindings made through this model see them.
        /// </summary>
        protected void OnContentControlModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
    }
}
