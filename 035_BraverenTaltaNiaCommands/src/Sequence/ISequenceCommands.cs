using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.Commands.Sequence
{
    #region Sequence group

    #region Add

    /// <summary>
    /// Specifies the source category.
    /// </summary>
    /// <remarks>
    /// Coordinate with the native sequence header (eSourceCategory). [Do not modify.]
    /// </remarks>
    [Flags]
    public enum SourceCategories
    {
        /// <summary>
        /// None
        /// </summary>
        None                   = 0,

        /// <summary>
        /// Video
        /// </summary>
        Video                  = 1 << 0,

        /// <summary>
        /// Audio
        /// </summary>
        Audio                  = 1 << 1,

        /// <summary>
        /// Image
        /// </summary>
        Image                  = 1 << 2,

        /// <summary>
        /// Title
        /// </summary>
        Title                  = 1 << 3,

        /// <summary>
        /// Transition effect
        /// </summary>
        Transition             = 1 << 4,

        /// <summary>
        /// A high level (master clip, storyline, or project effect).
        /// </summary>
        /// <remarks>
        /// Supports nested sequence editing.
        /// </remarks>
        Encapsulator           = 1 << 5,

        /// <summary>
        /// Effect
        /// </summary>
        Effect                 = 1 << 6,

        /// <summary>
        /// Every category
        /// </summary>
        ITEMCAT_ALL            = Video | Audio | Image | Title | Transition | Encapsulator | Effect,
    }
    /// <summary>
    /// Defines the sequence insert command interface.
    /// </summary>
    public interface ISequenceInsertCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Where to insert on the track(time).
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// Target track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Requests a new track for the insert. NewTrackName below supplies its name.
        /// </summary>
        bool InsertNewTrack { set; }

        /// <summary>
        /// New track's name.
        /// </summary>
        string NewTrackName { set; }

        /// <summary>
        /// Determines if the existing clip should be replaced.
        /// </summary>
        bool ReplaceExistingClip { set; }

        /// <summary>
        /// The number of snap frames.
        /// </summary>
        int SnapFrames { set; }

        /// <summary>
        /// Automatically determine insert snapping using the
        /// first insert clip.
        /// </summary>
        bool AutoSnapFirstClip { set; }

        /// <summary>
        /// Specify if plugin script wants to enable 3D effect upon insert.
        /// </summary>
        bool Is3DEnable { set; }

        /// <summary>
        /// Which categories should be inserted (default: All - video, audio, title).
        /// </summary>
        /// <remarks>
        /// Existing tracks will only be checked against the specified categories.
        /// </remarks>
        SourceCategories Categories { set; }

        /// <summary>
        /// When set, the video format is taken from the first inserted clip. DefaultFormat below is
        /// the format to use when it is not deduced.
        /// </summary>
        bool DeduceFormatFromFirstClip { set; }
        /// <summary>
        /// Format used when it is not deduced from the first clip.
        /// </summary>
        VideoFormat DefaultFormat { set; } 

        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool IsSubcommand { set; }

        /// <summary>
        /// 添加拆分插入信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool AddInsertInfo(RecordInsertInfo info);

        /// <summary>
        /// 添加拆分插入信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool AddInsertInfo(IDInsertInfo info);

        /// <summary>
        /// 添加拆分插入场景信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool AddInsertInfo(SceneInsertInfo info);
    }

    /// <summary>
    /// 设置插入命令
    /// </summary>
    public interface ISequenceInsertCommandInfo : ICommandInfo
    {
        /// <summary>
        /// Gets the inserted clips.
        /// </summary>
        ID[] InsertedClips { get; }
    }

    /// <summary>
    /// 插入静音
    /// </summary>
    public interface ISequenceInsertNarrationCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Where to insert on the track(time).
        /// </summary>
        MTime Position { set; }

        bool InsertNewTrack { set; }

        /// <summary>
        /// New track's name.
        /// </summary>
        string NewTrackName { set; }

        /// <summary>
        /// Determines if the existing clip should be replaced.
        /// </summary>
        bool ReplaceExistingClip { set; }

        /// <summary>
        /// The number of snap frames.
        /// </summary>
        int SnapFrames { set; }

        /// <summary>
        /// 增加拆分信息。
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool AddInsertInfo(RecordInsertInfo info);
    }

    /// <summary>
    /// 添加新轨道命令
    /// </summary>
    public interface ISequenceAddNarratorTrackCommand : ICommand, ISequenceEditCommand
    {
        /// <summary>
        /// 新建轨道名称
        /// </summary>
        string TrackName { set; }
    }

    /// <summary>
    /// 插入静帧命令
    /// </summary>
    public interface ISequenceAddStaticSource : ISequenceStaticSourceBase, ICommand, ISequenceEditCommand
    {
        /// <summary>
        /// Identifier of the still frame. The delete command takes the same Guid to find the frame
        /// it removes.
        /// </summary>
        Guid ID { set; }
        /// <summary>
        /// Payload stored with the still frame as a string. Its layout is up to the command that
        /// consumes it.
        /// </summary>
        string Data { set; }
    }
    /// <summary>
    /// 删除静帧命令
    /// </summary>
    public interface ISequenceDeleteStaticSource : ISequenceStaticSourceBase, ICommand, ISequenceEditCommand
    {
        /// <summary>
        /// 静帧的id
        /// </summary>
        Guid ID { get; set; }
    }

    /// <summary>
    /// Specifies the record insert information; the rest of the class (base MarkRange, the
    /// constructors and RecordGuid) is in SpeedSetCommandsDefs.cs.
    /// </summary>
    public partial class RecordInsertInfo
    {
        /// <summary>
        /// 静帧的类型(为true时当时静帧处理，为false时为db插入播放(delete时需要评判)
        /// </summary>
        public bool bStaticType=false;
        /// <summary>
        /// 在场景中，起始时间
        /// </summary>
        public MTime InSceneTimeOffset;

        /// <summary>
        /// 在场景中，终点时间
        /// </summary>
        public MTime OutSceneTimeOffset;


        /// <summary>
        /// 在sequence中的起点偏移：当前的设计中，一定是在起点
        /// </summary>
        public MTime InSeqTimeOffset;

        /// <summary>
        /// 场景zoom的起始时间
        /// </summary>
        public MTime InSceneZoomOffset;

        /// <summary>
        /// 场景zoom的终止时间
        /// </summary>
        public MTime OutSceneZoomOffset;

        /// <summary>
        /// Gets or sets the clip record guid (the internal encapsulator guid).
        /// </summary>
        public Guid SourceClipRecordGuid
        {
            // Plain accessors over backing fields. No notification is raised, so setting a value
            // has no side effect beyond storing it.
            get
            {
                return this.m_SourceClipRecordGuid;
            }
            set
            {
                // Guid compares by value, so assigning an equal Guid is skipped. The result would
                // be the same without the check.
                if (this.m_SourceClipRecordGuid == value)
                {
                    return;
                }

                this.m_SourceClipRecordGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy record guid.
        /// </summary>
        public Guid ProxyRecordGuid
        {
            get
            {
                return this.m_ProxyRecordGuid;
            }
            set
            {
                if (this.m_ProxyRecordGuid == value)
                {
                    return;
                }

                this.m_ProxyRecordGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        public string MetaData
        {
            get
            {
                return this.m_MetaData;
            }
            set
            {
                // String == compares contents, so an equal string with a different reference is
                // not stored. A null value stores null.
                if (this.m_MetaData == value)
                {
                    return;
                }

                this.m_MetaData = value;
            }
        }

        /// <summary>
        /// Gets or sets the audio format.
        /// </summary>
        public AudioFormat AudioFormat
        {
            get
            {
                return this.m_AudioFormat;
            }
            set
            {
                if (this.m_AudioFormat == value)
                {
                    return;
                }

                this.m_AudioFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the video format.
        /// </summary>
        public VideoFormat VideoFormat
        {
            get
            {
                return this.m_VideoFormat;
            }
            set
            {
                if (this.m_VideoFormat == value)
                {
                    return;
                }

                this.m_VideoFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the source duration (Prevents having to re-compute).
        /// </summary>
        public MTime SourceDuration
        {
            get
            {
                return this.m_SourceDuration;
            }
            set
            {
                if (this.m_SourceDuration == value)
                {
                    return;
                }

                this.m_SourceDuration = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the plugin.
        /// </summary>
        public String PluginName
        {
            get
            {
                return this.m_PluginName;
            }
            set
            {
                if (this.m_PluginName == value)
                {
                    return;
                }

                this.m_PluginName = value;
            }
        }

        /// <summary>
        /// Gets or sets the map member.
        /// </summary>
        public object MapMember
        {
            get
            {
                return this.m_MapMember;
            }
            set
            {
                // For object, == compares references, so an equal but distinct object still
                // replaces the stored one.
                if (this.m_MapMember == value)
                {
                    return;
                }

                // The class is [Serializable], so this field is serialized too. Whatever is
                // assigned here must itself be serializable, or binary serialization of the info
                // throws.
                this.m_MapMember = value;
            }
        }


        /// <summary>
        /// A second duration kept next to SourceDuration. It is stored and returned unchanged;
        /// nothing here derives it from the other fields.
        /// </summary>
        public MTime RowDuration
        {
            get
            {
                return this.m_RowDuration;
            }
            set
            {
                if (this.m_RowDuration == value)
                {
                    return;
                }

                this.m_RowDuration = value;
            }
        }


        #region Fields
        /// <summary>
        /// source clip guid
        /// </summary>
        Guid m_SourceClipRecordGuid;
        /// <summary>
        /// proxy record guid
        /// </summary>
        Guid m_ProxyRecordGuid;
        /// <summary>
        /// metadata
        /// </summary>
        string m_MetaData;
        /// <summary>
        /// audio formatting
        /// </summary>
        AudioFormat m_AudioFormat;
        /// <summary>
        /// video foratting
        /// </summary>
        VideoFormat m_VideoFormat;
        /// <summary>
        /// duration
        /// </summary>
        MTime m_SourceDuration;
        /// <summary>
        /// plugin name
        /// </summary>
        String m_PluginName;
        /// <summary>
        /// map member
        /// </summary>
        object m_MapMember;


        /// <summary>
        /// Backing field for RowDuration. It is serialized with the rest of the info.
        /// </summary>
        MTime m_RowDuration;
        #endregion
    }

    /// <summary>
    /// Defines the sequence insert command interface.
    /// </summary>
    public interface ISequenceInsertMorphingTransitionCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Where to insert on the track(time).
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// Target track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// DbRecordGuid
        /// </summary>
        Guid DbRecordGuid { set; }

        /// <summary>
        /// Default Duration
        /// </summary>
        MTime DefaultDuration { set; }

        /// <summary>
        /// The number of snap frames.
        /// </summary>
        int SnapFrames { set; }

        /// <summary>
        /// 转场方向, true则为直接颠倒
        /// </summary>
        bool SwitchInOut { set; }

        /// <summary>
        /// 转场类型ID
        /// </summary>
        int PresetID { set; }

        /// <summary>
        /// 是否是动态转场
        /// </summary>
        bool IsDynamic { set; }

        /// <summary>
        /// 是否需要检查开发态的clip
        /// </summary>
        bool CheckSelection { set; }

        /// <summary>
        /// start point of adding transition
        /// </summary>
        List<System.Windows.Point> StartFrameAdjustPointList { set; }

        /// <summary>
        /// end point of adding transition
        /// </summary>
        List<System.Windows.Point> EndFrameAdjustPointList { set; }
    }

    /// <summary>
    /// 插入转场
    /// </summary>
    public interface ISequenceInsertTransitionCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Where to insert on the track(time).
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// Target track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// DbRecordGuid
        /// </summary>
        Guid DbRecordGuid { set; }

        /// <summary>
        /// Default Duration
        /// </summary>
        MTime DefaultDuration { set; }

        /// <summary>
        /// The number of snap frames.
        /// </summary>
        int SnapFrames { set; }

        /// <summary>
        /// 转场方向, true则为直接颠倒
        /// </summary>
        bool SwitchInOut { set; }

        /// <summary>
        /// 转场类型ID
        /// </summary>
        int PresetID { set; }

        /// <summary>
        /// 是否是动态转场
        /// </summary>
        bool IsDynamic { set; }

        /// <summary>
        /// 是否需要检查开发态的clip
        /// </summary>
        bool CheckSelection { set; }

        /// <summary>
        /// 是否根据轨道上的clip来设置转场的overlap属性
        /// </summary>
        bool IsOverlap { set; }
    }

    /// <summary>
    /// 插入组项目命令
    /// </summary>
    public interface ISequenceInsertGroupProjectCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 记录guid
        /// </summary>
        Guid RecordGuid { set; }
    }

    #endregion

    #region Edit

    /// <summary>
    /// 删除Clip上的蒙版
    /// </summary>
    public interface ISequenceDeleteClipMask : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
        /// <summary>
        /// Clip索引
        /// </summary>
        uint ClipIndex { set; }
        /// <summary>
        /// 蒙版索引
        /// </summary>
        uint ClipMaskIndex { set; }
    }

    /// <summary>
    /// 移动Clip上蒙版的位置
    /// </summary>
    public interface ISequenceMoveClipMask : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
        /// <summary>
        /// Clip索引
        /// </summary>
        uint ClipIndex { set; }
        /// <summary>
        /// 蒙版原索引
        /// </summary>
        uint SrcClipMaskIndex { set; }
        /// <summary>
        /// 蒙版目的索引
        /// </summary>
        uint DstClipMaskIndex { set; }
    }
    /// <summary>
    /// Defines  the sequence adjust command interface.
    /// </summary>
    public interface ISequenceAdjustCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Target track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Where to insert on the track(time).
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// The duration shift MTime.
        /// </summary>
        MTime Shift { set; }

        /// <summary>
        /// The number of snap frames.
        /// </summary>
        int SnapFrames { set; }

        /// <summary>
        /// TRIM BOTH CLIPS AT POINT
        /// </summary>
        bool TrimBoth { set; }
        /// <summary>
        /// When set, the adjust also removes PAZ keyframes on the affected clip.
        /// </summary>
        bool NeedRemovePAZKeyframe { set; }
    }
    /// <summary>
    /// 过度动画的宽度调整接口
    /// </summary>
    public interface ISequenceAdjustFadeCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
        /// <summary>
        /// clip索引
        /// </summary>
        uint ClipIndex { set; }

        /// <summary>
        /// a position where mouse move to
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// 偏移时间
        /// </summary>
        MTime Shift { set; }

        /// <summary>
        /// 吸附帧数
        /// </summary>
        int SnapFrames { set; }

        /// <summary>
        /// 是否使用新的position：上面两个参数仅仅用于计算新的position
        /// </summary>
        bool UsePosition { set; }

        /// <summary>
        /// 是否切换过渡动画透明度延展方向
        /// </summary>
        bool Opposite { set; }

        /// <summary>
        /// 过渡动画是否为TransIn（转场入点和转场出点属性都为True）
        /// </summary>
        bool TransIn { set; }

        /// <summary>
        /// 是否为叠化过渡转场(转场入点属性为False，转场出点属性为True)
        /// </summary>
        bool IsOverlap { set; }
    }

    /// <summary>
    /// 调整转场持续时间接口
    /// </summary>
    public interface ISequenceAdjustTransitionCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
        /// <summary>
        /// clip索引
        /// </summary>
        uint ClipIndex { set; }

        /// <summary>
        /// 偏移时间
        /// </summary>
        MTime Shift { set; }

        /// <summary>
        /// 调整类型：1为全局右侧尾部往右，2为全局左侧尾部往左，3为微调右侧往左，4为微调右侧往右
        /// </summary>
        int AdjustType { set; }

        /// <summary>
        /// 是否使用新的position：上面两个参数仅仅用于计算新的position
        /// </summary>
        bool UsePosition { set; }

        /// <summary>
        /// 新的
        /// </summary>
        MTime TargetPosition { set; }

    }

    /// <summary>
    /// Defines  the sequence adjust command interface.
    /// </summary>
    public interface ISequenceClipRollingCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Target track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Target clip index.
        /// </summary>
        uint ClipIndex { set; }

        /// <summary>
        /// rolling type.
        /// </summary>
        /// <remarks>
        /// 0:None,1:L,2:C,3:E,4:T,5:From start,6:To end,7:From current,8:To current,9: Left hand mode,10:Both ends 
        /// </remarks>
        int RollingType { set; }

        /// <summary>
        /// The duration shift MTime.
        /// </summary>
        MTime Shift { set; }

        /// <summary>
        /// is simulation
        /// </summary>
        bool IsSimulate { set; }

    }

    /// <summary>
    /// 检查clip音量关键帧是否存在命令接口
    /// </summary>
    public interface ISequenceCheckClipVolumeKeyExistCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
        /// <summary>
        /// clip索引
        /// </summary>
        uint ClipIndex { set; }
    }

    /// <summary>
    /// 音频闪避
    /// </summary>
    public interface ISequenceAudioDuckingCommand : ISequenceEditCommand, ICommand
    {
        // 解散时调用 clear 接口
        List<DuckingItem> DuckingItemList { set; }
    }


    /// <summary>
    /// 清除微调点命令
    /// </summary>
    public interface ISequenceClearTrimPointsCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
    }

    /// <summary>
    /// 缩紧间隙命令
    /// </summary>
    public interface ISequenceCloseGapsCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 设置存放缩进所需clip的轨道列表
        /// </summary>
        List<CloseGapClipListInTrack> TrackList { set; }
    }

    /// <summary>
    /// 自动间隙
    /// </summary>
    public interface ISequenceCloseAllGapsCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint uTrack { set; }
    }
    /// <summary>
    /// 加载clip 蒙版帧命令
    /// </summary>
    public interface ISequenceLoadClipMaskCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 蒙版文件路径名
        /// </summary>
        string LoadFilePath { set; }
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }
        /// <summary>
        /// Clip索引
        /// </summary>
        uint ClipIndex { set; }
        /// <summary>
        /// 是否覆盖帧
        /// </summary>
        bool IsOverride { set; }
    }

    /// <summary>
    /// MultiCam导入命令 后续可能会扩展接口其他方式导入(或直接使用Command接口)
    /// </summary>
    public interface ISequenceLoadFromMultiCamXMLCommand : ISequenceLoadCommand ,ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 配置路径
        /// </summary>
        /// <param name="path"></param>
        void SetLoadPath(string path);
    }

    /// <summary>
    /// 加载Track上的蒙版
    /// </summary>
    public interface ISequenceLoadTrackMaskCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 轨道索引
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Gets or sets the new track name.
        /// </summary>
        /// <remarks>
        /// If the source track specified is Max uint, a new track
        /// will be created.
        /// </remarks>
        string NewTrackName { set; }

        /// <summary>
        /// Full file path for imported clip list.
        /// </summary>
        string LoadFilePath { set; }

        /// <summary>
        /// Record In
        /// </summary>
        MTime RecIn { set; }

        /// <summary>
        /// Is Override
        /// </summary>
        bool IsOverride { set; }

        /// <summary>
        /// Frame Length
        /// </summary>
        double FrameLength { set; }

        /// <summary>
        /// 添加插入信息
        /// </summary>
         bool AddInsertInfo(RecordInsertInfo info);
    }

    /// <summary>
    /// 修改轨道
    /// </summary>
    public interface ISequenceModifyTrackCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 目标轨道
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// 设置新的名称
        /// </summary>
        string TrackName { set; }

        /// <summary>
        /// 是否收缩
        /// </summary>
        bool Collapse { set; }

        /// <summary>
        /// 是否保护
        /// </summary>
        bool Protect { set; }

        /// <summary>
        /// Target track type(used for adding new track.)
        /// </summary>
        SourceCategories Categories { set; }

        /// <summary>
        /// Set the new track metadata.
        /// </summary>
        string Metadata { set; }

        /// <summary>
        /// toggle the state(expand state)
        /// </summary>
        bool Toggle { set; }

        /// <summary>
        /// 是否展开
        /// </summary>
        bool Expanded { set; }

        /// <summary>
        /// rename object
        /// </summary>
        bool RenameObject { set; }
        /// <summary>
        /// Object renamed when RenameObject is set. It is not used for the track rename done
        /// through TrackName.
        /// </summary>
        ID RenameObjectID { set; }      

        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool SubCommand { set; }
    }

    /// <summary>
    /// Defines the sequence DeleteSelected command interface.
    /// </summary>
    public interface ISequenceDeleteSelectedCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool IsSubcommand { set; }
    }

    /// <summary>
    /// 删除轨道命令
    /// </summary>
    public interface ISequenceDeleteTracksCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 添加要删除的轨道索引
        /// </summary>
        /// <param name="index"></param>
        void AddTrackIndex(uint index);

        /// <summary>
        /// 是否展开
        /// </summary>
        bool Expanded { set; }

        /// <summary>
        /// 目标轨道
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool SubCommand { set; }
    }

    /// <summary>
    /// 添加特效clip，实际上是一个注入接口
    /// </summary>
    public interface ISequenceAddEffectClipCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 相对的插入开始时间，指的是相对于系统的相对路径
        /// </summary>
        MTime DragTime { set; }

        /// <summary>
        /// drag模式的轨道是initial track or not
        /// </summary>
        bool IsDragAndCreate { set; }

        /// <summary>
        /// 创建过程中的record in time，因为作为特效clip的插入时刻，创建的时候依然需要
        /// </summary>
        MTime RecIn { set; }

        /// <summary>
        /// 添加的特效clip相对位置：它的轨道
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// 新轨道？是否强制创建新轨道
        /// </summary>
        bool NewTrack { set; }

        /// <summary>
        /// 新轨道名称
        /// </summary>
        string NewTrackName { set; }

        /// <summary>
        /// 0: clip mask; 1: track mask,2: PIP,3: jckey
        /// </summary>
        uint MaskType { set; }

        /// <summary>
        /// The bool result reports whether the info was accepted, so callers can tell whether it
        /// will be part of the insert.
        /// </summary>
        bool AddInsertInfo(RecordInsertInfo info);

        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool IsSubCommand { set; }
    }

    /// <summary>
    /// Defines the sequence add effect clip command interface.
    /// </summary>
    public interface ISequenceAddEffectClipTrackCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// TrackName
        /// </summary>
        string NewTrackName { set; }

        /// <summary>
        /// TrackIndex
        /// </summary>
        uint TrackIndex { set; }

    }


    /// <summary>
    /// 添加motion特效的clip（legacy三合一的pip）
    /// </summary>
    public interface ISequenceAddMotionTrackClipCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// destination track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        ///  Target clip index.
        /// </summary>
        uint ClipIndex { set; }

        /// <summary>
        /// track name
        /// </summary>
        string TrackName { set; }

        /// <summary>
        /// motion guid
        /// </summary>
        /// <param name="guid"></param>
        void SetMotionGuid(Guid guid);

        /// <summary>
        /// the duration of the effect clip, 只是插入命令的一个参数
        /// </summary>
        MTime EffectDuration { set; }

        /// <summary>
        /// key snap tolerance
        /// </summary>
        MTime KeySnapTolerance { set; }

        /// <summary>
        /// 插值动画的record from in
        /// </summary>
        MTime RecIn { set; }

        /// <summary>
        /// sets the assoicate info
        /// </summary>
        /// <param name="info"></param>
        void SetInsertInfo(RecordInsertInfo info);

        /// <summary>
        /// sets the action member.
        /// </summary>
        /// <param name="operatorId"></param>
        /// <param name="actions"></param>
        /// <returns></returns>
        bool InsertEffect(OperatorId operatorId, OperatorInterpolationAction[] actions);
    }

    /// <summary>
    /// 属性变换的命令接口
    /// </summary>
    public interface IPropertyChangedCommand : IEffectBaseCommand, ICommand
    {
        /// <summary>
        /// effect guid
        /// </summary>
        ID EffectId { set; }

        /// <summary>
        /// effectduration
        /// </summary>
        MTime EffectDuration { set; }

        /// <summary>
        /// 关键帧是否需要同步
        /// </summary>
        bool SyncKeyframes { set; }

        /// <summary>
        /// Set the Action properties
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        bool SetAction(OperatorParameterAction action);

        /// <summary>
        /// whether to setids
        /// </summary>
        /// <param name="IDs"></param>
        /// <returns></returns>
        bool SetParameterIDs(int[] IDs);

        /// <summary>
        /// set the position info.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        bool SetPosition(MTime pos);

        /// <summary>
        /// MTime key snap tolerance of the operator.
        /// </summary>
        MTime KeySnapTolerance { set; }

        /// <summary>
        /// set the action parameters
        /// </summary>
        /// <param name="actions"></param>
        /// <returns></returns>
        bool SetActions(OperatorInterpolationAction[] actions);

        /// <summary>
        /// Get or set type of change in the properties
        /// </summary>
        PropertyType ChangeType { set; }
    }
    
    /// <summary>
    /// 插入track
    /// </summary>
    public interface ISequenceInsertTrackCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        ///Track name
        /// </summary>
        string TrackName { set; }

        /// <summary>
        ///Track index
        /// </summary>
        uint Index { set; }

        /// <summary>
        /// The track level. Video tracks(4095 - add), audio tracks(0 - Add)
        /// </summary>
        uint Level { set; }
    }

    /// <summary>
    /// 添加LUT命令
    /// </summary>
    public interface ISequenceAddLUTCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Lut 文件内容
        /// </summary>
        byte[] GuidContent { set; }

        /// <summary>
        /// sub command:当为subcommand的是，需要在插入LUT的时候，增加一个唱词lut clip
        /// </summary>
        bool IsSubcommand { set; }

        /// <summary>
        /// lut path
        /// </summary>
        string File { set; }
    }

    /// <summary>
    /// 移动复制tracks命令
    /// </summary>
    public interface ISequenceMoveCopyTracksCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// choose copy or not
        /// </summary>
        bool Copy { set; }

        /// <summary>
        /// the copy or move target index.
        /// </summary>
        uint TargetIndex { set; }

        /// <summary>
        /// track index of the source.
        /// </summary>
        uint TrackIndex { set; }
    }

    /// <summary>
    /// 移动选区.
    /// </summary>
    public interface ISequenceMoveRangeCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Specifies whether to copy or not.
        /// </summary>
        bool Copy { set; }

        /// <summary>
        /// Time shift determines where the range will be moved or copied
        /// relative to its start.
        /// </summary>
        MTime TimeShift { set; }
    }


    /// <summary>
    /// Defines the generic sequence edit command interface.
    /// </summary>
    public interface ISequenceEditCommand
    {
        /// <summary>
        /// Sets the sequence working set.
        /// </summary>
        bool SetSequence(ID id);

        /// <summary>
        /// Sets the sequence edit mode.
        /// </summary>
        void SetEditMode(SequenceEditMode editMode);
    }

    #endregion

    #region Paste

 
    /// <summary>
    /// 复制消失属性rools命令
    /// </summary>
    public interface IAttributesPasteCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// Clipboard holding the attributes to paste.
        /// </summary>
        IClipboardObject Clipboard { set; }
        /// <summary>
        /// Timeline position the paste targets.
        /// </summary>
        MTime Position { set; }
        /// <summary>
        /// Track that receives the pasted attributes.
        /// </summary>
        uint TrackIndex { set; }
    }

    /// <summary>
    /// Defines the sequence paste to montage input command interface.
    /// </summary>
    public interface IPasteToMontageInputCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 剪贴板
        /// </summary>
        IClipboardObject Clipboard { set; }

        /// <summary>
        /// Source track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Target clip index.
        /// </summary>
        uint ClipIndex { set; }

        /// <summary>
        /// Input type
        /// </summary>
        uint DropZoneIndex { set; }
    }

    /// <summary>
    /// 复制到shotcut剪辑命令
    /// </summary>
    public interface IPasteToSequenceCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 剪贴板clip
        /// </summary>
        IClipboardObject Clipboard { set; }

        /// <summary>
        /// paste start position
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// 应用到特效clip的轨道号
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// 特效clip号
        /// </summary>
        uint EffectIndex { set; }
    }

    /// <summary>
    /// Defines the sequence paste to storyline command interface.
    /// </summary>
    public interface IPasteToStorylineCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 剪贴板clip
        /// </summary>
        IClipboardObject Clipboard { set; }

        /// <summary>
        /// paste start position
        /// </summary>
        MTime Position { set; }
    }

    /// <summary>
    /// Defines the sequence paste to track position command interface.
    /// </summary>
    public interface IPasteToTrackPositionCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 剪贴板clip
        /// </summary>
        IClipboardObject Clipboard { set; }

        /// <summary>
        /// paste start position
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// 复制到的目标轨道
        /// </summary>
        uint TrackIndex { set; }
    }

    /// <summary>
    /// 粘贴轨道特效命令
    /// </summary>
    public interface IPasteTrackEffectsCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 剪贴板clip
        /// </summary>
        IClipboardObject Clipboard { set; }

        /// <summary>
        /// 复制到的目标轨道
        /// </summary>
        uint TrackIndex { set; }

    }

    #endregion

    #endregion
}

