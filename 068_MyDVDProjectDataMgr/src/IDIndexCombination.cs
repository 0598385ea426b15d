/*
 * Holds an index and an ID together as one assembly-internal value pair.
 */
using System;

namespace MyDVDProjectDataMgr
{
	internal struct IDIndexCombination
	{
		public Int32 Index;
		public Int32 ID;
	}
}
