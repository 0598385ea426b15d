// Stand-in for the native viewer handle of the engine's real-time player, which here holds no viewer.
using System;

public class ViewerHandle : IDisposable
{
	public void Dispose()
	{
	}
}