namespace Braveren.TaltaNia.Commands.MediaClipCollection
{
    #region MediaClipCollection group

    /// <summary>
    /// 层级播放调整命令
    /// </summary>
    public interface IMediaClipCollectionCmd : ICommand
    {
        /// <summary>
        /// 通过设置id的方式，设置层级播放clip的对象
        /// </summary>
        ID MediaClipCollectionId { set; }
    }

    /// <summary>
    /// 层级播放调整命令
    /// </summary>
    public interface IMediaClipCollectionCommand : ICommand
    {
        /// <summary>
        /// 通过设置id的方式，设置层级播放clip的对象
        /// </summary>
        ID MediaClipCollectionId { set; }
    }
    /// <summary>
    /// 添加画面命令
    /// </summary>
    public interface ISceneAddCommand : IMediaClipCollectionCommand, ICommand
    {
        /// <summary>
        /// 添加的画面开始时间
        /// </summary>
        MTime SceneStart { set; }
    }

    /// <summary>
    /// 移除画面命令
    /// </summary>
    public interface ISceneRemoveCommand : IMediaClipCollectionCommand, ICommand
    {
        /// <summary>
        /// 移动画面开始时间,根据开始时间找画面
        /// </summary>
        MTime SceneStart { set; }

        /// <summary>
        /// 删除场景后保留起始点或者结束点 false则保留结束点
        /// </summary>
        bool KeepLeft { set; }
    }

