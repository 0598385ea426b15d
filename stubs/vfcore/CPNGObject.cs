// Stand-in for the native engine's CPNGObject, which the C++/CLI glue handles by pointer or passes on; a document's root object answers for its versions.
using vfcore;

public struct CPNGObject
{
	private unsafe uint DocId()
	{
		fixed (CPNGObject* self = &this)
		{
			return NativeDocumentStore.DocumentOf(self);
		}
	}

	public bool isModified(uint version)
	{
		return NativeDocumentStore.IsModified(DocId(), version);
	}

	public bool isReadOnly()
	{
		return false;
	}

	public uint getWorkingVersion()
	{
		return (uint)NativeDocumentStore.GetVersion(DocId());
	}

	public bool setVersionProtection(uint version, bool bProtected)
	{
		return NativeDocumentStore.SetVersionProtection(DocId(), version, bProtected);
	}

	public uint getPreviousVersion()
	{
		return NativeDocumentStore.GetPreviousVersion(DocId());
	}

	public bool purgeBetween(uint purgeAfterVersion, uint purgeBeforeVersion)
	{
		return NativeDocumentStore.PurgeBetween(DocId(), purgeAfterVersion, purgeBeforeVersion);
	}

	public bool setVersionAbsolute(uint versionId, bool bMatch)
	{
		return NativeDocumentStore.SetVersionAbsolute(DocId(), versionId, bMatch);
	}
}
