/*
 * Internal trim-editor contract exposing left and right preview models, a write-only UI
 * dispatcher, and methods to enter a trim and apply it.
 */
using System.Windows.Threading;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal interface ITrimEditorModelInternal : ITrimEditorModel
	{
		ITrimPreviewModel LeftPreviewModel { get; }
		ITrimPreviewModel RightPreviewModel { get; }

		Dispatcher UIDispatcher { set; }

		bool EnterTrim (bool isLeftTrim);
		void DoTrim (int framesCount, bool isLeftTrim, EditActionType actionType);
	}
}
