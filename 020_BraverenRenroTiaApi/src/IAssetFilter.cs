/*
 * Contract for an asset search filter that raises property change notifications. It carries
 * keyword, rating, media type, status flag, date range and named pattern criteria. A filter can be
 * written to and read from settings under a category and filter name, or copied from another
 * filter. Three enums give the choices for rating comparison, date field and pattern conjunction,
 * each with alias names that share values with the main members.
 */
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Comparison applied to Rating; the aliases below reuse these values, so a switch may hold
    /// only one case label per value.
    /// </summary>
    public enum RatingMode
    {
        LessThan,
        LessOrEqual,
        GreaterThan,
        GreaterOrEqual,
        Equal,
        NotEqual,

        /// <summary>
        /// For example LeastRating has the same value as GreaterOrEqual, 3, so comparing it with
        /// RatingMode.Maximum gives true.
        /// </summary>
        LessThanOrEqual = LessOrEqual,
        GreaterThanOrEqual = GreaterOrEqual,
        Minimum = LessOrEqual,
        Maximum = GreaterOrEqual,
        Equals = Equal,
        LeastRating = GreaterOrEqual,
        ExactRating = Equal,
    }

    /// <summary>
    /// Date field the date range applies to; Created is an alias of CreateDate.
    /// </summary>
    public enum DateRangeFilterMode
    {
        ModifiedDate,
        CreateDate,
        DateEntered,
        ExpireDate,
        ObjectDate,

        Created = CreateDate
    }

    /// <summary>
    /// Or and Any share ConjunctionOr's value 0; And, AND and All share ConjunctionAnd's value 1.
    /// </summary>
    public enum BoolConjunction
    {
        ConjunctionOr,
        ConjunctionAnd,
        True,
        False,

        // Names the library uses for the values above.
        Or = ConjunctionOr,
        Any = ConjunctionOr,
        And = ConjunctionAnd,
        AND = ConjunctionAnd,
        All = ConjunctionAnd
    }

    public interface IAssetFilter : INotifyPropertyChanged
    {
        string[] Keywords   { get; }
        string[] Qualifiers { get; }

        /// <summary>
        /// The media type mask has its own enable flag.
        /// </summary>
        bool         IsMediaTypeMaskEnabled { get; set; }
        AssetTypeSet MediaTypeMask { get; set; }

        bool IsRatingModifiable { get; set; }
        int  Rating { get; set; }
        RatingMode RatingMode { get; set; }

        bool IsS3DContent { get; set; }

        DbEffectTypeFlags EffectFlags { get; set; }

        /// <summary>
        /// Excluded and required status flags are separate masks of the same type, set
        /// independently.
        /// </summary>
        DbRecordStatusFlags ExcludedStatusFlags { get; set; }
        DbRecordStatusFlags RequiredStatusFlags { get; set; }

        /// <summary>
        /// Per-type forms of the two masks above, held in dictionaries keyed by a uint.
        /// </summary>
        Dictionary<uint, DbRecordStatusFlags> AssetTypeRequiredStatusFlags { get; set; }
        Dictionary<uint, DbRecordStatusFlags> AssetTypeExcludedStatusFlags { get; set; }

        string                   SearchPattern   { get; set; }
        string                   ExtendPattern   { get; set; }
        BoolConjunction          SearchPatternFlags { get; set; }
        SearchQualifierFlags     KeywordQualifierFlags { get; set; }

        /// <summary>
        /// DateRangeMode picks the date field, StartDate and EndDate bound it, and enabled and
        /// applied are separate flags.
        /// </summary>
        Boolean                  IsDateRangeEnabled { get; set; }
        Boolean                  IsDateRangeApplied { get; set; }
        DateRangeFilterMode      DateRangeMode { get; set; }
        DateTime                 StartDate { get; set; }
        DateTime                 EndDate { get; set; }
        Boolean                  IsIgnoreTitle3D { get; set; }
        Boolean                  NotifyChanges { get; set; }
        Boolean                  IsTransient { get; set; }
        uint                     ScenesViewMasterRecordId { get; set; }

        /// <summary>
        /// Reading and writing take the same category and filter name pair.
        /// </summary>
        void ReadFromSettings(string categoryName, string filterName);
        void WriteToSettings(string categoryName, string filterName);
        void CopyFrom(IAssetFilter srcFilter);

        /// <summary>
        /// Named pattern groups are keyed by a string name; each has patterns, a conjunction and an
        /// enabled state, set through the methods below.
        /// </summary>
        void AddToNamedPatternGroup(string name, string pattern);
        BoolConjunction GetNamedPatternConjunction(string name);
        void SetNamedPatternConjunction(string name, BoolConjunction c);
        void RemoveNamedPatternGroup(string name);
        /// <summary>
        /// ClearNamedPatternGroup and ClearGroupFilters take isNotifyChanged, which is true when
        /// omitted.
        /// </summary>
        void ClearNamedPatternGroup(string name, bool isNotifyChanged = true);
        bool HasNamedPatterns(string groupName);
        IEnumerable<string> GetNamedPatterns(string groupName);
        void SetNamedPatternGroup(string name, IEnumerable<string> patterns, BoolConjunction patternConjunction);

        void SetNamedPatternEnabled(string name, bool enabled);
        bool GetNamedPatternEnabled(string name);
        void ClearGroupFilters(bool isNotifyChanged = true);
        void ClearSearchFilters();

        // Read only property that returns an Xml document containing a serialized query representation of this filter.
        string                   XmlQuery { get; }

        // Returns true if the filter 'IsSelected' property of the favorite filter is true
        bool IsFavoritesSelect { get; }

        // Returns true if the filter 'IsSelected' property of the SoundEffect filter is true
        bool IsSoundEffectSelect { get; }

        /// <summary>
        /// Collections and project bins are set as lists of names, with getters for the first name
        /// only.
        /// </summary>
        void SetCollections(IList<string> collectionNames);
        string GetFirstCollectionName();

        /// <summary>
        /// Tags also take a TagFilterMode.
        /// </summary>
        void SetTags(IList<string> tagNames, TagFilterMode filterMode);
        void SetProjectBins(IList<string> projectbinNames);
        string GetFirstProjectBinName();
    }
}
