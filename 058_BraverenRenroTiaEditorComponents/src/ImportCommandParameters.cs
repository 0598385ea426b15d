using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The parameter of the library's quick import command ("Import.Quick"): the kinds of media to
    /// import and the collection or project bin (SystemTagsClassType says which) they go to.
    /// </summary>
    public class ImportCommandParameters
    {
        public AssetTypeSet AssetTypes { get; set; }

        public string TargetCollection { get; set; }

        public string SystemTagsClassType { get; set; }
    }
}
