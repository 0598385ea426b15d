/*
 * Declares a command contract whose set-only properties supply a detail id and a named double
 * value.
 */
using Braveren.TaltaNia;

namespace Braveren.TaltaNia
{
	public interface IUpdateDoubleDetailTitleCommand : ITitleCommand,Braveren.AppFramework.ICommand
	{
		int DetailId { set; }
		string ParameterName { set; }
		double ParameterValue { set; }
	}
}
