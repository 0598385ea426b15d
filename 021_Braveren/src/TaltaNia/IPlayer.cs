using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// IPlayer.这是AOT提供给外部应用的最重要的接口。
    /// </summary>

    public interface IPlayer : INotifyPropertyChanged
    {
        /// <summary>
        /// The main interface for driving playback of one playee in one window.
        /// </summary>
        IPlayee Playee
        {
            get;
        }

        PlayerStates State
        {
            get;
        }

        PlaybackQuality Playback_Quality
        {
            get;
            set;
        }

        PlaybackDisplayMode Playback_DisplayMode
        {
            get;
            set;
        }

        HashSet<PlaybackDisplayMode> Playback_AllowedDisplayMode { get; set; }

        int JobID
        {
            get;
        }

        /// <summary>
        /// Playback position; setting it seeks.
        /// </summary>
        MTime Position
        {
            get;                    //Gets/sets the current playback position (currently used)
            set;
        }

        MTime Start
        {
            get;                    //Gets/sets the range within the file... (/Same as the ones used at the "Play" method)
            set;
        }

        MTime End
        {
            get;                    //Gets/sets the range within the file...
            set;
        }

        /// <summary>
        /// Extra terminal frames played past End even though the playee holds no content for them.
        /// </summary>
        MTime FakeOverhang
        {
            get;              //Gets/sets the amount of terminal frames that are to the play back even if the IPlayer doesn't represents them.
            set;
        }

        float Volume
        {
            get;                    //Gets/sets the playback level or mute setting of this player (floating point format)
            set;
        }

        bool Mute
        {
            get;
            set;
        }

        OutputSettings OutputSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Per-channel peak levels measured during playback.
        /// </summary>
        float[] Peaks
        {
            get;                    // Gets the peaks of each channel calculated during playing
        }
        
        Dictionary<int, float[]> PeakList
        {
            get;
        }

        eSeekMonitor SeekMonitor
        {
            get;
            set;
        }

        eSimulateMode SimulateMode
        {
            get;
            set;
        }

        bool ForceCPUDisplay
        {
            get;
            set;
        }

        RTDisplayQuality? ForceDisplayQuality
        {
            get;
            set;
        }

        bool ForceRescaleForPreview
        {
            get;
            set;
        }

        bool IsSeeking
        {
            get;
            set;
        }

        bool UseCache
        {
            get;
            set;
        }


        /// <summary>
        /// Overloads differ by first seek position and by NoCompile, which skips the build and
        /// compile pass before playing.
        /// </summary>
        bool SetPlayee(IPlayee playee);
        bool SetPlayee(IPlayee playee, MTime FirstSeekPos);
        bool SetPlayee(IPlayee playee, bool NoCompile);
        bool SetPlayee(IPlayee playee, MTime InitialPosition, bool NoCompile);

        bool Play();                    //Start playing. IPlayer starts playing from range start until range end.

        /// <summary>
        /// Plays from..to at the given speed; Loop repeats the range.
        /// </summary>
        bool Play(MTime from, MTime to, double speed, bool Loop);
        /// <summary>
        /// With seekFirst, seekTo is visited before playback begins.
        /// </summary>
        bool Play(MTime from, MTime to, MTime seekTo, double speed, bool seekFirst, bool Loop);
        bool Pause();
        bool Seek(MTime pos, bool bAudio);
        /// <summary>
        /// id and bFirstSeek tag the seek so that its result can be matched to this request.
        /// </summary>
        bool Seek(MTime pos, bool bAudio, int id, bool bFirstSeek);

        /// <summary>
        /// 暂停
        /// suspend:
        /// １．不需要重新完成builder-ir-compile的步骤。
        /// ２．只是暂停了当前时间线的推送 　　      
        /// ３．此方法不会关闭 当前预览窗口，将会保持当前Player的播放状态不会发生改变
        /// 
        /// close：
        /// １．当前时间线的停止，还有窗体的关闭；
        /// ２．需要重新完成builder-ir-compile的步骤。
        /// 关闭
        /// </summary>
        bool Suspend();
        /// <summary>
        /// Suspend(true) behaves like close, so the builder-ir-compile steps must run again before
        /// the next playback.
        /// </summary>
        bool Suspend(bool Close);

        /// <summary>
        /// 恢复
        /// </summary>
        bool Resume();
        /// <summary>
        /// forceRecompile reruns the build and compile steps rather than only redrawing.
        /// </summary>
        bool Refresh(bool forceRecompile);
        bool Close();
        bool CleanupRenderFiles();

        /// <summary>
        /// Isolates playback to the given video and audio nodes; doRefresh=false defers the redraw
        /// to the caller.
        /// </summary>
        bool SetSolo(ID VideoNode, ID AudioNode, SoloContextMode ContextMode, bool doRefresh = true);
        bool SetEdit(ID VideoNode);

        SliceInfo[] GetSliceInfo(MTime Start, MTime End);

        IOperatorProperty EditModal(ID id, OperatorId EffID, IntPtr hMainWnd);

        /// <summary>
        /// 内容创建参数的接口
        /// </summary>
        IOperatorProperty CreateParametersFromContent(ID id, OperatorId EffID, uint inTpye, IntPtr hMainWnd, PlayerProgressCallback callback);

        ///<summary>
        ///Function to send Remote Commands to pad resuming playback
        ///</summary>
        ///<parameters> 
        ///   uint - standard format available
        ///   eRCCmd - specific command that the host is expected to execute
        ///   eRCMEvent - generic mouse events that can be send based on user input
        ///</parameters>     
        bool RemoteControl(eRCCmd RCCmd);
        /// <summary>
        /// mousePosition is given relative to inlayDimension.
        /// </summary>
        bool RemoteMouseEvent(eRCMEvent RCMEvent, Point mousePosition, Point inlayDimension);

        /// <summary>
        /// Opens a specified real-time interface for use on this instance of a player.
        /// This function will throw an exception if the interface could not be opened
        /// on this instance of IPlayer. The type parameter naming the interface can be
        /// any interface that inherits from IRTInterface. Along with the type parameter,
        /// an ID identifying an item within the sequence, such as an effect, must also
        /// be specified so that the interface can operate on the correct item.
        /// OpenRTInterface() runs synchronously, automatically blocking until this IPlayer
        /// is idle.
        /// Consider using BeginOpenRTInterface() for better efficiency on asynchronous
        /// operation.
        /// </summary>
        /// <param name="id">ID identifying an item -- effect instance, etc.</param>
        /// <param name="bOpenAsynchronously">If true, indicates that the interface should not block this player.</param>
        /// <returns>A new IRTInterface of the specified type</returns>
        T OpenRTInterface<T>(ID id, bool bOpenAsynchronously) where T : IRTInterface;
        /// <summary>
        /// Asynchronous form of OpenRTInterface; finish it with EndOpenRTInterface or stop it with
        /// CancelOpenRTInterface.
        /// </summary>
        IAsyncResult BeginOpenRTInterface<T>(ID id, AsyncCallback callback, object state, bool bOpenAsynchronously) where T : IRTInterface;
        T EndOpenRTInterface<T>(IAsyncResult asyncResult) where T : IRTInterface;
        bool CancelOpenRTInterface(IAsyncResult asyncResult);
        /// <summary>
        /// Each interface opened on this player is closed through here.
        /// </summary>
        bool CloseRTInterface(IRTInterface interFace);
        T GetRTInterface<T>() where T : IRTInterface;


        bool Has3DContent();

    }
}