    /// <summary>
    /// 移动画面Start命令
    /// </summary>
    public interface ISceneMoveStartCommand : IMediaClipCollectionCommand, ICommand
    {
        /// <summary>
        /// 移动前画面开始时间
        /// </summary>
        MTime OldSceneStart { set; }

        /// <summary>
        /// 移动后画面开始时间
        /// </summary>
        MTime NewSceneStart { set; }
    }

    /// <summary>
    /// 显示（逻辑隐藏）画面命令
    /// </summary>
    public interface ISceneHideCommand : IMediaClipCollectionCommand, ICommand
    {
        /// <summary>
        /// 场景的起始时间
        /// </summary>
        MTime SceneStart { set; }

        /// <summary>
        /// 是否需要逻辑删除场景
        /// </summary>
        bool Hide { set; }
    }

    /// <summary>
    /// 添加画面命令
    /// </summary>
    public interface IMCCAddSceneCmd : IMediaClipCollectionCmd, ICommand
    {
        /// <summary>
        /// 添加画面的时刻
        /// </summary>
        MTime Position { set; }
    }

    /// <summary>
    /// 移除层级播放专属场景
    /// </summary>
    public interface IMCCRemoveSceneCmd : IMediaClipCollectionCmd, ICommand
    {
        /// <summary>
        /// 开始时刻，节点查询
        /// </summary>
        MTime SceneStart { set; }

