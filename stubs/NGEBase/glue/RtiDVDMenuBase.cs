// Stand-in for the native rtiBase glue of RtiDVDMenuBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class RtiDVDMenuBase
{
	public RtiDVDMenuBase()
	{
		_pInterface = new DVDMenuHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiDVDMenuBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a menu has no pages and no links: every count is 0, a link UID of 0 is
	// no link, and no button is autoplay, default or selected.
	public uint GetUID()
	{
		return 0;
	}

	public uint GetLinkCount()
	{
		return 0;
	}

	public MTime GetDuration()
	{
		return new MTime(0.0);
	}

	public bool IsSelected()
	{
		return false;
	}

	public bool IsSceneSelection()
	{
		return false;
	}

	public bool IsAutoSceneLinkingMode()
	{
		return false;
	}

	public eNextPreviousButtonState GetNextButtonState()
	{
		return eNextPreviousButtonState.None;
	}

	public eNextPreviousButtonState GetPreviousButtonState()
	{
		return eNextPreviousButtonState.None;
	}

	public uint GetLinkUID(uint uIndex)
	{
		return 0;
	}

	public uint GetLinkIndex(uint linkUID)
	{
		return 0;
	}

	public uint Links_GetRenderID(uint uIndex)
	{
		return 0;
	}

	public uint Link_GetTargetUID(uint uIndex)
	{
		return 0;
	}

	public bool Links_GetPageAndButtonIndex(uint uLinkIndex, out uint uPageIndex, out uint uButtonIndex)
	{
		uPageIndex = 0;
		uButtonIndex = 0;
		return false;
	}

	public ID GetPageRendererId(ID menuId)
	{
		return NGID.InvalidId;
	}

	public uint GetPageCount()
	{
		return 0;
	}

	public bool Page_Button_IsAutoplay(uint uPageIndex, uint uButtonIndex)
	{
		return false;
	}

	public bool Page_Button_IsDefault(uint uPageIndex, uint uButtonIndex)
	{
		return false;
	}

	public bool Page_Button_IsSelected(uint uPageIndex, uint uButtonIndex)
	{
		return false;
	}

	public string Page_Button_GetName(uint uPageIndex, uint uButtonIndex)
	{
		return string.Empty;
	}

	public string Page_Button_GetTemplateName(uint uPageIndex, uint uButtonIndex)
	{
		return string.Empty;
	}

	public uint Page_GetNButtons(uint uPageIndex)
	{
		return 0;
	}

	public uint Page_GetDefaultLinkUID(uint uPageIndex, bool bIncludeUnlinkedButtons)
	{
		return 0;
	}

	public bool Page_GetNonDefaultRange(uint uPageIndex, out MTime tStart, out MTime tEnd)
	{
		tStart = MTime.MInfinity;
		tEnd = MTime.PInfinity;
		return false;
	}

	public uint Page_GetLinkIndex(uint uPageIndex, uint uButtonIndex)
	{
		return 0;
	}

	public uint Page_GetLinkUID(uint uPageIndex, uint uButtonIndex)
	{
		return 0;
	}
}
