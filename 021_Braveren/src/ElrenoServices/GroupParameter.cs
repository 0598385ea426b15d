/*
 * Serializable wrapper around one 32-bit group id.
 */
using System;

namespace Braveren.TaltaNia
{
	[Serializable]
	public struct	GroupParameter
	{
        public Int32 GroupID;
	}
}
