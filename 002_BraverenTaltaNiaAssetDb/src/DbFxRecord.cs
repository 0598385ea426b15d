/*
 * Record for an effect, identified by engine, effect and UI Guids fixed at construction, with a
 * group name, display order and effect type bits.
 */
using System;



namespace Braveren.TaltaNia.AssetDb
{
	[Serializable]
	public class DbFxRecord : DbRecord
	{
		private Guid _engineGuid;
		private Guid _effectGuid;
		private Guid _uiGuid;

		private string _groupName;
		private DbEffectTypeFlags _typeFlags;
		private int _displayOrder;


		public DbFxRecord( uint assetType,
							Guid engineGuid,
							Guid effectGuid,
							Guid uiGuid,
							string displayName ) : base( assetType )
		{
			_engineGuid = engineGuid;
			_effectGuid = effectGuid;
			_uiGuid = uiGuid;

			_typeFlags = DbEffectTypeFlags.None;

			DisplayName = displayName;
		}


		public DbFxRecord( DbFxRecord srcRecord ) : base( srcRecord )
		{
			_engineGuid = srcRecord._engineGuid;
			_effectGuid = srcRecord._effectGuid;
			_uiGuid = srcRecord._uiGuid;

			_groupName = srcRecord._groupName;

			_typeFlags = srcRecord._typeFlags;
			_displayOrder = srcRecord._displayOrder;
		}


		public DbEffectTypeFlags TypeFlags
		{
			get { return _typeFlags; }
			set
			{
				_typeFlags = value;
				MarkDirty();
			}
		}

		/// <summary>
		/// Adds bits to the current set, where TypeFlags replaces the set; e.g. Video|UseAsFilter
		/// plus Audio gives Video|Audio|UseAsFilter.
		/// </summary>
		public void SetTypeFlags( DbEffectTypeFlags flags )
		{
			_typeFlags |= flags;
			MarkDirty();
		}

		/// <summary>
		/// Removes only the given bits: ClearTypeFlags(Video) on Video|UseAsFilter leaves
		/// UseAsFilter.
		/// </summary>
		public void ClearTypeFlags( DbEffectTypeFlags flags )
		{
			_typeFlags &= ~flags;
			MarkDirty();
		}

		public Guid EngineGuid
		{
			get { return _engineGuid; }
		}

		public Guid EffectGuid
		{
			get { return _effectGuid; }
		}

		public Guid UIGuid
		{
			get { return _uiGuid; }
		}

		public override string DisplayGroupName
		{
			get
			{
				return _groupName;
			}

			set
			{
				_groupName = value;
				MarkDirty();
			}
		}

		public int DisplayOrder
		{
			get { return _displayOrder; }
			set
			{
				_displayOrder = value;
				MarkDirty();
			}
		}
	}
}
