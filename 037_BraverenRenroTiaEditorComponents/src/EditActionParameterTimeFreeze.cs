/*
 * Bundles a file record, a track and clip index, and an MTime duration and position. Every value
 * is fixed at construction except FileRecord, whose setter lets the record be replaced after the
 * parameter is built.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterTimeFreeze : EditActionParameterBase
    {
        DbFileRecord _fileRecord;
        uint _trackIndex;
        uint _clipIndex;
        MTime _duration;
        MTime _position;

        public EditActionParameterTimeFreeze(DbFileRecord fileRecord, uint trackIndex, uint clipIndex, MTime duration, MTime position)
        {
            _fileRecord = fileRecord;
            _trackIndex = trackIndex;
            _duration = duration;
            _clipIndex = clipIndex;
            _position = position;
        }

        public DbFileRecord FileRecord
        {
            get { return _fileRecord; }
            set { _fileRecord = value; }
        }

        public uint TrackIndex { get { return _trackIndex; } }
        public uint ClipIndex { get { return _clipIndex; } }
        public MTime Duration { get { return _duration; } }
        public MTime Position { get { return _position; } }
    }
}
