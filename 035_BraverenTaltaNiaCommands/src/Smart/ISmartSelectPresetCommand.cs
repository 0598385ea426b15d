/*
 * Declares a smart edit command whose one added input is a preset name.
 */
namespace Braveren.TaltaNia.Commands.Smart
{
	public interface ISmartSelectPresetCommand : ISmartEditCommand, Braveren.AppFramework.ICommand
	{
		bool SetPresetName(string PresetName);
	}
}
