/*
 * Connects to a portable device through the WPD COM interfaces and exposes its content as folder
 * and file items, thumbnails, copies and deletes. Connect opens the device, caches the content,
 * properties and resources interfaces, and registers an event callback whose ObjectChanged
 * refreshes the device on the UI thread; the other operations rely on those cached interfaces. The
 * browsing methods enumerate an object's children one ID at a time and sort them by content type,
 * while GetThumbnailData and TransferItem copy a resource stream in buffer-sized chunks. All of
 * these run under one static lock shared by every instance, and COM or file-not-found failures are
 * mostly swallowed into empty or false results.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PortableDeviceApiLib;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class WpdDevice : ImportDevice
    {
        // ---------------------------------
        #region Data members
        // ---------------------------------
        
        private PortableDevice _device;
        /// <summary>
        /// _deviceContent, _deviceProperties and _deviceresources are set by Connect and reused by
        /// every enumeration, read and delete.
        /// </summary>
        private IPortableDeviceContent _deviceContent;
        private IPortableDeviceProperties _deviceProperties;
        private IPortableDeviceResources _deviceresources;
        /// <summary>
        /// Cookie returned by Advise; Connect passes it to Unadvise before closing a previously
        /// opened device.
        /// </summary>
        private string _eventCookie;
        /// <summary>
        /// Static, so calls on every WpdDevice instance are serialized against each other; C# locks
        /// are reentrant, which lets locked methods call GetWpdItems and recurse without deadlock.
        /// </summary>
        private static object _lockDeviceTask = new object();

        #endregion // End of Data Members



        // ------------------------
        #region DeviceItem
        // ------------------------

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        public override DeviceGroup Group
        {
            // Unlike the virtual devices, this one sits in the plain device group.
            get { return DeviceGroup.DeviceGroup; }
        }

        public override ItemActions[] ItemActions
        {
            // Delete is the only action offered, and a new array is returned on each read.
            get { return new ItemActions[] { Api.Import.DeviceManagement.ItemActions.Delete }; }
        }

        #endregion // End of DeviceItem



        // -------------------------
        #region Public Properties
        // -------------------------

        public override DeviceType Type
        {
            get { return DeviceType.WpdDevice; }
        }

        public bool IsConnected
        {
            // True once Connect has assigned a device object; it does not query the device again.
            get { return (_device != null); }
        }

        #endregion // End of Public Properties



        // -------------------
        #region CTOR
        // -------------------

        public WpdDevice(string name, string identifier) : base(name, identifier)
        { }

        #endregion



        // -------------------
        #region Folders
        // -------------------

        public WpdFolderDeviceItem[] GetFolderDeviceItems(string identifier)
        {
            // Returns the direct children of the object with ID identifier that are functional
            // objects or folders, or an empty array when not connected or when enumeration fails.
            lock (_lockDeviceTask)
            {
                List<WpdFolderDeviceItem> items = new List<WpdFolderDeviceItem>();
          
                IEnumPortableDeviceObjectIDs iEnum = GetWpdItems(identifier);
                if (iEnum != null)
                {

                        // Next is asked for one ID at a time; a fetch count other than 1 means the
                        // enumeration is exhausted and ends the loop.
                        uint numberOfObjectsFetched = 0;

                        do
                        {
                            string fileObjectID;
                            // fileObjectID is meaningful only when the fetch count comes back as
                            // 1.
                            iEnum.Next(1, out fileObjectID, ref numberOfObjectsFetched);

                            if (numberOfObjectsFetched == 1)
                            {
                                IPortableDeviceValues objectProperties;
                                // Exceptions from reading properties here are not caught and
                                // propagate to the caller.
                                _deviceProperties.GetValues(fileObjectID, null, out objectProperties);

                                Guid contentType;
                                _tagpropertykey propertyKey = WpdPropertyKeys.WPD_OBJECT_CONTENT_TYPE;
                                objectProperties.GetGuidValue(ref propertyKey, out contentType);

                                // Functional objects take their name from the object name property
                                // and folders from the original file name property; every other
                                // content type is skipped.
                                if (WpdDeviceGUIDS.WPD_CONTENT_TYPE_FUNCTIONAL_OBJECT.Equals(contentType))
                                {
                                    string name;
                                    propertyKey = WpdPropertyKeys.WPD_OBJECT_NAME;
                                    objectProperties.GetStringValue(ref propertyKey, out name);
                                    WpdFolderDeviceItem item = new WpdFolderDeviceItem(this, fileObjectID, name);
                                    items.Add(item);
                                }
                                else if (WpdDeviceGUIDS.WPD_CONTENT_TYPE_FOLDER.Equals(contentType))
                                {
                                    string name;
                                    propertyKey = WpdPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME;
                                    objectProperties.GetStringValue(ref propertyKey, out name);
                                    WpdFolderDeviceItem item = new WpdFolderDeviceItem(this, fileObjectID, name);
                                    items.Add(item);
                                }
                            }
                        } while (numberOfObjectsFetched == 1);
                   
                }


                return items.ToArray();
            }
        }

        #endregion // End of Folders



        // ---------------------
        #region Files
        // ---------------------

        public WpdFileDeviceItem[] GetFileDeviceItems(string identifier)
        {
            lock (_lockDeviceTask)
            {

                // Collects the direct children of identifier whose content type is image or
                // unspecified, or returns an empty array when not connected or when enumeration
                // fails.
                List<WpdFileDeviceItem> items = new List<WpdFileDeviceItem>();

                IEnumPortableDeviceObjectIDs iEnum = GetWpdItems(identifier);
                if (iEnum != null)
                {

                        uint numberOfObjectsFetched = 0;

                        do
                        {
                            string fileObjectID;
                            iEnum.Next(1, out fileObjectID, ref numberOfObjectsFetched);

                            if (numberOfObjectsFetched == 1)
                            {
                                IPortableDeviceValues objectProperties;
                                _deviceProperties.GetValues(fileObjectID, null, out objectProperties);

                                Guid contentType;
                                _tagpropertykey propertyKey = WpdPropertyKeys.WPD_OBJECT_CONTENT_TYPE;
                                objectProperties.GetGuidValue(ref propertyKey, out contentType);

                                // Unspecified content is kept alongside images, so objects without
                                // a declared type still appear as files.
                                if (WpdDeviceGUIDS.WPD_CONTENT_TYPE_IMAGE.Equals(contentType)
                                    || WpdDeviceGUIDS.WPD_CONTENT_TYPE_UNSPECIFIED.Equals(contentType))
                                {
                                    WpdFileDeviceItem item = null;
                                    
                                    try
                                    {
                                        // The item is built from the properties fetched above and
                                        // the parent identifier; if it throws a COMException or
                                        // FileNotFoundException, only this object is skipped and
                                        // enumeration continues.
                                        item = new WpdFileDeviceItem(this, fileObjectID, objectProperties, identifier);
                                    }
                                    catch (COMException)
                                    {
                                    }
                                    catch (FileNotFoundException)
                                    {
                                    }
                                      
                                    // A null item means construction failed above.
                                    if (item != null)
                                        items.Add(item);
                                }
                            }
                        } while (numberOfObjectsFetched == 1);
                    
                }

                // Items come back in the order the device enumerated them.
                return items.ToArray();
            }
        }

        #endregion // End of Folders



        // --------------------------
        #region Public methodes
        // --------------------------

        /// <summary>
        /// Gets list of IEnumPortableDeviceObjectIDs
        /// </summary>
        private IEnumPortableDeviceObjectIDs GetWpdItems(string identifier)
        {
            // Returns an enumerator over the children of identifier, or null when no device or
            // content interface is cached or when EnumObjects fails; callers treat null as no
            // children.
            lock (_lockDeviceTask)
            {
                IEnumPortableDeviceObjectIDs iEnum = null;

                // Both the device and its content interface must have been set by Connect;
                // otherwise null is returned without calling the device.
                if (_device != null && _deviceContent != null)
                {
                    try
                    {
                        // ---------------------------------
                        // Get list of device objects
                        // ---------------------------------
                        _deviceContent.EnumObjects(0, identifier, null, out iEnum);
                    }
                    catch (COMException)
                    {
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
                
                // ---------------------------------------
                // List with found device objects
                // ---------------------------------------
                return iEnum;
            }
        }

        public bool IsChildFolderExist(string identifier)
        {
            lock (_lockDeviceTask)
            {
                // Stops at the first child that is a functional object or folder, so in the best
                // case only one property read is needed; returns false when nothing matches or no
                // enumerator is available.
                bool result = false;

                IEnumPortableDeviceObjectIDs iEnum = GetWpdItems(identifier);
                if (iEnum != null)
                {
                        uint numberOfObjectsFetched = 0;

                        do
                        {
                            string fileObjectID;
                            iEnum.Next(1, out fileObjectID, ref numberOfObjectsFetched);

                            if (numberOfObjectsFetched == 1)
                            {
                                IPortableDeviceValues objectProperties;
                                // Property reads here are outside any try, so their failures
                                // propagate.
                                _deviceProperties.GetValues(fileObjectID, null, out objectProperties);

                                Guid contentType;
                                _tagpropertykey propertyKey = WpdPropertyKeys.WPD_OBJECT_CONTENT_TYPE;
                                objectProperties.GetGuidValue(ref propertyKey, out contentType);

                                if (WpdDeviceGUIDS.WPD_CONTENT_TYPE_FUNCTIONAL_OBJECT.Equals(contentType)
                                            || WpdDeviceGUIDS.WPD_CONTENT_TYPE_FOLDER.Equals(contentType))
                                {
                                    result = true;
                                    // break leaves the do-while at once, and the remaining IDs are
                                    // not read.
                                    break;
                                }
                            }
                        } while (numberOfObjectsFetched == 1);
                }

                return result;
            }
        }


        /// <summary>
        /// Must succeed before any browsing, thumbnail, transfer or delete call, since all of them
        /// use the interfaces cached here; calling it again reconnects.
        /// </summary>
        public void Connect()
        {
            lock (_lockDeviceTask)
            {
                // COMException and FileNotFoundException from any step are swallowed, so a failed
                // connect gives no signal to the caller.
                try
                {
                    // Create the IPortableDeviceValues interface pointer for the client information
                    IPortableDeviceValues clientInformation = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();

                    // Open the device with the arguments we've populated in properties
                    if (_device != null)
                    {
                        // On reconnect the old event registration is removed and the device closed
                        // before a new device object replaces it, so callbacks from the old
                        // connection stop.
                        _device.Unadvise(_eventCookie);
                        _eventCookie = null;
                        _device.Close();
                    }
                    _device = new PortableDeviceClass();
                    // Opens the device named by the base's _identifier.
                    _device.Open(_identifier, clientInformation);

                    // Get the IPortableDeviceContent interface, which provides access to the objects and
                    // services available through the WPD driver
                    _device.Content(out _deviceContent);

                    // Get the IPortableDeviceProperties interface from the IPortableDeviceContent interface.
                    // This interface provides access to basic property read/write operations.
                    _deviceContent.Properties(out _deviceProperties);
                    // The resources interface from Transfer is the one GetThumbnailData and
                    // TransferItem read streams from.
                    _deviceContent.Transfer(out _deviceresources);

                    //Create event callback
                    IPortableDeviceEventCallback evevntCHalnler = new CPortableDeviceEventsCallback();
                    (evevntCHalnler as CPortableDeviceEventsCallback).ObjectChanged += 
                        new EventHandler(onObjectChanged);
                    // Advise registers the callback, whose ObjectChanged event is wired to
                    // onObjectChanged, and returns the cookie kept for Unadvise.
                    _device.Advise(
                        0, 
                        evevntCHalnler, 
                        null, 
                        out _eventCookie);
                }
                catch (COMException)
                {
                }
                catch (FileNotFoundException)
                {
                }
            }
        }
     
        /// <summary>
        /// Search in special item tree for the desired item
        /// </summary>
        /// <param name="parentDeviceItem">Parent item</param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public WpdFileDeviceItem GetFileDeviceItem(WpdFolderDeviceItem parentDeviceItem, string identifier)
        {

            // Depth-first search of parentDeviceItem's children: files are matched by Identifier
            // using string equality, folders are searched recursively, and the first match ends
            // the search; returns null when nothing matches. Example: for children [folder F, file
            // X], X is checked only after all of F has been searched.
            lock (_lockDeviceTask)
            {

                WpdFileDeviceItem value = null;

                foreach (DeviceItem item in parentDeviceItem.Children)
                {
                    WpdFileDeviceItem file = item as WpdFileDeviceItem;
                    WpdFolderDeviceItem folder = item as WpdFolderDeviceItem;

                    if (file != null)
                    {
                        if (file.Identifier.Equals(identifier))
                        {
                            value = file;
                            break;
                        }
                    }
                    else if (folder != null)
                    {
                        // A null result from a subfolder means the remaining siblings are still
                        // scanned.
                        value = GetFileDeviceItem(folder, identifier);

                        if (value != null)
                        {
                            break;
                        }
                    }
                }
                
                return value;
            }
        }
       
        public FileImportImageBuffer GetImageBuffer(string identifier)
        {
            lock (_lockDeviceTask)
            {
                // A buffer is always returned; its stream data is filled in only when the device
                // is connected and the identifier can be enumerated.
                var imageBuffer = new FileImportImageBuffer();

                if (_device != null)
                {
                    // The enumerator is used only as a check, and its contents are never read.
                    IEnumPortableDeviceObjectIDs iEnum = GetWpdItems(identifier);
                    if (iEnum != null)
                    {
                        // GetThumbnailData takes the same lock again, which the reentrant lock
                        // allows.
                        MemoryStream ms = GetThumbnailData(identifier);
                        imageBuffer.MemoryStreamData = ms;
                    }
                }

                // -------------------------
                // Return image buffer
                // -------------------------
                return imageBuffer;
            }
        }

        /// <summary>
        /// Get thumbnail data
        /// </summary>
        /// <param name="identifier">Identifier</param>
        public MemoryStream GetThumbnailData(string identifier)
        {
            lock (_lockDeviceTask)
            {
                // The returned stream is empty when no device is connected or GetStream fails;
                // otherwise its position is left at the end of the written data, so a reader must
                // seek back to 0 first.
                MemoryStream ms = new MemoryStream();

                // Check that there is a connect device
                if (_device != null)
                {
                    PortableDeviceApiLib.IStream wpdThumbStream;
                    uint optimalBufferSize = 0;
                    uint bytesRead = 0;
                    // Get stream to object
                    _tagpropertykey PROPERTY_COMMON_DATE_MODIFIED;
                    PROPERTY_COMMON_DATE_MODIFIED = new _tagpropertykey();

                    // Use WPD_RESOURCE_THUMBNAIL instead of WPD_RESOURCE_DEFAULT since we only want
                    // the thumbnail data
                    PROPERTY_COMMON_DATE_MODIFIED = WpdPropertyKeys.WPD_RESOURCE_THUMBNAIL;
                    // Any exception from GetStream, not only COM errors, returns the empty stream.
                    try
                    {
                        // GetStream fills optimalBufferSize with the device's preferred read size,
                        // which sets the buffer length below.
                        _deviceresources.GetStream(identifier, ref PROPERTY_COMMON_DATE_MODIFIED, bytesRead, ref optimalBufferSize, out wpdThumbStream);
                    }
                    catch
                    {
                        return ms;
                    }

                    // Create a Managed COM wrapper to conveniently use the read method
                    System.Runtime.InteropServices.ComTypes.IStream wpdThumbStreamNet =
                        (System.Runtime.InteropServices.ComTypes.IStream)wpdThumbStream;

                    // Determine the length of the buffer to create to read the stream data
                    int cbToRead = int.Parse(optimalBufferSize.ToString());

                    // Allocate a managed buffer
                    byte[] fileBytes = new byte[cbToRead];

                    // Allocate buffer to use as out parameter
                    // Note: The stream read method can return S_FALSE, indicating that there are
                    // no more bytes to read. Use some COM interop magic to figure out when that
                    // has occurred.
                    IntPtr bytesReadPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
                    // A preferred size above int.MaxValue makes the int conversion above throw
                    // OverflowException, outside any try. Example: with a preferred size of 4096
                    // and a 10000-byte thumbnail, reads return 4096, 4096, then 1808 (cbToRead
                    // shrinks to 1808), then 0, writing 10000 bytes in total.
                    int cbActualRead = 0;

                    // Read from the stream until there is no more data left
                    do
                    {
                        // Read off some data
                        wpdThumbStreamNet.Read(fileBytes, cbToRead, bytesReadPointer);

                        // Convert the out pointer into a value we can work with
                        cbActualRead = Marshal.ReadInt32(bytesReadPointer);

                        // Check if this was only a partial read. If so, then resize the
                        // buffer to have the right amount of data in it.
                        if (cbToRead > cbActualRead)
                        {
                            // Shrinking cbToRead makes the write copy only the bytes actually
                            // read; later reads then ask for at most this smaller size.
                            cbToRead = cbActualRead;
                        }

                        // Write the data
                        ms.Write(fileBytes, 0, cbToRead);
                    }
                    while (cbActualRead > 0);

                    // Free the allocated COM memory
                    Marshal.FreeCoTaskMem(bytesReadPointer);

                    // Release the reference to the stream now that we are done with it
                    Marshal.ReleaseComObject(wpdThumbStream);
                }

                return ms;
            }
        }

        public bool TransferItem(string identifier, string fileName)
        {
            lock (_lockDeviceTask)
            {
                // Returns true only when the whole resource has been copied to fileName;
                // COMException and FileNotFoundException give false, while other exceptions,
                // including other IO errors from creating the file, propagate.
                bool result = false;

                try
                {
                    // Get stream to object
                    PortableDeviceApiLib.IStream wpdFileToStream;
                    uint optimalBufferSize = 0;
                    uint bytesRead = 0;
                    _tagpropertykey PROPERTY_COMMON_DATE_MODIFIED;
                    PROPERTY_COMMON_DATE_MODIFIED = new _tagpropertykey();
                    // Uses the default resource, which holds the object's full data, rather than
                    // the thumbnail.
                    PROPERTY_COMMON_DATE_MODIFIED = WpdPropertyKeys.WPD_RESOURCE_DEFAULT;
                    // Unlike in GetThumbnailData, a failure here is caught by the outer try and
                    // turns into a false result.
                    _deviceresources.GetStream(identifier, ref PROPERTY_COMMON_DATE_MODIFIED, bytesRead, ref optimalBufferSize, out wpdFileToStream);
                    // Create a managed COM wrapper around the stream
                    System.Runtime.InteropServices.ComTypes.IStream wpdFileToStreamNet =
                        (System.Runtime.InteropServices.ComTypes.IStream)wpdFileToStream;
                    // Open a file stream to store the copied bytes into
                    System.IO.FileStream outputFileStream =
                        new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write);
                    // Determine the length of the buffer to create to read the stream data
                    int cbToRead = int.Parse(optimalBufferSize.ToString());
                    // Allocate a managed buffer
                    byte[] fileBytes = new byte[cbToRead];
                    // Allocate buffer to use as out parameter
                    // Note: The stream read method can return S_FALSE, indicating that there are
                    // no more bytes to read. Use some COM interop magic to figure out when that
                    // has occurred.
                    IntPtr bytesReadPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
                    // FileMode.Create above overwrites an existing file. The copy loop works like
                    // GetThumbnailData's: each read shrinks cbToRead to the bytes returned, and
                    // the loop ends on a zero-byte read.
                    int cbActualRead = 0;
                    // Read from the stream until there is no more data left
                    do
                    {
                        // Read off some data
                        wpdFileToStreamNet.Read(fileBytes, cbToRead, bytesReadPointer);
                        // Convert the out pointer into a value we can work with
                        cbActualRead = Marshal.ReadInt32(bytesReadPointer);
                        // Check if this was only a partial read. If so, then resize the
                        // buffer to have the right amount of data in it.
                        if (cbToRead > cbActualRead)
                        {
                            cbToRead = cbActualRead;
                        }
                        // Write the data to the file on the file system
                        outputFileStream.Write(fileBytes, 0, cbToRead);
                    }
                    while (cbActualRead > 0);
                    // Cleanup
                    outputFileStream.Close();
                    outputFileStream.Dispose();
                    Marshal.FreeCoTaskMem(bytesReadPointer);
                    Marshal.ReleaseComObject(wpdFileToStream);

                    // Set only after the copy loop and cleanup have finished.
                    result = true;
                }
                catch (COMException)
                {
                }
                catch (FileNotFoundException)
                {
                }

                return result;
            }
        }

        public void DeleteItem(string parentIdentifier, string itemIdentifier)
        {
            // Deletes the single object itemIdentifier by reading its WPD object ID and passing a
            // one-entry collection to the content interface. COM and file-not-found failures are
            // swallowed, so the caller cannot tell whether the delete happened.
            lock (_lockDeviceTask)
            {
                try
                {
                    // Set up the objects and values to delete
                    uint optionFlags = 0;
                    IPortableDeviceValues deletedProperties;
                    _tagpropertykey propertyKey;
                    propertyKey = new _tagpropertykey();
                    tag_inner_PROPVARIANT objectNameProperty;
                    objectNameProperty = new tag_inner_PROPVARIANT();
                    IPortableDevicePropVariantCollection objectsToDelete =
                        (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollectionClass();
                    // Reading properties of an unknown itemIdentifier fails here, and if that
                    // raises a COMException the delete is skipped without notice.
                    _deviceProperties.GetValues(itemIdentifier, null, out deletedProperties);
                    propertyKey = WpdPropertyKeys.WPD_OBJECT_ID;
                    // The delete request takes object IDs as PROPVARIANTs, so the ID is read back
                    // from the object's properties in that form.
                    deletedProperties.GetValue(ref propertyKey, out objectNameProperty);

                    objectsToDelete.Add(ref objectNameProperty);

                    // Execute the request
                    IPortableDevicePropVariantCollection persistentUniqueIds = null;
                    // Passes option flags 0 and no collection for persistent IDs.
                    _deviceContent.Delete(optionFlags, objectsToDelete, ref persistentUniqueIds);
                }
                catch (COMException)
                {
                }
                catch (FileNotFoundException)
                {
                }
            }
        }

        #endregion // End of Public methodes



        // ------------------------------
        #region Event handler
        // ------------------------------

        private void onObjectChanged(object sender, EventArgs e)
        {
            // The application's dispatcher is used, so Refresh runs on the UI thread whichever
            // thread raised the event.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Invoke blocks the callback thread until Refresh finishes on the UI thread.
                Refresh();
            }));
        }

        public override string ToString()
        {
            // Returns the device name, so text display of the device shows it.
            return _name;
        }

        #endregion // End of Event handler
    }
}
