using System;
using MSXML2;

namespace CSIPM
{
	//##ModelId=4935E1AA0147
	public interface IMessagingSystem
	{
		//##ModelId=4935E1AA019E
		bool Init(string strInitialAppContext);
		//##ModelId=4935E1AA01BC
		IPCUCore CreatePCU(string pszPCUDir, string pszPCUNLRDLLName, string pszLangDir, string pszPCUDataDLLName, string pszPCUBaseRegistryKey, string pszPCUDTAFileName, string pszPCUProductID);
		//##ModelId=4935E1AA01E9
		System.IntPtr CreateHTMLPCUWnd(int left, int top, int right, int bottom, System.IntPtr hwndParent, string strURL);
		//##ModelId=4935E1AA0218
		System.IntPtr CreateMsgCenterWnd(int left, int top, int right, int bottom, System.IntPtr hwndParent);
		//##ModelId=4935E1AA0237
		System.IntPtr CreateMsgArchiveWnd(int left, int top, int right, int bottom, System.IntPtr hwndParent, string strID);
		//##ModelId=4935E1AA0257
		System.IntPtr CreateMessageWnd(int left, int top, int right, int bottom, System.IntPtr hParent, string strMessageID, string strFilename);
		//##ModelId=4935E1AA0285
		void SelectMsgCategory(string strMsgCategory);
		//##ModelId=4935E1AA02C4
		ePCU_FUNCTIONS_RETURN VerifyAuthentication(bool bActivationUsed, bool bGracePeriodUsed, System.IntPtr hwndParent);
		//##ModelId=4935E1AA02F2
		ePCU_FUNCTIONS_RETURN InvokePCU_UI(ePCU_AppRunTimeEvent aRunTime, System.IntPtr hWndParent);
		//##ModelId=4935E1AA0310
		void SetAppContext(string strAppContext);
		//##ModelId=4935E1AA0321
		void SetCallback(IMessageCallback callback);
		//##ModelId=4935E1AA0340
		void GetHighPriorityMsgIcon(out string strPath);
		//##ModelId=4935E1AA034F
		IXMLDOMNodeList GetMessages(string strType, bool bDropInvalid, string strContext);
		//##ModelId=4935E1AA036E
        bool GetContentProperty(string strMessageID, string strContentType, string strProperty, out string strValueBuffer);
		//##ModelId=4935E1AA037E
		bool GetMessageProperty(IXMLDOMNode node, string strProperty, out string strValueBuffer);
		//##ModelId=4935E1AA0396
		bool GetMessageProperty(string strMessageID, string strProperty, out string strValueBuffer);
		//##ModelId=4935E1AA03C4
		void ShowMessagePreferenceUI(System.IntPtr hwndParent);
		//##ModelId=4935E1AA03D3
		int GetMessageCount(string strMessageType, bool bAllMessages);
		//##ModelId=4935E1AA03F1
		ePCU_FUNCTIONS_RETURN GetMessageBody(string strMessageType, int nIndex, out string strMessageBody);
		//##ModelId=4935E1AA0410
		bool GetMessageID(string strMsgType, int nIndex, out string strMessageID, bool bAllMessages);
		//##ModelId=4935E1AA042E
		bool GetMessageFolder(string strMessageID, out string strFolder);
		//##ModelId=4935E1AA044C
		string QualifyRelativePath(string strParam);
		//##ModelId=4935E1AA046A
        bool GetXMLDocumentPath(out string strPath);
		//##ModelId=4935E1AA0489
		void SetMsgRotation(bool bRotate);
		//##ModelId=4935E1AA04A7
		bool CheckForUpdates(System.IntPtr hwndParent);
		//##ModelId=4935E1AA04C6
		ePCU_FUNCTIONS_RETURN ResumePendingInstalls(ePCU_AppRunTimeEvent eTrigger, System.IntPtr hwndParent);
		//##ModelId=4935E1AA04E4
		bool GetPolicyVal(string strPolicyType, out string strValue);
		//##ModelId=4935E1AA0503
		bool SetPolicyVal(string strPolicyType, string strNewValue, bool bAllUsers);
		//##ModelId=4935E1AA0531
		void NotifyMessageTracking(string strID, string strSource, string strType);
		//##ModelId=4935E1AA054F
		bool HasMessageBeenTracked(string strID, string strSource, string strType);
		//##ModelId=4935E1AA057E
		int GetContextMessageCount(string strContext);
		//##ModelId=4935E1AA058D
		IXMLDOMNodeList GetContextMessages(string strContext);
		//##ModelId=4935E1AA05AB
		IPCUHTMLBrowserEventSink GetHTMLBrowserEventSink(IPCUHTMLDialog IPCUHTMLDlg);
		//##ModelId=4935E1AA05CA
		long GetDownloadJobStatus(string strJobID);
		//##ModelId=4935E1AA05D9
		void ReleaseMsgArchive();
		//##ModelId=4935E1AA05F7
		void ReleaseMsgCenter();
		//##ModelId=4935E1AA0616
		void ReleaseHTMLPCUWnd();
		//##ModelId=4935E1AA0635
		void ReleaseMessageWnd();
		//##ModelId=4935E1AA0644
		void Release(bool bNoUse);
		//extended functions for IPM2
		//##ModelId=4935E1AA0663
		ePCU_FUNCTIONS_RETURN InvokeResourceCenter(string strPropertyString, ePCU_AppRunTimeEvent aRunTime, System.IntPtr hwndParent);
		//##ModelId=4935E1AA0671
		IXMLDOMNodeList GetMessages(IXMLDOMNodeList pXMLMsgList, string strPropertyName, string strPropertyValue);
		//##ModelId=4935E1AA0690
		IXMLDOMNodeList GetPushMessages(eIPM_PUSH_DISPLAY_TYPE eDisplayType, bool bFiltered);
		//##ModelId=4935E1AA06AE
		void PushMessageDoNotDisplay(string strMessageID);
		//##ModelId=4935E1AA06BE
		ePCU_FUNCTIONS_RETURN InvokePushMessage(ePCU_AppRunTimeEvent aRunTime, eIPM_PUSH_MSG_INVOKE ePushMsgInvoke, System.IntPtr hwndParent);
		//##ModelId=4935E1AA06DD
		bool GetDefaultContentProperty(string strMessageID, string strProperty, out string strValueBuffer);
		//##ModelId=4935E1AA06FB
		bool IsPushMessageScheduled(IXMLDOMNode pXMLNode, bool bUpdateScheduletable);
		//##ModelId=4935E1AA070A
		ePCU_FUNCTIONS_RETURN InvokeSubscription_UI(ePCU_AppRunTimeEvent aRunTime, System.IntPtr hWndParent, bool bShowPostSigninDialogs);
		//##ModelId=4935E1AA0728
		ePCU_FUNCTIONS_RETURN Subscription_Signout(string strAppSpecificProductID, System.IntPtr hwnd, bool bDeAuthorizeSystem);
		//##ModelId=4935E1AA0747
		bool IsSubscriptionSignedIn();
		//##ModelId=4935E1AA0756
		ePCU_FUNCTIONS_RETURN PCUHtmlBrowse(string strAppSpecificProductID, string szURL, int iHeight, int iWidth, System.IntPtr hWndParent);
		//##ModelId=4935E1AA0774
		string GetLangIDFromLCID(int LCID);
		//##ModelId=4935E1AA0783
		System.IntPtr ShowMessageArchive(System.IntPtr hWndParent, string strCategory, string strMsgID, string strWindowTitle);
	}
}
