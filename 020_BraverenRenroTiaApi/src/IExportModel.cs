/*
 * Model contract exposing a replaceable document and a get-only transformer service for exporting
 * it.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IExportModel : IModel
    {
        IDocument Document { get; set;}
        ITransformerService Exporter { get; }
    }
}
