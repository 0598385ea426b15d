using System;

using MSXML2;

namespace CSIPM
{
	//##ModelId=4935E1A90332
	public interface IMessageCallback
	{
		//##ModelId=4935E1A90392
		void OnMessageChanged(object MsgNode);
		//##ModelId=4935E1A903C1
		bool OnInvokeMessageArchive(System.IntPtr hWndParent);
		//##ModelId=4935E1A903DF
		bool OnInvokeMessagePreferences(System.IntPtr hWndParent);
		//##ModelId=4935E1A90402
		bool OnPushMessageToBeDisplayed(string strMessageID, eIPM_PUSH_DISPLAY_TYPE eIPMPushDisplayType, int iWidth, int iHeight, bool bDonotShowMeOption, System.IntPtr hWndParent);
		//##ModelId=4935E1A90440
		void OnCloseWindow(string szParam);
		//##ModelId=4935E1A90470
		bool OnCommandInvoked(string strCmdName, string strCmdArguments, string strMsgID, System.IntPtr hMsgWnd);
		//##ModelId=4935E1A9048F
		bool OnOnlineFeatureChanged();
	}
}
