using Braveren.AppFramework;
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// 设置默认命令
    /// </summary>
    public interface ITitleCommand : ICommand
    {
        /// <summary>
        /// title source id
        /// </summary>
        ID SourceId { set; }
        /// <summary>
        /// title instance id
        /// </summary>
        int InstanceId { set; }
        /// <summary>
        /// title png unique name
        /// </summary>
        string UniqueName { set; }
    }
    /// <summary>
    /// 设置关键帧组命令
    /// </summary>
    public interface ITitleSetKeyframeGroupIDCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int IMGObjectID { set; }
        /// <summary>
        /// 组号
        /// </summary>
        int GroupID { set; }
        /// <summary>
        /// 需要应用组号的关键帧列表
        /// </summary>
        TitleSetGroupIDParameter[] Keyframes { set; }
    }
    /// <summary>
    /// 组号参数
    /// </summary>
    [Serializable]
    public struct TitleSetGroupIDParameter
    {
        /// <summary>
        /// 参数id
        /// </summary>
        public int ParameterID;
        /// <summary>
        /// 关键帧索引
        /// </summary>
        public int[] KeyframeIndexs;
    }
    /// <summary>
    /// 动作效果命令
    /// </summary>
    public interface ITitlerOperatorCommand : ITitleCommand
    {
        /// <summary>
        /// Each entry carries its own Type and TargetObjectID, so one command can hold actions of
        /// different kinds aimed at different title objects.
        /// </summary>
        TitlerOperatorAction[] Actions { set; }
    }
    /// <summary>
    /// 动作效果
    /// </summary>
    [Serializable]
    public struct TitlerOperatorAction
    {
        /// <summary>
        /// 类型
        /// </summary>
        public TitlerOperatorActionType Type;
        /// <summary>
        /// 对象id
        /// </summary>
        public int TargetObjectID;
        /// <summary>
        /// 移动关键帧的索引
        /// </summary>
        public int[] MoveKeyframeIndexs;
        /// <summary>
        /// 参数名
        /// </summary>
        public string ParameterName;
        /// <summary>
        /// 时间
        /// </summary>
        public double Time;
        /// <summary>
        /// 移动的时间
        /// </summary>
        public double MoveShiftTime;
        /// <summary>
        /// 值
        /// </summary>
        public TitlerValue Value;
        /// <summary>
        /// 动作效果组id
        /// </summary>
        public int GroupID;

        /// <summary>
        /// 是否是粘贴阶段
        /// </summary>
        public bool IsPasteStage;
    }
    /// <summary>
    /// 动作效果类型
    /// </summary>
    [Serializable]
    public enum TitlerOperatorActionType
    {
        /// <summary>
        /// 空
        /// </summary>
        none,
        /// <summary>
        /// 移除帧动作
        /// </summary>
        RemoveKeyframe,
        /// <summary>
        /// 设置无时间轴动作
        /// </summary>
        SetValue,
        /// <summary>
        /// 移动关键帧
        /// </summary>
        MoveKeyframe
    }
    /// <summary>
    /// //该命令废弃，可用于backup（直接替换data中的参数！当前不可用）
    /// </summary>
    public interface ITitlerGeneralOperatorCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int IMGObjectID { set; }

        /// <summary>
        /// 动作效果持续时间
        /// </summary>
        double Duration { set; }

        /// <summary>
        /// 操作命令
        /// </summary>
        OperatorInterpolationAction[] Actions { set; }
    }

    /// <summary>
    /// 设置平面命令
    /// </summary>
    public interface ITitlerSetFlatCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int IMGObjectID { set; }

        /// <summary>
        /// 选择类型
        /// </summary>
        Motion3DSelectType Type { set; }

        /// <summary>
        /// 是否为平面
        /// </summary>
        bool IsFlat { set; }
    }

    /// <summary>
    /// 载入图文命令
    /// </summary>
    public interface ITitleLoadCommand : ITitleCommand
    {
        /// <summary>
        /// 插入信息
        /// </summary>
        IList<object> InsertInfos { set; }
    }

    #region Set_Parameter_Command
    /// <summary>
    /// Set parameter comand
    /// </summary>
    public interface ISetParameterTitleCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int ObjectId { set; }

        /// <summary>
        /// parameter name
        /// </summary>
        string ParameterName { set; }

        /// <summary>
        ///  parameter value
        /// </summary>
        string ParameterValue { set; }

        /// <summary>
        /// when undo or redo, if force scene change.
        /// </summary>
        bool ForceSceneChange { set; }
    }

    /// <summary>
    /// 设置对象运动参数命令
    /// </summary>
    public interface ISetObjectMotionParametersCommand : ITitleCommand
    {
        /// <summary>
        /// 参数id
        /// </summary>
        TitlerMotion3DParameterID ParameterID { set; }

        /// <summary>
        /// 时间
        /// </summary>
        double Time { set; }

        /// <summary>
        /// 值
        /// </summary>
        TitlerValue TValue { set; }

        /// <summary>
        /// 操作对象id
        /// </summary>
        int IMGObjectID { set; }

        /// <summary>
        /// Operate as subcommand.
        /// </summary>
        bool IsSubCommand { set; }
    }

    /// <summary>
    /// 不要加
    /// </summary>
    public interface ITitlerMotionOperatorCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int IMGObjectID { set; }

        /// <summary>
        /// 动作效果持续时间
        /// </summary>
        double Duration { set; }

        /// <summary>
        /// 动作效果命令
        /// </summary>
        OperatorInterpolationAction[] Actions { set; }
    }


    /// <summary>
    /// Set parameter comand
    /// </summary>
    public interface IUpdateDetailTitleCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int DetailId { set; }

        /// <summary>
        /// parameter name
        /// </summary>
        string ParameterName { set; }

        /// <summary>
        ///  新的值
        /// </summary>
        TitlerValue ParameterValue { set; }

        /// <summary>
        /// 时间
        /// </summary>
        double Time { set; }

        /// <summary>
        /// 动作效果组id
        /// </summary>
        int GroupID { set; }
    }

    /// <summary>
    /// Set 填充颜色
    /// </summary>
    public interface IUpdateFillColorDetailTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Id of the detail whose fill colour is changed. Time below sets when the new colour
        /// applies.
        /// </summary>
        int DetailId { set; }

        /// <summary>
        /// Brush
        /// </summary>
        ISolidColorBrushParameterValue Color { set; }

        /// <summary>
        /// 时间
        /// </summary>
        double Time { set; }

    }

    /// <summary>
    /// Set 颜色gradient
    /// </summary>
    public interface IUpdateFillGradientDetailTitleCommand : ITitleCommand
    {
        /// <summary>
        /// Id of the detail whose gradient is replaced. Unlike the fill-colour contract, no Time is
        /// taken, so the gradient is set without a time position.
        /// </summary>
        int DetailId { set; }

        /// <summary>
        /// Brush
        /// </summary>
        ILinearGradientBrushParameterValue Gradient { set; }

    }
    /// <summary>
    /// Set 图片填充
    /// </summary>
    public interface IUpdateFillImageDetailTitleCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int DetailId { set; }

        /// <summary>
        /// Brush
        /// </summary>
        IImageParameterValue Image { set; }

        /// <summary>
        /// 添加图片prxoy
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool AddInsertInfo(Commands.Sequence.RecordInsertInfo info);

        /// <summary>
        /// 添加图片prxoy
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool AddInsertInfo(Commands.Sequence.SceneInsertInfo info);
    }
    #endregion Set_Parameter_Command

    /// <summary>
    /// update title object visibility
    /// </summary>
    public interface ISetObjectVisibilityTitleCommand : ITitleCommand
    {
        /// <summary>
        /// 操作对象id
        /// </summary>
        int ObjectId { set; }


        /// <summary>
        /// is visible
        /// </summary>
        bool IsVisible { set; }
    }

    /// <summary>
    /// 删除对象命令
    /// </summary>
    public interface IISetRotateTitleCommand
    {
    }
    /// <summary>
    /// rotate command
    /// </summary>
    public interface ISetRotateTitleCommand : ITitleCommand
    {
        /// <summary>
        /// rotate x
        /// </summary>
        double RotateX { set; }


        /// <summary>
        /// rotate y
        /// </summary>
        double RotateY { set; }
    }

    /// <summary>
    /// 设置项目备注命令
    /// </summary>
    public interface ISetProjectNoteCommand : Commands.Sequence.ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// 项目备注
        /// </summary>
        List<ProjectNote> ProjectNotes { set; }
    }

    /// <summary>
    /// 设置变体命令
    /// </summary>
    public interface ISetSoundstageVariationCommand : ICommand
    {
        /// <summary>
        /// 变体id
        /// </summary>
        ID VariationId { set; }

        /// <summary>
        /// 变体名称
        /// </summary>
        string VariationName { set; }

        /// <summary>
        /// 组织方式
        /// </summary>
        string Organization { set; }

        /// <summary>
        /// 选择标记
        /// </summary>
        string SelectionCookie { set; }

        /// <summary>
        /// 默认持续时间
        /// </summary>
        MTime DefaultDuration { set; }
    }

    /// <summary>
    /// 设置文本对齐命令
    /// </summary>
    public interface ISetTextLayerAlignmentCommand : ITitleCommand
    {
        /// <summary>
        /// 设置对齐类型
        /// </summary>
        TextAlignTypes AlignmentType { set; }
    }


    /// <summary>
    /// 设置字体流命令
    /// </summary>
    public interface ISetTextLayerFlowCommand : ITitleCommand
    {
        /// <summary>
        /// 设置流的类型
        /// </summary>
        TextFlowTypes FlowType { set; }
    }



    /// <summary>
    /// 设置字体信息
    /// </summary>
    public interface ISetTextLayerFontTitleCommand : ITitleCommand
    {
        /// <summary>
        /// 设置字体名
        /// </summary>
        string FontFamily { set; }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        int FontSize { set; }

        /// <summary>
        /// 相对放大
        /// </summary>
        bool FontSizeGrowRelative { set; }

        /// <summary>
        /// 相对缩小
        /// </summary>
        bool FontSizeShrinkRelative { set; }

        /// <summary>
        /// 设置是否是斜体
        /// </summary>
        bool IsItalic { set; }

        /// <summary>
        /// 设置是否是粗体
        /// </summary>
        bool IsBold { set; }

        /// <summary>
        /// 设置是否是下划线
        /// </summary>
        bool IsUnderline { set; }

        /// <summary>
        /// 设置是否是划线
        /// </summary>
        bool IsStrikeout { set; }
    }

    /// <summary>
    /// 轨道特效基础命令
    /// </summary>
    public interface ITrackEffectBaseCommand : ICommand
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
        /// Operate as subcommand.
        /// </summary>
        bool SubCommand { set; }
    }

    /// <summary>
    /// 设置轨道特效命令
    /// </summary>
    public interface ISetTrackEffectCommand : Commands.Sequence.ISequenceEditCommand,  ITrackEffectBaseCommand, ICommand
    {
        /// <summary>
        /// 添加轨道的索引
        /// </summary>
        /// <param name="trackIndex"></param>
        void AddTrackIndex(uint trackIndex);

        /// <summary>
        /// 添加clip的索引
        /// </summary>
        /// <param name="clipIndex"></param>
        void AddClipIndex(uint clipIndex);

        /// <summary>
        /// 滤镜属性
        /// </summary>
        IList<IOperatorProperty> FilterProperties { set; }
    }
   

    /// <summary>
    /// 设置裁剪点命令
    /// </summary>
    public interface ISourceSetClipInOutCommand : ICommand
    {
        /// <summary>
        /// 设置sourceid
        /// </summary>
        ID SourceId { set; }

        /// <summary>
        /// 裁剪点时间
        /// </summary>
        MTime ClipIn { set; }

        /// <summary>
        /// 裁剪点时间
        /// </summary>
        MTime ClipOut { set; }
    }
    /// <summary>
    /// 设置source路由命令
    /// </summary>
    public interface ISourceSetRoutingCommand : ICommand
    {
        /// <summary>
        /// 设置id
        /// </summary>
        ID SourceId { set; }

        /// <summary>
        /// 视频轨道
        /// </summary>
        int RoutingVideo { set; }

        /// <summary>
        /// 音频轨道
        /// </summary>
        int RoutingAudio { set; }
 
    }

    /// <summary>
    /// 设置音量命令
    /// </summary>
    public interface ISourceSetVolumeCommand : ICommand
    {
        /// <summary>
        /// 设置id
        /// </summary>
        ID SourceId { set; }

        /// <summary>
        /// 音量
        /// </summary>
        double Volume { set; }
    }

    /// <summary>
    /// 显示或隐藏clip中被隐藏场景的命令
    /// </summary>
    public interface IToggleHiddenClipScenesCommand : ICommand
    {
        /// <summary>
        /// 设置id
        /// </summary>
        ID SourceId { set; }

        /// <summary>
        /// 是否隐藏场景
        /// </summary>
        bool HideScenes { set; }
    }
    /// <summary>
    /// Space objects command
    /// </summary>
    public interface ISpaceObjectsTitleCommand : ITitleCommand
    {
        /// <summary>
        /// same level objects.
        /// </summary>
        IList<int> ObjectIds { set; }

        /// <summary>
        /// selected direction,x,y,or z.
        /// </summary>
        csGeometryAxes Direction { set; }
    }
    /// <summary>
    /// 关键帧操作命令
    /// </summary>
    public interface ISplitGraphKeyFrameCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 选择graph索引
        /// </summary>
        int SelectedGraphIndex { set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        SplitGraphKeyFrameOperator KeyFrameOperator { set; }

        /// <summary>
        /// 拖动关键帧时间
        /// </summary>
        MTime DragKeyFrameTime { set; }

        /// <summary>
        /// 移动关键帧偏移时间
        /// </summary>
        MTime KeyFrameMoveOffsetTime { set; }

        /// <summary>
        /// 复制的关键帧时间
        /// </summary>
        MTime CopyKeyFrameTime { set; }
    }
    /// <summary>
    /// 分割图形编辑命令
    /// </summary>
    public interface ISplitGraphSelectCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// 鼠标点击点
        /// </summary>
        TGPoint Point { set; }

        /// <summary>
        /// 当前选中图形的索引
        /// </summary>
        int SelectedSplitShapeTrackIndex { set; get; }
    }    
    /// <summary>
    /// 同步pip命令
    /// </summary>
    public interface ISyncPipWithSplitShapeCommand : IBaseSplitGraphCommand
    {
        /// <summary>
        /// clip 轨道索引
        /// </summary>
        int TrackIndex { set; }
        /// <summary>
        /// clip索引
        /// </summary>
        int ClipIndex { set; }

        /// <summary>
        /// 是否同步
        /// </summary>
        /// <param name="document"></param>
        /// <param name="id"></param>
        /// <param name="uTrackIndex"></param>
        /// <param name="uClipIndex"></param>
        /// <returns></returns>
        bool IsPipSyncWithSplitShape(IDocument document, ID id, uint uTrackIndex, uint uClipIndex);
    }

    /// <summary>
    /// 设置title scene duration encapsulator
    /// </summary>
    public interface ISetSequenceTitleDurationTitleCommand :  Commands.Sequence.ISequenceEditCommand, ICommand
    {
        /// <summary>
        /// title source id
        /// </summary>
        ID TitleObjId { set; }

        /// <summary>
        /// title instance id
        /// </summary>
        int InstanceId { set; }


        /// <summary>
        /// duration
        /// </summary>
        MTime Duration { set; }
    }
    /// <summary>
    /// 解散组命令
    /// </summary>
    public interface IUngroupObjectsTitleCommand : ITitleCommand
    {
        /// <summary>
        /// 是否自动选中 被解散的对象，例如产生Drag逻辑
        /// </summary>
        bool SelectUngroupedObjects { set; }
    }
    /// <summary>
    /// 备份字幕插件类型
    /// </summary>
    [Serializable]
    public struct PlaceHolderItem
    {
        /// <summary>
        /// 插件轨道
        /// </summary>
        public uint uTrackIndex;
        /// <summary>
        /// 插件clip索引
        /// </summary>
        public uint uClipIndex;
        /// <summary>
        /// 插件PlaceHolder 索引
        /// </summary>
        public Guid PlaceHolderID;
        /// <summary>
        /// 插件PlaceHolder 名
        /// </summary>
        public String PlaceHolderName;
        /// <summary>
        /// 首页PlaceHolder的序号
        /// </summary>
        public int DisplayNumber;
        /// <summary>
        /// 取样点R
        /// </summary>
        public int BgColorR;
        /// <summary>
        /// 取样点G
        /// </summary>
        public int BgColorG;
        /// <summary>
        /// 取样点B
        /// </summary>
        public int BgColorB;
    }

    /// <summary>
    /// 图文分轨信息
    /// </summary>
    [Serializable]
    public struct RegionTrackInfo
    {
        /// <summary>
        /// 分轨信息的覆盖起始时间
        /// </summary>
        public MTime start;
        /// <summary>
        ///分轨信息的覆盖终止时间
        /// </summary>
        public MTime end;
        /// <summary>
        /// 分轨信息的轨道ID
        /// </summary>
        public ID TrackID;

    }

    /// <summary>
    /// PIP动画 类型 
    /// </summary>
    public enum MotionTypes
    {
        /// <summary>
        /// 无特效
        /// </summary>
        None,
        /// <summary>
        /// 入场特效
        /// </summary>
        Enter,
        /// <summary>
        /// 强调特效
        /// </summary>
        Emphasis,
        /// <summary>
        /// 退出特效
        /// </summary>
        Exit = 4
    }

    /// <summary>
    /// 移动叠加层
    /// </summary>
    public enum MoveDirection
    {
        /// <summary>
        /// 左
        /// </summary>
        Left,
        /// <summary>
        /// 上
        /// </summary>
        Up,
        /// <summary>
        /// 右
        /// </summary>
        Right,
        /// <summary>
        /// 下
        /// </summary>
        Down
    }


    /// <summary>
    /// 前移，提前，百移，置顶命令
    /// </summary>
    public enum OrderTypes
    {
        /// <summary>
        /// 前移
        /// </summary>
        BringForward,
        /// <summary>
        /// 提前
        /// </summary>
        BringToFront,
        /// <summary>
        /// 后移
        /// </summary>
        SendBackward,
        /// <summary>
        /// 置顶
        /// </summary>
        SendToBack
    }

    /// <summary>
    /// MOTION跟踪特效类型
    /// </summary>
    public enum MotionTrackMode
    {
        /// <summary>
        /// 没有追踪
        /// </summary>
        NoMotionTrack = 0,
        /// <summary>
        /// 默认模式
        /// </summary>
        Default = 1,
        /// <summary>
        /// 跟踪分割区域
        /// </summary>
        FollowSplittedArea = 2,
        /// <summary>
        /// FollowTrackedObject
        /// </summary>
        FollowTrackedObject = 3,
        /// <summary>
        /// Tracking is on, but the track holds no tracked object (its path was cleared).
        /// </summary>
        NotContainMotionTrackObject = 4,
        /// <summary>
        /// The tracker no longer updates the path shown in the editor.
        /// </summary>
        StopUIUpdateTracker = 5
    }

    /// <summary>
    /// 形状类型
    /// </summary>
    public enum ShapeTypes
    {
        /// <summary>
        /// 圆
        /// </summary>
        Circle = 0,
        /// <summary>
        /// 矩形
        /// </summary>
        Square = 1,
        /// <summary>
        /// 椭圆
        /// </summary>
        Ellipse = 2,
        /// <summary>
        /// 长方形
        /// </summary>
        Rectangle = 3,
        /// <summary>
        /// 三角形
        /// </summary>
        Triangle = 4,
        /// <summary>
        /// 水平类型
        /// </summary>
        HPill = 5,
        /// <summary>
        /// 垂直类型
        /// </summary>
        VPill = 6
    }

    /// <summary>
    /// 特效锚点
    /// </summary>
    enum SpeedAnchorPosition 
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 开始点
        /// </summary>
        ClipStart,
        /// <summary>
        /// 结束点
        /// </summary>
        ClipEnd,
        /// <summary>
        /// 中心
        /// </summary>
        ClipCenter
    };

    /// <summary>
    /// 关键帧操作类型
    /// </summary>
    public enum SplitGraphKeyFrameOperator
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 启用关键帧
        /// </summary>
        EnableKeyFrame = 1,
        /// <summary>
        /// 禁用关键帧
        /// </summary>
        DisableKeyFrame = 2,
        /// <summary>
        /// 添加关键帧
        /// </summary>
        AddKeyFrame = 3,
        /// <summary>
        /// 删除关键帧
        /// </summary>
        DeleteKeyFrame = 4,
        /// <summary>
        /// 移动关键帧
        /// </summary>
        MoveKeyFrame = 5,
        /// <summary>
        /// 粘贴关键帧
        /// </summary>
        PasteKeyFrame = 6,
        /// <summary>
        /// The key at the current time takes the shape's new values.
        /// </summary>
        ModifyKeyFrame = 7
    }

    /// <summary>
    /// 几何方向
    /// </summary>
    public enum csGeometryAxes
    {
        /// <summary>
        /// 无
        /// </summary>
        csGeometryAxis_None = 0,
        /// <summary>
        /// x方向
        /// </summary>
        csGeometryAxis_X = 1,
        /// <summary>
        /// y方向
        /// </summary>
        csGeometryAxis_Y = 2,
        /// <summary>
        /// z方向
        /// </summary>
        csGeometryAxis_Z = 4
    }
}