        /// <summary>
        /// 保留左边 true则保留起始点
        /// </summary>
        bool KeepLeft { set; }
    }

    /// <summary>
    /// 移动层级播放专属场景
    /// </summary>
    public interface IMCCMoveSceneCmd : IMediaClipCollectionCmd, ICommand
    {
        /// <summary>
        /// 移动场景：移动前时间
        /// </summary>
        MTime OldSceneStart { set; }

        /// <summary>
        /// 移动场景：移动后时间
        /// </summary>
        MTime NewSceneStart { set; }
    }

    /// <summary>
    /// 逻辑显示隐藏场景
    /// </summary>
    public interface IMCCHideSceneCmd : IMediaClipCollectionCmd, ICommand
    {
        /// <summary>
        /// 场景开始时间
        /// </summary>
        MTime SceneStart { set; }
        /// <summary>
        /// 是否显示true：恢复显示
        /// </summary>
        bool Hide { set; }
    }
    #endregion
}

namespace Braveren.TaltaNia.Commands
{
    #region Object group
    /// <summary>
    /// 设置命令
    /// </summary>
    public interface IObjectSetMetadataCommand : ICommand
    {
        /// <summary>
        /// Sets the clip id.
        /// </summary>
        bool SetObject(ID clipId);

        /// <summary>
        /// Set the new clip metadata.
        /// </summary>
        string Metadata { set; }
    }

