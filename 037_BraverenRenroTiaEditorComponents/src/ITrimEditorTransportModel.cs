/*
 * Trim-editor transport that also switches playback and accepts the left and right nested players.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal interface ITrimEditorTransportModel : ITransportModel, IPlaybackSwitcherModel
	{
		/// <summary>
		/// With several handlers attached, raising this event returns only the last handler's bool.
		/// </summary>
		event Func<bool> OnStartPlayback;

		void SetNestedPlayers(IPlayer leftPlayer, IPlayer rightPlayer);
	}
}
