namespace Braveren.TaltaNia
{
	/// <summary>
	/// Rebuilds the sequence from the template graph for the insert infos given.
	/// </summary>
	public interface IRefreshDocumentByTemplateGraphCommand : IBaseSplitGraphCommand, Braveren.AppFramework.ICommand
	{
	}
}
