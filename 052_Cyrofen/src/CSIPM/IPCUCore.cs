using System;

namespace CSIPM
{
	/// <summary>
	/// Licensing core. Nearly every call takes the app-specific product ID, so one core can answer
	/// for several products or sub-licenses.
	/// </summary>
	public interface IPCUCore
	{
		/// <summary>
		/// Must be called before the other members; it loads the resource, registry and DTA
		/// settings named by the arguments and returns a short status code.
		/// </summary>
		short Init(string strFilePath, string strNLResourceFile, string strLangPath, string strResourceFile, string strRegPathName, string strDTAFileName, string strSerialNumProdID);
		/// <summary>
		/// Variant and sub-licenses are separate license records attached to this core, each keyed
		/// by its own product ID.
		/// </summary>
		bool CreateVariantLicense(string strNLRDLLName, string strAppProductID);
		bool CreateSubLicense(string strAppSepcificProductID, string strPCUDir, string strPCUNLRDLLName, string strLangDir, string strPCUDataDLLName, string strPCUBaseRegistryKey, string strPCUDTAFileName, string strPCUProductID);
		bool CreateSubLicenseRoyaltyTracking(string strAppSpecificProductID, string strPCUDir, string strPCUNLRDLLName, string strPCUBaseRegistryKey);
		/// <summary>
		/// Each status query comes in two forms: one returns a function result and writes the value
		/// through an out parameter, the other returns the value directly and gives no error code.
		/// </summary>
		ePCU_FUNCTIONS_RETURN GetStatus(out ePCUStatus eStatus, string strAppSpecificProductID);
		ePCUStatus GetStatus(string strAppSpecificProductID);
		/// <summary>
		/// Init status is queried apart from the ongoing status, so the state found at
		/// initialization can be read on its own.
		/// </summary>
		ePCU_FUNCTIONS_RETURN GetInitStatus(out ePCUStatus eStatus, string strAppSpecificProductID);
		ePCUStatus GetInitStatus(string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN GetLicenseType(out ePCULicenseType eLicType, string strAppSpecificProductID);
		ePCULicenseType GetLicenseType(string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN GetAppFCVStatus(out ePCU_FCV_STATUS eFCVStatus, string strAppSpecificProductID);
		ePCU_FCV_STATUS GetAppFCVStatus(string strAppSpecificProductID);
		/// <summary>
		/// This overload takes an already known status instead of querying it again, to derive the
		/// feature-level state from it.
		/// </summary>
		ePCU_FUNCTIONS_RETURN GetAppFCVStatus(ePCUStatus eStatus, out ePCU_FCV_STATUS eFCVStatus, string strAppSpecificProductID);
		ePCU_FCV_STATUS GetAppFCVStatus(ePCUStatus eStatus, string strAppSpecificProductID);
		/// <summary>
		/// Silent mode is set per product ID, not globally.
		/// </summary>
		ePCU_FUNCTIONS_RETURN EnableSilentMode(bool bEnable, string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN AgreedToEULA(string strAppSpecificProductID, System.IntPtr hwndParent);
		/// <summary>
		/// The bool flags state whether activation and a grace period may be used during
		/// verification; the shorter overload takes neither.
		/// </summary>
		ePCU_FUNCTIONS_RETURN VerifyAuthentication(bool bActivationUsed, bool bGracePeriodUsed, string strAppSpecificProductID, System.IntPtr hwndParent);
		ePCU_FUNCTIONS_RETURN VerifyAuthentication(string strAppSpecificProductID, System.IntPtr hwndParent);
		/// <summary>
		/// The run-time event tells the core whether the app is launching, accessing a feature or
		/// logging on, which selects what UI, if any, is shown.
		/// </summary>
		ePCU_FUNCTIONS_RETURN InvokePCU_UI(ePCU_AppRunTimeEvent aRunTime, string strAppSpecificProductID, System.IntPtr hwndParent);
		ePCU_FUNCTIONS_RETURN ActivateProduct(string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN BuyProduct(string strAppSpecificProductID, System.IntPtr hwndParent);
		/// <summary>
		/// The plain and formatted serial calls both return through an out string and report
		/// failure through the function result.
		/// </summary>
		ePCU_FUNCTIONS_RETURN GetSerial(out string strSerial, string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN GetFormattedSerialNumber(out string strSerial, string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN GetUserName(out string strBuffer, string strAppSpecificProductID);
		ePCULicenseType GetSerialType(string strAppSpecificProductID);
		/// <summary>
		/// Runs one of the predefined UI sequences for the given product.
		/// </summary>
		ePCU_FUNCTIONS_RETURN ShowWizard(PCU_PREDEFINED_SEQUENCES ePCUSequence, string strAppSpecificProductID, System.IntPtr hwndParent);
		/// <summary>
		/// Replaces predefined tokens in the string in place and returns whether the call
		/// succeeded.
		/// </summary>
		bool ReplacePredefinedTokens(ref string strString, string strAppSpecificProductID);
		/// <summary>
		/// The trigger records where registration was started from.
		/// </summary>
		ePCU_FUNCTIONS_RETURN RegisterProduct(ePCU_REG_TRIGGER eRegTrigger, string strAppSpecificProductID, System.IntPtr hwndParent);
		bool IsProductRegistered(string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN SetAppLaunchMode(ePCUAppLaunchMode eAppLaunchMode, string strAppSpecificProductID);
		/// <summary>
		/// Creation returns only a bool, while renewal returns a detailed function result.
		/// </summary>
		bool CreateLicenseFile(string strServerDir, int iLSW, string strAppSpecificProductID, System.IntPtr hwndParent);
		ePCU_FUNCTIONS_RETURN RenewLicenseFile(string strServerDir, int iLSW, string strAppSpecificProductID, System.IntPtr hwndParent);
		ePCU_FUNCTIONS_RETURN SetLangCode(string strLangCode, string strAppSpecificProductID);
		/// <summary>
		/// Links this core to a parent core for the given product ID.
		/// </summary>
		ePCU_FUNCTIONS_RETURN SetPCUParent(IPCUCore Parent, string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN SetProductTitle(string strTitle, string strAppSpecificProductID);
		ePCU_FUNCTIONS_RETURN FeatureInvoked(string strFeatureID);
		/// <summary>
		/// FindFeatureStatus differs from GetFeatureStatus by the bUseDefault flag, which allows a
		/// default status to be used.
		/// </summary>
		ePCU_FUNCTIONS_RETURN GetFeatureStatus(out ePCU_FEATURE_STATUS eFeatureStatus, string strAppSpecificProductID, string strFeatureID);
		ePCU_FUNCTIONS_RETURN FindFeatureStatus(out ePCU_FEATURE_STATUS eFeatureStatus, string strAppSpecificProductID, string strFeatureID, bool bUseDefault);
		/// <summary>
		/// Policy values may be set for all users or only the current one.
		/// </summary>
		bool GetPolicyVal(string strPolicyType, out string strValue);
		bool SetPolicyVal(string strPolicyType, string strNewValue, bool aAllUsers);
		bool GetMetadata(string strKey, out string strValue);
		void Release(bool bNoUse);
		void PiracyWatch_1();
		void PiracyWatch_2();
		void PiracyWatch_3();
		ePCU_FUNCTIONS_RETURN InvokeSubscription_UI(ePCU_AppRunTimeEvent aRunTime, string strAppSpecificProductID, System.IntPtr hWndParent, bool bShowPostSigninDialogs);
		ePCU_FUNCTIONS_RETURN Subscription_Signout(string strAppSpecificProductID, System.IntPtr hwnd, bool bDeAuthorizeSystem);
		bool IsSubscriptionSignedIn();
		ePCU_FUNCTIONS_RETURN PCUHtmlBrowse(string strAppSpecificProductID, string szURL, int iHeight, int iWidth, System.IntPtr hWndParent);
		/// <summary>
		/// Subscription seats are returned as ulong, serial-number seats as int.
		/// </summary>
		ulong GetSubscriptionSeatCount(string strAppSpecificProductID);
		int GetSerialNumberSeatCount();
		ePCU_FUNCTIONS_RETURN ShowTermsOfService(System.IntPtr hWnd);
		/// <summary>
		/// Credentials are passed as plain strings.
		/// </summary>
		ePCU_FUNCTIONS_RETURN SigninUser(string lpszUserID, string lpszPassword, int nErrorCode);
		/// <summary>
		/// The profile ID is written back through the ref buffer.
		/// </summary>
		ePCU_FUNCTIONS_RETURN GetProfileID(ref string buffer);
	}

	/// <summary>
	/// -1 marks an uninitialized sequence; valid sequences start at 0.
	/// </summary>
	public enum PCU_PREDEFINED_SEQUENCES
	{
		ePCU_SEQ_NonInitialized = -1,
		ePCU_SEQ_SETUP = 0,
		ePCU_SEQ_TRIAL = 1,
		ePCU_SEQ_PURCHASE = 2,
		ePCU_SEQ_REGISTRATION = 3,
		ePCU_SEQ_SUBSCRIPTION = 4,
	};

	/// <summary>
	/// NONE is 0, so default(eIPM_PUSH_DISPLAY_TYPE) means no push display.
	/// </summary>
	public enum eIPM_PUSH_DISPLAY_TYPE
	{
		eIPM_PUSH_DISPLAY_NONE = 0,
		eIPM_PUSH_DISPLAY_BUBBLE = 1,
		eIPM_PUSH_DISPLAY_POPUP = 2,
		eIPM_PUSH_DISPLAY_CUSTOM = 3,
	};

	/// <summary>
	/// ALL is 0 and is the default when no invoke kind is set.
	/// </summary>
	public enum eIPM_PUSH_MSG_INVOKE
	{
		eIPM_PUSH_MSG_INVOKE_ALL = 0,
		eIPM_PUSH_MSG_INVOKE_BUBBLE_ONLY = 1,
		eIPM_PUSH_MSG_INVOKE_POPUP_ONLY = 2,
	};

	//- PCU states
	//##ModelId=4935E1A400C6
	public enum ePCUStatus
	{
		//##ModelId=4935E1A400D4
		ePCUError = -1,   // Generic error
		//##ModelId=4935E1A400F3
		ePCU_NonDefined,   // e.g. Before first launch
		//##ModelId=4935E1A40102
		ePCU_NotActivated,   // e.g. After first launch/trial of a serial number application or a registered trial
		//##ModelId=4935E1A40111
		ePCU_NotExpired,    // e.g. 2 years later
		//##ModelId=4935E1A40120
		ePCU_Expired,     // e.g. trial serial numbers after X launches
		//##ModelId=4935E1A40130
		ePCU_Activated,     // e.g. after activation
		//##ModelId=4935E1A4014F
		ePCU_InvalidData,    // The policy engine has detected invalid data inside the DTA file
	}

	//##ModelId=4935E1A30144
	public enum ePCULicenseType
	{
		//##ModelId=4935E1A30146
		eUnknownLicenseType	= -1,

		//// Standard Licenses - eLicenseType.
		//##ModelId=4935E1A30153
		eCorporate			= 0,
		//##ModelId=4935E1A30172
		eRetail				= 1,
		//##ModelId=4935E1A30190
		eEducation			= 2,
		//##ModelId=4935E1A301BE
		eUpgrade			= 3,
		
		//// Not For Resale Licenses - eLicenseType.
		//##ModelId=4935E1A30210
		eNotForResale		= 4,
		
		//##ModelId=4935E1A30243
		eBundleOEM			= 5,
		//##ModelId=4935E1A30252
		eOEM = 5,
		//##ModelId=4935E1A30271
		eRental				= 6,

		//// Trial Licenses.
		//##ModelId=4935E1A30298
		ePCUTrialStart		= 7,	// Private - DO NOT USE
		//##ModelId=4935E1A302A7
		eTryBeforeYouBuy	= 8,
		//##ModelId=4935E1A302B5
		eTrial				= 8,	
		//##ModelId=4935E1A302D4
		eTryAndDie			= 9,
		//##ModelId=4935E1A3030D
		eTrialExtension		= 10,
		//##ModelId=4935E1A30331
		ePCUTrialEnd = 11,   // Private - DO NOT USE

		//##ModelId=4935E1A3037A
		ePCUSubscription	= 15,

		//##ModelId=4935E1A303AC
		eInvalidType = 16,
	};

	//- When launching the application, this tells the PCU if we're really starting
	//##ModelId=4935E1A400E5
	public enum ePCU_AppRunTimeEvent
	{
		//##ModelId=4935E1A400F7
		ePCULaunch,
		//##ModelId=4935E1A400F5
		ePCUClose,		// Do not use this - it's obsolete. APP's should be calling ePCULaunch and letting the PCU figure out if the app is starting or closing.
		//##ModelId=4935E1A40116
		ePCUOnAccess,
		//##ModelId=4935E1A40114
		ePCULogon,
		//##ModelId=4935E1A30373
		ePCUUnknown		= 4,
	};

	//##ModelId=4935E1A30288
	public enum ePCU_FCV_STATUS
	{
		//##ModelId=4935E1A30290
		ePCU_QUIT_APP	= -1,
		//##ModelId=4935E1A402B4
		ePCU_FULL_APP	= 0,
		//##ModelId=4935E1A402CA
		ePCU_CRIPPLED_APP,
		//##ModelId=4935E1A402D9
		ePCU_VIEWER,
	};

//	Functions return values
	//##ModelId=4935E1A30221
	public enum ePCU_FUNCTIONS_RETURN
	{
		//##ModelId=4935E1A3022F
		ePCU_ErrorUnknown = -1,
		//##ModelId=4935E1A3024E
		ePCU_SUCCESS = 0,
		//##ModelId=4935E1A30267
		ePCU_ErrorResourceNotFound,
		//##ModelId=4935E1A30276
		ePCU_ErrorFileNotFound,
		//##ModelId=4935E1A302F9
		ePCU_ErrorInBoxFile,
		//##ModelId=4935E1A30313
		ePCU_ErrorDTAFileProblem,
		//##ModelId=4935E1A3033B
		ePCU_ErrorResourceProblem,
		//##ModelId=4935E1A30359
		ePCU_ErrorUserCanceled,
		//##ModelId=4935E1A30367
		ePCU_ErrorAlreadyActivated,
		//##ModelId=4935E1A30385
		ePCU_ErrorDecryptHash,
		//##ModelId=4935E1A303C0
		ePCU_ErrorAllocateMemory,
		//##ModelId=4935E1A303EE
		ePCU_ErrorEndOfData,
		//##ModelId=4935E1A3040C
		ePCU_ErrorActivationURLError,
		//##ModelId=4935E1A30425
		ePCU_ErrorActivateFailed,
		//##ModelId=4935E1A30443
		ePCU_ErrorActivationExceeded,
		//##ModelId=4935E1A3047E
		ePCU_ErrorRegkeyDoesnotExist,
		//##ModelId=4935E1A30493
		ePCU_ErrorCreateDispatch,
		//##ModelId=4935E1A304E2
		ePCU_ErrorAppUpdate,
		//##ModelId=4935E1A30501
		ePCU_ErrorLicenseExpired,
		//##ModelId=4935E1A3051F
		ePCU_ErrorCorruptTrial,
		//##ModelId=4935E1A3052E
		ePCU_ErrorInvalidLicense,
		//##ModelId=4935E1A3053E
		ePCU_ErrorNoAdminPermission,
		//##ModelId=4935E1A3056C
		ePCU_ErrorCommunicationError,
	//-- Errors 22 - 25 were never shipped.  Adding to prevent renumbering.
		//##ModelId=4935E1A30578
		ePCU_ErrorDataInvalid,
		//##ModelId=4935E1A30596
		ePCU_ErrorSysError,
		//##ModelId=4935E1A305B4
		ePCU_ErrorInvalidSerialNumber,
		//##ModelId=4935E1A305C3
		ePCU_Updater_NotYet,

		//##ModelId=4935E1A305D3
		ePCU_Updater_Update,
		//##ModelId=4935E1A305E1
		ePCU_ErrorMoreData,

		//##ModelId=4935E1A305FF
		ePCU_LICENSEFILE_E_CREATIONFAILURE,
		//##ModelId=4935E1A3060E
		ePCU_LICENSEFILE_E_GENERIC,
		//##ModelId=4935E1A3061E
		ePCU_LICENSEFILE_EXPIRED,

		//##ModelId=4935E1A3062D
		ePCU_ERROR_NON_RENTAL,
		//##ModelId=4935E1A3064C
		ePCU_ERROR_NOT_WITHIN_WARNING_DAYS,
		//##ModelId=4935E1A30669
		ePCU_RRROR_NO_MORE_LICENSE,

		//##ModelId=4935E1A3068F
		ePCU_ErrorAuthenticationRequired,
		//##ModelId=4935E1A306A4
		ePCU_ErrorScheduleDowntime,

		//##ModelId=4935E1A306C4
		ePCU_ErrorServerUnknownError,
		//##ModelId=4935E1A306C3
		ePCU_ErrorShutdownRequired,
		//##ModelId=4935E1A306D3
		ePCU_ErrorServiceNotResponding,
		//##ModelId=4935E1A306F1
		ePCU_ErrorPOSASystemError,
		//##ModelId=4935E1A3070F
		ePCU_ErrorPOSAInvalidRequest,
		//##ModelId=4935E1A3073C
		ePCU_ErrorPOSAInValidCard,
		//##ModelId=4935E1A3075A
		ePCU_ErrorPOSACardDeactivated,
		//##ModelId=4935E1A30768
		ePCU_ErrorIneligibleSerialNumber,
		//##ModelId=4935E1A30777
		ePCU_ErrorBlacklistSerialNumber,
		//##ModelId=4935E1A30795
		ePCU_ErrorSessionExpired,

		//##ModelId=4935E1A303B1
		ePCU_ErrorResponseInvalidXML,
		//##ModelId=4935E1A303DC
		ePCU_ErrorResponseBadData,
		//##ModelId=4935E1A303F7
		ePCU_ErrorInvalidSubscription,
		//##ModelId=4935E1A3041E
		ePCU_ErrorAuthenticationError,
		//##ModelId=4935E1A30442
		ePCU_ErrorAlreadyExist,
		//##ModelId=4935E1A3045C
		ePCU_ErrorNotOwner,
		//##ModelId=4935E1A30489
		ePCU_ErrorEmailAlreadyExist,
		//##ModelId=4935E1A30497
		ePCU_ErrorInvalidCredentials,
		//##ModelId=4935E1A304A4
		ePCU_ErrorNicknameIsNotUnique,
		//##ModelId=4935E1A304C2
		ePCU_ErrorNicknameInvalid,
	};	

	//- Registration trigger
	//- Activation URL can be appended with this value to get different activation
	//- pages depend on where the activation is being triggered
	//- NOTE: The strings in ePCU_ActivationTrigger are used for strings in the activation page URL so they are not localizable!
	//- Be careful when changing them!!
	//##ModelId=4935E1A303B3
	public enum ePCU_REG_TRIGGER
	{
		//##ModelId=4935E1A303C1
		ePCU_REG_TRIGGER_DONTCARE,
		//##ModelId=4935E1A303DF
		ePCU_REG_TRIGGER_SETUP,
		//##ModelId=4935E1A30409
		ePCU_REG_TRIGGER_APPSTARTUP,
		//##ModelId=4935E1A30437
		ePCU_REG_TRIGGER_APPUI_MENU,
		//##ModelId=4935E1A30455
		ePCU_REG_TRIGGER_APPUI_TOOLBAR,
		//##ModelId=4935E1A30473
		ePCU_REG_TRIGGER_APPUI_OTHER,
		//##ModelId=4935E1A30473
		ePCU_REG_TRIGGER_OTHER,
		//##ModelId=4935E1A30473
		ePCU_REG_TRIGGER_MESSAGE_CENTER,
		//##ModelId=4935E1A30473
		ePCU_REG_TRIGGER_MESSAGE_ARCHIVE
	};

	//##ModelId=4935E1A30271
	public enum ePCU_FEATURE_STATUS
	{
		//##ModelId=4935E1A30298
		ePCU_NotApplicable	= -1,
		//##ModelId=4935E1A302A7
		ePCU_Enabled	= 0,
		//##ModelId=4935E1A302B5
		ePCU_Disabled,
		//##ModelId=4935E1A302D4
		ePCU_Hidden,
	};

	//- Used to set the PCU app launch mode
	//##ModelId=4935E1A302F9
	public enum ePCUAppLaunchMode
	{
		//##ModelId=4935E1A30313
		ePCUStandAlone = 0,    // e.g. stand-alone
		//##ModelId=4935E1A30331
		ePCUOLE1,      // e.g. OLE automation
		//##ModelId=4935E1A3037A
		ePCUOLE2InPlace,   // e.g. OLE controls
		//##ModelId=4935E1A303AB
		ePCUDDEEX, 	  // DDE. Requires PCU 1.3.
		//##ModelId=4935E1A303DC
		ePCUAppLaunchModeLast,   // <-- Don't use. For bounds checking only.
	};


    //- Schedule types
	//##ModelId=4935E1A3051F
	public enum ePCU_SCHEDULE_TYPE
	{
		//##ModelId=4935E1A30571
		ePCU_SCHEDULE_EVERYnnLAUNCHES,		// launch counter - piracy watch in Init
		//##ModelId=4935E1A30599
		ePCU_SCHEDULE_EVERYnnDAYS,				// day counter - piracy watch in Init
		//##ModelId=4935E1A305B4
		ePCU_SCHEDULE_NONE,						// Just do verification at launch.
		//##ModelId=4935E1A305E2
		ePCU_SCHEDULE_EVERYnnLAUNCHESATCLOSE,	// launch counter - piracy watch in close app
		//##ModelId=4935E1A30622
		ePCU_SCHEDULE_EVERYnnDAYSATCLOSE,  	// day counter - piracy watch in close app
		//##ModelId=4935E1A30641
		
		// For Suite Launch count in suite product id is used for PW eval
        ePCU_SCHEDULE_EVERYnnSUITE_LAUNCHES,	
     	//##ModelId=4935E1A30669
        ePCU_SCHEDULE_EVERYnnSUITE_LAUNCHESATCLOSE,
	    //##ModelId=4935E1A30687
		ePCU_SCHEDULE_EVERYACCESS,			// piracy watch - OnAccess
	};
}
