namespace Braveren.TaltaNia
{
    /// <summary>
    /// Modal is used for the effect editor and Modeless for custom creation.
    /// </summary>
    public enum CustomEditorType
    {
        None,
        Modal,      //Effect Editor
        Modeless,   //Custom Creation
        // The property bag's custom edit opens this one through QueryCustomUI, whose handler
        // runs the operator's modal editor.
        DialogNonModal = Modal
    }
}
