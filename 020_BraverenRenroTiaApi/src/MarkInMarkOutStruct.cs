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
    }
}
