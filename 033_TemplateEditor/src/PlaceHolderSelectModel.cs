/*
 * Builds three lists of replaceable media from a document's sequence (video, audio and picture
 * clips), with each media GUID listed at most once. Assigning Document moves the Changed
 * subscription to the new document and rebuilds the lists through SetDocument. SetDocument clears
 * everything, seeds the GUID set with ReplacePictureGuid and walks the root sequence with
 * SetPlaceItems. Later document changes are sent to the dispatcher captured at construction, and
 * open, move and insert changes rebuild the lists. The GUID set is shared across the whole walk,
 * nested template sequences included, so which list gets a clip depends on the order clips are
 * visited.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace TemplateEditor
{
    class PlaceHolderSelectModel : Model
    {
        #region private field
        /// <summary>
        /// Asset type ids looked up by name in the constructor; all three stay 0 when the asset
        /// type registry is unavailable.
        /// </summary>
        private uint _pictureAssetType;
        private uint _audioAssetType;
        private uint _videoAssetType;
        private Guid _replacePictureGuid = Guid.Empty;

        private ObservableCollection<PlaceItem> _selectedVideoItems = new ObservableCollection<PlaceItem>();
        private ObservableCollection<PlaceItem> _selectedAudioItems = new ObservableCollection<PlaceItem>();
        private ObservableCollection<PlaceItem> _selectedPictureItems = new ObservableCollection<PlaceItem>();

        private IDocument _document;
        private ISequence _sequence;
        private Dispatcher _uiDispatcher;

        /// <summary>
        /// String forms of the media GUIDs already handled in the current rebuild; a clip whose
        /// GUID is here is skipped, and the set is emptied at the start of each SetDocument.
        /// </summary>
        private HashSet<string> guidMapping;
        /// <summary>
        /// The root sequence and each nested template sequence entered by SetPlaceItems during the
        /// last rebuild; ClearItems empties it.
        /// </summary>
        public HashSet<ISequence> sequenceMapping;
        #endregion

        #region property
        /// <summary>
        /// Thread on which document-change handling runs; it defaults to the constructing thread's
        /// dispatcher, and a null value makes OnDocumentChanged ignore every change.
        /// </summary>
        public Dispatcher UIDispatcher
        {
            get
            {
                return _uiDispatcher;
            }
            set
            {
                _uiDispatcher = value;
            }
        }
     
        /// <summary>
        /// Setting this does not rebuild the lists; the value is only read when SetDocument next
        /// runs, which then keeps every clip using that media out of the lists.
        /// </summary>
        public Guid ReplacePictureGuid
        {
            get
            {
                return _replacePictureGuid;
            }
            set
            {
                if (_replacePictureGuid != value)
                {
                    _replacePictureGuid = value;
                }
            }
        }

        /// <summary>
        /// The three lists are created once and only cleared and refilled, so bindings to these
        /// instances stay valid across rebuilds.
        /// </summary>
        public ObservableCollection<PlaceItem> VideoItems 
        {
            get
            {
                return _selectedVideoItems;
            }
        } 

        public ObservableCollection<PlaceItem> AudioItems 
        {
            get
            {
                return _selectedAudioItems;
            }
        }

        public ObservableCollection<PlaceItem> PictureItems
        {
            get
            { 
                return _selectedPictureItems;
            }
        }

        public IDocument Document
        {
            get
            {
                return _document;
            }

            set
            {
                // The old document is unsubscribed first so its Changed events stop reaching this
                // model; assigning the same document again resubscribes it and still rebuilds the
                // lists.
                if (null != _document)
                {
                    _document.Changed -= OnDocumentChanged;
                }
                
                _document = value;
                if (null != _document)
                {
                    _document.Changed += OnDocumentChanged;
                }

                // Runs after the subscription change; with a null document the lists keep their
                // old contents because SetDocument returns before clearing anything.
                SetDocument(_document);

                this.OnPropertyChanged("Document");
            }
        }

        /// <summary>
        /// Root sequence of the current document; setting it raises no change notification and does
        /// not rebuild the lists.
        /// </summary>
        public ISequence Sequence
        {
            get { return _sequence; }
            set
            {
                if (_sequence != value)
                {
                    _sequence = value;
                }
            }
        }
        #endregion

        public PlaceHolderSelectModel()
        {
            IAssetTypeRegistry _registry = PublicInterface.Get<IAssetTypeRegistry>();
            if (_registry != null)
            {
                _pictureAssetType = _registry.GetTypeIdByName("Picture");
                _audioAssetType = _registry.GetTypeIdByName("Audio");
                _videoAssetType = _registry.GetTypeIdByName("Video");
            }


            guidMapping = new HashSet<string>();
            sequenceMapping = new HashSet<ISequence>();
            // Dispatcher.CurrentDispatcher belongs to the thread running the constructor, so
            // document changes are handled on the thread that created the model.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        #region private method
        private void ClearItems()
        {
            // The count checks skip Clear on empty collections, so an already empty list raises no
            // reset notification.
            if (VideoItems != null && VideoItems.Count > 0)
                VideoItems.Clear();
            if (AudioItems != null && AudioItems.Count > 0)
                AudioItems.Clear();
            if (PictureItems != null && PictureItems.Count > 0)
                PictureItems.Clear();
            if (guidMapping != null && guidMapping.Count > 0)
                guidMapping.Clear();
            if (sequenceMapping != null && sequenceMapping.Count > 0)
                sequenceMapping.Clear();
        }

        private void SetDocument(IDocument document)
        {
            if (document == null)
            {
                return;
            }

            // If the root object is not a sequence, Sequence keeps its previous value and that
            // older sequence is walked instead.
            var mvRoot = document.GetObject(document.RootObjectId).As < ISequence>();
            if (mvRoot != null) Sequence = mvRoot;

            ClearItems();

            if (guidMapping == null)
                guidMapping = new HashSet<string>();
            if (sequenceMapping == null)
                sequenceMapping = new HashSet<ISequence>();
            if (ReplacePictureGuid != Guid.Empty && !guidMapping.Contains(ReplacePictureGuid.ToString()))
            {
                guidMapping.Add(ReplacePictureGuid.ToString());
            }


            SetPlaceItems(Sequence);
        }

        /// <summary>
        /// Depth-first walk over tracks and clips. A clip whose media record is a montage template
        /// is entered as a child sequence, and because its GUID is marked before the recursion,
        /// another clip with the same template GUID is not entered again.
        /// </summary>
        private void SetPlaceItems(ISequence sequence)
        {
            if (sequence == null)
                return;

            if (!sequenceMapping.Contains(sequence))
            {
                sequenceMapping.Add(sequence);
            }

            uint tracksCount = sequence.GetTrackCount();
            for (uint i = 0; i < tracksCount; i++)
            {
                ITrack track = sequence.GetTrack(i);
                uint count = 0;
                if (track != null)
                {
                    count = track.GetClipCount();
                    for (uint j = 0; j < count; j++)
                    {
                        IBaseClip clip = track.GetClip(j);
                        if (clip != null)
                        {
                            Guid guid = SequenceHelper.GetClipMediaGuid(clip);
                            string guidStr = guid.ToString();

                            if (!guidMapping.Contains(guidStr))
                            {
                                // The GUID is marked before the database record is looked up, so a
                                // clip with no record still blocks later clips that share its
                                // GUID.
                                guidMapping.Add(guidStr);

                                IDbObject dbClipMedia = SequenceHelper.GetClipDbObject(clip);

                                if (dbClipMedia != null)
                                {
                                    // Type checks run in the order video, audio, picture, then
                                    // template; a record matching none of them is dropped, but its
                                    // GUID stays marked.
                                    if (_videoAssetType == dbClipMedia.Record.AssetType)
                                    {
                                        VideoItems.Add(new PlaceItem(clip));
                                    }

                                    else if (_audioAssetType == dbClipMedia.Record.AssetType)
                                    {
                                        AudioItems.Add(new PlaceItem(clip));
                                    }

                                    else if (_pictureAssetType == dbClipMedia.Record.AssetType)
                                    {
                                        PictureItems.Add(new PlaceItem(clip));
                                    }

                                    else if (AssetDbHelper.GetTypeId(ProjectFileTypes.ProjectMontageTemplateAssetName) == dbClipMedia.Record.AssetType)
                                    {
                                        var childSequence = clip.As<ISequence>();
                                        SetPlaceItems(childSequence);
                                    }
                                }



                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region event
        /// <summary>
        /// When already on the dispatcher's thread the change is handled at once; otherwise it is
        /// queued asynchronously at Send, the highest dispatcher priority.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs changedArgs)
        {
            if (_uiDispatcher == null)
                return;

            if (_uiDispatcher.CheckAccess())
            {
                this.OnDocumentChangedUIThread(changedArgs);
            }
            else
            {
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), changedArgs);
            }
        }

        private void OnDocumentChangedUIThread(DocumentChangedEventArgs changedArgs)
        {
            if (Document == null)
                return;

            // The document is refreshed for every change type, but only Opened, ChildMoved and
            // SegmentInserted rebuild the lists; a null argument counts as Opened.
            Document.Refresh();
            var changed = changedArgs != null ? changedArgs.ChangeType : DocumentChangeType.Opened;

            switch (changed)
            {
                case DocumentChangeType.Opened:
                case DocumentChangeType.ChildMoved:
                case DocumentChangeType.SegmentInserted:
                    {
                        this.SetDocument(this.Document);
                    }
                    break;
            }
        }
        #endregion
    }

}
