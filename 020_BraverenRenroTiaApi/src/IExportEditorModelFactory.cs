/*
 * Offers two ways to open export: a bindable state command, and a direct call that takes a
 * document.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IExportEditorModelFactory : IPublicInterface
    {
        StateModelCommand OpenExportModelCommand { get; }

		void OpenExport(IDocument document);
    }
}
