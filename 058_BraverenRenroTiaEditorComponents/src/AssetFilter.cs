/*
 * Holds the state of an asset search (type mask, rating, date range, status flags, free-text
 * pattern and named pattern groups) and turns it into an XML query string built from nested AND,
 * OR and SELECT elements. Property setters and the named-group methods change fields under
 * _queryLock and raise PropertyChanged, and XmlQuery takes the same lock while BuildXmlQuery reads
 * the whole state. Free text and group patterns go through SearchExpressionParser. Each parsed
 * literal is split into qualifier names and a keyword, and these become one or more SELECT
 * elements. ReadFromSettings and WriteToSettings carry the state through a DictionaryString stored
 * in ISettings, and CopyFrom clones one filter into another. Building a query also sets flags such
 * as IsFavoritesSelect, which callers read after XmlQuery.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A mutable search filter that media-browser views can observe through INotifyPropertyChanged.
    /// The qualifier maps, the settings service, the resolved Filter type id and the 3D exclusion
    /// set are static and shared by every instance. All other state belongs to one instance.
    /// </summary>
    public class AssetFilter : IAssetFilter, INotifyPropertyChanged
    {

        #region Fields

        /// <summary>
        /// Asset type ids to search. BuildXmlQuery turns each id into a DataType EQU select and
        /// wraps them in OR when there is more than one, but only while _isMediaTypeMaskEnabled is
        /// true and the set is not empty.
        /// </summary>
        AssetTypeSet _mediaTypeMask = new AssetTypeSet();

        /// <summary>
        /// The rating value is compared using _ratingMode. While _isRatingModifiable is false, the
        /// Rating and RatingMode setters drop new values, so a locked rating survives calls such as
        /// ClearSearchFilters.
        /// </summary>
        int _rating = 0;
        RatingMode _ratingMode;
        bool _isRatingModifiable = true;

        /// <summary>
        /// When true, the "systemcollections:" group holds the Stereoscopic sys-collection pattern,
        /// and BuildNamedPatternGroupsQuery adds the types in _excludeMediaTypeMask beside that
        /// pattern.
        /// </summary>
        bool _isS3DContent = false;

        /// <summary>
        /// Only takes effect when the mask contains the Filter asset type. It then adds an
        /// FX.TypeFlags TEQ select, and the query selects only the Filter type.
        /// </summary>
        DbEffectTypeFlags _effectFlags = DbEffectTypeFlags.None;
        
        /// <summary>
        /// _searchPattern keeps the text as given. _lcSearchPattern is the lower-case copy that the
        /// query is built from, so qualifier names typed in any case still match the lower-case
        /// keys of _qualifierMap.
        /// </summary>
        string _searchPattern;
        string _lcSearchPattern;
        /// <summary>
        /// Becomes the parser's default operator between terms of the free-text search pattern.
        /// Named groups always parse with Or and are combined using their own Conjunction.
        /// </summary>
        BoolConjunction _searchPatternFlags = BoolConjunction.And;

        /// <summary>
        /// Fields searched when a token carries no field qualifier. With these seven flags, a bare
        /// word such as "beach" yields seven selects (file name, folder, tag, collection, effect
        /// group, project bin, file group) wrapped in one OR.
        /// </summary>
        SearchQualifierFlags _defaultKeywordQualifierFlags = SearchQualifierFlags.FileName | SearchQualifierFlags.Folder | SearchQualifierFlags.TagName |
                                                              SearchQualifierFlags.CollectionName | SearchQualifierFlags.EffectGroup |
                                                              SearchQualifierFlags.ProjectBinName | SearchQualifierFlags.FileGroup;
        
        /// <summary>
        /// A start or end date counts as set only when its Ticks are above zero, so a default
        /// DateTime leaves that side of the range open. _isDateRangeApplied decides whether any
        /// date select is built. _isDateRangeEnabled is stored, copied and persisted but does not
        /// enter BuildXmlQuery.
        /// </summary>
        System.DateTime _startDate;
        System.DateTime _endDate;
        bool _isStartDateSet;
        bool _isEndDateSet;
        bool _isDateRangeApplied = false;
        bool _isDateRangeEnabled = true;

        /// <summary>
        /// Excluded flags are ORed with OnDisk into one Status TNT select that every non-scenes
        /// query carries. Required flags add a Status TST select only when they are not None.
        /// </summary>
        DbRecordStatusFlags _excludedStatusFlags = DbRecordStatusFlags.None;
        DbRecordStatusFlags _requiredStatusFlags = DbRecordStatusFlags.None;

        /// <summary>
        /// Per-asset-type status restrictions keyed by type id. Null means none are set, and
        /// entries whose value is None count as absent (see IsDictionarySetForAssetType).
        /// </summary>
        Dictionary<uint, DbRecordStatusFlags> _AssetTypeRequiredStatusFlags = null;
        Dictionary<uint, DbRecordStatusFlags> _AssetTypeExcludedStatusFlags = null;

        /// <summary>
        /// Named pattern groups keyed by names such as "folder:", "tags:" or "collections:". The
        /// dictionary stays null until a group is first requested, and any enabled group with
        /// patterns adds one part to the query.
        /// </summary>
        Dictionary<string, PatternGroup> _namedPatterns = null;
        /// <summary>
        /// The last non-empty XML produced from the free-text search pattern.
        /// </summary>
        string _prevPatternSubQuery = null;

        string[] _keywords = null;
        
        /// <summary>
        /// A transient filter is never written by WriteToSettings.
        /// </summary>
        bool _isTransient = false;

        /// <summary>
        /// When false, RaisePropertyChanged sends nothing. State still changes, so callers can
        /// batch edits and refresh once.
        /// </summary>
        bool _notifyChanges = true;
        bool _isMediaTypeMaskEnabled = true;

        /// <summary>
        /// One parser per instance. Its DefaultOperator is reassigned before each Parse, so parses
        /// must not interleave; XmlQuery serialises them by building under _queryLock.
        /// </summary>
        SearchExpressionParser _parser = new SearchExpressionParser();
        object _queryLock = new object();

        /// <summary>
        /// Shared lookups. _qualifierMap turns a qualifier word into flags and _revQualifierMap
        /// does the reverse. _filterAssetType is resolved on the first query build, and
        /// _excludeMediaTypeMask is built by the first constructed instance.
        /// </summary>
        static Dictionary<string, SearchQualifierFlags> _qualifierMap;
        static Dictionary<SearchQualifierFlags, string> _revQualifierMap;
        static ISettings _settings;
        static uint _filterAssetType;
        static AssetTypeSet _excludeMediaTypeMask;

        /// <summary>
        /// When set to a valid record id, BuildXmlQuery returns a scenes query for that master
        /// record and ignores every other setting.
        /// </summary>
        uint _scenesViewMasterId = DbRecord.InvalidId;

        #endregion

        #region Construction

        /// <summary>
        /// Fills the qualifier word table that ParseToken and Qualifiers read, builds its reverse
        /// for MakeExactPattern, and fetches ISettings once. If ISettings is null, ReadFromSettings
        /// and WriteToSettings return at once for every instance.
        /// </summary>
        static AssetFilter()
        {
            _qualifierMap = new Dictionary<string, SearchQualifierFlags>();
            _qualifierMap["file"] = SearchQualifierFlags.FileName;
            _qualifierMap["ext"] = SearchQualifierFlags.FileExt;
            _qualifierMap["folder"] = SearchQualifierFlags.Folder;
            _qualifierMap["tag"] = SearchQualifierFlags.TagName;
            _qualifierMap["collection"] = SearchQualifierFlags.CollectionName;
            _qualifierMap["rating"] = SearchQualifierFlags.Rating;
            // The extra Qualifier bit keeps "effectgroup" out of the Qualifiers list. ParseToken
            // still accepts the word, and BuildTokenQuery skips the Qualifier bit, so only an
            // FX.Path select is emitted.
            _qualifierMap["effectgroup"] = SearchQualifierFlags.EffectGroup | SearchQualifierFlags.Qualifier;
            _qualifierMap["exact"] = SearchQualifierFlags.MatchExact;
            _qualifierMap["starts"] = SearchQualifierFlags.MatchStarts;
            _qualifierMap["syscollection"] = SearchQualifierFlags.SysCollectionName;
            _qualifierMap["projectbin"] = SearchQualifierFlags.ProjectBinName;
            _qualifierMap["videocodec"] = SearchQualifierFlags.VideoCodec;
            _qualifierMap["album"] = SearchQualifierFlags.Album;
            _qualifierMap["artist"] = SearchQualifierFlags.Artist;
            _qualifierMap["genre"] = SearchQualifierFlags.Genre;
            _qualifierMap["datetaken"] = SearchQualifierFlags.DateTaken;
            _qualifierMap["dimensions"] = SearchQualifierFlags.Dimensions;
            _qualifierMap["framespersecond"] = SearchQualifierFlags.FramesPerSecond;
            _qualifierMap["filegroup"] = SearchQualifierFlags.FileGroup;

            // Each flag value maps back to its word. The nineteen values above are all distinct,
            // so the reverse table also has nineteen entries, and the effectgroup entry is keyed
            // by the combined EffectGroup|Qualifier value.
            _revQualifierMap = new Dictionary<SearchQualifierFlags, string>();
            foreach (KeyValuePair<string, SearchQualifierFlags> qual in _qualifierMap)
            {
                _revQualifierMap[qual.Value] = qual.Key;
            }
            _settings = PublicInterface.Get<ISettings>();
        }

        public AssetFilter()
        {
            // Starts with an empty type set, rating 0 compared as greater-or-equal (which any
            // rating passes), no effect flags and no date range.
            _mediaTypeMask = new AssetTypeSet();

            _rating = 0;
            _ratingMode = RatingMode.GreaterThanOrEqual;
            _isRatingModifiable = true;

            _effectFlags = DbEffectTypeFlags.None;

            _isDateRangeApplied = false;

            // assets of any type other than the asset types listed in AssetTypeSet 
            // are excluded for searches, so its current value (an hardcoded "Exclusion_for_3D") 
            // doesn't have any effect on the search itself, but set it to avoid confusion

            // this is used when excluding audio assets from searches
            // when in s3d mode
            if (_excludeMediaTypeMask == null)
            {
                // Only the first instance builds the static exclusion set; later instances reuse
                // it. The Audio and SoundStage type ids are resolved by name through the asset
                // type registry.
                IAssetTypeRegistry atReg = PublicInterface.Get<IAssetTypeRegistry>();
                uint audioTypeId = atReg.GetTypeIdByName("Audio");
                uint soundStageTypeId = atReg.GetTypeIdByName("SoundStage");

                _excludeMediaTypeMask = new AssetTypeSet("Exclusion_for_3D");
                _excludeMediaTypeMask.Add(audioTypeId);
                _excludeMediaTypeMask.Add(soundStageTypeId);                
            }
        }
        #endregion

        #region Public properties
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Boolean operator words offered to callers, created on first read and then reused.
        /// </summary>
        public string[] Keywords
        {
            get
            {
                if (_keywords == null)
                {
                    _keywords = new string[] { "AND", "OR", "NOT" };
                }

                return _keywords;
            }
        }

        /// <summary>
        /// Returns each qualifier word with a trailing colon, for example "file:" or "tag:".
        /// Entries carrying the Qualifier bit are left out, so eighteen of the nineteen words are
        /// returned.
        /// </summary>
        public string[] Qualifiers
        {
            get
            {
                // exclude .Qualifier flag qualifiers
                List<string> qual = new List<string>();
                foreach (KeyValuePair<string, SearchQualifierFlags> kvp in _qualifierMap)
                {
                    if ((kvp.Value & SearchQualifierFlags.Qualifier) == 0)
                    {
                        qual.Add(kvp.Key + ":");
                    }
                }

                return qual.ToArray();
            }
        }
        
        /// <summary>
        /// Every notifying setter below works the same way. It returns when the value is unchanged,
        /// assigns under _queryLock so a query being built never sees a half-made change, and
        /// raises PropertyChanged after the lock is released.
        /// </summary>
        public bool IsMediaTypeMaskEnabled
        {
            get { return _isMediaTypeMaskEnabled; }
            set
            {
                if (_isMediaTypeMaskEnabled != value)
                {
                    lock (_queryLock)
                    {
                        _isMediaTypeMaskEnabled = value;
                    }
                    RaisePropertyChanged("IsMediaTypeMaskEnabled");
                }
            }
        }

        /// <summary>
        /// Change is detected by set contents, not by reference, so assigning an equal set raises
        /// nothing. When contents differ, the given instance itself is stored.
        /// </summary>
        public AssetTypeSet MediaTypeMask
        {
            get
            {
                return _mediaTypeMask;
            }
            set
            {
                if (!_mediaTypeMask.SetEquals(value))
                {
                    lock (_queryLock)
                    {
                        _mediaTypeMask = value;
                    }
                    RaisePropertyChanged("MediaTypeMask");
                }
            }
        }

        public bool IsRatingModifiable
        {
            get
            {
                return _isRatingModifiable;
            }
            set
            {
                if (_isRatingModifiable != value)
                {
                    lock (_queryLock)
                    {
                        _isRatingModifiable = value;
                    }
                    RaisePropertyChanged("IsRatingModifiable");
                }
            }
        }

        /// <summary>
        /// The field is set before SetSysCollectionsTag because BuildNamedPatternGroupsQuery reads
        /// it to decide whether to add the exclusion types. Turning the flag on puts the
        /// Stereoscopic pattern into the "systemcollections:" group; turning it off empties that
        /// group.
        /// </summary>
        public bool IsS3DContent
        {
            get
            {
                return _isS3DContent;
            }
            set
            {
                if (_isS3DContent != value)
                {
                    lock (_queryLock)
                    {
                        _isS3DContent = value;
                    }

                    List<string> collectionNames;
                    if (_isS3DContent == false)
                    {
                        // search for everything
                        collectionNames = new List<string>();
                    }
                    else
                    {
                        // only search for S3D content
                        collectionNames = new List<string> { "Stereoscopic" };
                    }
                    SetSysCollectionsTag(collectionNames);
                    RaisePropertyChanged("IsS3DContent");
                }
            }
        }

        /// <summary>
        /// Ignored while IsRatingModifiable is false. CopyFrom and ClearGroupFilters unlock the
        /// rating before they assign to it.
        /// </summary>
        public int Rating
        {
            get
            {
                return _rating;
            }
            set
            {
                if (_isRatingModifiable && (_rating != value))
                {
                    lock (_queryLock)
                    {
                        _rating = value;
                    }
                    RaisePropertyChanged("Rating");
                }
            }
        }

        public RatingMode RatingMode
        {
            get
            {
                return _ratingMode;
            }
            set
            {
                if (_isRatingModifiable && (_ratingMode != value))
                {
                    lock (_queryLock)
                    {
                        _ratingMode = value;
                    }
                    RaisePropertyChanged("RatingMode");
                }
            }
        }

        public DbEffectTypeFlags EffectFlags
        {
            get
            {
                return _effectFlags;
            }
            set
            {
                if (_effectFlags != value)
                {
                    lock (_queryLock)
                    {
                        _effectFlags = value;
                    }
                    RaisePropertyChanged("EffectFlags");
                }
            }
        }

        public DbRecordStatusFlags ExcludedStatusFlags
        {
            get
            {
                return _excludedStatusFlags;
            }
            set
            {
                if (_excludedStatusFlags != value)
                {
                    lock (_queryLock)
                    {
                        _excludedStatusFlags = value;
                    }
                    RaisePropertyChanged("ExcludedStatusFlags");
                }
            }
        }

        /// <summary>
        /// Recomputes the three search-kind booleans by exact equality. For example, FactoryAsset
        /// alone makes IsSoundEffectSearch true, while FactoryAsset combined with any other flag
        /// leaves all three false.
        /// </summary>
        public DbRecordStatusFlags RequiredStatusFlags
        {
            get
            {
                return _requiredStatusFlags;
            }
            set
            {
                if (_requiredStatusFlags != value)
                {
                    lock (_queryLock)
                    {
                        _requiredStatusFlags = value;
                        _isSoundEffectSearch = false;
                        _isTripleScoopMusicSearch = false;
                        _isMuserkMusicSearch = false;
                        if (_requiredStatusFlags == DbRecordStatusFlags.FactoryAsset)
                        {
                            _isSoundEffectSearch = true;
                        }
                        else if (_requiredStatusFlags == DbRecordStatusFlags.TripleScoopMusic)
                        {
                            _isTripleScoopMusicSearch = true;
                        }
                        else if (_requiredStatusFlags == DbRecordStatusFlags.MuserkMusic)
                        {
                            _isMuserkMusicSearch = true;
                        }
                    }
                    RaisePropertyChanged("RequiredStatusFlags");
                }
            }
        }

        private bool _isCollectionOrProjectBins = false;
        private bool _isSoundEffectSearch = false;
        private bool _isTripleScoopMusicSearch = false;
        private bool _isMuserkMusicSearch = false;

        /// <summary>
        /// Read-only views of the booleans derived in the RequiredStatusFlags setter.
        /// </summary>
        public bool IsSoundEffectSearch
        {
            get
            {
                return _isSoundEffectSearch;
            }
        }

        public bool IsTripleScoopMusicSearch
        {
            get
            {
                return _isTripleScoopMusicSearch;
            }
        }

        public bool IsMuserkMusicSearch
        {
            get
            {
                return _isMuserkMusicSearch;
            }
        }

        /// <summary>
        /// The getter hands out a copy, so changing the result does not change the filter. The
        /// setter compares references only, so passing a new dictionary always raises
        /// PropertyChanged, even when its contents equal the old one.
        /// </summary>
        public Dictionary<uint, DbRecordStatusFlags> AssetTypeRequiredStatusFlags
        {
            get
            {
                if (_AssetTypeRequiredStatusFlags == null) 
                {
                    return null;
                }
                return new Dictionary<uint, DbRecordStatusFlags>(_AssetTypeRequiredStatusFlags);
            }
            set
            {
                if (_AssetTypeRequiredStatusFlags != value)
                {
                    lock (_queryLock)
                    {
                        _AssetTypeRequiredStatusFlags = value;
                    }
                    RaisePropertyChanged("AssetTypeRequiredStatusFlags");
                }
            }
        }

        public Dictionary<uint, DbRecordStatusFlags> AssetTypeExcludedStatusFlags 
        { 
            get
            {
                if (_AssetTypeExcludedStatusFlags == null)
                {
                    return null;
                }
                return new Dictionary<uint, DbRecordStatusFlags>(_AssetTypeExcludedStatusFlags);
            }
            set
            {
                if (_AssetTypeExcludedStatusFlags != value)
                {
                    lock (_queryLock)
                    {
                        _AssetTypeExcludedStatusFlags = value;
                    }
                    RaisePropertyChanged("AssetTypeExcludedStatusFlags");
                }
            }
        }

        /// <summary>
        /// Reports whether dict holds a non-None status restriction for assetType, and returns it
        /// in flag. Flag is 0 whenever the result is false, including for a null or empty
        /// dictionary, so callers can test the out value against None without checking the return
        /// value.
        /// </summary>
        private bool IsDictionarySetForAssetType(Dictionary<uint, DbRecordStatusFlags> dict, uint assetType, out DbRecordStatusFlags flag)
        {
            flag = 0;

            if (dict == null || dict.Count == 0)
            {
                return false;
            }

            DbRecordStatusFlags val;
            if (dict.TryGetValue(assetType, out val) && val != DbRecordStatusFlags.None)
            {
                flag = val;
                return true;
            }
            else 
            {
                return false;
            }
        }


        /// <summary>
        /// The lower-case copy is updated under the same lock as the original so the two never
        /// disagree while a query is built. Null clears both.
        /// </summary>
        public string SearchPattern 
        { 
            get { return _searchPattern; }
            set
            {
                if (_searchPattern != value)
                {
                    lock (_queryLock)
                    {
                        _searchPattern = value;

                        if (_searchPattern != null)
                        {
                            _lcSearchPattern = _searchPattern.ToLowerInvariant();
                        }
                        else
                        {
                            _lcSearchPattern = null;
                        }
                    }
                    RaisePropertyChanged("SearchPattern");
                }
            }
        }

        // holds a query to be added to the query built by current filter
        public string ExtendPattern{ get; set; }

        /// <summary>
        /// Unlike the public setters, this one always raises PropertyChanged, even when the same
        /// dictionary is assigned again.
        /// </summary>
        private Dictionary<string, AssetFilter.PatternGroup> NamedPatterns
        {
            get { return _namedPatterns; }
            set
            {
                lock (_queryLock)
                {
                    _namedPatterns = value;
                }
                RaisePropertyChanged("NamedPatterns");
            }
        }

        public BoolConjunction SearchPatternFlags 
        { 
            get { return _searchPatternFlags; }
            set
            {
                if (_searchPatternFlags != value)
                {
                    lock (_queryLock)
                    {
                        _searchPatternFlags = value;
                    }
                    RaisePropertyChanged("SearchPatternFlags");
                }
            }
        }

        /// <summary>
        /// None is rejected, so a bare keyword always searches at least one field.
        /// </summary>
        public SearchQualifierFlags KeywordQualifierFlags
        {
            get { return _defaultKeywordQualifierFlags; }
            set
            {
                if ((_defaultKeywordQualifierFlags != value) && (value != SearchQualifierFlags.None))
                {
                    lock (_queryLock)
                    {
                        _defaultKeywordQualifierFlags = value;
                    }
                    RaisePropertyChanged("KeywordQualifierFlags");
                }
            }
        }

        public bool IsDateRangeEnabled
        {
            get { return _isDateRangeEnabled; }
            set
            {
                if (_isDateRangeEnabled != value)
                {
                    lock (_queryLock)
                    {
                        _isDateRangeEnabled = value;
                    }
                    RaisePropertyChanged("IsDateRangeEnabled");
                }
            }
        }

        public bool IsDateRangeApplied
        {
            get { return _isDateRangeApplied; }
            set
            {
                if (_isDateRangeApplied != value)
                {
                    lock (_queryLock)
                    {
                        _isDateRangeApplied = value;
                    }
                    RaisePropertyChanged("IsDateRangeApplied");
                }
            }
        }
        
        /// <summary>
        /// An automatic property with no notification. Created selects the Created field; any other
        /// mode selects Modified.
        /// </summary>
        public DateRangeFilterMode DateRangeMode { get; set; }

        /// <summary>
        /// Setting a DateTime with zero ticks, such as default(DateTime), marks the start as unset,
        /// so no lower bound is emitted.
        /// </summary>
        public System.DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate != value)
                {
                    lock (_queryLock)
                    {
                        _startDate = value;
                        _isStartDateSet = (_startDate.Ticks > 0);
                    }
                    RaisePropertyChanged("StartDate");
                }
            }
        }

        public System.DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate != value)
                {
                    lock (_queryLock)
                    {
                        _endDate = value;
                        _isEndDateSet = (_endDate.Ticks > 0);
                    }
                    RaisePropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// No notification and no lock. It only decides whether WriteToSettings writes anything.
        /// </summary>
        public bool IsTransient
        {
            get { return _isTransient; }
            set { _isTransient = value; }
        }

        /// <summary>
        /// Changed without taking _queryLock. Resetting it to DbRecord.InvalidId returns
        /// BuildXmlQuery to the normal query.
        /// </summary>
        public uint ScenesViewMasterRecordId
        {
            get { return _scenesViewMasterId; }
            set
            {
                if (_scenesViewMasterId != value)
                {
                    _scenesViewMasterId = value;
                    RaisePropertyChanged("ScenesViewMasterRecordId");
                }
            }
        }

        /// <summary>
        /// SetCollections sets this to true and SetProjectBins sets it to false; nothing else
        /// changes it.
        /// </summary>
        public bool IsCollectionOrProjectBins
        {
            get
            {
                return _isCollectionOrProjectBins;
            }
        }

        #endregion

        #region Usefull static methods

        /// <summary>
        /// Example: "media/clips" becomes folder:"media/clips/", with a trailing slash added inside
        /// the quotes.
        /// </summary>
        public static string WrapFolderIntoPattern(string folder)
        {
            return "folder:\"" + folder + "/\"";
        }

        /// <summary>
        /// Reverses WrapFolderIntoPattern by skipping the 8 characters of folder:" and dropping the
        /// closing /". Example: folder:"a/" has length 11, so Substring(8, 1) gives "a". Shorter
        /// input makes Substring throw.
        /// </summary>
        public static string UnwrapFolderPattern(string folderPattern)
        {
            return folderPattern.Substring("folder:".Length + 1, folderPattern.Length - 10);
        }

        /// <summary>
        /// Example: TagName with "sunset" gives tag:exact:"sunset". A flag with no reverse-map
        /// entry throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public static string MakeExactPattern(SearchQualifierFlags qualifier, string pattern)
        {
            string qualifierStr = _revQualifierMap[qualifier];

            return qualifierStr + ":exact:\"" + pattern + "\"";
        }

        // parse the exact pattern string back into just the keyword
        // opposite of MakeExactPattern
        public static string ExtractExactPattern(SearchQualifierFlags qualifier, string pattern)
        {
            // hacky way to drop down the text between " "
            return pattern.Split('\"')[1].TrimEnd('/');
        }

        #endregion 

        #region Named pattern group handling

        /// <summary>
        /// Creates the group if it is missing, so enabling a name that was never used leaves an
        /// empty enabled group, which adds nothing to the query.
        /// </summary>
        public void SetNamedPatternEnabled(string groupName, bool enabled)
        {
            PatternGroup group = GetSafeNamedPatternGroup(groupName);

            if (group.IsEnabled != enabled)
            {
                lock (_queryLock)
                {
                    group.IsEnabled = enabled;
                }
                RaisePropertyChanged("NamedPatternEnabled");
            }
        }

        /// <summary>
        /// A missing dictionary or a missing group counts as enabled, matching the enabled default
        /// of a new PatternGroup.
        /// </summary>
        public bool GetNamedPatternEnabled(string groupName)
        {
            PatternGroup group;
            return ((_namedPatterns == null) ||
                    (!_namedPatterns.TryGetValue(groupName, out group)) ||
                    (group.IsEnabled));
        }

        #endregion

        #region Copying, storing to/from settings

        /// <summary>
        /// Copies every setting through the public setters so that each one that differs raises its
        /// own change event. A source of any other IAssetFilter type is ignored.
        /// </summary>
        public void CopyFrom(IAssetFilter srcIFilter)
        {
            AssetFilter srcFilter = srcIFilter as AssetFilter;
            if (srcFilter == null)
            {
                return;
            }

            this.IsTransient = srcFilter.IsTransient;
            this.IsMediaTypeMaskEnabled = srcFilter.IsMediaTypeMaskEnabled;
            this.MediaTypeMask = srcFilter.MediaTypeMask;

            // Unlocks the rating for a moment so that Rating and RatingMode accept the source
            // values even when this filter is locked. The lock state is restored, and then the
            // source lock state is copied.
            bool isRatingModifiable = _isRatingModifiable;
            _isRatingModifiable = true; 
            this.Rating = srcFilter.Rating;
            this.RatingMode = srcFilter.RatingMode;
            _isRatingModifiable = isRatingModifiable;
            this.IsRatingModifiable = srcFilter.IsRatingModifiable;

            this.IsS3DContent = srcFilter.IsS3DContent;
            this.EffectFlags = srcFilter.EffectFlags;
            this.ExcludedStatusFlags = srcFilter.ExcludedStatusFlags;
            this.RequiredStatusFlags = srcFilter.RequiredStatusFlags;
            this.AssetTypeExcludedStatusFlags = srcFilter.AssetTypeExcludedStatusFlags;
            this.AssetTypeRequiredStatusFlags = srcFilter.AssetTypeRequiredStatusFlags;
            this.SearchPattern = srcFilter.SearchPattern;
            this.SearchPatternFlags = srcFilter.SearchPatternFlags;
            this.KeywordQualifierFlags = srcFilter.KeywordQualifierFlags;
            this.IsDateRangeEnabled = srcFilter.IsDateRangeEnabled;
            this.StartDate = srcFilter.StartDate;
            // The set flags are copied directly after each date, because the setter returns early
            // on an equal date and does not recompute them.
            this._isStartDateSet = srcFilter._isStartDateSet;
            this.EndDate = srcFilter.EndDate;
            this._isEndDateSet = srcFilter._isEndDateSet;
            this.IsDateRangeApplied = srcFilter.IsDateRangeApplied;
            this.ScenesViewMasterRecordId = srcFilter.ScenesViewMasterRecordId;

            // Named groups count as changed when the source has a different number of groups, a
            // key this filter lacks, a group with a different pattern count, or a pattern missing
            // from the source group. Conjunction and IsEnabled are not compared. On change the
            // whole dictionary is replaced with deep copies.
            bool bChanged = false;
            lock (_queryLock)
            {
                if (srcFilter._namedPatterns != null)
                {
                    if ((_namedPatterns == null) || 
                        (srcFilter._namedPatterns.Count != _namedPatterns.Count))
                    {
                        bChanged = true;
                    }
                    else
                    {
                        // contents comparison
                        lock (srcFilter._queryLock)
                        {
                            // The lock order is this filter first and then the source. Despite its
                            // name, srcPatternGroup holds this filter's group, and kvp.Value holds
                            // the source's group.
                            foreach (KeyValuePair<string, AssetFilter.PatternGroup> kvp in srcFilter._namedPatterns)
                            {
                                PatternGroup srcPatternGroup = null;
                                if (!_namedPatterns.TryGetValue(kvp.Key, out srcPatternGroup))
                                {
                                    bChanged = true;
                                }
                                else if (srcPatternGroup.Patterns.Count != kvp.Value.Patterns.Count)
                                {
                                    bChanged = true;
                                }
                                else
                                {
                                    foreach (string s in srcPatternGroup.Patterns)
                                    {
                                        if (!kvp.Value.Patterns.Contains(s))
                                        {
                                            bChanged = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (bChanged)
                    {
                        // Each group is cloned through the PatternGroup copy constructor, so later
                        // edits to the source's lists do not reach this filter.
                        _namedPatterns = new Dictionary<string, AssetFilter.PatternGroup>();
                        lock (srcFilter._queryLock)
                        {
                            foreach (KeyValuePair<string, AssetFilter.PatternGroup> kvp in srcFilter._namedPatterns)
                            {
                                _namedPatterns.Add(kvp.Key, new PatternGroup(kvp.Value));
                            }
                        }
                    }
                }
                else
                {
                    // A source with no groups clears this filter's groups, and the change is
                    // reported only if groups existed before.
                    if (_namedPatterns != null)
                    {
                        bChanged = true;
                    }
                    _namedPatterns = null;
                }
            }

            if (bChanged)
            {
                RaisePropertyChanged("NamedPatterns");
            }
        }

        /// <summary>
        /// Loads the filter stored under filterName + "_filter" in categoryName. Missing keys fall
        /// back to defaults (empty pattern, And, all types enabled, modifiable rating, no dates, no
        /// flags). Values go through the setters, so every changed one raises its event.
        /// </summary>
        public void ReadFromSettings(string categoryName, string filterName)
        {
            if (_settings == null) return;

            string settingString = _settings.ReadSettingString(categoryName, filterName + "_filter", "");

            DictionaryString dictString = new DictionaryString(settingString);

            this.SearchPattern = dictString.GetString("SearchPattern", "");
            this.SearchPatternFlags = (BoolConjunction)dictString.GetInt("SearchPatternFlags", (int)BoolConjunction.And);

            string mediaSetString = dictString.GetString("MediaTypeSet", "");

            // The nested media type set is parsed with the same extra constructor argument that
            // WriteToSettings uses to create it, and the two must stay alike.
            DictionaryString mediaDictString = new DictionaryString(mediaSetString, 1);

            // The mask must be loaded before the per-type flag loop below, which reads only the
            // keys of type ids in this newly loaded mask.
            this.MediaTypeMask = AssetTypeSet.FromDictionaryString(mediaDictString);

            this.IsMediaTypeMaskEnabled = dictString.GetBool("TypesEnabled", true);

            // Rating and RatingMode are assigned before RatingModifiable is read, so while this
            // filter is locked the stored rating is dropped. The current rating is also the
            // fallback when the key is absent.
            this.Rating = dictString.GetInt("Rating", this.Rating);
            this.RatingMode = (RatingMode)dictString.GetInt("RatingMode", (int)RatingMode.GreaterThanOrEqual);

            this.IsRatingModifiable = dictString.GetBool("RatingModifiable", true);
            this.IsS3DContent = dictString.GetBool("S3DContent", false);

            // The dates were saved with ToBinary. A missing key gives FromBinary(0), which has
            // zero ticks and so leaves that date unset.
            this.StartDate = System.DateTime.FromBinary(dictString.GetInt64("StartDate", 0));
            this.EndDate = System.DateTime.FromBinary(dictString.GetInt64("EndDate", 0));
            this.IsDateRangeApplied = dictString.GetBool("DateRangeApplied", false);
            this.IsDateRangeEnabled = dictString.GetBool("DateRangeEnabled", true);
            this.DateRangeMode = (DateRangeFilterMode)dictString.GetInt("DateRangeMode", 0);

            this.ExcludedStatusFlags = (DbRecordStatusFlags)dictString.GetInt("ExcludedFlags", (int)DbRecordStatusFlags.None);
            this.RequiredStatusFlags = (DbRecordStatusFlags)dictString.GetInt("RequiredFlags", (int)DbRecordStatusFlags.None);

            Dictionary<uint, DbRecordStatusFlags> newAssetTypeRequiredStatusFlags = new Dictionary<uint, DbRecordStatusFlags>();
            Dictionary<uint, DbRecordStatusFlags> newAssetTypeExcludedStatusFlags = new Dictionary<uint, DbRecordStatusFlags>();
            // Rebuilds the per-type status dictionaries from the keys "AssetRequiredFlag_<id>" and
            // "AssetExcludedFlag_<id>", skipping None values. For example, a mask {7} with
            // AssetExcludedFlag_7 stored produces one excluded entry for type 7.
            foreach (uint assetTypeId in _mediaTypeMask)
            {
                DbRecordStatusFlags requiredFlags = (DbRecordStatusFlags)dictString.GetInt("AssetRequiredFlag_" + assetTypeId.ToString(), (int)DbRecordStatusFlags.None);
                if (requiredFlags != DbRecordStatusFlags.None)
                {
                    newAssetTypeRequiredStatusFlags.Add(assetTypeId, requiredFlags);
                }

                DbRecordStatusFlags excludedFlags = (DbRecordStatusFlags)dictString.GetInt("AssetExcludedFlag_" + assetTypeId.ToString(), (int)DbRecordStatusFlags.None);
                if (excludedFlags != DbRecordStatusFlags.None)
                {
                    newAssetTypeExcludedStatusFlags.Add(assetTypeId, excludedFlags);
                }
            }
            // Empty results are stored as null, the same state a new filter has.
            this.AssetTypeRequiredStatusFlags = newAssetTypeRequiredStatusFlags.Count > 0 ? newAssetTypeRequiredStatusFlags : null;
            this.AssetTypeExcludedStatusFlags = newAssetTypeExcludedStatusFlags.Count > 0 ? newAssetTypeExcludedStatusFlags : null;

            // Named patters occupying several lines of setting, first we create an array of lines
            IList<string> patternList = dictString.GetStringList("PatternNames", new List<string>());
            Dictionary<string, AssetFilter.PatternGroup> newPatterns = new Dictionary<string, AssetFilter.PatternGroup>();

            // Each listed group name has its own nested entry under "P_" + name, for example
            // "P_tags:". Duplicate names in the list make Add throw ArgumentException.
            foreach (string name in patternList)
            {
                string patternDictStr = dictString.GetString("P_" + name, "");
                DictionaryString patternDictString = new DictionaryString(patternDictStr, 1);
                AssetFilter.PatternGroup group = new AssetFilter.PatternGroup(patternDictString);
                newPatterns.Add(name, group);
            }
            // Replaces the whole group dictionary, even with an empty one, and always raises
            // NamedPatterns.
            NamedPatterns = newPatterns;

            this.ScenesViewMasterRecordId = dictString.GetUInt("SceneMaster", DbRecord.InvalidId);
        }

        /// <summary>
        /// Writes the mirror image of ReadFromSettings as one string under filterName + "_filter".
        /// Transient filters and a missing settings service write nothing. Per-type flags are
        /// written only for non-None values, which matches how they are read back.
        /// </summary>
        public void WriteToSettings(string categoryName, string filterName)
        {
            if (_settings == null || IsTransient) return;

            DictionaryString dictString = new DictionaryString();

            dictString.AddString("SearchPattern", this.SearchPattern);
            dictString.AddInt("SearchPatternFlags", (int)this.SearchPatternFlags);

            dictString.AddBool("TypesEnabled", this.IsMediaTypeMaskEnabled);

            dictString.AddInt("Rating", this.Rating);
            dictString.AddInt("RatingMode", (int)this.RatingMode);

            dictString.AddBool("RatingModifiable", this.IsRatingModifiable);
            dictString.AddBool("S3DContent", this.IsS3DContent);

            dictString.AddBool("DateRangeApplied", this.IsDateRangeApplied);
            dictString.AddBool("DateRangeEnabled", this.IsDateRangeEnabled);
            dictString.AddInt("DateRangeMode", (int)this.DateRangeMode);

            dictString.AddInt("ExcludedFlags", (int)this.ExcludedStatusFlags);
            dictString.AddInt("RequiredFlags", (int)this.RequiredStatusFlags);

            if (_AssetTypeRequiredStatusFlags != null)
            {
                foreach (var kvp in _AssetTypeRequiredStatusFlags)
                {
                    if (kvp.Value != DbRecordStatusFlags.None)
                    {
                        dictString.AddInt("AssetRequiredFlag_" + kvp.Key.ToString(), (int)kvp.Value);
                    }
                }
            }

            if (_AssetTypeExcludedStatusFlags != null)
            {
                foreach (var kvp in _AssetTypeExcludedStatusFlags)
                {
                    if (kvp.Value != DbRecordStatusFlags.None)
                    {
                        dictString.AddInt("AssetExcludedFlag_" + kvp.Key.ToString(), (int)kvp.Value);
                    }
                }
            }

            dictString.AddUInt("SceneMaster", ScenesViewMasterRecordId);

            // ToBinary keeps the DateTime kind, so FromBinary in ReadFromSettings restores the
            // same value.
            dictString.AddInt64("StartDate", this.StartDate.ToBinary());
            dictString.AddInt64("EndDate", this.EndDate.ToBinary());

            // The media set is serialised into its own DictionaryString and stored as a single
            // string value under "MediaTypeSet".
            DictionaryString mediaDictString = new DictionaryString(1);
            this.MediaTypeMask.ToDictionaryString(mediaDictString);
            dictString.AddString("MediaTypeSet", mediaDictString.ToString());

            // Only used in the project bin special case below. A null desktop turns that case off.
            IDesktop desktop = PublicInterface.Get<IDesktop>();

            // Named patters occupying several lines of setting
            if (NamedPatterns != null)
            {
                // Group names are written first so that ReadFromSettings knows which "P_" entries
                // to read.
                dictString.AddStringList("PatternNames", NamedPatterns.Keys);

                foreach (KeyValuePair<string, AssetFilter.PatternGroup> kvp in NamedPatterns)
                {
                    // Disable changing filter that has Project bin FavoriteSample.
                    // When create Project, if add samples in the first Bin, the filter was changed.
                    // This will result in Effect editor open, Get a list of empty filter result.
                    if (filterName == "Default" && kvp.Key == "projectbins:" && desktop != null && desktop.IsNeedToAddProjectBinSample)
                    {
                        // Writes a hand-formatted group entry in place of the group's own
                        // serialisation. It holds one exact projectbin pattern for the localized
                        // "createProjectBinSamplesTag" name plus fixed Conjunction and Enabled
                        // values.
                        string patterns = "Patterns=[1]";
                        patterns += "projectbin:exact:\"" + StringTranslator.GetString("createProjectBinSamplesTag") + "\"" + "\\[1]";
                        patterns += "Conjunction=[1]0\\[1]";
                        patterns += "Enabled=[1]1\\[1]";
                        dictString.AddString("P_" + kvp.Key, patterns);
                    }
                    else
                    {
                        DictionaryString patternDictString = new DictionaryString(1);
                        kvp.Value.ToDictionaryString(patternDictString);
                        dictString.AddString("P_" + kvp.Key, patternDictString.ToString());
                    }
                }
            }

            // The whole filter becomes one settings string, so any key read by ReadFromSettings
            // must also be added above or it falls back to its default.
            _settings.WriteSettingString(categoryName, filterName + "_filter", dictString.ToString());
        }

        /// <summary>
        /// Returns the group's live pattern list, not a copy, and creates an empty group if none
        /// exists.
        /// </summary>
        public IEnumerable<string> GetNamedPatterns(string groupName)
        {
            return GetSafeNamedPatternGroup(groupName).Patterns;
        }

        /// <summary>
        /// Unlike GetNamedPatterns, this check creates nothing. A missing dictionary, a missing
        /// group or an empty group all give false.
        /// </summary>
        public bool HasNamedPatterns(string groupName)
        {
            if (_namedPatterns == null)
            {
                return false;
            }
            PatternGroup group;
            if (_namedPatterns.TryGetValue(groupName, out group))
            {
                return (group.Patterns.Count > 0);
            }
            return false;
        }

        public void AddToNamedPatternGroup(string name, string pattern)
        {
            AddToNamedPatternGroupNoNotify(name, pattern);
            RaisePropertyChanged("NamedPatterns");
        }

        /// <summary>
        /// Returns the named group and creates an empty, enabled Or group on first use. Many
        /// getters therefore leave empty groups behind; such groups add nothing to the query but
        /// are still written to settings.
        /// </summary>
        private PatternGroup GetSafeNamedPatternGroup(string groupName)
        {
            if (_namedPatterns == null)
            {
                _namedPatterns = new Dictionary<string, PatternGroup>();
            }
            PatternGroup group;
            if (!_namedPatterns.TryGetValue(groupName, out group))
            {
                lock (_queryLock)
                {
                    group = new PatternGroup();
                    _namedPatterns.Add(groupName, group);
                }
            }
            return group;
        }

        /// <summary>
        /// Patterns added this way are lower-cased, unlike those stored by SetNamedPatternGroup,
        /// which keep their case.
        /// </summary>
        private void AddToNamedPatternGroupNoNotify(string name, string pattern)
        {
            lock (_queryLock)
            {
                PatternGroup group = GetSafeNamedPatternGroup(name);
                group.Patterns.Add(pattern.ToLowerInvariant());
            }
        }

        /// <summary>
        /// Replaces the group's list with a copy of patterns and sets its conjunction. The
        /// IsEnabled flag is left unchanged, so a disabled group stays disabled.
        /// </summary>
        public void SetNamedPatternGroup(string name, IEnumerable<string> patterns, BoolConjunction patternConjunction)
        {
            PatternGroup group = GetSafeNamedPatternGroup(name);
            lock (_queryLock)
            {
                group.Patterns = new List<string>(patterns);
                group.Conjunction = patternConjunction;
            }
            RaisePropertyChanged("NamedPatterns");
        }

        public BoolConjunction GetNamedPatternConjunction(string name)
        {
            return GetSafeNamedPatternGroup(name).Conjunction;
        }

        /// <summary>
        /// Raises NamedPatterns only when the conjunction actually changed.
        /// </summary>
        public void SetNamedPatternConjunction(string name, BoolConjunction c)
        {
            if (SetNamedPatternConjunctionNoNotify(name, c))
            {
                RaisePropertyChanged("NamedPatterns");
            }
        }

        private bool SetNamedPatternConjunctionNoNotify(string name, BoolConjunction c)
        {
            PatternGroup group = GetSafeNamedPatternGroup(name);
            if (group.Conjunction == c)
            {
                return false;
            }

            lock (_queryLock)
            {
                group.Conjunction = c;
            }
            return true;
        }

        /// <summary>
        /// Does nothing, and raises nothing, when no groups exist.
        /// </summary>
        public void RemoveNamedPatternGroup(string name)
        {
            if (_namedPatterns != null)
            {
                RemoveNamedPatternGroupNoNotify(name);
                RaisePropertyChanged("NamedPatterns");
            }
        }

        /// <summary>
        /// Returns without notifying when the group is already empty. Callers that refill the group
        /// at once pass false to avoid raising an event for the cleared state.
        /// </summary>
        public void ClearNamedPatternGroup(string name, bool isNotifyChanged = true)
        {
            PatternGroup group = GetSafeNamedPatternGroup(name);
            if (group.Patterns.Count == 0)
            {
                return;
            }

            lock (_queryLock)
            {
                group.Patterns.Clear();
            }
            if (isNotifyChanged) RaisePropertyChanged("NamedPatterns");
        }

        /// <summary>
        /// The name is lower-cased before removal, so it matches only keys stored in lower case,
        /// such as the group names used elsewhere in this class.
        /// </summary>
        private void RemoveNamedPatternGroupNoNotify(string name)
        {
            lock (_queryLock)
            {
                _namedPatterns.Remove(name.ToLowerInvariant());
            }
        }
        #endregion

        #region Search filter modifying functions
        /// <summary>
        /// Empties the browse-driven groups one by one; with isNotifyChanged true, each non-empty
        /// group raises its own event. The "tags:" and "systemcollections:" groups are kept. It
        /// also drops the date range, the scenes view and any rating lock.
        /// </summary>
        public void ClearGroupFilters(bool isNotifyChanged = true)
        {
            ClearNamedPatternGroup("folder:", isNotifyChanged);
            ClearNamedPatternGroup("ext:", isNotifyChanged);
            ClearNamedPatternGroup("collections:", isNotifyChanged);
            ClearNamedPatternGroup("effectgroup:", isNotifyChanged);
            ClearNamedPatternGroup("projectbins:", isNotifyChanged);
            ClearNamedPatternGroup("videocodec:", isNotifyChanged);
            
            ClearNamedPatternGroup("album:", isNotifyChanged);
            ClearNamedPatternGroup("artist:", isNotifyChanged);
            ClearNamedPatternGroup("genre:", isNotifyChanged);
            ClearNamedPatternGroup("datetaken:", isNotifyChanged);
            ClearNamedPatternGroup("dimensions:", isNotifyChanged);
            ClearNamedPatternGroup("framespersecond:", isNotifyChanged);
            ClearNamedPatternGroup("filegroup:", isNotifyChanged);

            IsDateRangeApplied = false;
            // "unlock" rating if modified by favorites collection
            if (!IsRatingModifiable)
            {
                // Unlocks first, because the Rating and RatingMode setters ignore values while the
                // rating is locked. The rating is then reset to 0 compared as greater-or-equal.
                IsRatingModifiable = true;
                Rating = 0;
                RatingMode = RatingMode.GreaterThanOrEqual;
            }

            ScenesViewMasterRecordId = DbRecord.InvalidId;
        }

        /// <summary>
        /// Resets the rating only when it is not locked, then clears the free-text pattern and the
        /// "tags:" group. The other named groups, the type mask and the dates are kept.
        /// </summary>
        public void ClearSearchFilters()
        {
            if (IsRatingModifiable)
            {
                Rating = 0;
                RatingMode = RatingMode.GreaterThanOrEqual;
            }
            SearchPattern = "";
            ClearNamedPatternGroup("tags:");
        }
        #endregion

        #region Query building functions
        /// <summary>
        /// Builds the query under _queryLock so that setters cannot change state halfway through.
        /// The build also updates IsFavoritesSelect, IsNewSelect, IsMostCommon and
        /// IsPurchasedSelect, so read those after this property.
        /// </summary>
        public string XmlQuery
        {
            get
            {
                lock (_queryLock)
                {
                    return BuildXmlQuery();
                }
            }
        }

        /// <summary>
        /// These flags are reset and then set again by every BuildNamedPatternGroupsQuery call.
        /// Each one reports whether the last query had a group pattern naming the matching special
        /// collection.
        /// </summary>
        private bool isFavoritesSelect = false;
        public bool IsFavoritesSelect
        {
            get
            {
                return isFavoritesSelect;
            }
        }

        private bool isNewSelect = false;
        public bool IsNewSelect
        {
            get
            {
                return isNewSelect;
            }
        }

        private bool _isMostCommon = false;
        public bool IsMostCommon
        {
            get
            {
                return _isMostCommon;
            }
        }

        private bool isPurchasedSelect = false;
        public bool IsPurchasedSelect
        {
            get
            {
                return isPurchasedSelect;
            }
        }

        /// <summary>
        /// Stored only. Nothing in this class reads it.
        /// </summary>
        private bool _isIgnoreTitle3D = false;
        public bool IsIgnoreTitle3D
        {
            get
            {
                return _isIgnoreTitle3D;
            }
            set
            {
                _isIgnoreTitle3D = value;
            }
        }

        /// <summary>
        /// Computed on each read from the current named groups, without taking _queryLock.
        /// </summary>
        public bool IsSoundEffectSelect
        {
            get
            {
                return BuildIsSoundEffectSelect();
            }
        }

        /// <summary>
        /// Builds the query from independent parts (types, rating, dates, free text, extra pattern,
        /// named groups, status) and ANDs them. Example: types {3,5}, rating 0 GTE and nothing else
        /// give AND( OR(DataType=3, DataType=5), Rating GTE 0, Status TNT flags ).
        /// </summary>
        private string BuildXmlQuery()
        {
            // Handle Scenes View searches first, as they take the entire filter state into account in a different way

            // simple strategy:
            //  - aggregate subprograms with AND at the end

            if (_scenesViewMasterId != DbRecord.InvalidId)
            {
                return BuildScenesQuery();
            }

            string nestedQuery = "";

            // The Filter type id is looked up once and cached in a static field. A result of 0
            // keeps it unresolved, so the lookup is tried again on the next build.
            if (_filterAssetType == 0)
                _filterAssetType = AssetDbHelper.GetTypeId("Filter");
                            
            int subQueries = 0;
            if (_isMediaTypeMaskEnabled && _mediaTypeMask.Count > 0)
            {
                string mediaQuery = "";
                int mediaQueriesCount = 0;
                
                // With effect flags set and the Filter type in the mask, only the Filter type is
                // selected; the other types in the mask add no DataType select.
                if (_effectFlags != DbEffectTypeFlags.None && _mediaTypeMask.Contains(_filterAssetType))
                {
                    DbRecordStatusFlags reqFlags, exclFlags;
                    // The non-short-circuit | makes both calls run, so reqFlags and exclFlags are
                    // always assigned. The result is always true here because effect flags are
                    // set, so this branch always wraps its selects in AND.
                    bool hasStatusRestriction = (_effectFlags != DbEffectTypeFlags.None) |
                        IsDictionarySetForAssetType(_AssetTypeRequiredStatusFlags, _filterAssetType, out reqFlags) | 
                        IsDictionarySetForAssetType(_AssetTypeExcludedStatusFlags, _filterAssetType, out exclFlags);

                    if (hasStatusRestriction) mediaQuery += StartAnd();

                    mediaQuery += StartSelect("DataType", "EQU");
                    mediaQuery += _filterAssetType.ToString();
                    mediaQuery += EndSelect();

                    if (_effectFlags != DbEffectTypeFlags.None)
                    {
                        mediaQuery += StartSelect("FX.TypeFlags", "TEQ");
                        // The effect flags are written as unpadded lower-case hex, for example 18
                        // becomes "12". The status flags below use the enum "x" format, which pads
                        // to the width of the underlying type.
                        mediaQuery += ((int)_effectFlags).ToString("x");
                        mediaQuery += EndSelect();
                    }
                    if (exclFlags != DbRecordStatusFlags.None)
                    {
                        mediaQuery += StartSelect("Status", "TNT");
                        mediaQuery += exclFlags.ToString("x");
                        mediaQuery += EndSelect();
                    }
                    if (reqFlags != DbRecordStatusFlags.None)
                    {
                        mediaQuery += StartSelect("Status", "TST");
                        mediaQuery += reqFlags.ToString("x");
                        mediaQuery += EndSelect();
                    }

                    if (hasStatusRestriction) mediaQuery += EndAnd();
                    mediaQueriesCount++;
                }

                else
                {
                    // One DataType select per type id. A select is wrapped in AND with its Status
                    // TNT and TST selects only when that type has a per-type restriction.
                    foreach (uint assetType in _mediaTypeMask)
                    {
                        DbRecordStatusFlags reqFlags, exclFlags;
                        bool hasStatusRestriction =  IsDictionarySetForAssetType(_AssetTypeRequiredStatusFlags, assetType, out reqFlags) |
                            IsDictionarySetForAssetType(_AssetTypeExcludedStatusFlags, assetType, out exclFlags);

                        if (hasStatusRestriction) mediaQuery += StartAnd();

                        mediaQuery += StartSelect("DataType", "EQU");
                        mediaQuery += assetType.ToString();
                        mediaQuery += EndSelect();

                        if (exclFlags != DbRecordStatusFlags.None)
                        {
                            mediaQuery += StartSelect("Status", "TNT");
                            mediaQuery += exclFlags.ToString("x");
                            mediaQuery += EndSelect();
                        }
                        if (reqFlags != DbRecordStatusFlags.None)
                        {
                            mediaQuery += StartSelect("Status", "TST");
                            mediaQuery += reqFlags.ToString("x");
                            mediaQuery += EndSelect();
                        }
                                              
                        if (hasStatusRestriction) mediaQuery += EndAnd();
                        mediaQueriesCount++;
                    }
                }

                // One type, or the effect branch, needs no OR wrapper. Two or more are ORed, so a
                // record of any listed type passes.
                if (mediaQueriesCount > 1)
                {
                    nestedQuery += StartOr() + mediaQuery + EndOr();
                }
                else
                {
                    nestedQuery += mediaQuery;
                }

                subQueries++;
            }

            // A rating select is always added. Example: rating 3 with LessThanOrEqual gives Rating
            // LSE 3. The default 0 with greater-or-equal lets every rating pass.
            string ratingQuery = "";
            switch (_ratingMode)
            {
                case RatingMode.LessThanOrEqual:
                    ratingQuery += StartSelect("Rating", "LSE");
                    break;
                case RatingMode.GreaterThanOrEqual:
                    ratingQuery += StartSelect("Rating", "GTE");
                    break;
                case RatingMode.Equal:
                    ratingQuery += StartSelect("Rating", "EQU");
                    break;
            }
            ratingQuery += _rating.ToString();
            ratingQuery += EndSelect();

            nestedQuery += ratingQuery;
            subQueries++;

            // An open-ended range gives one select. Two bounds are ANDed. Dates are written as
            // file-time hex through ToFileTime, which converts local time to UTC.
            if (_isDateRangeApplied)
            {
                string dateQuery = "";
                string dField = (DateRangeMode == DateRangeFilterMode.Created) ? "Created" : "Modified";
                try
                {
                    if (_isStartDateSet && _isEndDateSet)
                    {
                        dateQuery += StartAnd();
                    }
                    if (_isStartDateSet)
                    {
                        dateQuery += StartSelect(dField, "GTE");
                        dateQuery += _startDate.ToFileTime().ToString("x");
                        dateQuery += EndSelect();
                    }
                    if (_isEndDateSet)
                    {
                        dateQuery += StartSelect(dField, "LSE");
                        dateQuery += _endDate.ToFileTime().ToString("x");
                        dateQuery += EndSelect();
                    }
                    if (_isStartDateSet && _isEndDateSet)
                    {
                        dateQuery += EndAnd();
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // ToFileTime throws for dates before the file-time epoch. The whole date part
                    // is then replaced by a select on value 0.
                    dateQuery = StartSelect(dField, "EQU") + "0" + EndSelect();
                }
                if (!string.IsNullOrEmpty(dateQuery))
                {
                    nestedQuery += dateQuery;
                    subQueries++;
                }
            }

            // An empty or unparsable search pattern adds no part. A successful result is also kept
            // in _prevPatternSubQuery.
            if (_lcSearchPattern != null && _lcSearchPattern != "")
            {
                string searchQueryPart = BuildFileNameAndTagQuery(_lcSearchPattern, _defaultKeywordQualifierFlags, _searchPatternFlags, SplitMode.SplitWords);

                if (string.IsNullOrEmpty(searchQueryPart))
                {
                    searchQueryPart = _prevPatternSubQuery;
                }
                else
                {
                    _prevPatternSubQuery = searchQueryPart;
                    nestedQuery += searchQueryPart;
                    subQueries++;
                }
            }

            // The extra pattern is appended as raw XML, without a check and without adding to
            // subQueries.
            if (!string.IsNullOrEmpty(ExtendPattern))
                nestedQuery += ExtendPattern;

            // All enabled named groups are ANDed together as one part.
            string namedPatternQueryPart = BuildNamedPatternGroupsQuery(BoolConjunction.And);
            if (!string.IsNullOrEmpty(namedPatternQueryPart))
            {
                nestedQuery += namedPatternQueryPart;
                subQueries++;
            }

            // Exclude OnDisk (not present on disk) from masks. This is a FAQ!!!!.
            DbRecordStatusFlags statusFlags = DbRecordStatusFlags.OnDisk | _excludedStatusFlags;

            // The status exclusion is always present, so every normal query skips records carrying
            // OnDisk or any excluded flag.
            nestedQuery += StartSelect("Status", "TNT");
            nestedQuery += statusFlags.ToString("x");
            nestedQuery += EndSelect();
            subQueries++;

            if (_requiredStatusFlags != DbRecordStatusFlags.None)
            {
                nestedQuery += StartSelect("Status", "TST");
                nestedQuery += _requiredStatusFlags.ToString("x");
                nestedQuery += EndSelect();
                subQueries++;
            }

            string query;
            // The rating and status selects are always counted, so the count here is at least two
            // and the parts are wrapped in one AND.
            if (subQueries > 1)
            {
                query = StartAnd() + nestedQuery + EndAnd();
            }
            else
            {
                if (subQueries == 0)
                {
                    query = @"<SELECT />"; // falls through to no results
                }
                else
                {
                    query = nestedQuery;
                }
            }
            return query;
        }

        /// <summary>
        /// Returns only a VSELECT of subclips for the master record id, for example &lt;VSELECT
        /// SUBCLIPS&gt;42&lt;/VSELECT&gt;. No other filter setting is included.
        /// </summary>
        private string BuildScenesQuery()
        {
            // got the simplest strategy here:
            //  - no queries are ANDed together
            //  - any editing operation (udpate, insert etc.) creates a new scenes view, as masterIds may change

            return "<VSELECT SUBCLIPS>" + _scenesViewMasterId.ToString() + "</VSELECT>";
        }

        /// <summary>
        /// True when any enabled group holds a pattern containing "sound effects". The test is
        /// case-sensitive, so it matches the lower-cased patterns that AddToNamedPatternGroup
        /// stores.
        /// </summary>
        private bool BuildIsSoundEffectSelect()
        {
            if (_namedPatterns == null)
            {
                return false;
            }

            var names = _namedPatterns.Values;

            foreach (var item in names.Where(item => item.IsEnabled))
            {
                foreach (var value in item.Patterns.Where(value => value.Contains("sound effects")))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Splits the pattern on quote, colon and slash, and compares each piece, ignoring case,
        /// with the localized names of four special collections. Example:
        /// collection:exact:"Favorites" yields the piece "Favorites"; if it equals the
        /// "effectfavorites" text, isFavoritesSelect is set and the pattern is kept out of the XML.
        /// </summary>
        private bool CheckExternGroup(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }
            //effect_collection:exact:"Favorites"
            string[] patterns = pattern.Split(new char[] { '"', ':', '/' });
            foreach (string sPattern in patterns)
            {
                if (sPattern.ToLower().Equals(StringTranslator.GetString("effectfavorites").ToLower()))
                {
                    isFavoritesSelect = true;
                    return true;
                }
                else if (sPattern.ToLower().Equals(StringTranslator.GetString("effectNew").ToLower()))
                {
                    isNewSelect = true;
                    return true;
                }
                else if (sPattern.ToLower().Equals(StringTranslator.GetString("mostCommon").ToLower()))
                {
                    _isMostCommon = true;
                    return true;
                }
                else if (sPattern.ToLower().Equals(StringTranslator.GetString("effectpurchased").ToLower()))
                {
                    isPurchasedSelect = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the four special-collection flags so that each build reports only what the
        /// current groups contain.
        /// </summary>
        private void InitExternGroup()
        {
            isFavoritesSelect = false;
            isNewSelect = false;
            isPurchasedSelect = false;
            _isMostCommon = false;
        }

        /// <summary>
        /// Builds one part per enabled group and joins the parts with outerConjunction. Disabled
        /// groups, empty groups and patterns that yield no XML add nothing. A special-collection
        /// pattern only sets its flag.
        /// </summary>
        private string BuildNamedPatternGroupsQuery(BoolConjunction outerConjunction)
        {
            InitExternGroup();

            string patternQuery = "";
            if (_namedPatterns == null)
            {
                return patternQuery;
            }

            Dictionary<string, PatternGroup>.ValueCollection valueColl = _namedPatterns.Values;

            int nestedQueries = 0;

            foreach (PatternGroup group in valueColl)
            {
                string nestedQuery = "";
                int subQueries = 0;
                if (group.IsEnabled)
                {
                    foreach (string pattern in group.Patterns)
                    {
                        if (!CheckExternGroup(pattern))
                        {
                            string queryPart;
                            // Group patterns are parsed with Or as the default operator. The
                            // group's own Conjunction is applied below, across the group's
                            // patterns.
                            queryPart = BuildFileNameAndTagQuery(pattern, _defaultKeywordQualifierFlags, BoolConjunction.Or, SplitMode.DontSplit);

                            if (queryPart != null && queryPart.Length > 0)
                            {
                                nestedQuery += queryPart;
                                subQueries++;

                                // The test for "Stereoscopic" is case-sensitive. On a match, the
                                // exclusion types are appended inside the same group and counted
                                // as more selects. Example: the Or group with
                                // syscollection:exact:"Stereoscopic" gets 1 + 2 selects, giving
                                // OR(Stereoscopic tag, DataType Audio, DataType SoundStage).
                                if (_isS3DContent && pattern.Contains("Stereoscopic"))
                                {
                                    nestedQuery += ExcludeFrom3DByMediaTypeMask(ref subQueries);
                                }
                            }
                        }
                    }
                }

                // Only groups that produced XML count toward the outer wrapper, so a single active
                // group is returned without an AND or OR around it.
                if (subQueries > 0)
                {
                    nestedQueries++;
                }

                // A single select needs no wrapper. Two or more are joined using the group's
                // Conjunction.
                if (subQueries > 1)
                {
                    if (group.Conjunction == BoolConjunction.And)
                    {
                        nestedQuery = StartAnd() + nestedQuery + EndAnd();
                    }
                    else
                    {
                        nestedQuery = StartOr() + nestedQuery + EndOr();
                    }
                }

                patternQuery += nestedQuery;
            }

            if (nestedQueries > 1)
            {
                if (outerConjunction == BoolConjunction.And)
                {
                    patternQuery = StartAnd() + patternQuery + EndAnd();
                }
                else
                {
                    patternQuery = StartOr() + patternQuery + EndOr();
                }
            }

            return patternQuery;
        }

        /// <summary>
        /// Returns one DataType EQU select for each type in the shared exclusion set. Each is
        /// wrapped in AND with its Status selects when a per-type restriction exists. numSelects is
        /// increased once per type so the caller can decide whether the group needs a wrapper.
        /// </summary>
        private string ExcludeFrom3DByMediaTypeMask(ref int numSelects)
        {
            string mediaQueryPart = "";

            if (_excludeMediaTypeMask == null || _excludeMediaTypeMask.Count == 0)
            {
                return mediaQueryPart;
            }

            foreach (var assetType in _excludeMediaTypeMask)
            {
                DbRecordStatusFlags reqFlags, exclFlags;

                bool hasStatusRestriction = IsDictionarySetForAssetType(_AssetTypeRequiredStatusFlags, assetType, out reqFlags) |
                                            IsDictionarySetForAssetType(_AssetTypeExcludedStatusFlags, assetType, out exclFlags);

                if (hasStatusRestriction) mediaQueryPart += StartAnd();

                mediaQueryPart += StartSelect("DataType", "EQU");
                mediaQueryPart += assetType.ToString();
                mediaQueryPart += EndSelect();

                if (exclFlags != DbRecordStatusFlags.None)
                {
                    mediaQueryPart += StartSelect("Status", "TNT");
                    mediaQueryPart += exclFlags.ToString("x");
                    mediaQueryPart += EndSelect();
                }

                if (reqFlags != DbRecordStatusFlags.None)
                {
                    mediaQueryPart += StartSelect("Status", "TST");
                    mediaQueryPart += reqFlags.ToString("x");
                    mediaQueryPart += EndSelect();
                }

                if (hasStatusRestriction) mediaQueryPart += EndAnd();
                numSelects++;
            }

            return mediaQueryPart;
        }


        private enum SplitMode
        {
            DontSplit,
            SplitWords
        }

        /// <summary>
        /// Returns null when the parser throws ExpressionParserException or gives no tree. Callers
        /// treat null and an empty string alike and skip the part.
        /// </summary>
        private string BuildFileNameAndTagQuery(string pattern, SearchQualifierFlags targets, BoolConjunction conjunction, SplitMode split)
        {
            string queryPart = "";

            ExpressionNode parseTreeRoot = null;
            // Sets the operator the parser places between terms that have no explicit operator.
            _parser.DefaultOperator = (conjunction == BoolConjunction.And) ? ExpressionOp.And : ExpressionOp.Or;
            try
            {
                parseTreeRoot = _parser.Parse(pattern);
            }
            catch (ExpressionParserException)
            {
            }
            if (parseTreeRoot == null)
            {
                return null;
            }

            queryPart = BuildXmlFromParseTreeRec(parseTreeRoot);

            return queryPart;
        }

        /// <summary>
        /// Turns the parse tree into XML depth-first. A leaf becomes a token query, and an operator
        /// node becomes &lt;AND&gt;, &lt;OR&gt; or &lt;NOT&gt; around its children.
        /// </summary>
        private string BuildXmlFromParseTreeRec(ExpressionNode exprNode)
        {
            if (exprNode.Children.Count == 0) 
            {
                LiteralExpressionNode leafNode = exprNode as LiteralExpressionNode;
                if (leafNode == null)
                {
                    return "";
                }
                return BuildTokenQuery(leafNode.Literal);
            }

            // else
            StringBuilder temp = new StringBuilder();

            OpExpressionNode opNode = exprNode as OpExpressionNode;
            if (opNode == null)
            {
                return "";
            }

            string opString = "";
            switch(opNode.Operator)
            {
                case ExpressionOp.Not:
                    opString = "NOT";
                    break;
                case ExpressionOp.And:
                    opString = "AND";
                    break;
                case ExpressionOp.Or:
                    opString = "OR";
                    break;
            }

            temp.Append("<");
            temp.Append(opString);
            temp.Append(">");
            foreach (ExpressionNode child in exprNode.Children)
            {
                string childStr = BuildXmlFromParseTreeRec(child);
                if (!string.IsNullOrEmpty(childStr))
                {
                    temp.Append(childStr);
                }
                else
                {
                    // A child that yields no XML, such as a token with an empty keyword like
                    // "tag:", voids the whole node. The null then passes up the tree, so the
                    // entire pattern yields nothing.
                    return null;
                }
            }
            temp.Append("</");
            temp.Append(opString);
            temp.Append(">");

            return temp.ToString();
        }

        /// <summary>
        /// Example: "tag:exact:sunset" parses to the qualifier TagName, Exact match and the keyword
        /// "sunset", which gives a single Tag EQU select. A bare "sunset" uses the default targets
        /// and Contains matching, and the seven selects are ORed.
        /// </summary>
        private string BuildTokenQuery(string token)
        {
            SearchQualifierFlags qualifiers;
            string keyword;
            KeywordMatchMode matchMode = KeywordMatchMode.Contains;
            if (ParseToken(token, out keyword, out qualifiers))
            {
                // extract tag match modifier into specific enum
                if ((qualifiers & SearchQualifierFlags.MatchExact) != 0)
                {
                    matchMode = KeywordMatchMode.Exact;
                    qualifiers &= ~SearchQualifierFlags.MatchExact;
                }
                else if ((qualifiers & SearchQualifierFlags.MatchStarts) != 0)
                {
                    matchMode = KeywordMatchMode.Starts;
                    qualifiers &= ~SearchQualifierFlags.MatchStarts;
                }

                // if no qualifier is specified, use the default keyword qualifier mask
                if (qualifiers == SearchQualifierFlags.None)
                {
                    qualifiers = _defaultKeywordQualifierFlags;
                }

                string queryPart = "";
                int numSelects = 0;
                // Match-mode bits are cleared above, so only field bits produce selects here. Each
                // field bit in qualifiers gives one BuildKeywordQuery result, added in enum
                // declaration order.
                foreach (SearchQualifierFlags flag in Enum.GetValues(typeof(SearchQualifierFlags)))
                {
                    switch (flag)
                    {
                        case SearchQualifierFlags.None:
                            break;
                        case SearchQualifierFlags.Qualifier:
                            break;
                        default:
                            if ((qualifiers & flag) != 0)
                            {
                                queryPart += BuildKeywordQuery(keyword, flag, matchMode);
                                numSelects++;
                            }
                            break;
                    }
                }

                if (numSelects > 1)
                {
                    queryPart = StartOr() + queryPart + EndOr();
                }
                return queryPart;
            }
            return "";
        }

        /// <summary>
        /// Consumes leading words that are known qualifiers and treats the rest as the keyword.
        /// Example: "tag:starts:sun" gives TagName|MatchStarts and "sun". "c:/x" gives no
        /// qualifier, because "c" is unknown, so the keyword is the whole "c:/x". Returns false
        /// when the keyword is empty.
        /// </summary>
        private bool ParseToken(string token, out string keyword, out SearchQualifierFlags combinedQualifiers)
        {
            string[] subTokens = token.Split(':');

            combinedQualifiers = SearchQualifierFlags.None;
            keyword = "";
            for (int i = 0; (string.IsNullOrEmpty(keyword)) && (i < subTokens.Length); i++)
            {
                string tSubtok = subTokens[i];
                if (i == subTokens.Length - 1)
                {
                    keyword = tSubtok;
                }
                else
                {
                    SearchQualifierFlags qualifier = GetQualifier(tSubtok);
                    if (qualifier == SearchQualifierFlags.None)
                    {
                        // Once an unknown word appears, it and everything after it are joined back
                        // with ":" to form the keyword. The non-empty keyword then ends the loop.
                        keyword = String.Join(":", subTokens, i, subTokens.Length - i);
                    }
                    else
                    {
                        combinedQualifiers |= qualifier;
                    }
                }
            }

            return !string.IsNullOrEmpty(keyword);
        }

        /// <summary>
        /// The lookup is case-sensitive against the lower-case keys, so callers pass lower-cased
        /// text.
        /// </summary>
        private SearchQualifierFlags GetQualifier(string qualifier)
        {
            SearchQualifierFlags result;
            if (!_qualifierMap.TryGetValue(qualifier, out result))
            {
                return SearchQualifierFlags.None;
            }
            return result;
        }

        /// <summary>
        /// Maps one field flag to its SELECT element(s). Exact gives EQU, Contains gives CNT and
        /// Starts gives PEQ. A Rating token always compares with EQU, whatever match mode was
        /// given. Flags with no case here produce an empty string.
        /// </summary>
        private string BuildKeywordQuery(string keyword, SearchQualifierFlags match, KeywordMatchMode matchMode)
        {
            string escapedKeyword = AssetDbHelper.XmlEscape(keyword);

            string queryPart = "";
            bool bTag = (matchMode == KeywordMatchMode.Exact);

            // tags are matched like exact, starts or contains. all other qualifiers match exact by default
            string comparison = "";
            switch (matchMode)
            {
                case KeywordMatchMode.Exact:
                    comparison = "EQU";
                    break;
                case KeywordMatchMode.Contains:
                    comparison = "CNT";
                    break;
                case KeywordMatchMode.Starts:
                    comparison = "PEQ";
                    break;
            }

            switch (match)
            {
                // For non-exact matches, the tag test is ANDed with a second Tag select on the
                // collection system-tag prefix, so system tags shaped like "systag:Collection:..."
                // are not returned by loose tag searches. Exact tag matches skip the extra select.
                case SearchQualifierFlags.TagName:
                    if (!bTag) queryPart += StartAnd();

                    queryPart += StartSelect("Tag", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();

                    // Collection and ProjectBin tags have special stored format, hide them from general search queries
                    if (!bTag)
                    {
                        queryPart += StartSelect("Tag", "NPEQ");
                        queryPart += AssetDbHelper.XmlEscape("systag:" + SystemTagsClass.Collection + ":*");
                        queryPart += EndSelect();

                        queryPart += EndAnd();
                    }
                    break;

                // Collections, project bins and system collections are stored as tags with a
                // "systag:<class>:" prefix, so the keyword is prefixed before escaping. Example:
                // collection "Trips" is matched against "systag:" + SystemTagsClass.Collection +
                // ":Trips".
                case SearchQualifierFlags.CollectionName:
                    queryPart += StartSelect("Tag", comparison);
                    queryPart += AssetDbHelper.XmlEscape("systag:" + SystemTagsClass.Collection + ":" + keyword);
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.ProjectBinName:
                    queryPart += StartSelect("Tag", comparison);
                    queryPart += AssetDbHelper.XmlEscape("systag:" + SystemTagsClass.ProjectBin + ":" + keyword);
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.SysCollectionName:
                    queryPart += StartSelect("Tag", comparison);
                    queryPart += AssetDbHelper.XmlEscape("systag:" + SystemTagsClass.SysCollection + ":" + keyword);
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.Folder:
                    queryPart += StartSelect("File.Path", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                // A file-name search also matches the file extension, so "mp4" finds files named
                // or ending with mp4.
                case SearchQualifierFlags.FileName:
                    queryPart += StartOr();

                    queryPart += StartSelect("Name", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();

                    queryPart += StartSelect("File.Extension", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();

                    queryPart += EndOr();
                    break;

                case SearchQualifierFlags.FileExt:
                    queryPart += StartSelect("File.Extension", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.Rating:
                    queryPart += StartSelect("Rating", "EQU");
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.EffectGroup:
                    queryPart += StartSelect("FX.Path", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.VideoCodec:
                    queryPart += StartSelect("VideoCodec", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.Album:
                    queryPart += StartSelect("Album", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.Artist:
                    queryPart += StartSelect("Artist", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.Genre:
                    queryPart += StartSelect("Genre", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.DateTaken:
                    queryPart += StartSelect("DateTaken", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.Dimensions:
                    queryPart += StartSelect("Dimensions", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.FramesPerSecond:
                    queryPart += StartSelect("FramesPerSecond", comparison);
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;

                case SearchQualifierFlags.FileGroup:
                    queryPart += StartSelect("File.GroupPath", comparison);                    
                    queryPart += escapedKeyword;
                    queryPart += EndSelect();
                    break;                
                    
                default:
                    break;
            }
            
            return queryPart;
        }

        private string StartAnd()
        {
            return "<AND>";
        }

        private string EndAnd()
        {
            return "</AND>";
        }

        private string StartOr()
        {
            return "<OR>";
        }

        private string EndOr()
        {
            return "</OR>";
        }

        private string StartNot()
        {
            return "<NOT>";
        }

        private string EndNot()
        {
            return "</NOT>";
        }

        /// <summary>
        /// Field and condition are inserted without escaping, so only fixed names are passed in.
        /// Keyword text is escaped by the callers before it goes between the tags.
        /// </summary>
        private string StartSelect(string field, string condition)
        {
            return "<SELECT FIELD=\"" + field + "\" CONDITION=\"" + condition + "\">";
        }

        private string EndSelect()
        {
            return "</SELECT>";
        }
        #endregion

        #region Change notification
        public bool NotifyChanges
        {
            get
            {
                return _notifyChanges;
            }
            set
            {
                _notifyChanges = value;
            }
        }

        /// <summary>
        /// Raises only when a handler is attached and NotifyChanges is true; otherwise the change
        /// goes unreported.
        /// </summary>
        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null && _notifyChanges)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region OutdatedIfaceMethods
        /// <summary>
        /// Rebuilds the "systemcollections:" group from collection names. A name ending in "/"
        /// becomes a starts match and any other name an exact match. An empty list clears the group
        /// and notifies; a non-empty list clears it silently, refills it, enables it, and notifies
        /// from SetNamedPatternGroup.
        /// </summary>
        private void SetSysCollectionsTag(IList<string> collectionNames)
        {
            var patterns = (from c in collectionNames
                            select (c.EndsWith("/") ? "syscollection:starts:\"" : "syscollection:exact:\"") + c + "\"")
                           .ToList();

            ClearNamedPatternGroup("systemcollections:", (patterns.Count == 0));
            if (patterns.Count > 0)
            {
                SetNamedPatternGroup("systemcollections:", patterns, BoolConjunction.Or);
                SetNamedPatternEnabled("systemcollections:", true);
            }
        }
        #endregion
        #region CollectionRelatedMethods

        /// <summary>
        /// Replaces the "collections:" group with one Or pattern per name and enables it. Example:
        /// "Trips/" gives collection:starts:"Trips/" and "Beach" gives collection:exact:"Beach".
        /// The clear runs silently, so listeners get one NamedPatterns event from
        /// SetNamedPatternGroup.
        /// </summary>
        public void SetCollections(IList<string> collectionNames)
        {
            ClearNamedPatternGroup("collections:", false);

            // Editors search uri as string, must translate it.
            var patterns = (from c in collectionNames 
                            select (c.EndsWith("/") ? "collection:starts:\"" : "collection:exact:\"") + c + "\"")
                            .ToList();

            SetNamedPatternGroup("collections:", patterns, BoolConjunction.Or);
            SetNamedPatternEnabled("collections:", true);
            _isCollectionOrProjectBins = true;
        }

        /// <summary>
        /// Same as SetCollections but for the "projectbins:" group with projectbin patterns. It
        /// also sets IsCollectionOrProjectBins to false.
        /// </summary>
        public void SetProjectBins(IList<string> projectbinNames)
        {
            ClearNamedPatternGroup("projectbins:", false);

            // Editors search uri as string, must translate it.
            var patterns = (from c in projectbinNames
                            select (c.EndsWith("/") ? "projectbin:starts:\"" : "projectbin:exact:\"") + c + "\"")
                            .ToList();

            SetNamedPatternGroup("projectbins:", patterns, BoolConjunction.Or);
            SetNamedPatternEnabled("projectbins:", true);
            _isCollectionOrProjectBins = false;
        }

        /// <summary>
        /// Returns the text between the first pair of quotes in the first usable pattern, with
        /// trailing slashes removed. Example: collection:starts:"Trips/2020/" gives "Trips/2020".
        /// Returns null when no pattern has quoted text; the lookup creates an empty "collections:"
        /// group if there is none.
        /// </summary>
        public string GetFirstCollectionName()
        {
            var collectionNames = GetNamedPatterns("collections:");
            foreach (string query in collectionNames)
            {
                string[] parts = query.Split('\"');
                if (parts.Length >= 2 && !string.IsNullOrEmpty(parts[1]))
                {
                    return parts[1].TrimEnd('/');
                }
            }
            return null;
        }

        public string GetFirstProjectBinName()
        {
            var projectbinNames = GetNamedPatterns("projectbins:");
            foreach (string query in projectbinNames)
            {
                string[] parts = query.Split('\"');
                if (parts.Length >= 2 && !string.IsNullOrEmpty(parts[1]))
                {
                    return parts[1].TrimEnd('/');
                }
            }
            return null;
        }
        #endregion

        #region Tags Related Methods

        /// <summary>
        /// Rebuilds the "tags:" group as exact tag patterns. Or mode joins them with Or and every
        /// other mode with And. NoneOf prefixes each pattern with "not ", so tags "a" and "b" give
        /// not tag:exact:"a" and not tag:exact:"b" joined by And. NoneOf with no tags stores the
        /// single pattern "not tag:*".
        /// </summary>
        public void SetTags(IList<string> tagNames, TagFilterMode filterMode)
        {
            BoolConjunction conjunction = BoolConjunction.And;
            List<string> patterns = new List<string>();
            bool isNegated = false;
            switch (filterMode)
            {
                case TagFilterMode.Or:
                    conjunction = BoolConjunction.Or;
                    break;

                case TagFilterMode.NoneOf:
                    if (tagNames.Count > 0)
                    {
                        isNegated = true;
                    }
                    else
                    {
                        patterns.Add("not tag:*");
                    }
                    break;
            }

            foreach (string tagName in tagNames)
            {
                patterns.Add((isNegated ? "not " : "") + "tag:exact:\"" + tagName + "\"");
            }

            SetNamedPatternGroup("tags:", patterns, conjunction);
        }

        #endregion

        #region PatternGroup serializable class
        
        /// <summary>
        /// One named group: its pattern strings, the conjunction that joins their XML when there
        /// are two or more, and whether the group takes part in the query. New and deserialised
        /// groups default to Or and enabled.
        /// </summary>
        [Serializable]
        private class PatternGroup
        {
            public IList<string> Patterns;
            public BoolConjunction Conjunction;
            public bool IsEnabled;

            /// <summary>
            /// Reads the layout written by ToDictionaryString. Missing keys give an empty list, Or
            /// and enabled.
            /// </summary>
            public PatternGroup(DictionaryString dictString)
            {
                Patterns = dictString.GetStringList("Patterns", new List<string>());
                Conjunction = (BoolConjunction)dictString.GetInt("Conjunction", (int)BoolConjunction.Or);
                IsEnabled = dictString.GetBool("Enabled", true);
            }

            public PatternGroup()
            {
                Patterns = new List<string>();
                Conjunction = BoolConjunction.Or;
                IsEnabled = true;
            }

            /// <summary>
            /// Copies the pattern list into a new list, so edits to either group do not affect the
            /// other.
            /// </summary>
            public PatternGroup(AssetFilter.PatternGroup other)
            {
                Patterns = new List<string>(other.Patterns);
                Conjunction = other.Conjunction;
                IsEnabled = other.IsEnabled;
            }

            /// <summary>
            /// Writes the three keys that the DictionaryString constructor reads back.
            /// </summary>
            public void ToDictionaryString(DictionaryString dictString)
            {
                dictString.AddStringList("Patterns", Patterns);
                dictString.AddInt("Conjunction", (int)Conjunction);
                dictString.AddBool("Enabled", IsEnabled);
            }
        }
        #endregion
    }
}
