// Stand-in for the native media database's wide string handle: holds the text handed to the library.
using System;

public class ManagedFileHandle : IDisposable
{
	private string _text;

	public ManagedFileHandle( string text )
	{
		_text = text;
	}

	public string Text
	{
		get { return _text; }
	}

	public static implicit operator string( ManagedFileHandle handle )
	{
		return handle == null ? null : handle._text;
	}

	public void Dispose()
	{
		_text = null;
	}
}
