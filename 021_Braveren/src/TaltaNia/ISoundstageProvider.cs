/*
 * A soundstage provider with an identity, a state and a current selection. Elements are browsed
 * through organization and category description lists and chosen per category by name. Preview
 * playback uses Play and Stop, and rendering to a destination file uses StartRender and
 * CancelRender, with progress shown in RenderState and RenderCompletionProgress. Providers with an
 * external UI are driven through the ExtUi members and report back through the selection-complete
 * and save-request events.
 */
using System;
using System.Collections.Generic;


namespace Braveren.TaltaNia
{
    public interface ISoundstageProvider
    {
        Guid						ID							{get; }
        SoundstageProviderState		State						{get; }
        string						Name						{get; }
        string						Organization				{ get; set; }
        string						ScratchDirectory			{ get; set; }
        string						SelectionCookie				{ get; set; }
        string						SelectionName				{get; }
        MTime						SelectionDuration			{ get; set; }
        SoundstagePlayState			PreviewPlayState			{get; }
        SoundstageRenderState		RenderState					{get; }
        float						RenderCompletionProgress	{get; }

        IList<ISoundstageElementDescription> OrganizationNames	{get; }
        IList<ISoundstageElementDescription> CategoryNames		{get; }

        IList<ISoundstageElementDescription>   GetCategoryList(string category_name);
        string				   GetCurrentSelection(string category_name);
        /// <summary>
        /// Selections are keyed by a category name and an element name, both strings, and the call
        /// returns a bool.
        /// </summary>
        bool				   SetCurrentSelection(string category_name,string element_name);

        bool				Play();
        bool				Stop();

        bool				StartRender(string destination_file);
        bool				CancelRender();

        /// <summary>
        /// CD insertion and removal are each reported with an int drive index.
        /// </summary>
        bool				NotifyCdInserted(int drive_index);
        bool				NotifyCdRemoved(int drive_index);

        bool                DisplayProviderAbout();

        bool				GetMoreContent();

        bool				HasExternalUi							{get; }
        bool				ExtUiActivate(bool blocking_mode);
        bool				ExtUiDeactivate();

        string				ExtUiTargetId							{get; set; }
        string				ExtUiTargetDescription					{get; set; }

        bool				ExtUiRenderEnable						{get; set; }

        event EventHandler<SoundstageSelectionEventArgs>    ExtUiSelectionComplete;
        event EventHandler<SoundstageSaveEventArgs>         ExtUiSaveRequest;
    }
}
