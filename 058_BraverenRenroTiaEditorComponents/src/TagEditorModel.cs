/*
 * Keeps an observable list of tags in step with the asset database and drives the tag editor's
 * commands and per-tag counts. Tag edits such as add, delete, rename, apply and replace are sent
 * as asset-database commands through CommandSequence; the list itself changes only when
 * OnAssetDbChanged reports the change back, either as a targeted update or as a full reconcile by
 * UpdateTagList. Counts are queued per tag on the UI dispatcher, and bursts of database or filter
 * changes are merged by a short timer before one recount. When a system tag class id is given,
 * every query, event filter and command is scoped to that class. Activate must run before the list
 * fills and change events flow, and Deactivate or Shutdown persist the sort and filter settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Input;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Controls.FloatingWindow;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Two selection models are kept: ManagerSelectionModel drives the delete and apply commands,
    /// and FilterSelectionModel drives library filtering and IsFilterExists.
    /// </summary>
    public class TagEditorModel : CommandEnabledModel, ITagEditorModel, IFloatingWindowPanelModel
    {
        // Fields
        private ObservableCollection<Tag> _tags = new ObservableCollection<Tag>();
        /// <summary>
        /// Plain flag with no change notification; the class only stores and returns it.
        /// </summary>
        private bool _isApplyToMediaEnabled;
        private bool _isTagEditorPanelActivated;
        /// <summary>
        /// Lazily filled by IsFeatureEnabled; not set in the constructor.
        /// </summary>
        private IPixieHelper _isFetureEnabled;
        private IAssetDbQuery _assetDbQuery;
        private ModelCommand _deleteTagCmd;
        private ModelCommand _deleteSelectedTagsCmd;
        private ModelCommand _applySelectedTagsCmd;
        private ModelCommand _highlightTagCmd;
        private ModelCommand _unhighlightTagCmd;
        private ModelCommand _addTagCmd;
        private ModelCommand _toggleIsFilterActiveCmd;
        private ModelCommand _deleteAllTags;
        /// <summary>
        /// Check mode starts at XTagMatches rather than the enum default.
        /// </summary>
        private TagCheckMode _checkMode = TagCheckMode.XTagMatches;
        private TagFilterMode _filterMode;
        /// <summary>
        /// Captured on the constructing thread, so a model built on the UI thread queues its
        /// updates there unless UiDispatcher is replaced.
        /// </summary>
        private Dispatcher _uiDispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Merges bursts of database and filter changes into a single recount; see
        /// DispatchCountTagsTimed.
        /// </summary>
        private DispatcherTimer _initTagCountsTimer;
        /// <summary>
        /// Both media lists start empty rather than null, so HasSelectedMedia returns false until
        /// they are set.
        /// </summary>
        private IEnumerable<IDbObject> _filteredDbObjects = new List<IDbObject>();
        private IList<IDbObject> _selectedDbObjects = new List<IDbObject>();
        public event EventHandler<AddTagEventArgs> AddTagExecuted;
        public event EventHandler<DeleteTagsEventArgs> DeleteTagsExecuted;
        public event EventHandler TagCountsUpdated;
        /// <summary>
        /// Starts true, and LoadSettings forces it back to true instead of restoring a saved value.
        /// </summary>
        private bool _isFilterActive = true;
        private SelectionModel<Tag> _selectionModel;
        private SelectionModel<Tag> _filterSelectionModel;
        private TagCreationInfo _tagCreationInfo;
        private IAssetFilter _assetFilter;
        /// <summary>
        /// Set by Initialize; until then a new Filter only subscribes and does not trigger a
        /// recount.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Null means the model works on plain tags; otherwise names are scoped to this system
        /// class, e.g. in queries as "systag:&lt;id&gt;:&lt;label&gt;".
        /// </summary>
        private string _systemTagClassId;
        private Tag _hoverTag;
        private ISettings _settings;
        private bool _hasCustomPositions;
        private TagListSortOrder _activeSortOrder;
        private bool _applyTag = true;
        /// <summary>
        /// True only while SelectTagsMatching is changing IsManagerSelected, so selection listeners
        /// can tell that change apart from a user edit.
        /// </summary>
        private bool _inUpdateSelectionFromMatches;
        private bool _isSimulateFilterChangeEnabled;

        // Properties
        public SelectionModel<Tag> ManagerSelectionModel
        {
            get { return _selectionModel; }
        }

        public SelectionModel<Tag> FilterSelectionModel
        {
            get { return _filterSelectionModel; }
        }

        public bool IsFilterActive
        {
            get { return _isFilterActive; }
            set
            {
                if (value != _isFilterActive)
                {
                    _isFilterActive = value;
                    this.OnPropertyChanged("IsFilterActive");
                }
            }
        }

        public IEnumerable<IDbObject> FilteredDbObjects
        {
            // FilteredDbObjects is replaced, not changed in place, so setting a new sequence also
            // notifies HasSelectedMedia, which depends on it.
            get { return _filteredDbObjects; }
            set
            {
                _filteredDbObjects = value;
                this.OnPropertyChanged("FilteredDbObjects");
                this.OnPropertyChanged("HasSelectedMedia");

            }
        }

        public IList<IDbObject> SelectedDbObjects
        {
            get { return _selectedDbObjects; }
            // Also raises HasSelectedMedia, since that value is the overlap of this list with
            // FilteredDbObjects.
            set
            {
                _selectedDbObjects = value;
                this.OnPropertyChanged("SelectedDbObjects");
                this.OnPropertyChanged("HasSelectedMedia");
            }
        }

        public bool WantSimulatedMatchStats
        {
            get { return _isSimulateFilterChangeEnabled; }
            // Stored without change notification; the class keeps it but does not read it.
            set { _isSimulateFilterChangeEnabled = value; }
        }

        public Tag HoverTag
        {
            get { return _hoverTag; }
            set
            {
                _hoverTag = value;
                this.OnPropertyChanged("HoverTag");

            }
        }

        /// <summary>
        /// True whenever a system class id was passed to the constructor; the parameterless
        /// constructor leaves it false.
        /// </summary>
        public bool IsSystemTagConfigured
        {
            get { return (_systemTagClassId != null); }
        }

        public string SystemTagClassId
        {
            get { return _systemTagClassId; }
        }

        public TagCreationInfo TagCreationInfo
        {
            get { return _tagCreationInfo; }
            set
            {
                if (_tagCreationInfo != value)
                {
                    _tagCreationInfo = value;
                    this.OnPropertyChanged("TagCreationInfo");
                }
            }
        }

        public IAssetFilter Filter
        {
            // Write-only. Swapping filters detaches the handler from the previous filter before
            // attaching to the new one, so only the current filter's changes schedule recounts.
            // The same instance is ignored. Once initialized, a new filter triggers an immediate
            // recount because MatchingCount depends on the filter query.
            set
            {
                if (_assetFilter == value)
                {
                    return;
                }

                RemoveFilterHandler();

                _assetFilter = value;

                _assetFilter.PropertyChanged += OnAssetFilterPropertyChanged;

                if (_initialized)
                {
                    DispatchCountTags();
                }
            }
        }

        public Dispatcher UiDispatcher
        {
            get { return _uiDispatcher; }
            set { _uiDispatcher = value; }
        }

        public ObservableCollection<Tag> Tags
        {
            get { return _tags; }
        }

        public IEnumerable<string> HighlightedTags
        {
            // Lazy iterator: it reads tag states when enumerated, not when the property is
            // fetched, so listeners should re-enumerate after each HighlightedTags notification.
            get
            {
                foreach (Tag tag in _tags)
                {
                    if ((tag.State & TagState.Highlighted) != 0)
                    {
                        yield return tag.Label;
                    }
                }
            }
        }

        public TagCheckMode CheckMode
        {
            get { return _checkMode; }
            set
            {
                if (_checkMode != value)
                {
                    _checkMode = value;
                    this.OnPropertyChanged("CheckMode");
                }
            }
        }

        public TagFilterMode FilterMode
        {
            get { return _filterMode; }
            set
            {
                if (_filterMode != value)
                {
                    _filterMode = value;
                    this.OnPropertyChanged("FilterMode");
                }
            }
        }

        public bool HasCustomTagSortPositions
        {
            get { return _hasCustomPositions; }
            // Set without change notification; LoadSettings restores it, and it decides whether
            // SaveSettings writes positions and whether new tags get an end position.
            set
            {
                _hasCustomPositions = value;
            }
        }

        public TagListSortOrder ActiveSortOrder
        {
            get { return _activeSortOrder; }
            set
            {
                if (_activeSortOrder != value)
                {
                    _activeSortOrder = value;
                    this.OnPropertyChanged("ActiveSortOrder");
                }
            }
        }

        /// <summary>
        /// Read-only view of the flag that SelectTagsMatching sets around its loop.
        /// </summary>
        public bool InUpdateSelectionFromMatches
        {
            get { return _inUpdateSelectionFromMatches; }
        }

        public IMediaLibraryModel LibraryModel { get; set; }

        public bool IsApplyTag
        {
            get { return _applyTag; }
            set
            {
                if (_applyTag != value)
                {
                    _applyTag = value;
                    this.OnPropertyChanged("IsApplyTag");
                }
            }
        }

        public bool HasSelectedMedia
        {
            get
            {
                // True when at least one filtered object is also selected, so a selection that
                // lies entirely outside the current filter counts as none. Either list being null
                // yields false.
                if (FilteredDbObjects != null && SelectedDbObjects != null)
                {
                    return FilteredDbObjects.Any(dbObj => SelectedDbObjects.Contains(dbObj));
                }
                else
                {
                    return false;
                }
            }

        }

        public bool IsApplyToMediaEnabled
        {
            get
            {
                return _isApplyToMediaEnabled;
            }
            set
            {
                _isApplyToMediaEnabled = value;
            }
        }

        public bool IsTagEditorPanelActivated
        {
            get { return _isTagEditorPanelActivated; }
            set
            {
                // Equal values return early, so a change notification fires only on a real
                // transition.
                if (_isTagEditorPanelActivated == value)
                    return;
                _isTagEditorPanelActivated = value;
                OnPropertyChanged(nameof(IsTagEditorPanelActivated));
            }
        }

        // Commands
        public ICommand ToggleIsFilterActive
        {
            get { return _toggleIsFilterActiveCmd; }
        }

        public ICommand HighlightTag
        {
            get { return _highlightTagCmd; }
        }

        public ICommand UnhighlightTag
        {
            get { return _unhighlightTagCmd; }
        }

        public ICommand ApplySelectedTags
        {
            get { return _applySelectedTagsCmd; }
        }

        public ICommand DeleteTag
        {
            get { return _deleteTagCmd; }
        }

        public ICommand DeleteSelectedTags
        {
            get { return _deleteSelectedTagsCmd; }
        }

        public ICommand AddTag
        {
            get { return _addTagCmd; }
        }

        public ICommand DeleteAllTags
        {
            get { return _deleteAllTags; }
        }

        // Constructors
        public TagEditorModel() : this(null) { }

        /// <summary>
        /// Services are fetched from PublicInterface here, so IAssetDbQuery and ISettings must be
        /// registered before the model is built. Both selection models are registered as nested
        /// models, and only the filter selection's changes are watched, to refresh IsFilterExists.
        /// </summary>
        public TagEditorModel(string systemTagClassId)
        {
            _systemTagClassId = systemTagClassId;
            _selectionModel = new SelectionModel<Tag>();
            this.AddNestedModel(_selectionModel);

            _filterSelectionModel = new SelectionModel<Tag>();
            this.AddNestedModel(_filterSelectionModel);
            _filterSelectionModel.SelectedItems.CollectionChanged += OnFilterSelectionChanged;


            // Cached for the model's lifetime; GetTaggedItems fetches its own instance instead.
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            _settings = PublicInterface.Get<ISettings>();

            _highlightTagCmd = new ModelCommand(HighlightTagExec, null);
            _unhighlightTagCmd = new ModelCommand(UnhighlightTagExec, null);

            _deleteTagCmd = new ModelCommand(DeleteTagExec, null);
            _deleteSelectedTagsCmd = new ModelCommand(DeleteSelectedTagsExec, null);

            _applySelectedTagsCmd = new ModelCommand(ApplySelectedTagsExec, null);
            _addTagCmd = new ModelCommand(AddTagExec, null);

            _toggleIsFilterActiveCmd = new ModelCommand(ToggleIsFilterActiveExec, null);

            _deleteAllTags = new ModelCommand(DeleteAllTagsExec, null);

            // A new DispatcherTimer binds to the current thread's dispatcher, so ticks arrive on
            // the constructing thread.
            _initTagCountsTimer = new DispatcherTimer();
            // The 0.3 second window is the debounce length: every change inside one window leads
            // to a single recount.
            _initTagCountsTimer.Interval = TimeSpan.FromSeconds(0.3);
            _initTagCountsTimer.Tick += OnInitTagCountsTick;
        }


        // Methods
        public virtual void Activate()
        {
            // The list is filled before subscribing, so change events only ever update a populated
            // list. Settings are not loaded here; UpdateSettings does that.
            Initialize();
            _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
        }

        public void UpdateSettings()
        {
            LoadSettings();
        }

        public void Deactivate()
        {
            // Settings are saved before unsubscribing; after this call database changes no longer
            // reach the list.
            SaveSettings();
            _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
        }

        public override bool Shutdown()
        {
            // Detaches the handler the constructor attached, then saves; the result is true
            // whatever the base shutdown reports.
            _filterSelectionModel.SelectedItems.CollectionChanged -= OnFilterSelectionChanged;
            SaveSettings();
            base.Shutdown();
            return true;
        }

        public void Initialize()
        {
            // Full reconcile against the database, then the flag lets the Filter setter start
            // recounting on later changes.
            UpdateTagList();

            _initialized = true;
        }

        /// <summary>
        /// Inserts the named tag into the custom order right after anchorTag by shifting every
        /// position at or past the target up by one. Example: anchor at 2 gives target 3, tags at 3
        /// and 4 move to 4 and 5, and the tag is set to 3. With a null anchor the target is 0 and
        /// every non-negative position shifts. An unknown name leaves all positions unchanged; the
        /// lookup is case-sensitive.
        /// </summary>
        public void PositionTagAfter(string tagName, Tag anchorTag)
        {
            Tag tag = null;
            foreach (Tag t in _tags)
            {
                if (t.Label == tagName)
                {
                    tag = t;
                    break;
                }
            }
            if (tag == null)
            {
                return;
            }

            int srcPos = (anchorTag != null) ? anchorTag.CustomSortPosition + 1 : 0;
            foreach (Tag t in _tags)
            {
                // The moved tag is included in the shift, but its position is overwritten right
                // after the loop.
                if (t.CustomSortPosition >= srcPos)
                {
                    ++t.CustomSortPosition;
                }
            }

            tag.CustomSortPosition = srcPos;
        }

        public void RenameTag(string srcTagName, string targetTagName)
        {
            // Only sends the rename command; the list is updated later when the TagRenamed event
            // arrives.
            IAssetDbRenameTagCmd cmd = CreateCommand<IAssetDbRenameTagCmd>();
            cmd.Tag = srcTagName;
            cmd.NewTag = targetTagName;
            cmd.SysTagClassId = _systemTagClassId;

            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Renames every tag starting with srcTagPrefix by swapping that prefix for replacement.
        /// Example: prefix "old/" and replacement "new/" turn "old/red" into "new/red". Each match
        /// is a separate rename command.
        /// </summary>
        public void RenameTags(string srcTagPrefix, string replacement)
        {
            List<string> tags;

            if (_systemTagClassId != null)
            {
                // Copied into a list so the loop walks a fixed snapshot while the rename commands
                // run.
                tags = new List<string>(_assetDbQuery.GetSystemTags(_systemTagClassId));
            }
            else
            {
                tags = new List<string>(_assetDbQuery.Tags);
            }
            foreach (string tag in tags)
            {
                // StartsWith here is case-sensitive, so "Old/red" does not match the prefix
                // "old/".
                if (tag.StartsWith(srcTagPrefix))
                {
                    string newTag = replacement + tag.Substring(srcTagPrefix.Length);
                    RenameTag(tag, newTag);
                }
            }
        }

        public void CommitRecordChanges(DbRecord dbRecord)
        {
            IAssetDbCommitRecordCmd cmd = CreateCommand<IAssetDbCommitRecordCmd>();
            cmd.Record = dbRecord;
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Passes a null class id, so the tag is added as a plain tag even when this model has a
        /// system class.
        /// </summary>
        public void ApplyTagToDbObjects(string tagName, IList<IDbObject> dbObjects)
        {
            ApplyTagToDbObjects(null, tagName, dbObjects);
        }

        public void ApplyTagToDbObjects(string sysTagClassId, string tagName, IList<IDbObject> dbObjects)
        {
            // One command carries the single tag and every record, so the whole batch runs as one
            // command.
            IAssetDbRecordAddTagsCmd cmd = CreateCommand<IAssetDbRecordAddTagsCmd>();
            var tags = new List<string>();
            tags.Add(tagName);
            cmd.Tags = tags;
            cmd.SysTagClassId = sysTagClassId;
            foreach (IDbObject dbObject in dbObjects)
            {
                cmd.Records.Add(dbObject.Record);
            }
            CommandSequence.Execute(cmd);
        }

        public void ReplaceTagOnDbObjects(string sysTagClassId, string oldTagName, string newTagName, IList<IDbObject> dbObjects)
        {
            // Swaps oldTagName for newTagName on just the given records, in one command, under the
            // class id passed in.
            IAssetDbRecordReplaceTagCmd cmd = CreateCommand<IAssetDbRecordReplaceTagCmd>();
            cmd.Tag = oldTagName;
            cmd.NewTag = newTagName;
            cmd.SysTagClassId = sysTagClassId;
            foreach (IDbObject dbObject in dbObjects)
            {
                cmd.Records.Add(dbObject.Record);
            }
            CommandSequence.Execute(cmd);
        }

        public void UpdateTagMatchStats(IEnumerable<IDbObject> dbObjects)
        {
            UpdateTagMatchStats(dbObjects, false);
        }

        public void UpdateRealTagMatchStats(IEnumerable<IDbObject> dbObjects)
        {
            UpdateTagMatchStats(dbObjects, true);
        }

        /// <summary>
        /// Rates every tag by how many of dbObjects carry it. Example with 4 objects: a tag on all
        /// 4 gets All, on 2 gets Some, on none gets None. MatchClass is always updated;
        /// RealMatchClass is only updated when real is true, so simulated stats leave the real ones
        /// intact. A null sequence or an empty one resets the classes to None.
        /// </summary>
        private void UpdateTagMatchStats(IEnumerable<IDbObject> dbObjects, bool real)
        {
            if (dbObjects == null)
            {
                foreach (Tag tag in _tags)
                {
                    tag.MatchClass = TagMatchClass.None;
                    if (real)
                    {
                        tag.RealMatchClass = TagMatchClass.None;
                    }
                }
                return;
            }

            var tagCounts = new Dictionary<string, int>();
            int objCount = 0;
            foreach (IDbObject dbObj in dbObjects)
            {
                // Tag names are counted once per occurrence; the label lookup below is
                // case-sensitive through the dictionary's default comparer.
                foreach (var tagName in dbObj.Record.Tags)
                {
                    int cur = 0;
                    if (tagCounts.TryGetValue(tagName, out cur))
                    {
                        tagCounts[tagName] = cur + 1;
                    }
                    else
                    {
                        tagCounts.Add(tagName, 1);
                    }
                }
                ++objCount;
            }

            foreach (Tag tag in _tags)
            {
                if (objCount == 0)
                {
                    tag.MatchClass = TagMatchClass.None;
                    if (real)
                    {
                        tag.RealMatchClass = TagMatchClass.None;
                    }
                }
                else
                {
                    int count = 0;
                    // A tag absent from every record is left at 0 by TryGetValue and so falls to
                    // None.
                    tagCounts.TryGetValue(tag.Label, out count);

                    if (count == objCount)
                    {
                        tag.MatchClass = TagMatchClass.All;
                    }
                    else if (count > 0)
                    {
                        tag.MatchClass = TagMatchClass.Some;
                    }
                    else
                    {
                        tag.MatchClass = TagMatchClass.None;
                    }

                    if (real)
                    {
                        tag.RealMatchClass = tag.MatchClass;
                    }
                }
            }
        }

        public void SelectTagsMatching(TagMatchClass matchClass)
        {
            // The flag is set for the whole loop so handlers reacting to IsManagerSelected can
            // recognise these changes as coming from match stats.
            _inUpdateSelectionFromMatches = true;
            foreach (Tag tag in _tags)
            {
                // Replaces the manager selection outright: tags whose class differs are
                // deselected, not merely left alone.
                tag.IsManagerSelected = (tag.MatchClass == matchClass);
            }
            _inUpdateSelectionFromMatches = false;
        }

        public virtual bool IsLibraryFilteringByTagsEnabled()
        {
            // Indexes the feature helper by the enum member's name.
            return IsFeatureEnabled[RenroTia.ElromexTools.PixieFeatureenum.LibraryFilteringByTags.ToString()];
        }

        /// <summary>
        /// Adds every tag whose label equals tagName exactly to the filter selection, skipping ones
        /// already selected. Returns false without touching the selection when library filtering by
        /// tags is disabled, and otherwise whether any tag matched.
        /// </summary>
        public bool FilterSelectTag(string tagName)
        {
            if (!IsLibraryFilteringByTagsEnabled())
            {
                return false;
            }
            bool found = false;
            foreach (Tag tag in _tags)
            {
                if (tag.Label == tagName)
                {
                    if (!_filterSelectionModel.IsSelected(tag))
                    {
                        _filterSelectionModel.SelectedItems.Add(tag);
                    }
                    found = true;
                }
            }
            return found;
        }

        public void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            // Tag create, delete and rename events get a targeted update; any other change only
            // affects counts, so it goes through the debounced recount.
            switch (e.Action)
            {
                case (AssetDbChangedAction.TagCreated):
                case (AssetDbChangedAction.TagDeleted):
                case (AssetDbChangedAction.TagRenamed):
                    // With a system class, only events for that same class pass; without one, only
                    // plain-tag events with a null class id pass.
                    if (_systemTagClassId != null)
                    {
                        if (e.TagSysClassId == null || e.TagSysClassId != _systemTagClassId)
                        {
                            return;
                        }
                    }
                    else if (e.TagSysClassId != null)
                    {
                        return;
                    }

                    DispatchUpdateTagList(e);
                    break;

                default:
                    DispatchCountTagsTimed();
                    break;
            }
        }

        /// <summary>
        /// First tag whose label matches ignoring case, or null.
        /// </summary>
        public Tag FindTag(string tagName)
        {
            foreach (Tag tag in _tags)
            {
                if (string.Compare(tagName, tag.Label, true) == 0)
                {
                    return tag;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts records carrying the tag, prefixed with "systag:&lt;id&gt;:" when a system class
        /// is set. Unlike CountTaggedItems, this query has no Status condition and runs
        /// synchronously.
        /// </summary>
        public int GetTaggedItemCount(Tag tag)
        {
            string tagName = tag.Label;
            if (_systemTagClassId != null)
            {
                tagName = "systag:" + _systemTagClassId + ":" + tag.Label;
            }

            string query = "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + AssetDbHelper.XmlEscape(tagName) + "</SELECT>";
            List<uint> result = _assetDbQuery.Query(query);
            return result.Count;
        }

        /// <summary>
        /// Sums per-tag counts over the manager selection, so a record carrying two selected tags
        /// is counted twice.
        /// </summary>
        public int GetSelectedTagsItemCount()
        {
            int total = 0;
            foreach (Tag tag in _selectionModel.SelectedItems)
            {
                total += GetTaggedItemCount(tag);
            }
            return total;
        }

        // Command Executors
        protected void ToggleIsFilterActiveExec(Object paramObj)
        {
            IsFilterActive = !IsFilterActive;
        }

        /// <summary>
        /// Non-string parameters are ignored. The add command runs first, then AddTagExecuted is
        /// raised with the label; the new Tag object itself appears only once the TagCreated event
        /// comes back.
        /// </summary>
        protected virtual void AddTagExec(Object tagObj)
        {
            string tagLabel = tagObj as string;
            if (tagLabel == null)
            {
                return;
            }

            IAssetDbAddTagCmd cmd = CreateCommand<IAssetDbAddTagCmd>();
            cmd.Tag = tagLabel;
            cmd.SysTagClassId = _systemTagClassId;
            CommandSequence.Execute(cmd);
            SendAddTagExecuted(tagLabel);
        }

        protected void SendAddTagExecuted(string tag)
        {
            // Listeners are told only when IsApplyTag is on; with it off the tag is still created.
            if (AddTagExecuted != null && IsApplyTag)
            {
                AddTagExecuted(this, new AddTagEventArgs(tag));
            }
        }

        protected virtual void DeleteTagExec(Object tagObj)
        {
            // Takes a Tag object, not a label, unlike AddTagExec.
            Tag targetTag = tagObj as Tag;
            if (targetTag == null)
            {
                return;
            }

            var tags = new List<string>();
            tags.Add(targetTag.Label);
            DeleteTags(tags);
        }

        protected virtual void DeleteAllTagsExec(Object tagObj)
        {
            // ToList fixes the labels before DeleteTags runs, so the lazy Select does not read
            // _tags after deletion has begun.
            IEnumerable<string> tags = Tags.Select(t => t.Label);
            DeleteTags(tags.ToList());
        }

        protected virtual void DeleteSelectedTagsExec(Object param)
        {
            var tags = new List<string>();
            foreach (Tag tag in _selectionModel.SelectedItems)
            {
                tags.Add(tag.Label);
            }
            DeleteTags(tags);
        }

        /// <summary>
        /// The tagged records are gathered before the delete command runs, so the query still sees
        /// the tags on them; DeleteTagsExecuted then reports both the names and those records.
        /// </summary>
        protected void DeleteTags(List<string> tags)
        {
            IList<IDbObject> taggedItems = GetTaggedItems(tags);

            IAssetDbDeleteTagsCmd cmd = CreateCommand<IAssetDbDeleteTagsCmd>();
            cmd.Tags = tags;
            cmd.SysTagClassId = _systemTagClassId;
            CommandSequence.Execute(cmd);

            if (DeleteTagsExecuted != null)
            {
                DeleteTagsExecuted(this, new DeleteTagsEventArgs(tags, taggedItems));
            }
        }

        /// <summary>
        /// Hook for subclasses, called with the tags added to and removed from the list; empty
        /// lists are passed when nothing changed on one side.
        /// </summary>
        protected virtual void UpdateTagsOverride(List<Tag> addedTags, List<Tag> removedTags)
        {
        }

        /// <summary>
        /// Factory used for every tag added to the list, so a subclass can supply its own Tag type.
        /// </summary>
        protected virtual Tag CreateTag()
        {
            return new Tag(this, false);
        }

        /// <summary>
        /// True when tag lies in the subtree of another tag of the list.
        /// </summary>
        protected static bool IsInOtherSubTree(Tag tag, IList<Tag> tags)
        {
            // Membership is decided by TreeBuilder.EnumSubTree of each other tag; the tag itself
            // is skipped as a candidate.
            foreach (Tag other in tags)
            {
                if (other != tag && TreeBuilder<Tag>.EnumSubTree(other).Contains(tag))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Depth-first search that returns the parent of the first filter-selected child, not the
        /// child itself; the tag passed in counts only as a parent. Example: root, child A,
        /// grandchild B with only B selected gives A.
        /// </summary>
        protected Tag FindSelectedTag(Tag tag)
        {
            if (tag == null)
            {
                return null;
            }

            foreach (Tag child in tag.Children)
            {
                if (child.IsFilterSelected)
                {
                    return tag;
                }

                Tag sel = FindSelectedTag(child);
                if (sel != null)
                {
                    return sel;
                }
            }
            return null;
        }

        /// <summary>
        /// Positions are matched to _tags by order, so the tag list must already be filled.
        /// Example: saved [3,1,2] on tags A, B, C gives A=3, B=1, C=2. Tags beyond the saved list
        /// keep their positions, and extra saved values are ignored.
        /// </summary>
        protected virtual void LoadSettings()
        {
            if (_settings == null)
            {
                return;
            }

            string dictStr = _settings.ReadSettingString("MediaLibrary2", "TagEditor", "");
            var dict = new DictionaryString(dictStr);
            _hasCustomPositions = dict.GetBool("HasCustomTagPositions", false);
            if (_hasCustomPositions)
            {
                IList<int> positions = dict.GetIntList("CustomTagPositions", new List<int>());
                IEnumerator<Tag> tagEnum = _tags.GetEnumerator();
                foreach (int pos in positions)
                {
                    if (!tagEnum.MoveNext())
                    {
                        break;
                    }
                    tagEnum.Current.CustomSortPosition = pos;
                }
            }
            // Setting these through their properties raises change notifications for any bound
            // views.
            ActiveSortOrder = (TagListSortOrder)dict.GetInt("ActiveSortOrder", 0);
            FilterMode = (TagFilterMode)dict.GetInt("FilterMode", 0);
            _isFilterActive = true;
            IsApplyTag = _settings.ReadSettingBool("MediaLibrary2", "ApplyTag", true);
        }

        protected virtual void SaveSettings()
        {
            if (_settings == null)
            {
                return;
            }

            // Positions are written in _tags order, which LoadSettings relies on when matching
            // them back.
            var dict = new DictionaryString();
            dict.AddBool("HasCustomTagPositions", _hasCustomPositions);
            if (_hasCustomPositions)
            {
                var positions = new List<int>();
                foreach (Tag t in _tags)
                {
                    positions.Add(t.CustomSortPosition);
                }
                dict.AddList<int>("CustomTagPositions", positions);
            }
            dict.AddInt("ActiveSortOrder", (int)ActiveSortOrder);
            dict.AddInt("FilterMode", (int)FilterMode);

            _settings.WriteSettingString("MediaLibrary2", "TagEditor", dict.ToString());
            // ApplyTag is stored as its own setting rather than inside the TagEditor string.
            _settings.WriteSettingBool("MediaLibrary2", "ApplyTag", _applyTag);
        }

        private void RemoveFilterHandler()
        {
            if (_assetFilter != null)
            {
                _assetFilter.PropertyChanged -= OnAssetFilterPropertyChanged;
            }
        }

        private void OnAssetFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DispatchCountTagsTimed();
        }

        /// <summary>
        /// A null or non-string name applies the flag to every tag; otherwise only the first label
        /// match, ignoring case, is changed. Returns whether any state actually changed, so callers
        /// raise HighlightedTags only on a real change.
        /// </summary>
        private bool SetTagState(object tagNameObj, TagState stateFlag, bool stateValue)
        {
            string tagName = tagNameObj as string;
            bool modified = false;

            foreach (Tag tag in _tags)
            {
                if (tagName == null || (string.Compare(tag.Label, tagName, true) == 0))
                {
                    if (((tag.State & stateFlag) != 0) != stateValue)
                    {
                        if (stateValue)
                        {
                            tag.State |= stateFlag;
                        }
                        else
                        {
                            // Subtraction clears the flag here because this branch is reached only
                            // when the flag is currently set.
                            tag.State -= stateFlag;
                        }
                        modified = true;
                    }

                    if (tagName != null)
                    {
                        break;
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Case-insensitive lookup; an unknown tag reads as unset.
        /// </summary>
        private bool GetTagState(string tag, TagState stateFlag)
        {
            foreach (Tag t in _tags)
            {
                if (string.Compare(t.Label, tag, true) == 0)
                {
                    return (t.State & stateFlag) != 0;
                }
            }
            return false;
        }

        private void HighlightTagExec(object tagObj)
        {
            if (SetTagState(tagObj, TagState.Highlighted, true))
            {
                OnPropertyChanged("HighlightedTags");
            }
        }

        private void UnhighlightTagExec(object tagObj)
        {
            if (SetTagState(tagObj, TagState.Highlighted, false))
            {
                OnPropertyChanged("HighlightedTags");
            }
        }

        /// <summary>
        /// The parameter must be an IMediaLibraryModel, so the command is a no-op without one. The
        /// labels of the manager-selected tags are applied to the library's selected items, with
        /// the system class when one is configured.
        /// </summary>
        private void ApplySelectedTagsExec(object libraryModelObj)
        {
            IMediaLibraryModel libraryModel = libraryModelObj as IMediaLibraryModel;
            if (libraryModel == null)
            {
                return;
            }

            var tags = new List<string>();

            foreach (Tag t in _selectionModel.SelectedItems)
            {
                tags.Add(t.Label);
            }

            if (_systemTagClassId == null)
            {
                libraryModel.AddTagsToSelectedItems(tags);
            }
            else
            {
                libraryModel.AddTagsToSelectedItems(_systemTagClassId, tags);
            }
        }

        private void DispatchUpdateTagList(AssetDbChangedEventArgs e)
        {
            // Without a dispatcher the update runs at once on the calling thread; with one it is
            // queued, which keeps list changes on the dispatcher's thread.
            if (UiDispatcher != null)
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateTagDelegate(UpdateTagList), e);
            }
            else
            {
                UpdateTagList(e);
            }
        }

        private void DispatchUpdateTagList()
        {
            if (UiDispatcher != null)
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateAllTagsDelegate(UpdateTagList));
            }
            else
            {
                UpdateTagList();
            }
        }

        /// <summary>
        /// Applies a single tag event to the list. Creation adds a tag only when no label matches
        /// ignoring case; deletion first asks the database again and removes the tag only if it is
        /// really gone; renaming keeps the same Tag instance under its new label. "Tags" is
        /// notified afterwards for every action.
        /// </summary>
        private void UpdateTagList(AssetDbChangedEventArgs e)
        {
            bool foundTag = false;

            switch (e.Action)
            {
                case AssetDbChangedAction.TagCreated:
                    Tag tag = FindTag(e.TagName);
                    if (tag == null)
                    {
                        tag = CreateTag();
                        tag.Label = e.TagName;
                        // Without custom positions the new tag's position is left as created.
                        if (_hasCustomPositions)
                        {
                            AssignCustomPositionAtEnd(tag);
                        }
                        _tags.Add(tag);
                        var createdTags = new List<Tag>();
                        createdTags.Add(tag);
                        UpdateTagsOverride(createdTags, new List<Tag>());
                    }
                    // Runs even when the tag already existed, so a repeated create still refreshes
                    // its count.
                    DispatchCountTaggedItems(tag);
                    break;

                case AssetDbChangedAction.TagDeleted:
                    if (_systemTagClassId != null)
                    {
                        foundTag = _assetDbQuery.QuerySystemTag(_systemTagClassId, e.TagName);
                    }
                    else
                    {
                        foundTag = _assetDbQuery.QueryTag(e.TagName);
                    }

                    // The tag is removed only if the database no longer has it; otherwise just its
                    // count is refreshed.
                    if (!foundTag)
                    {
                        Tag deletedTag = FindAndRemoveTag(e.TagName);
                        if (deletedTag != null)
                        {
                            // Dropped from both selection models so neither keeps a tag that is no
                            // longer in the list.
                            _selectionModel.RemoveItem(deletedTag);
                            _filterSelectionModel.RemoveItem(deletedTag);
                            NotifyTagStateChange(deletedTag);
                            var deletedTags = new List<Tag>();
                            deletedTags.Add(deletedTag);
                            UpdateTagsOverride(new List<Tag>(), deletedTags);
                        }
                    }
                    else
                    {
                        Tag countTag = FindTag(e.TagName);
                        if (countTag != null)
                        {
                            DispatchCountTaggedItems(countTag);
                        }
                    }
                    break;

                case AssetDbChangedAction.TagRenamed:
                    Tag oldTag = null;
                    Tag newTag = null;
                    foreach (Tag t in _tags)
                    {
                        // Passed as ignoreCase, so these label comparisons are case-sensitive,
                        // unlike FindTag.
                        const bool compareOnCase = false;
                        if (string.Compare(e.OldTagName, t.Label, compareOnCase) == 0)
                        {
                            oldTag = t;
                            foreach (Tag t2 in _tags)
                            {
                                if (string.Compare(e.TagName, t2.Label, compareOnCase) == 0)
                                {
                                    newTag = t2;
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    if (oldTag != null)
                    {
                        var refreshedTags = new List<Tag>();
                        var deletedTags = new List<Tag>();
                        // When the new name already exists, the old entry is removed and the
                        // surviving tag is the one recounted.
                        if (newTag != null)
                        {
                            // Tag renamed to an existing tag, remove the old.
                            deletedTags.Add(FindAndRemoveTag(e.OldTagName));
                            oldTag = newTag;
                        }
                        else
                        {
                            // The existing instance is renamed in place so its state and
                            // selections carry over, while a newly made tag carrying the old label
                            // is reported to the override as deleted.
                            var newT = CreateTag();
                            newT.Label = oldTag.Label;
                            oldTag.Label = e.TagName;
                            refreshedTags.Add(oldTag);
                            deletedTags.Add(newT);
                        }
                        UpdateTagsOverride(refreshedTags, deletedTags);
                        NotifyTagStateChange(oldTag);

                        DispatchCountTaggedItems(oldTag);
                    }
                    break;
            }

            OnPropertyChanged("Tags");
        }

        /// <summary>
        /// One past the highest existing position. Example: positions 0, 4, 2 give 5; an empty list
        /// gives 1. Called before the tag is added, so its own position is not counted.
        /// </summary>
        private void AssignCustomPositionAtEnd(Tag tag)
        {
            int maxPos = 0;
            foreach (Tag t in _tags)
            {
                maxPos = Math.Max(maxPos, t.CustomSortPosition);
            }
            tag.CustomSortPosition = maxPos + 1;
        }

        private void NotifyTagStateChange(Tag tag)
        {
            // Only a highlighted tag changes HighlightedTags, so others raise nothing.
            if ((tag.State & TagState.Highlighted) != 0)
            {
                OnPropertyChanged("HighlightedTags");
            }
        }

        /// <summary>
        /// Removes and returns the first case-insensitive label match, or null when none matches.
        /// </summary>
        private Tag FindAndRemoveTag(string tagName)
        {
            for (int i = 0; i < _tags.Count; ++i)
            {
                if (string.Compare(tagName, _tags[i].Label, true) == 0)
                {
                    Tag t = _tags[i];
                    _tags.RemoveAt(i);
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Full reconcile with the database: tags whose names are gone are removed and deselected,
        /// and new names get new tags, all matched ignoring case. The override hook runs every
        /// time, even with two empty lists, "Tags" is raised only on a change, and counts are
        /// always re-queued.
        /// </summary>
        private void UpdateTagList()
        {
            bool modified = false;
            var deletedTags = new List<Tag>();
            var addedTags = new List<Tag>();
            IEnumerable<string> names;
            if (_systemTagClassId != null)
            {
                names = _assetDbQuery.GetSystemTags(_systemTagClassId);
            }
            else
            {
                names = _assetDbQuery.Tags;
            }

            // Walks backwards so RemoveAt does not shift tags still to be checked.
            for (int i = _tags.Count - 1; i >= 0; --i)
            {
                bool foundTag = false;
                foreach (string s in names)
                {
                    if (string.Compare(s, _tags[i].Label, true) == 0)
                    {
                        foundTag = true;
                        break;
                    }
                }
                if (!foundTag)
                {
                    _selectionModel.SelectedItems.Remove(_tags[i]);
                    _filterSelectionModel.SelectedItems.Remove(_tags[i]);
                    deletedTags.Add(_tags[i]);
                    _tags.RemoveAt(i);
                    modified = true;
                }
            }

            foreach (string s in names)
            {
                bool foundTag = false;
                foreach (Tag t in _tags)
                {
                    if (string.Compare(t.Label, s, true) == 0)
                    {
                        foundTag = true;
                        break;
                    }
                }
                if (!foundTag)
                {
                    Tag tag = CreateTag();
                    tag.Label = s;
                    _tags.Add(tag);
                    addedTags.Add(tag);
                    modified = true;
                }
            }

            UpdateTagsOverride(addedTags, deletedTags);

            if (modified)
            {
                OnPropertyChanged("Tags");
            }
            DispatchCountTags();
        }

        /// <summary>
        /// Starts the timer only if it is idle; further calls during the 0.3 second window are
        /// absorbed, and the tick runs one recount for all of them.
        /// </summary>
        private void DispatchCountTagsTimed()
        {
            if (!_initTagCountsTimer.IsEnabled)
            {
                _initTagCountsTimer.Start();
            }
        }

        private void OnInitTagCountsTick(object sender, EventArgs e)
        {
            // Stopped first so the next change starts a fresh window.
            _initTagCountsTimer.Stop();
            DispatchCountTags();
        }

        private void DispatchCountTags()
        {
            // Queues a count for each tag, then queues TagCountsUpdated at the same priority, so
            // the dispatcher runs it after those counts. Without a dispatcher the counts run
            // inline and the event is not raised.
            foreach (Tag tag in _tags)
            {
                DispatchCountTaggedItems(tag);
            }

            if (UiDispatcher != null && TagCountsUpdated != null)
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal,  new Action(() => TagCountsUpdated(this, new EventArgs())) );
            }
        }

        private void DispatchCountTaggedItems(Tag tag)
        {
            if (UiDispatcher != null)
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new TagArgDelegate(CountTaggedItems), tag);
            }
            else
            {
                CountTaggedItems(tag);
            }
        }

        /// <summary>
        /// Returns the active records carrying any of the given tags. Example for "a" and "b": an
        /// AND of an OR of two Tag selects with an active-status condition. One tag skips the OR,
        /// and a null or empty list returns an empty list without querying.
        /// </summary>
        private IList<IDbObject> GetTaggedItems(IList<string> tags)
        {
            var dbObjects = new List<IDbObject>();

            if (tags != null && tags.Count > 0)
            {
                string query = "<AND>";
                if (tags.Count > 1)
                {
                    query += "<OR>";
                    foreach (string tag in tags)
                    {
                        query += "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + AssetDbHelper.XmlEscape(ApplySystemTagClassId(tag)) + "</SELECT>";
                    }
                    query += "</OR>";
                }
                else
                {
                    query += "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + AssetDbHelper.XmlEscape(ApplySystemTagClassId(tags[0])) + "</SELECT>";
                }
                // TNT is applied to the Active flag written in hex.
                query += "<SELECT FIELD=\"Status\" CONDITION=\"TNT\">" + DbRecordStatusFlags.Active.ToString("x") + "</SELECT></AND>";
                IAssetDbQuery queryService = PublicInterface.Get<IAssetDbQuery>();
                List<uint> dbIds = queryService.Query(query);

                foreach (uint dbId in dbIds)
                {
                    // One GetDbObject call per matching id, in query order.
                    dbObjects.Add(queryService.GetDbObject(dbId));
                }
            }

            return dbObjects;
        }

        /// <summary>
        /// Example: with class "c1", "red" becomes "systag:c1:red"; with no class the label is
        /// returned unchanged.
        /// </summary>
        public string ApplySystemTagClassId(string tag)
        {
            string tagLabel = tag;
            if (_systemTagClassId != null)
            {
                tagLabel = "systag:" + _systemTagClassId + ":" + tag;
            }
            return tagLabel;
        }

        /// <summary>
        /// Sets Count to the active records carrying the tag, then MatchingCount to those that also
        /// satisfy the current filter's XmlQuery, combined in an outer AND. A null tag is ignored.
        /// </summary>
        private void CountTaggedItems(Tag tag)
        {
            if (tag != null)
            {
                // to count all items the tag is associated with, we must account for system tags
                string query =
                    "<AND><SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + AssetDbHelper.XmlEscape(ApplySystemTagClassId(tag.Label)) + "</SELECT>" +
                    "<SELECT FIELD=\"Status\" CONDITION=\"TNT\">" + DbRecordStatusFlags.Active.ToString("x") + "</SELECT></AND>";
                List<uint> dbIds = _assetDbQuery.Query(query);
                tag.Count = dbIds.Count;

                if (_assetFilter == null)
                {
                    // This will happen at startup until the filter is hooked up.
                    tag.MatchingCount = 0;
                    return;
                }

                dbIds = _assetDbQuery.Query("<AND>" + _assetFilter.XmlQuery + query + "</AND>");
                tag.MatchingCount = dbIds.Count;
            }
        }

        /// <summary>
        /// Any change to the filter selection may change IsFilterExists, so it is re-announced.
        /// </summary>
        private void OnFilterSelectionChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsFilterExists));
        }

        public bool IsFilterExists
        {
            get
            {
                // Needs both a non-empty filter selection and the library filtering feature turned
                // on.
                return _filterSelectionModel.SelectedItems.Count > 0 && IsLibraryFilteringByTagsEnabled();
            }
        }

        public IPixieHelper IsFeatureEnabled
        {
            get
            {
                // Fetched on first use and cached; a null result is requested again on the next
                // read.
                if (null == _isFetureEnabled)
                    _isFetureEnabled = Braveren.AppFramework.PublicInterface.Get<IPixieHelper>();
                return _isFetureEnabled;
            }
        }
        // Types
        private delegate void NoArgsDelegate();
        /// <summary>
        /// Typed delegates let Dispatcher.BeginInvoke hand the single queued argument to
        /// UpdateTagList or CountTaggedItems.
        /// </summary>
        private delegate void TagArgDelegate(Tag tag);
        private delegate void UpdateAllTagsDelegate();
        private delegate void UpdateTagDelegate(AssetDbChangedEventArgs e);
    }
}
