namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// On MultiCam Start Window "OK" button click handler
    /// </summary>
    public delegate void OnMultiCamStartWindowButtonClick();
}
