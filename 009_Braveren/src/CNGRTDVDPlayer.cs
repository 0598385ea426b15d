/*
 * A player built on CNGRTPlayer that also carries a first-menu index and a render mode. Disposal
 * adds nothing of its own and passes the disposing flag straight to the base.
 */
using System;
using Braveren.TaltaNia;
using LorveTro;
internal class CNGRTDVDPlayer : CNGRTPlayer, IDVDPlayer, IDisposable
{
	/// <summary>
	/// -1 until a caller sets a menu.
	/// </summary>
	private int _firstMenu = -1;

	private bool _bOpenCall;

	private IMGMode _renderMode;

	public virtual int FirstMenu
	{
		get
		{
			return _firstMenu;
		}
		set
		{
			_firstMenu = value;
		}
	}

	public virtual IMGMode RenderMode
	{
		get
		{
			return _renderMode;
		}
		set
		{
			_renderMode = value;
		}
	}

	[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		// Both branches forward the same flag they received.
		if (disposing)
		{
			try
			{
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			try
			{
			}
			finally
			{
				base.Dispose(false);
			}
		}
	}

	public CNGRTDVDPlayer(IntPtr hWindow, IPlayerNotificationDispatcher dispatcher)
		: base(hWindow, dispatcher)
	{
		_bOpenCall = false;
	}

	public CNGRTDVDPlayer(IntPtr hWindow)
		: base(hWindow)
	{
		_bOpenCall = false;
	}
}