    /// <summary>
    /// 设置命令
    /// </summary>
    public interface IObjectSetNameCommand : ICommand
    {
        /// <summary>
        /// Sets the clip id.
        /// </summary>
        bool SetObject(ID clipId);

        /// <summary>
        /// Set the new clip name.
        /// </summary>
        string ObjectName { set; }
    }

    #endregion

    #region Moom clip marker

    /// <summary>
    /// Defines the object add marker command interface.
    /// </summary>
    public interface IObjectAddMarkerCommand : ICommand
    {
        /// <summary>
        /// Sets the object id.
        /// </summary>
        bool SetObject(ID id);

        /// <summary>
        /// Marker positon
        /// </summary>
        MTime Position { set; }

        /// <summary>
        /// Marker duration.
        /// </summary>
        MTime Duration { set; }

        /// <summary>
        /// Marker property.
        /// </summary>
        string Property { set; }
    }

    /// <summary>
    /// Defines the object modify marker command interface.
    /// </summary>
    public interface IObjectModifyMarkerCommand : ICommand
    {
        /// <summary>
        /// Sets the object id.
        /// </summary>
        bool SetObject(ID id);

        /// <summary>
        /// Marker index.
        /// </summary>
        uint Index { set; }

        /// <summary>
        /// Marker new position.
        /// </summary>
        MTime NewPosition { set; }

