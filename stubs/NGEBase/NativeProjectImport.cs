// Stand-in for the engine's converter of older STX projects behind S_iaf_NGEBase's ProjectImporter: without it no project is converted.
internal static class NativeProjectImport
{
	/// <summary>
	/// Converts the project at stxPath into savePath; mediaFolderPath is the folder that receives the
	/// project's converted media. Always false here.
	/// </summary>
	public static bool ConvertStx(string stxPath, string savePath, out string mediaFolderPath)
	{
		mediaFolderPath = null;
		return false;
	}
}
