/*
 * Represents a cloud source in the virtual device group that becomes active only when the cloud
 * connector, fetched from the application framework, reports the internet as online. Activate
 * records that check in IsInternetOnline, so the flag reflects the last activation attempt.
 * Refresh does no reloading of its own and only notifies Refreshed subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.ULServices;
using System.Windows.Interop;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class CloudDevice : VirtualDevice
    {
        /// <summary>
        /// Set only by Activate, and stays false until the first Activate call.
        /// </summary>
        private bool _isInternetOnline;

        // -------------------------------
        #region CTORS
        // -------------------------------

        public CloudDevice(string name, string identifier) : base(name, identifier)
        { }

        #endregion // End of CTORS



        // -------------------------------
        #region DeviceItem Data Members
        // -------------------------------

        public override DeviceGroup Group
        {
            get { return DeviceGroup.VirtualDeviceGroup; }
        }

        public override DeviceType Type
        {
            get { return DeviceType.CloudDevice; }
        }

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        public bool IsInternetOnline
        {
            get { return _isInternetOnline; }
        }

        #endregion // End of DeviceItem Data Members



        // ------------------
        #region Events
        // ------------------

        public event EventHandler Refreshed;

        #endregion



        // -----------------------------------------
        #region Methodes from Base_Device_Item
        // -----------------------------------------

        public override void Refresh()
        {
            // The null check skips raising the event when nothing has subscribed.
            if (Refreshed != null)
                Refreshed(this, EventArgs.Empty);
        }

        public override void Activate()
        {
            IULSCloudConnector test = AppFramework.PublicInterface.Get<IULSCloudConnector>();
            // When offline the method returns before base.Activate, so the device is not
            // activated; a later Activate call repeats the check.
            if (!test.InternetOnline)
            {
                _isInternetOnline = false;
                return;
            }

            _isInternetOnline = true;

            EnumerateProviders();

            // Activation happens only after the online flag has been set to true.
            base.Activate();
        }

        private void EnumerateProviders()
        {
        }

        #endregion // End of Methodes from Base_Device_Item
    }
}
