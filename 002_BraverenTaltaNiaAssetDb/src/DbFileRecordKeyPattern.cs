/*
 * Search key for a file record, holding either a file pattern or a CRC; whichever is not given
 * stays null or Guid.Empty.
 */
using System;


namespace Braveren.TaltaNia.AssetDb
{
	public class DbFileRecordKeyPattern : DbRecordKeyPattern
	{
		private string _pattern;
		private Guid _crc;


		public DbFileRecordKeyPattern( string filePattern )
		{
			_pattern = filePattern;
		}

		public DbFileRecordKeyPattern( Guid crc )
		{
			_crc = crc;
		}


		public string Pattern 
		{
			get { return _pattern; }
		}

		public Guid Crc
		{
			get { return _crc; }
		}
	}
}
