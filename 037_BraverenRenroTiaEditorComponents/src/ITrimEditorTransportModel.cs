using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Context;
using Braveren.RenroTia.Api.Preferences;
using Braveren.RenroTia.Api.Skin;
using Braveren.RenroTia.Api.Utils;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Api;
using Braveren.TaltaNia.BraverenSystem;
using Braveren.TaltaNia.Commands.Bins;
using Braveren.TaltaNia.Commands.EaseMatte;
using Braveren.TaltaNia.Commands.Media;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.Commands.TimeEffect;
using Braveren.TaltaNia.Commands.Transport;
using Braveren.TaltaNia.Commands.UserProject;
using Braveren.TaltaNia.EBootCfg.Api;
using Braveren.TaltaNia.PinnacleEventSystem;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal interface ITrimEditorTransportModel : ITransportModel, IPlaybackSwitcherModel
	{
		/// <summary>
		/// The event returns a bool. With several handlers attached, the invoker sees only the last
		/// handler's return value, so one subscriber is the safe use.
		/// </summary>
		event Func<bool> OnStartPlayback;

		/// <summary>
		/// Hands the transport the players behind the left and right previews.
		/// </summary>
		void SetNestedPlayers(IPlayer leftPlayer, IPlayer rightPlayer);
	}
}
