// Stands in for the DSBurner COM library (the disc burner device): what a drive reports about itself and its disc.
namespace DSBurner
{
	public struct DSDriveInfo
	{
		public ushort[] wszPath;
		public ushort[] wszManufacturer;
		public uint dwMediaTypes;
		public uint dwCurrentMediaType;
		public long llFreeSpace;
		public long llUsedSpace;
		public int bIsErasable;
		public int bIsEmpty;
	}
}
