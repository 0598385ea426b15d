// Stand-in for the native media database's record (main, file, effect and sub-clip record in one).
using System;
using System.Collections.Generic;

[Serializable]
public class FcRecord
{
	public uint Id;
	public FcRecordKind Kind;
	public uint AssetType;
	public Guid Guid;
	public string DisplayName;
	public string GroupName;
	public string Comment;
	public int Rating;
	public DateTime CreationTime;
	public DateTime ModificationTime;
	public double Duration;
	public double FrameLength;
	public double ThumbnailTime;
	public long StatusFlags;
	public Guid Crc;
	public bool IsFavorites;
	public bool IsPurchase;
	public string PurchasedId;
	public string ThumbnailUrl;
	public List<string> Tags = new List<string>();

	// file records
	public string Path;
	public long FileSize;
	public string VideoCodec;
	public string Album;
	public string Artist;
	public string Genre;
	public string DateTaken;
	public string DateTakenYear;
	public uint PixelX;
	public uint PixelY;
	public string GroupPath;
	public Guid GroupId;

	// effect records
	public Guid EngineGuid;
	public Guid EffectGuid;
	public Guid UiGuid;
	public uint TypeFlags;
	public int DisplayOrder;

	// sub-clip records
	public Guid SuperGuid;
	public int[] SubIdPath;
	public double ClipIn;
	public double ClipOut;

	public FcRecord Copy()
	{
		FcRecord copy = (FcRecord)MemberwiseClone();
		copy.Tags = new List<string>( Tags );
		copy.SubIdPath = SubIdPath == null ? null : (int[])SubIdPath.Clone();
		return copy;
	}

	public bool HasTag( string tag )
	{
		foreach ( string t in Tags )
		{
			if ( String.Compare( t, tag, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return true;
			}
		}
		return false;
	}
}
