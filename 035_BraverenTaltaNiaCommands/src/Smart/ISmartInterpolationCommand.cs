/*
 * Declares a smart edit command taking an effect duration and interpolation actions.
 */
namespace Braveren.TaltaNia.Commands.Smart
{
	public interface ISmartInterpolationCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		MTime EffectDuration { set; }
		bool SetActions(OperatorInterpolationAction[] actions);
	}
}
