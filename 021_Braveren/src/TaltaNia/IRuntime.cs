using Braveren.AppFramework;

namespace Braveren.TaltaNia
{

    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface IRuntime : IPublicInterface
    {
        /// <summary>
        /// Init returns the runtime to its constructed state and starts it again.
        /// </summary>
        bool Init();											//Runtime will revert to constructed state and startup
        bool Exit();

        bool Activate();										//Deactivate/Activate playback window interface
        bool Deactivate();

        bool Flush();											//force a flush of all tasks in the IR engine.

        bool DeleteRenderFiles();

        int GetWorkTime();
        /// <summary>
        /// bPause true pauses background rendering and false resumes it.
        /// </summary>
        int PauseBR(bool bPause);		//Pause BackgroundRendering
        void SetBRCurFrame(long nFrame);

        RTHWOutputInfo[] GetHWOutputs();
        bool SetBlockBox(BlockBox BB);
        bool SetInfoProc(InfoProc IP);

        void Recompile();

        void ForceCPUDisplay(bool bActive);
        bool CheckD3DDevice();

        RTStillFieldDisplay StillFieldDisplay { get; set; }
        RTDisplayQuality DisplayQuality { get; set; }

        RTHardwareAcceleration AutoDetectHardwareAcceleration();

        RTProcessingQuality ProcessingQuality { get; set; }   //Choose between Best/Fast quality rendering
        RTBGRenderWhilePlay BGRenderWhilePlay { get; set; }   //Choose Background state as function of transport state
        string RenderPath { get; set; }                       //Drive/folder to use for temp files and renders
        PlaybackDisplayMode DefaultViewingMode { get; set; }
        bool BGRender { get; set; }                           //Set background render
        /// <summary>
        /// Percentage threshold for the yellow render line.
        /// </summary>
        int RenderYellow { get; set; }                        //Yellow line threhold (percentage)
        /// <summary>
        /// 0 turns hardware output off; other values are dwAdapter values from GetHWOutputs.
        /// </summary>
        int HWOutput { get; set; }                            //Turn on Hardware output (0=off). Valid non null indexes are RTHWOutputInfo dwAdapter.
        RTHWOutStandard HWOutStandard { get; set; }           //Set desired output standard to use with the HW board.
        RTStereoHardware StereoHardware { get; }              //Returns the 3D hardware Aplication is currently running with.
        bool StereoHardwareAlwaysOn { get; set; }             //Enables or desables the option of turning the 3D hardware on even if no 3D display is necessary
        RTHardwareAcceleration HardwareAcceleration { get; set; }

        bool ThirdPartyCodec { get; set; }

        bool FloatingPreviewThumbnail { get; set; }
    }
}
