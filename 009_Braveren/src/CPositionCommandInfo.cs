using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.V4;

internal class CPositionCommandInfo : CommandInfo, IPositionCommandInfo
{
	#region Member variables
	private MTime _position;
    #endregion

	#region Public Properties
	/// <summary>
	/// Read-only here; the value comes from whatever populates _position.
	/// </summary>
	public virtual MTime Position
	{
		get
		{
			return _position;
		}
	}
	#endregion
}