        /// <summary>
        /// Marker new duration.
        /// </summary>
        MTime NewDuration { set; }

        /// <summary>
        /// Marker new property.
        /// </summary>
        string NewProperty { set; }
    }

    /// <summary>
    /// Defines the object remove marker command interface.
    /// </summary>
    public interface IObjectRemoveMarkerCommand : ICommand
    {
        /// <summary>
        /// Sets the object id.
        /// </summary>
        bool SetObject(ID id);

        /// <summary>
        /// Marker index.
        /// </summary>
        uint Index { set; }
    }

    #endregion
}

namespace Braveren.TaltaNia.Commands.MultiCamSDK
{
    using Braveren.TaltaNia.Commands.Sequence;

    #region MultiCamSDK

    /// <summary>
    /// Defines the multicam SDK command interface.
    /// </summary>
    public interface IMultiCamSDKCommand : ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 参数
        /// </summary>
        MULTICAM_DB_PARAM Param { get; set; }
        /// <summary>
        /// 开启SDK
        /// </summary>
        void OpenMultiCamSDK();
    }

    /// <summary>
    /// 注入给插件的参数
    /// </summary>
    public struct MULTICAM_DB_PARAM
    {
        /// <summary>
        /// dialog的句柄
        /// </summary>
        public IntPtr hwnd;
        /// <summary>
        /// 语言
        /// </summary>
        public string szLanguage;
        /// <summary>
        /// 输出路径
        /// </summary>
        public string szWorkingFolder;
        /// <summary>
        /// 输入的xml表单
        /// </summary>
        public string szInputXML;
        /// <summary>
        /// 输出的xml表单
        /// </summary>
        public string szOutputXML;
        /// <summary>
        /// 多个信号源输出的xml表单
        /// </summary>
        public List<string> szOutputXMLFiles;
        /// <summary>
        /// 视频轨道数
        /// </summary>
        public int videoTrackNum;
        /// <summary>
        /// 确定
        /// </summary>
        public bool bDialogReturn;
        /// <summary>
        /// 保留数据
        /// </summary>
        public double[] dwReserved;
        /// <summary>
        /// 结果
        /// </summary>
        public MultiCamResult result;

        //mac 3 能力标志位 (取值为: ECC_2_Cameras, ECC_4_Cameras, ECC_6_Cameras)
        public int dwCameraCapabilities;
    }
    /// <summary>
    /// 返回结果
    /// </summary>
    public enum MultiCamResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        ExeOk,
        /// <summary>
        /// 取消
        /// </summary>
        ExeCancel,
        /// <summary>
        /// 插件进程创建失败
        /// </summary>
        ProcessIsNull,
        /// <summary>
        /// 无插件
        /// </summary>
        LibraryIsNull
    }
    /// <summary>
    /// 3相机能力
    /// </summary>
    public enum Enum_CameraCapability
    {
        /// <summary>
        /// Values are distinct powers of two (1, 2, 4), so several capabilities can be ORed into
        /// dwCameraCapabilities. For example, 2 and 4 cameras together give 3. The enum has no
        /// [Flags] attribute, so a combined value prints as a number rather than as names.
        /// </summary>
        ECC_2_Cameras = 1,
        /// <summary>
        /// Bit 1 of the capability mask.
        /// </summary>
        ECC_4_Cameras = 2,
        /// <summary>
        /// Bit 2 of the capability mask. All three together give 7.
        /// </summary>
        ECC_6_Cameras = 4
    };
    #endregion
}

