using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    /// <summary>
    /// Holds the metadata content itself for one track, not a metadata name; a null or empty string
    /// is stored as given.
    /// </summary>
    public class  EditActionParameterTrackMetadataStore : EditActionParameterTrackIndex {
        private string _metadata;
        
        /// <param name="metadata">The new metadata that you want to store, pay attention this is not metadata name</param>
        public EditActionParameterTrackMetadataStore(uint trackIndex, string metadata) : base(trackIndex)
        {
            _metadata = metadata;
        }

        /// <param name="metadata">The new metadata that you want to store, pay attention this is not metadata name</param>
        public string Metadata {
            get { return _metadata; }
        }     
    }
}
