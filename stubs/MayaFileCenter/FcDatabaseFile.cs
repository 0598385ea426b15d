// Stand-in for the native media database's storage: the content of its database file.
using System;
using System.Collections.Generic;

[Serializable]
public class FcDatabaseFile
{
	public uint NextId = 1;
	public List<FcRecord> Records = new List<FcRecord>();
	public List<string> Tags = new List<string>();
}
