/*
 * Record for a part of another record, tied to its super record by Guid and placed below it by a
 * path of indexes.
 */
using System;

using Braveren.AppFramework;


namespace Braveren.TaltaNia.AssetDb
{
	[Serializable]
	public class DbSubRecord : DbRecord
	{
		private Guid _superRecordId;
		private string _groupName;
		private int[] _subIdPath;

		public DbSubRecord( uint assetType, Guid superRecId, int[] subIdPath ) : base( assetType )
		{
			_superRecordId = superRecId;
			_subIdPath = subIdPath;
		}


		public DbSubRecord( DbSubRecord srcRecord ) : base( srcRecord )
		{
			_superRecordId = srcRecord._superRecordId;
			_groupName = srcRecord._groupName;
			// The copy shares the same index array, so changing its elements shows in both
			// records.
			_subIdPath = srcRecord._subIdPath;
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

		public Guid SuperRecordId
		{
			get { return _superRecordId; }
		}

		public int[] SubIdPath
		{
			get { return _subIdPath; }

			set
			{
				_subIdPath = value;
			}
		}

		public DbRecord SuperRecord
		{
			get
			{
				// The query service is fetched once and cached for all sub-records; while it is
				// missing, this returns null and tries again on the next call.
				if ( _assetDbQuery == null )
				{
					_assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
					if ( _assetDbQuery == null )
					{
						return null;
					}
				}

				IDbObject dbObject = _assetDbQuery.GetDbObject( _assetDbQuery.GetSuperRecord( this ) );
				if ( dbObject == null )
				{
					return null;
				}

				return dbObject.Record;
			}
		}
		private static IAssetDbQuery _assetDbQuery;
	}
}
