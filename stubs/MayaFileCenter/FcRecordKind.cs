// Stand-in for the native media database: the kinds of record it keeps.
public enum FcRecordKind
{
	File,
	Fx,
	Sub,
}
