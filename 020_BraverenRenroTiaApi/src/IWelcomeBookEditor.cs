/*
 * Holds the native window handle of the welcome book window.
 */
namespace Braveren.RenroTia.Api
{
    using System;
    using Braveren.AppFramework;

    public interface IWelcomeBookEditor : IPublicInterface
    {
        IntPtr WelcomeBookWindowPtr { get; set; }
    }
}
