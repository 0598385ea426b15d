// Stands in for the in-product messaging and licensing COM class (MessagingSystem): none is installed here, so it refuses: Init fails and nothing is created.
using System;
using MSXML2;

namespace CSIPM
{
	/// <summary>
	/// Keeps no state, and each member gives the same answer on every call whatever its arguments,
	/// so the order of calls makes no difference.
	/// </summary>
	public class MessagingSystem : IMessagingSystem
	{
		/// <summary>
		/// The context string is ignored, and no other member depends on whether Init was called.
		/// </summary>
		public bool Init(string strInitialAppContext)
		{
			return false;
		}

		/// <summary>
		/// Returns null, so any use of the result without a null check throws.
		/// </summary>
		public IPCUCore CreatePCU(string pszPCUDir, string pszPCUNLRDLLName, string pszLangDir, string pszPCUDataDLLName, string pszPCUBaseRegistryKey, string pszPCUDTAFileName, string pszPCUProductID)
		{
			return default(IPCUCore);
		}

		/// <summary>
		/// Every Create...Wnd method and ShowMessageArchive return IntPtr.Zero, the null window
		/// handle, whatever rectangle or parent is given.
		/// </summary>
		public System.IntPtr CreateHTMLPCUWnd(int left, int top, int right, int bottom, System.IntPtr hwndParent, string strURL)
		{
			return default(System.IntPtr);
		}

		public System.IntPtr CreateMsgCenterWnd(int left, int top, int right, int bottom, System.IntPtr hwndParent)
		{
			return default(System.IntPtr);
		}

		public System.IntPtr CreateMsgArchiveWnd(int left, int top, int right, int bottom, System.IntPtr hwndParent, string strID)
		{
			return default(System.IntPtr);
		}

		public System.IntPtr CreateMessageWnd(int left, int top, int right, int bottom, System.IntPtr hParent, string strMessageID, string strFilename)
		{
			return default(System.IntPtr);
		}

		/// <summary>
		/// Stores no category; later message queries are unaffected.
		/// </summary>
		public void SelectMsgCategory(string strMsgCategory)
		{
		}

		/// <summary>
		/// Returns ePCU_ErrorUnknown for any flags and parent window. Every method below that
		/// returns ePCU_FUNCTIONS_RETURN gives this same value.
		/// </summary>
		public ePCU_FUNCTIONS_RETURN VerifyAuthentication(bool bActivationUsed, bool bGracePeriodUsed, System.IntPtr hwndParent)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		public ePCU_FUNCTIONS_RETURN InvokePCU_UI(ePCU_AppRunTimeEvent aRunTime, System.IntPtr hWndParent)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		public void SetAppContext(string strAppContext)
		{
		}

		public void SetCallback(IMessageCallback callback)
		{
		}

		/// <summary>
		/// The out path is null, not an empty string.
		/// </summary>
		public void GetHighPriorityMsgIcon(out string strPath)
		{
			strPath = null;
		}

		/// <summary>
		/// Returns a null node list rather than an empty one, so callers must test for null before
		/// iterating. GetContextMessages, GetPushMessages and the other GetMessages overload do the
		/// same.
		/// </summary>
		public IXMLDOMNodeList GetMessages(string strType, bool bDropInvalid, string strContext)
		{
			return default(IXMLDOMNodeList);
		}

		/// <summary>
		/// This and every other method that returns a bool with an out string return false and set
		/// the out value to null. A false result therefore never comes with a value.
		/// </summary>
		public bool GetContentProperty(string strMessageID, string strContentType, string strProperty, out string strValueBuffer)
		{
			strValueBuffer = null;
			return default(bool);
		}

		public bool GetMessageProperty(IXMLDOMNode node, string strProperty, out string strValueBuffer)
		{
			strValueBuffer = null;
			return default(bool);
		}

		public bool GetMessageProperty(string strMessageID, string strProperty, out string strValueBuffer)
		{
			strValueBuffer = null;
			return default(bool);
		}

		public void ShowMessagePreferenceUI(System.IntPtr hwndParent)
		{
		}

		/// <summary>
		/// The count is 0 for any type. A caller that loops up to this count never reaches
		/// GetMessageBody or GetMessageID. GetContextMessageCount also returns 0.
		/// </summary>
		public int GetMessageCount(string strMessageType, bool bAllMessages)
		{
			return 0;
		}

