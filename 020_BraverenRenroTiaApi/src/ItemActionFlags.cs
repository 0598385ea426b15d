namespace Braveren.RenroTia.Api
{
    using System;


    /// <summary>
    /// Bits used to determine whether library actions are applicable to the model.
    /// </summary>
    [Flags]
    public enum ItemActionFlags
    {
        /// <summary>
        /// The none.
        /// </summary>
        None =                          0x0000,

        /// <summary>
        /// The is separator.
        /// </summary>
        IsSeparator =                   0x0001,

        /// <summary>
        /// The is enabled.
        /// </summary>
        IsEnabled =                     0x0002,

        /// <summary>
        /// The is checked.
        /// </summary>
        IsChecked =                     0x0004,

        /// <summary>
        /// Determines whether the Action is shown in ScenesView.
        /// </summary>
        IsAvailableInScenesView =       0x0008,

        /// <summary>
        /// Library Action: <i>Preview</i>.
        /// </summary>
        Preview =                       0x0010,

        /// <summary>
        /// Library Action: <i>Show in Explorer</i>.
        /// </summary>
        ShowInExplorer =                0x0020,

        /// <summary>
        /// Library Action: <i>Edit caption</i>.
        /// </summary>
        EditCaption =                   0x0040,

        /// <summary>
        /// Library item Action: <i>Open in Corrections</i>.
        /// </summary>
        OpenInCorrections =             0x0080,

        /// <summary>
        /// Library Action: <i>Apply tag</i> or <i>New tag</i> submenu.
        /// </summary>
        ApplyTag =                      0x0100,

        /// <summary>
        /// Library Action: <i>Apply rating</i> action or context menu.
        /// </summary>
        ApplyRaiting =                  0x0200,

        /// <summary>
        /// Library Action: <i>Add to corrections</i> action or context menu.
        /// </summary>
        AddToCorrections =              0x0400,

        /// <summary>
        /// Library Action: BurnToDisk.
        /// </summary>
        BurnDisk =                      0x0800,

        /// <summary>
        /// Library Action: UploadTo.
        /// </summary>
        UploadTo =                      0x1000,

        /// <summary>
        /// Library Action: Delete.
        /// </summary>
        DeleteSelected =                0x2000,

        /// <summary>
        /// Library Action: Display information.
        /// </summary>
        DisplayInformation =            0x4000,

        /// <summary>
        /// Library Action: Relink media.
        /// </summary>
        RelinkMedia =                   0x8000,

        /// <summary>
        /// Preset for media not used in the project: caption editing, delete, info and relink only.
        /// </summary>
        NotUsedMediaItems =              EditCaption | DeleteSelected | DisplayInformation | RelinkMedia,
        /// <summary>
        /// The relink action's flag: whether it can run depends on the records it would act on
        /// (it is offered for a record whose media is unavailable).
        /// </summary>
        CanExecuteDependsOnDbRecords =  RelinkMedia,
        /// <summary>
        /// The delete action's flag: it works on every selected item, not only the clicked one.
        /// </summary>
        HandlesSelectedItems =          DeleteSelected,
    }
}
