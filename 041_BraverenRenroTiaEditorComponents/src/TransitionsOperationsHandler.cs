using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Holds the shared context of a clip edit; all fields are public and may be null until
    /// assigned by the owner.
    /// </summary>
    public class TransitionsOperationsHandler
    {
        /// <summary>
        /// The command sequence class for commands 
        /// belonging to this model.
        /// </summary>
        public ICommandSequence _CommandSequence;
        /// <summary>
        /// Source of the clip getting edited.
        /// </summary>
        public ISource _Source;
        /// <summary>
        /// Sequence the clip belongs to.
        /// </summary>
        public ISequence _ParentSequence;
        /// <summary>
        /// Video track the clip is on.
        /// </summary>
        public ITrack _ParentTrack;
        /// <summary>
        /// Current clip the model is working on.
        /// </summary>
        public IBaseClip _iClip;
    }
}