namespace Braveren.TaltaNia.Commands.Documents
{
    #region Document group

    /// <summary>
    /// 删除Document命令
    /// </summary>
    public interface IDeleteDocumentCommand : ICommand
    {
        /// <summary>
        /// 设置docid
        /// </summary>
        uint DocumentId { set; }
    }

    /// <summary>
    /// 保存document命令
    /// </summary>
    public interface ISaveDocumentCommand : ICommand
    {
        /// <summary>
        /// 设置docid
        /// </summary>
        uint DocumentId { set; }

        /// <summary>
        /// 设置保存的路径
        /// </summary>
        string FilePath { set; }

        /// <summary>
        /// 覆盖已有文件
        /// </summary>
        bool Overwrite { set; }

        /// <summary>
        /// Set the asset type id（dump出的dump帧，署名）
        /// </summary>
        uint ProjectAssetTypeId { set; }

        /// <summary>
        /// bool ProcessDocFile
        /// </summary>
        bool ImportDocumentFile { set; }

        /// <summary>
        /// Duration applied to the title named by TargetTitleId when saving.
        /// </summary>
        MTime TargetTitleDuration { set; }

        /// <summary>
        /// Title the save targets, paired with TargetTitleDuration.
        /// </summary>
        ID TargetTitleId { set; }

