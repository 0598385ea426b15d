/*
 * Picks a player for a window from the player type in a CustomPlayerInfo, reusing the given player
 * when its info names the same type. Any other info object or null counts as PlayerType.None and
 * falls through to the default player. It also reports DVD info for documents whose root is a DVD
 * project and refreshes all players.
 */
using System;
using Braveren.TaltaNia;
using LorveTro;
using CompositeCProxy;
internal class CPlayerController : IPlayerController
{
	public virtual string Description => "PCLS Player Controller";

	public virtual void RefreshAll()
	{
		// Always forces a recompile.
		CPlayer.RefreshAll(forceRecompile: true);
	}

	public virtual object GetDefaultCustomInfo(IDocument doc)
	{
		if (doc != null)
		{
			// A null document, a missing root or a non-DVD root all return null, which
			// GetPlayerType maps to None.
			IObjectSnapshot objectSnapshot = doc.GetObject(doc.RootObjectId);
			if (objectSnapshot != null && ((IQueryInterface)objectSnapshot).As<IDVDProject>() != null)
			{
				return new CustomPlayerInfo(PlayerType.DVD);
			}
		}
		return null;
	}

	public virtual IPlayer CreatePlayer(IntPtr hWindow, object NewCustomInfo, IPlayer reusePlayer, object reusePlayerCustomInfo)
	{
		// A null dispatcher makes each player use its dispatcher-less constructor.
		return CreatePlayer(hWindow, NewCustomInfo, reusePlayer, reusePlayerCustomInfo, null);
	}

	/// <summary>
	/// The custom info's player type picks the player: DVD, title, source viewer, else the
	/// timeline's. A player made for the same type is handed back for reuse; without a dispatcher
	/// the player notifies on its own.
	/// </summary>
	public virtual IPlayer CreatePlayer(IntPtr hWindow, object NewCustomInfo, IPlayer reusePlayer, object reusePlayerCustomInfo, IPlayerNotificationDispatcher dispatcher)
	{
		PlayerType type = GetPlayerType(NewCustomInfo);
		// For example, a player whose reuse info is null is reused for new info that is also null,
		// since both map to None.
		if (reusePlayer != null && GetPlayerType(reusePlayerCustomInfo) == type)
		{
			return reusePlayer;
		}
		switch (type)
		{
			case PlayerType.DVD:
				// Title and the default case both build a CNGRTPlayer and differ only in the flag:
				// true for Title, false for every other type, including None.
				return dispatcher == null ? new CNGRTDVDPlayer(hWindow) : new CNGRTDVDPlayer(hWindow, dispatcher);
			case PlayerType.Title:
				return dispatcher == null ? new CNGRTPlayer(hWindow, true) : new CNGRTPlayer(hWindow, dispatcher, true);
			case PlayerType.SourceViewer:
				return dispatcher == null ? new CNGRTSourcePlayer(hWindow) : new CNGRTSourcePlayer(hWindow, dispatcher);
			default:
				return dispatcher == null ? new CNGRTPlayer(hWindow, false) : new CNGRTPlayer(hWindow, dispatcher, false);
		}
	}

	private static PlayerType GetPlayerType(object customInfo)
	{
		CustomPlayerInfo info = customInfo as CustomPlayerInfo;
		return info == null ? PlayerType.None : info.PType;
	}

	public CPlayerController()
	{
	}
}
