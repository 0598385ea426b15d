namespace Braveren.TaltaNia
{
    /// <summary>
    /// Modal is used for the effect editor and Modeless for custom creation.
    /// </summary>
    public enum CustomEditorType
    {
        None,
        Modal,      //Effect Editor
        Modeless    //Custom Creation
    }
}
