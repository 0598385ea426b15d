/*
 * Declares a smart edit command configured by an effect duration, one parameter action, parameter
 * IDs and a position.
 */
namespace Braveren.TaltaNia.Commands.Smart
{
	public interface ISmartParameterCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		MTime EffectDuration { set; }
		bool SetAction(OperatorParameterAction action);
		bool SetParameterIDs(int[] IDs);
		bool SetPosition(MTime pos);

	}
}
