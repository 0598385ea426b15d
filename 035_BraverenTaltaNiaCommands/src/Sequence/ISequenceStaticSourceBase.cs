namespace Braveren.TaltaNia.Commands.Sequence
{
  /// <summary>
  /// Interface of base class for all static source command
  /// </summary>
	public interface ISequenceStaticSourceBase : ISequenceEditCommand, Braveren.AppFramework.ICommand
  {
    /// <summary>
    /// Is a sub command of another?
    /// </summary>
    bool SubCommand { set; }
    /// <summary>
    /// Track index
    /// </summary>
    uint TrackIndex { set; }
    /// <summary>
    /// Clip index
    /// </summary>
    uint ClipIndex { set; }
  }
}
