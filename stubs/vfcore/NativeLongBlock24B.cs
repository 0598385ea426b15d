// Stand-in for the C++/CLI glue's 24-byte native block that a disc writer's notifier lives in (the object the native writer calls back through).
public struct NativeLongBlock24B
{
	public long A;
	public long B;
	public long C;
}
