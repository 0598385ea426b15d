// Stand-in for the native open command of the engine's real-time player, which here holds no command.
using System;

public class OpenHandle : IDisposable
{
	public void Dispose()
	{
	}
}
