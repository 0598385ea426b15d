/*
 * Declares the callbacks an HTML browser raises around navigation;
 * IMessagingSystem.GetHTMLBrowserEventSink supplies one for a given IPCUHTMLDialog.
 */
using System;

namespace CSIPM
{
	public interface IPCUHTMLBrowserEventSink
	{
		bool OnBeforeNavigate2(object IDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool bCancel);
		void OnNavigateComplete2(object IDisp, ref object URL);
		void OnDocumentComplete(object IDisp, ref object URL);
		void Release();
	}
}
