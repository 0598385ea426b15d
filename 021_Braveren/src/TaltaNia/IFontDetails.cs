namespace Braveren.TaltaNia
{
    /// <summary>
    /// Font of the current title selection; the DoesSelection flags mark mixed values.
    /// </summary>
    public interface IFontDetails
    {
        string FontFamily { get; }
        /// <summary>
        /// Font size in points.
        /// </summary>
        int PointsHeight { get; }
        bool IsBold { get; }
        bool IsItalic { get; }
        /// <summary>
        /// When a DoesSelectionInclude flag is true, the matching value covers only part of the
        /// selection.
        /// </summary>
        bool IsUnderline { get; }

        bool IsStrikeThrough { get; }

        /// <summary>
        /// Title has a selection that includes other Font Families
        /// </summary>
        bool DoesSelectionInludeOtherFontFamilies { get; }

        /// <summary>
        /// Title has a selection that includes other Font Point Sizes
        /// </summary>
        bool DoesSelectionIncludeOtherFontSizes { get; }

        /// <summary>
        /// Title has a selection that includes different Bold
        /// </summary>
        bool DoesSelectionIncludeOtherFontBolds { get; }

        /// <summary>
        /// Title has a selection that includes different Underline.
        /// </summary>
        bool DoesSelectionIncludeOtherFontUnderlines { get; }

        /// <summary>
        /// Title has a selection that includes different Italics
        /// </summary>
        bool DoesSelectionIncludeOtherFontItalics { get; }
    }
}
