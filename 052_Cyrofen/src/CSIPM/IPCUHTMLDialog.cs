/*
 * Lets a dialog window be passed to IMessagingSystem.GetHTMLBrowserEventSink to get its navigation
 * sink.
 */
using System;

namespace CSIPM
{
	public interface IPCUHTMLDialog
	{
		System.IntPtr GetHWnd();
		void CloseWindow(int iResult);
		int CallJScriptFunct(string strFunctionName, ref object vt, out object Ret);
	}
}
