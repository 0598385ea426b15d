using System;

namespace Braveren.ElrenoServices
{
	/// <summary>
	/// Serializable wrapper around a group number.
	/// </summary>
	[Serializable]
	public struct	GroupParameter
	{
        public Int32 GroupID;
	}
}
