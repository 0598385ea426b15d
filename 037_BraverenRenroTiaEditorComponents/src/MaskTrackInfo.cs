/*
 * Value bundle for placing a mask record: the target or new track, the mask type and the record-in
 * time, copied on assignment.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public struct MaskTrackInfo
	{
		public RecordInsertInfo RecordInfo;
		public string NewTrackName;
		public uint TrackIndex;
		public bool NewTrack;
		public MaskType MaskType;
		public MTime RecIn;

		public bool IsSubCommand;
	}
}
