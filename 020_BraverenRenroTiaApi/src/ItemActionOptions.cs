namespace Braveren.RenroTia.Api
{
    using System;


    /// <summary>
    /// Determines the menu options for library item actions.
    /// </summary>
    [Flags]
    public enum ItemActionOptions
    {
        /// <summary>
        /// The none.
        /// </summary>
        None =                          0x0000,

        /// <summary>
        /// The is global.
        /// </summary>
        IsGlobal =                      0x0001,
        /// <summary>
        /// The action is kept in the list that every library model shares.
        /// </summary>
        Static =                        0x0002,
    }
}
