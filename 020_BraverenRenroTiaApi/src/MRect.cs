/*
 * A rectangle stored as its four edges, as doubles, rather than as an origin and a size.
 */
namespace Braveren.RenroTia.Api
{
    using System.Windows;
    using Braveren.TaltaNia;

    public struct MRect
    {
        public double Left, Top, Right, Bottom;
    }
}
