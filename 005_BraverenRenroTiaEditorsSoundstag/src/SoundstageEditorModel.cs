using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// Edits one soundstage song with its provider's own selection and preview: objData picks
    /// whether the song is added as a new clip or replaces an existing clip's variation, and saving
    /// writes the provider's current selection through the variation commands.
    /// </summary>
    public class SoundstageEditorModel : EditorModel, ISoundstageEditorModel
    {
        private enum PendingOperation
        {
            None,       // Nothing loaded
            AddClip,    // Song from the database, inserted into the host editor on save
            ModifyClip, // Clip of a document, its variation replaced on save
        }

        /// <summary>
        /// Passed to Log.Trace for plain traces and for errors.
        /// </summary>
        public static bool EnableTraceLog = false;
        public static bool EnableErrorLog = true;

        /// <summary>
        /// Frame length of the movie editor that opened the last new song.
        /// </summary>
        public static MTime FrameLengthGeneral { get; set; }

        private ISoundstageProvider _provider;
        private ISoundstageVariation _currentVariation;
        private PendingOperation _pendingOperation;
        private MTime _duration;
        private IList<SoundstageCategory> _categories = new SoundstageCategory[0];

        public SoundstageEditorModel()
        {
            DocumentManager = PublicInterface.Get<IDocumentManager>();
            if (DocumentManager == null)
            {
                Log.Trace(EnableErrorLog, "Soundstage: Cannot get implementation of IDocumentManager");
            }

            _pendingOperation = PendingOperation.None;
            _duration = new MTime(30.0);
            TogglePreviewCommand = new StateModelCommand(ExecuteTogglePreviewCommand);
            SaveAsCommand = new ModelCommand(ExecuteSaveAsCommand);

            PropertyChanged += SoundstageEditorModel_PropertyChanged;
        }

        /// <summary>
        /// Set when the editor was opened on the stock track as a new song.
        /// </summary>
        public bool IsSoundstageNewSong { get; set; }

        /// <summary>
        /// Raised by SaveAsSong; the view answers with the name the user chose.
        /// </summary>
        public event EventHandler<NameRequestEventArgs> SaveAsNameRequest;

        /// <summary>
        /// Starts the preview when stopped and stops it when playing; its State tells whether the
        /// preview plays.
        /// </summary>
        public StateModelCommand TogglePreviewCommand { get; private set; }

        /// <summary>
        /// Saves the song under the name the user gives (SaveAsSong).
        /// </summary>
        public ModelCommand SaveAsCommand { get; private set; }

        /// <summary>
        /// The provider's categories in its order, one a list of the editor (genre, song,
        /// version); a selection in them makes the song.
        /// </summary>
        public IList<SoundstageCategory> Categories
        {
            get { return _categories; }
        }

        /// <summary>
        /// The song's length, shown and set in the editor's time control; saving writes it with
        /// the song.
        /// </summary>
        public MTime Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                if (_provider != null)
                    _provider.SelectionDuration = value;
                OnPropertyChanged("Duration");
            }
        }

        public IDocument Document { get; private set; }

        public IDocumentManager DocumentManager { get; private set; }

        public string ProviderName
        {
            get { return _provider.Name; }
        }

        public string SelectionName
        {
            get { return _provider.SelectionName; }
        }

        /// <summary>
        /// Setting a new value loads the song and its provider; the provider starts on the song's
        /// selection. Data that cannot be loaded shuts the editor down.
        /// </summary>
        public override object objData
        {
            set
            {
                if (objData == value)
                    return;
                base.objData = value;

                try
                {
                    MTime duration;
                    _currentVariation = LoadData(value, out duration);
                    _duration = duration;
                    _provider = InitializeProvider(_currentVariation);
                    _provider.SelectionCookie = _currentVariation.SelectionCookie;
                    _provider.SelectionDuration = _duration;
                    _categories = new List<SoundstageCategory>();
                    foreach (ISoundstageElementDescription category in _provider.CategoryNames)
                        _categories.Add(new SoundstageCategory(_provider, category.Name));
                    OnPropertyChanged("Categories");
                    OnPropertyChanged("Duration");
                }
                catch (Exception ex)
                {
                    Log.Trace(EnableErrorLog, "Soundstage editor: Cannot load data{0}{1}", Environment.NewLine, ex.Message);
                    Shutdown();
                }
            }
        }

        public override bool Shutdown()
        {
            if (_provider != null && _provider.PreviewPlayState == SoundstagePlayState.Playing)
            {
                _provider.Stop();
                TogglePreviewCommand.State = false;
            }

            return base.Shutdown();
        }

        /// <summary>
        /// Saving the editor saves the song.
        /// </summary>
        public override bool Save()
        {
            if (!base.Save())
                return false;

            return SaveSelection(null);
        }

        public void SaveSong()
        {
            SaveSelection(null);
        }

        /// <summary>
        /// Proposes the selection's name; nothing is saved when no view answers or the user
        /// cancels.
        /// </summary>
        public bool SaveAsSong()
        {
            NameRequestEventArgs args = new NameRequestEventArgs(SelectionName);
            EventHandler<NameRequestEventArgs> handler = SaveAsNameRequest;
            if (handler != null)
                handler(this, args);

            if (args.Result != true)
                return false;

            return SaveSelection(args.Name);
        }

        public void PlayPreview()
        {
            if (_provider == null)
                return;

            _provider.Play();
            TogglePreviewCommand.State = _provider.PreviewPlayState == SoundstagePlayState.Playing;
        }

        private void ExecuteSaveAsCommand(object parameter)
        {
            SaveAsSong();
        }

        private void ExecuteTogglePreviewCommand(object parameter)
        {
            if (_provider == null)
                return;

            if (_provider.PreviewPlayState == SoundstagePlayState.Playing)
                _provider.Stop();
            else
                _provider.Play();
            TogglePreviewCommand.State = _provider.PreviewPlayState == SoundstagePlayState.Playing;
        }

        /// <summary>
        /// A song from the database is set and then inserted into the host editor; a clip's song
        /// is replaced where it stands.
        /// </summary>
        private bool SaveSelection(string name)
        {
            if (_pendingOperation == PendingOperation.ModifyClip)
                return SetSequenceVariation(name);

            if (_pendingOperation != PendingOperation.AddClip || !SetVariation(name))
                return false;

            INestedObjectEditorHost host = ParentModel as INestedObjectEditorHost;
            if (host == null)
                return false;

            Log.Trace(EnableTraceLog, "SoundstageEditorModel: AddClip: Target name is: " + host.HostName);
            List<ID> objects = new List<ID>();
            objects.Add(Document.RootObjectId);
            bool result = host.InsertNewObject(objects);
            Log.Trace(EnableTraceLog, "SoundstageEditorModel: AddClip: Result of insert is " + result);
            return result;
        }

        /// <summary>
        /// Execute command SetSoundstageVariation with the provider's current selection
        /// </summary>
        /// <param name="name">var name to apply, ignore if it is null or empty</param>
        public bool SetVariation(string name)
        {
            ISetSoundstageVariationCommand cmd = CreateCommand<ISetSoundstageVariationCommand>();

            // When the document root is a variation, it is the target; otherwise the id comes from
            // objData, which must then be IObjectsInDocument.
            IObjectSnapshot rootSnapshot = Document.GetObject(Document.RootObjectId);
            if (rootSnapshot.Is<ISoundstageVariation>())
            {
                cmd.VariationId = Document.RootObjectId;
            }
            else
            {
                cmd.VariationId = ((IObjectsInDocument)objData).ObjectID;
            }
            cmd.Organization = _provider.Organization;
            cmd.SelectionCookie = _provider.SelectionCookie;
            cmd.DefaultDuration = _provider.SelectionDuration;
            cmd.VariationName = GetVariationName(name);

            Log.Trace(EnableTraceLog, "Soundstage editor: executing SetSoundstageVariationCommand");
            return CommandSequence.Execute(cmd) && ((ICommandControl)cmd).QuerySuccess();
        }

        /// <summary>
        /// Execute command SequenceSetSoundstageVariation with the provider's current selection
        /// </summary>
        /// <param name="name">var name to apply, ignore if it is null or empty</param>
        public bool SetSequenceVariation(string name)
        {
            // Only a sequence root or a project with at least one bucket gives a target sequence;
            // every other context uses SetVariation.
            ID dstSequenceId = null;
            IObjectSnapshot root = Document.GetObject(Document.RootObjectId);
            if (root.Is<ISequence>())
            {
                dstSequenceId = Document.RootObjectId;
            }
            else if (root.Is<IDVDProject>())
            {
                IDVDProject project = root.As<IDVDProject>();
                if (project.BucketCount > 0)
                {
                    dstSequenceId = project.GetBucket(0).GetSequenceID();
                }
            }

            if (dstSequenceId == null)
            {
                return SetVariation(name);
            }

            ISequenceSetSoundstageVariationCommand cmd = CreateCommand<ISequenceSetSoundstageVariationCommand>();
            cmd.VariationId = ((IObjectsInDocument)objData).ObjectID;
            cmd.SetSequence(dstSequenceId);
            cmd.SetEditMode(SequenceEditMode.Replace);
            cmd.Organization = _provider.Organization;
            cmd.SelectionCookie = _provider.SelectionCookie;
            cmd.Duration = _provider.SelectionDuration;
            cmd.VariationName = GetVariationName(name);

            Log.Trace(EnableTraceLog, "Soundstage editor: executing SequenceSetSoundstageVariationCommand");
            return CommandSequence.Execute(cmd) && ((ICommandControl)cmd).QuerySuccess();
        }

        /// <summary>
        /// Name priority: the argument, then the loaded variation's name, then the provider's
        /// selection name. A new song is named after its selection, not after the stock track it
        /// was opened on.
        /// </summary>
        private string GetVariationName(string name)
        {
            if (!string.IsNullOrEmpty(name))
                return name;
            if (!IsSoundstageNewSong && !string.IsNullOrEmpty(_currentVariation.Name))
                return _currentVariation.Name;
            return _provider.SelectionName;
        }

        /// <summary>
        /// A non-empty list of database objects opens the song's document for a new clip; an
        /// IObjectsInDocument is an existing clip, whose length on its track is kept.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">data is neither, or holds no
        /// variation</exception>
        private ISoundstageVariation LoadData(object data, out MTime duration)
        {
            IList<IDbObject> items = data as IList<IDbObject>;
            if (items != null && items.Count > 0)
            {
                IDbObject target = items[0];
                if (target == null || target.Record == null)
                    throw new InvalidOperationException("Cannot init. first IDbObject item in objData is null or its Record property is null");

                uint index = DocumentManager.OpenDocument(target.Record.Guid, false /*bAllowUpdate*/);
                if (index == uint.MaxValue)
                    throw new InvalidOperationException("Cannot init: Document cannot be opened. Guid: " + target.Record.Guid);

                Document = DocumentManager.GetDocument(index);
                ISoundstageVariation newVariation = Document.GetObject(Document.RootObjectId).As<ISoundstageVariation>();
                if (newVariation == null)
                    throw new InvalidOperationException("Cannot init: iSnap.As<ISoundstageVariation>() is null");

                // A duration suggested by the parent host wins over the variation's default.
                if (!GetParentSuggestedDuration(out duration))
                {
                    duration = newVariation.DefaultDuration;
                }

                _pendingOperation = PendingOperation.AddClip;
                return newVariation;
            }

            IObjectsInDocument clip = data as IObjectsInDocument;
            if (clip == null)
                throw new InvalidOperationException("Cannot init. Expect objData as non-empty IList<IDbObject> or IObjectsInDocument");

            Document = clip.Document;
            ISoundstageVariation variation = clip.Document.GetObject(clip.ObjectID).As<ISoundstageVariation>();
            if (variation == null)
                throw new InvalidOperationException("clip is not ISoundstageVariation");

            // Three entries with a third that is set means the clip sits on a track, and its
            // duration comes from that track.
            if (clip.AllObjects.Length == 3 && clip.AllObjects[2] != null)
            {
                ITrack track = clip.Document.GetObject(clip.AllObjects[2]).As<ITrack>();
                if (track == null)
                    throw new InvalidOperationException("clip is not on a track");
                duration = track.GetDuration(track.GetClipIndex(clip.ObjectID));
            }
            else
            {
                duration = variation.DefaultDuration;
            }

            _pendingOperation = PendingOperation.ModifyClip;
            return variation;
        }

        private void SoundstageEditorModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MTime duration;

            // A new parent may suggest the length of a song that is still to be added.
            if (e.PropertyName == "ParentModel" && _provider != null && _pendingOperation == PendingOperation.AddClip && GetParentSuggestedDuration(out duration))
            {
                Duration = duration;
            }
        }

        private bool GetParentSuggestedDuration(out MTime duration)
        {
            INestedObjectEditorHost host = ParentModel as INestedObjectEditorHost;
            duration = host != null ? host.GetSuggestedDuration() : MTime.Unassigned;
            return duration.IsAssigned;
        }

        /// <exception cref="System.InvalidOperationException">no soundstage service, or no
        /// provider for the variation</exception>
        private static ISoundstageProvider InitializeProvider(ISoundstageVariation variation)
        {
            ISoundstageService service = PublicInterface.Get<ISoundstageService>();
            if (service == null)
                throw new InvalidOperationException("Cannot get implementation of ISoundstageService");

            ISoundstageProvider provider = service.GetProvider(variation.ProviderID);
            if (provider == null)
                throw new InvalidOperationException("Cannot get provider from ISoundstageService. ProviderID: " + variation.ProviderID);

            return provider;
        }
    }
}
