using System;

/// <summary>
/// A file path handed to the native side for the length of one call (a using block).
/// </summary>
public sealed class NativeFilePathString : IDisposable
{
	private string _path;

	public NativeFilePathString(string path)
	{
		_path = path;
	}

	public string op_Implicit()
	{
		return _path;
	}

	public void Dispose()
	{
		_path = null;
	}
}
