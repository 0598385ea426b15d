/*
 * Application configuration service exposing settings tag names, project-settings identifiers,
 * editable video format presets, and background-render, hardware-acceleration and
 * preview-resolution modes.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IConfiguration : IPublicInterface
    {
        string RootSettingsTag_ControlPanel { get; }

        string ProjectSettings_InspectorModel { get; }

        string ProjectSettings_Description { get; }

        Guid ProjectSettings_Id { get; }

        IList<VideoSourceInfo> VideoFormatPresets { get; set; }

        /// <summary>
        /// Each mode setter returns a bool; hardware acceleration and preview resolution can be
        /// read back below, but background render has no getter here.
        /// </summary>
        bool SetBackGroundRenderMode(BackgroundRenderOption option);
        
        bool SetHardwareAccelerationMode(HardwareAccelerationOption option);

        bool SetPreviewResolutionMode(PreviewResolutionOption option);

        HardwareAccelerationOption HardwareAccelerationMode { get; }
        
        PreviewResolutionOption PreviewResolutionMode { get; }

        /// <summary>
        /// memory available to the machine
        /// </summary>
        long AvailableMemory { get; }
    }
}
