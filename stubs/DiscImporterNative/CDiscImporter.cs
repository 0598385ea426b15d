// Stand-in for the native disc importer object: a handle to the disc the stand-in importer opened.
public struct CDiscImporter
{
	public int Handle;
}
