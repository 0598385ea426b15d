/*
 * Carries one import progress report: the stage reached, the file record and optional extra data.
 * The properties are set only in the constructor, and the two-argument form leaves Data null.
 */
using System;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class ImportFileStatusEventArgs : EventArgs
    {
        public ImportFileStatusEventArgs(ImportFileStage stage, DbFileRecord rec)
            : this(stage, rec, null)
        {
        }
        public ImportFileStatusEventArgs(ImportFileStage stage, DbFileRecord rec, object data)
        {
            Stage = stage;
            Record = rec;
            Data = data;
        }
		
        public ImportFileStage Stage { get; private set; }
        public DbFileRecord Record { get; private set; }
        public object Data { get; private set; }
	}
}