		public ePCU_FUNCTIONS_RETURN GetMessageBody(string strMessageType, int nIndex, out string strMessageBody)
		{
			strMessageBody = null;
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		public bool GetMessageID(string strMsgType, int nIndex, out string strMessageID, bool bAllMessages)
		{
			strMessageID = null;
			return default(bool);
		}

		public bool GetMessageFolder(string strMessageID, out string strFolder)
		{
			strFolder = null;
			return default(bool);
		}

		/// <summary>
		/// Returns null rather than the given path or a qualified form of it.
		/// </summary>
		public string QualifyRelativePath(string strParam)
		{
			return default(string);
		}

		public bool GetXMLDocumentPath(out string strPath)
		{
			strPath = null;
			return default(bool);
		}

		public void SetMsgRotation(bool bRotate)
		{
		}

		/// <summary>
		/// Returns false for any parent window.
		/// </summary>
		public bool CheckForUpdates(System.IntPtr hwndParent)
		{
			return default(bool);
		}

		public ePCU_FUNCTIONS_RETURN ResumePendingInstalls(ePCU_AppRunTimeEvent eTrigger, System.IntPtr hwndParent)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		/// <summary>
		/// Returns false with a null value for any policy type. SetPolicyVal stores nothing and
		/// also returns false.
		/// </summary>
		public bool GetPolicyVal(string strPolicyType, out string strValue)
		{
			strValue = null;
			return default(bool);
		}

		public bool SetPolicyVal(string strPolicyType, string strNewValue, bool bAllUsers)
		{
			return default(bool);
		}

		public void NotifyMessageTracking(string strID, string strSource, string strType)
		{
		}

		/// <summary>
		/// Always false. Since NotifyMessageTracking records nothing, no message ever reads as
		/// tracked.
		/// </summary>
		public bool HasMessageBeenTracked(string strID, string strSource, string strType)
		{
			return default(bool);
		}

		public int GetContextMessageCount(string strContext)
		{
			return 0;
		}

		public IXMLDOMNodeList GetContextMessages(string strContext)
		{
			return default(IXMLDOMNodeList);
		}

		public IPCUHTMLBrowserEventSink GetHTMLBrowserEventSink(IPCUHTMLDialog IPCUHTMLDlg)
		{
			return default(IPCUHTMLBrowserEventSink);
		}

		/// <summary>
		/// Returns 0 for any job id.
		/// </summary>
		public long GetDownloadJobStatus(string strJobID)
		{
			return default(long);
		}

		/// <summary>
		/// The Release methods have nothing to free and return at once, so they can be called any
		/// number of times.
		/// </summary>
		public void ReleaseMsgArchive()
		{
		}

		public void ReleaseMsgCenter()
		{
		}

		public void ReleaseHTMLPCUWnd()
		{
		}

		public void ReleaseMessageWnd()
		{
		}

		public void Release(bool bNoUse)
		{
		}

		public ePCU_FUNCTIONS_RETURN InvokeResourceCenter(string strPropertyString, ePCU_AppRunTimeEvent aRunTime, System.IntPtr hwndParent)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		public IXMLDOMNodeList GetMessages(IXMLDOMNodeList pXMLMsgList, string strPropertyName, string strPropertyValue)
		{
			return default(IXMLDOMNodeList);
		}

		public IXMLDOMNodeList GetPushMessages(eIPM_PUSH_DISPLAY_TYPE eDisplayType, bool bFiltered)
		{
			return default(IXMLDOMNodeList);
		}

		public void PushMessageDoNotDisplay(string strMessageID)
		{
		}

		public ePCU_FUNCTIONS_RETURN InvokePushMessage(ePCU_AppRunTimeEvent aRunTime, eIPM_PUSH_MSG_INVOKE ePushMsgInvoke, System.IntPtr hwndParent)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		public bool GetDefaultContentProperty(string strMessageID, string strProperty, out string strValueBuffer)
		{
			strValueBuffer = null;
			return default(bool);
		}

		/// <summary>
		/// Returns false for any node and flag, and no schedule table is changed.
		/// </summary>
		public bool IsPushMessageScheduled(IXMLDOMNode pXMLNode, bool bUpdateScheduletable)
		{
			return default(bool);
		}

		public ePCU_FUNCTIONS_RETURN InvokeSubscription_UI(ePCU_AppRunTimeEvent aRunTime, System.IntPtr hWndParent, bool bShowPostSigninDialogs)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		public ePCU_FUNCTIONS_RETURN Subscription_Signout(string strAppSpecificProductID, System.IntPtr hwnd, bool bDeAuthorizeSystem)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		/// <summary>
		/// Always false: no sign-in is ever reported, even after InvokeSubscription_UI.
		/// </summary>
		public bool IsSubscriptionSignedIn()
		{
			return default(bool);
		}

		public ePCU_FUNCTIONS_RETURN PCUHtmlBrowse(string strAppSpecificProductID, string szURL, int iHeight, int iWidth, System.IntPtr hWndParent)
		{
			return ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
		}

		/// <summary>
		/// Returns null for any LCID.
		/// </summary>
		public string GetLangIDFromLCID(int LCID)
		{
			return default(string);
		}

		public System.IntPtr ShowMessageArchive(System.IntPtr hWndParent, string strCategory, string strMsgID, string strWindowTitle)
		{
			return default(System.IntPtr);
		}
	}
}
