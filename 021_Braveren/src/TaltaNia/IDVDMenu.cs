namespace Braveren.TaltaNia
{
    /// <summary>
    /// The property interface which provides all the detail information for a specific DVD menu baked into a sequenced project
    /// </summary>
    public interface IDVDMenu : IObjectSnapshot
    {
        /// <summary>
        /// unique id of the DVD menu.
        /// </summary>
        uint UID { get; }

        /// <summary>
        /// RendererID associated with the DVD menu for the purpose of preview in RVE.
        /// </summary>
        ID PageRendererId { get; }

        /// <summary>
        /// The total number of links available in the DVD menu
        /// </summary>
        uint LinkCount { get; }

        /// <summary>
        /// The Duration of the DVD menu
        /// </summary>
        MTime Duration { get; }

        /// <summary>
        /// True if the menu is being currently selected
        /// </summary>
        bool Selected { get; }

        /// <summary>
        /// True if the menu is a Scene Selection
        /// </summary>
        bool IsSceneSelection { get; }

        /// <summary>
        /// True if the menu is a scene link
        /// </summary>
        bool IsAutoSceneLinkingMode { get; }

        /// <summary>
        /// State of the NextButton in the Menu
        /// </summary>
        eNextPreviousButtonState NextButtonState { get; }

        /// <summary>
        /// State of the PreviousButton in the Menu
        /// </summary>
        eNextPreviousButtonState PreviousButtonState { get; }

        /// <summary>
        /// Returns the UID of the Link at the specified index
        /// </summary>
        uint GetLinkUID(uint uIndex);

        /// <summary>
        /// Returns the index of the Link given a UID
        /// </summary>
        uint GetLinkIndex(uint linkUID);

        /// <summary>
        /// Renderer ID of the link at the specified index
        /// </summary>
        uint Links_GetRenderID(uint uIndex);

        /// <summary>
        /// UID of the target Project for the specified link
        /// </summary>
        uint Link_GetTargetUID(uint uIndex);

        /// <summary>
        /// Returns the position of the Page and Button for the specified link
        /// </summary>
        bool Links_GetPageAndButtonIndex(uint uLinkIndex, out uint uPageIndex, out uint uButtonIndex);

        /// <summary>
        /// The number of Pages in the DVD menu to accomodate all the links specified
        /// </summary>
        uint PageCount { get; }

        /// <summary>
        /// If the specified button on the specified page is an auto play button
        /// </summary>
        bool Page_Button_IsAutoplay(uint uPageIndex, uint uButtonIndex);

        /// <summary>
        /// If the specified button on the specified page is an default menu button
        /// </summary>
        bool Page_Button_IsDefault(uint uPageIndex, uint uButtonIndex);

        /// <summary>
        /// If the specified button on the specified page is select
        /// </summary>
        bool Page_Button_IsSelected(uint uPageIndex, uint uButtonIndex);

        /// <summary>
        /// Gets the name of the specified button on the specifed page
        /// </summary>
        string Page_Button_GetName(uint uPageIndex, uint uButtonIndex);

        /// <summary>
        /// Gets the name of the template for the button on the specified page
        /// </summary>
        string Page_Button_GetTemplateName(uint uPageIndex, uint uButtonIndex);

        /// <summary>
        /// Number of buttons in the specified page
        /// </summary>
        uint Page_GetNButtons(uint uPageIndex);

        /// <summary>
        /// UID of the Link in the specified page
        /// </summary>
        uint Page_GetDefaultLinkUID(uint uPageIndex, bool bIncludeUnlinkedButtons);

        
        /// <summary>
        /// Gets the range of the non-default content on the specified page
        /// </summary>
        bool Page_GetNonDefaultRange(uint uPageIndex, out MTime tStart, out MTime tEnd);

        /// <summary>
        /// Index of the link in the specified page
        /// </summary>
        uint Page_GetLinkIndex(uint uPageIndex, uint uButtonIndex);

        /// <summary>
        /// UID of the Link in the specified page
        /// </summary>
        uint Page_GetLinkUID(uint uPageIndex, uint uButtonIndex);
    }
}
