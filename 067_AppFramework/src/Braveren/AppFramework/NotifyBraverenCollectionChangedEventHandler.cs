/*
 * Declares the handler signature for collection-changed notifications carrying
 * NotifyBraverenCollectionChangedEventArgs.
 */
namespace Braveren.AppFramework
{
    public delegate void NotifyBraverenCollectionChangedEventHandler(object sender, NotifyBraverenCollectionChangedEventArgs e);
}
