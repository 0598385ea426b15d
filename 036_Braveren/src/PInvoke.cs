// Stands in for the engine entry points the mixed assembly calls: there is no engine holding media
// files here, so only the file removal is done.
using System.IO;

internal static class PInvoke
{
	/// <summary>
	/// Opens an engine scope for the calls that follow; the engine keeps no state here.
	/// </summary>
	internal static void Scope(long scope)
	{
	}

	/// <summary>
	/// Makes the engine let go of a media file; no engine holds one here.
	/// </summary>
	internal static void UnloadMedia(ManagedFileHandle file)
	{
	}

	/// <summary>
	/// Removes a media file from the disk.
	/// </summary>
	internal static void Shrink(ManagedFileHandle file)
	{
		try
		{
			File.Delete(file);
		}
		catch (IOException)
		{
		}
	}
}