        /// <summary>
        /// on export ,  whether to pack the title motion to a folder
        /// </summary>
        bool PackTitleMotion { set; }

        /// <summary>
        /// on export ,  whether to pack the title bundle to a folder. 
        /// </summary>
        bool PackTitleBundle { set; }

        /// <summary>
        /// Reports whether the save succeeded. It is only meaningful after the command has run.
        /// </summary>
        bool QuerySuccess();
    }

    /// <summary>
    /// 打开Document命令
    /// </summary>
    public interface IOpenDocumentCommand : ICommand
    {
        /// <summary>
        /// 打开文件路径
        /// </summary>
        String FilePath { set; }
    }

    /// <summary>
    /// Document 创建成功后返回的指针
    /// </summary>
    public interface INewDocumentCommandInfo : ICommandInfo
    {
        /// <summary>
        /// Id of the newly created document. This is the same uint id that the save, close and
        /// delete commands take.
        /// </summary>
        uint DocumentId { get; }
    }

    /// <summary>
    /// Defines the close document command interface.
    /// </summary>
    public interface ICloseDocumentCommand : ICommand
    {
        /// <summary>
        /// Id of the document to close, as returned by INewDocumentCommandInfo.
        /// </summary>
        uint DocumentId { set; }
    }

    #endregion
}

namespace Braveren.TaltaNia.Commands.Export
{
    #region Export group

    /// <summary>
    /// Defines the generic export command interface.
    /// </summary>
    /// <remarks>
    /// Validates the specified object id.
    /// </remarks>
    public interface IExportEditCommand : ICommand
    {
        /// <summary>
        /// Sets the export collection.
        /// </summary>
        bool SetExportCollection(ID id);

        /// <summary>
        /// 防止crop修改映射时覆盖mapping group
        /// </summary>
        bool ModifiedByValidation { get; }
    }

    /// <summary>
    /// 所选的MarkIn / Out 命令接口
    /// </summary>
    public interface IExportSelectMarkInOutCommand : IExportEditCommand, ICommand
    {
        /// <summary>
        /// mark in 的时间
        /// </summary>
        MTime MarkIn { set; }

        /// <summary>
        /// mark out
        /// </summary>
        MTime MarkOut { set; }
    }

    /// <summary>
    /// 转场命令
    /// </summary>
    public interface IExportSelectTransformerCommand : IExportEditCommand, ICommand
    {
        /// <summary>
        /// The theme (transformer preset) id.
        /// </summary>
        OperatorId Theme { set; }

        /// <summary>
        /// Set the global paramters.
        /// </summary>
        bool ApplyGlobalParameters { set; }
    }

    /// <summary>
    /// 应用预设特效
    /// </summary>
    public interface IExportApplyPresetCommand : IExportEditCommand, ICommand
    {
        /// <summary>
        /// The preset.
        /// </summary>
        IOperatorPreset Preset { set; }
    }

    /// <summary>
    /// Defines the export interpolation command interface.
    /// </summary>
    public interface IExportInterpolationCommand : IExportEditCommand, ICommand
    {
        /// <summary>
        /// 特效的持续时间
        /// </summary>
        MTime EffectDuration { set; }

        /// <summary>
        /// 往特性效果应用参数
        /// </summary>
        bool SetActions(OperatorInterpolationAction[] actions);
    }

    /// <summary>
    /// export文件的配置文件支持命令
    /// </summary>
    public interface IExportApplyParameterSetCommand : IExportEditCommand, ICommand
    {
        /// <summary>
        /// 参数集
        /// </summary>
        string ParameterSet { set; }
    }

    #endregion
}

namespace Braveren.TaltaNia.Commands
{
    /// <summary>
    /// Defines the object set media command interface.
    /// </summary>
    public interface ISetAudioFormatCommand : ICommand
    {
        /// <summary>
        /// Sets the object id.
        /// </summary>
        bool SetObject(ID id);

        /// <summary>
        /// Gets the TimeCodeFormat property.
        /// </summary>
        AudioFormat AudioFormat { set; }
    }

    /// <summary>
    /// Defines the object set media command interface.
    /// </summary>
    public interface ISetVideoFormatCommand : ICommand
    {
        /// <summary>
        /// Sets the object id.
        /// </summary>
        bool SetObject(ID id);

        /// <summary>
        /// Sets the General Video format property.
        /// </summary>
        VideoFormat VideoFormat { set; }

        /// <summary>
        /// Inserted track index.
        /// </summary>
        uint TrackIndex { set; }

        /// <summary>
        /// Inserted clip index.
        /// </summary>
        uint ClipIndex { set; }

        /// <summary>
        /// Determines whether the VideoFormat will be applied.
        /// </summary>
        bool IsSetApply { set; }

        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool IsSubCommand { set; }
    }
}