namespace Braveren.TaltaNia.Commands.Sequence
{
    /// <summary>
    /// 轨道信息
    /// </summary>
    [Serializable]
    public struct DuckingTimeAndValue
    {
        /// <summary>
        /// 时间
        /// </summary>
        public double position;
        /// <summary>
        /// 音量
        /// </summary>
        public double volume;
    };

    /// <summary>
    /// 缩紧间隙的轨道列表集合
    /// </summary>
    [Serializable] 
    public struct CloseGapClipListInTrack
    {
        /// <summary>
        /// 轨道索引]
        /// </summary>
        public uint uTrackIndex;
        /// <summary>
        /// 缩进的Clip索引的列表
        /// </summary>
        public List<uint> ClipIndexList;
    };
    /// <summary>
    /// 处理控制点项目接口
    /// </summary>
    [Serializable] 
    public struct DealCropParam
    {
        /// <summary>
        /// Index of the clip within its track. The struct holds no track index, so the track has to
        /// be known from wherever the value is used.
        /// </summary>
        public uint ClipIndex;
        /// <summary>
        /// Interpolation actions for the clip. This is an array held in a struct, so copying the
        /// struct copies only the reference, and both copies share and modify the same array.
        /// </summary>
        public OperatorInterpolationAction[] Actions;
        /// <summary>
        /// Duration the actions above apply over, matching the EffectDuration members of the effect
        /// commands.
        /// </summary>
        public MTime EffectDuration;
    }
    /// <summary>
    /// 声音小于-120的轨道列表结构体
    /// </summary>
    [Serializable] 
    public struct DuckingItem
    {
        /// <summary>
        ///  轨道索引
        /// </summary>
        public uint uTrackIndex;
        /// <summary>
        /// clip索引
        /// </summary>
        public uint uClipIndex;
        /// <summary>
        /// 时间
        /// </summary>
        public List<DuckingTimeAndValue> TimeValueList;
    };
}
