/*
 * Declares operations on a conversion engine held as an IntPtr handle: CreateConvertEngine yields
 * the handle, the Set methods and Conversion (given a file path, returning a bool) take it, and
 * DestoryConvertEngine takes it last.
 */
using Braveren.AppFramework;

namespace Cyrofen.TaltaNia.MultiCam
{
    public interface IXMLToProject : IPublicInterface
    {
        System.IntPtr CreateConvertEngine();

        void DestoryConvertEngine(System.IntPtr engine);
        bool Conversion(System.IntPtr engine, string filePath);

        void SetSettings(System.IntPtr engine, ConvertSetttings settings);
        void SetTrackInfo(System.IntPtr engine, TrackInfo trackInfo);
        void SetClipInfo(System.IntPtr engine, string clipType, BaseClip clipInfo);
        void SetMediaInfo(System.IntPtr engine, MediaInfo mediaInfo);
    }
}
