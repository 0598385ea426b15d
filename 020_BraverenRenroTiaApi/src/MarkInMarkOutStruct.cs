using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The mark-in and mark-out of the source player, with its duration and source category.
    /// </summary>
    public struct MarkInMarkOutStruct
    {
        public MTime MarkIn;
        public MTime MarkOut;
        public MTime Duration;
        public SourceCategories SourceCategory;
        // The kind of each mark, as the source player set it.
        public MarkType MarkInType;
        public MarkType MarkOutType;
    }
}
