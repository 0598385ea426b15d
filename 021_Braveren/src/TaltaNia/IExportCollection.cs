/*
 * Export job view: its objects, reached by index or by CollectionIDPath, plus the parameter set,
 * transformer, preset, source document and mark range.
 */
namespace Braveren.TaltaNia
{
    public interface IExportCollection : IObjectSnapshot
    {
        uint Count { get; }

        IOperatorProperty ParameterSet { get; }

        OperatorId Transformer { get; }

        IOperatorPreset Preset { get; }

        uint SourceDocumentId { get; }

        //Limit the export to the specified range (only used when exporting collections or sequences)
        MTime MarkIn { get; }
        MTime MarkOut { get; }
        ID GetObjectID(uint index);
        IObjectSnapshot GetObject(uint index);

        ID GetObjectID(CollectionIDPath path);

        IObjectSnapshot GetObject(CollectionIDPath path);

        uint GetObjectCollectionID(uint index);

        /// <summary>
        /// Takes a transformer argument, so defaults can be fetched for a transformer other than
        /// the current Transformer.
        /// </summary>
        IOperatorProperty GetDefaultParameterSet(OperatorId transformer);
    }
}
