/*
 * Carries a command's result data plus the time position it worked at. The base receives null for
 * its last argument, and Position returns the stored value unchanged.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal class CPositionCommandInfo : CommandInfo, IPositionCommandInfo
{
	#region Member variables
	private MTime _position;
    #endregion

	public CPositionCommandInfo(System.Type commandType, bool success, long uniqueId, bool simulate, CommandExecutionMode executionMode, MTime position)
		: base(commandType, success, uniqueId, simulate, executionMode, null)
	{
		_position = position;
	}

	#region Public Properties
	public virtual MTime Position
	{
		get
		{
			return _position;
		}
	}
	#endregion
}
