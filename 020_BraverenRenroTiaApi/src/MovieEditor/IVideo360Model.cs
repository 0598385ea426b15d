/*
 * Exposes the pan-zoom model that the 360 video model uses.
 */
namespace Braveren.RenroTia.Api.MovieEditor
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;


    public interface IVideo360Model
    {
        IPanZoomModel M_PanZoomModel { get; }
    }
}
