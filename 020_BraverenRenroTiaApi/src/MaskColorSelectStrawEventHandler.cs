namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// This event handler delegate occurs when the select color with eye dropper.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MaskColorSelectStrawEventArgs" />.</param>
    public delegate void MaskColorSelectStrawEventHandler(object sender, MaskColorSelectStrawEventArgs e);
}
