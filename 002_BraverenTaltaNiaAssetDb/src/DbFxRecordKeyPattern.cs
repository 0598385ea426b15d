/*
 * Search key for an effect record by engine, operator and UI Guids; the parameterless constructor
 * leaves all three as Guid.Empty.
 */
using System;


namespace Braveren.TaltaNia.AssetDb
{
	public class DbFxRecordKeyPattern : DbRecordKeyPattern
	{
		private Guid _engineId;
		private Guid _effectId;
		private Guid _uiId;


		public DbFxRecordKeyPattern()
		{
		}


		public DbFxRecordKeyPattern( Guid engineId, Guid operatorId, Guid uiId )
		{
			_engineId = engineId;
			_effectId = operatorId;
			_uiId = uiId;
		}


		public Guid EngineId 
		{
			get { return _engineId; }
		}

		public Guid OperatorId
		{
			get { return _effectId; }
		}

		public Guid UIId
		{
			get { return _uiId; }
		}
	}
}
