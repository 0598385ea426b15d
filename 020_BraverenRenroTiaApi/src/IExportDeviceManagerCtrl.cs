/*
 * Export device manager control with two calls: Initialize, which takes the host window's WPF
 * HwndSource, and the matching Shutdown.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Windows.Interop;

namespace Braveren.RenroTia.Api
{
    public interface IExportDeviceManagerCtrl : IPublicInterface
    {
        void Initialize(HwndSource hwndSource);

        void Shutdown();
    }
}
