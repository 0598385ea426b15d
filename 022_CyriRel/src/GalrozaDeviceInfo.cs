/*
 * Holds a device's display name, two identifiers and a growing list of video sources. The three
 * constructor values are read-only, and sources are appended only through the internal
 * AddVideoSource.
 */
using System;
using System.Collections.Generic;

namespace CyriRel
{
    public class GalrozaDeviceInfo
    {
        string _deviceName;
        Guid _id;
        Guid _deviceId;
        List<VideoSourceInfo> _videoSources;

        public string Name { get { return _deviceName; } }
        public Guid Id { get { return _id; } }
        public Guid DeviceId { get { return _deviceId; } }
        public List<VideoSourceInfo> VideoSources { get { return _videoSources; } }

        public GalrozaDeviceInfo(string deviceName, Guid id, Guid deviceId)
        {
            _deviceName = deviceName;
            _id = id;
            _deviceId = deviceId;
            _videoSources = new List<VideoSourceInfo>();
        }

        /// <summary>
        /// Appends without checking for duplicates or null, and callers see the same list instance
        /// through VideoSources.
        /// </summary>
        internal void AddVideoSource(VideoSourceInfo info)
        {
            _videoSources.Add(info);
        }
    }
}
