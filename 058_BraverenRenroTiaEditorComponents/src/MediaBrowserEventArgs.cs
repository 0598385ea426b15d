
/*
 * Declares the handler signature for routed events carrying BrowserItemPlayRoutedEventArgs.
 */
namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public delegate void BrowserItemPlayRoutedEventHandler(object sender, BrowserItemPlayRoutedEventArgs e);
}
