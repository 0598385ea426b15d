namespace Braveren.AppFramework
{
    /// <summary>
    /// The answers a modal error offers; Log only logs the error.
    /// </summary>
    public enum ErrorModalOptions
    {
        Ok,
        OkCancel,
        OKCancel = OkCancel,
        YesNo,
        YesNoCancel,
        MBYesNoCancel = YesNoCancel,
        StopContinue,
        Log,
    }
}
