namespace Braveren.TaltaNia
{
    /// <summary>
    /// Provide access to do states operation that are specific to DVD playee IMGPlayer
    /// </summary>
    public interface IDVDPlayee
    {
        /// <summary>
        /// DVD rendermode stop,this also decide the menu selection button during the menu playing, see definition "IMGMode"
        /// </summary>
        IMGMode RenderMode { set; }
        
        /// <summary>
        /// Set to the selectedMenu according to specified UID by ID
        /// </summary>
        bool SetSelectedMenu(int ID);
    }
}
