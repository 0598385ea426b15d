using Braveren.TaltaNia;
/// <summary>
/// Chooses custom player info per document; only DVD projects get a non-default player.
/// </summary>
internal class CPlayerController : IPlayerController
{
	public virtual string Description => "PCLS Player Controller";

	public virtual void RefreshAll()
	{
		CPlayer.RefreshAll(immediate: true);
	}

	public virtual object GetDefaultCustomInfo(IDocument doc)
	{
		if (doc != null)
		{
			IObjectSnapshot objectSnapshot = doc.GetObject(doc.RootObjectId);
			// A document whose root object exposes IDVDProject gets the DVD player; any other
			// document, or a null one, returns null.
			if (objectSnapshot != null && ((IQueryInterface)objectSnapshot).As<IDVDProject>() != null)
			{
				return new CustomPlayerInfo(PlayerType.DVD);
			}
		}
		return null;
	}

	public CPlayerController()
	{
	}
}
