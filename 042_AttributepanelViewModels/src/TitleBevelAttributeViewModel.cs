/*
 * Edits the bevel settings of a selected 3D title or graphics object, or of a custom bevel plugin,
 * and keeps the bound properties in step with them. For modes below 6, the numeric setters
 * (precision, extrusion, border, depth and weight) write to the title or graphics object that
 * GetBevelObject resolves from the render target. For mode 6 and above, they send the value as
 * text to Title3DPlugin at the current Keyframe. These setters first call Document.PrepareDoAction
 * and finish by raising TitleAttributeChangedEvent with this instance as sender. Incoming
 * TitleAttributeChanged calls from other senders update Keyframe and reload the fields.
 * Plugin-change arguments read the plugin's UI description, and any other arguments read the
 * render target. Loading writes backing fields directly and then notifies, so it never triggers a
 * setter's write-back.
 */
using Api;
using Api.AttributesData;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Title3DAdapter;

namespace Attributepanel.ViewModels
{
    /// <summary>
    /// Both raises attribute and plugin events and receives them; the incoming handlers skip calls
    /// whose sender is this instance, so a change it raised itself is not loaded back if it arrives
    /// here.
    /// </summary>
    public class TitleBevelAttributeViewModel : ObservableObject,
        ITitleBevelAttributeViewModel,
        ITitleAttributeChangedEvent,
        ITitleAttributeChanged,
        IPreviewPlayerStatusChanged,
        ITitlePluginChangedEvent
    {
        /// <summary>
        /// 订制斜面模式的索引
        /// </summary>
        const int CustomBevelModeIndex = 6;

        #region Properties

        /// <summary>
        /// Only the setters use it, each calling PrepareDoAction before writing; the load methods
        /// never touch it.
        /// </summary>
        public IDocument Document { private set; get; }

        Title3DRenderTarget _title3DRenderTarget;
        public Title3DRenderTarget Title3DRenderTarget
        {
            set
            {
                // Assigning a different target reloads everything through LoadBevelData with no
                // sender or arguments, which always takes the non-plugin path; assigning the same
                // reference does nothing.
                if (_title3DRenderTarget != value)
                {
                    _title3DRenderTarget = value;
                    LoadBevelData();
                }
            }

            get
            {
                return _title3DRenderTarget;
            }
        }

        Title3DTitle _title3DTitle;
        /// <summary>
        /// After GetBevelObject at most one of these two fields is non-null for a title or graphics
        /// target; every setter tries the title first and the graphics object second.
        /// </summary>
        Title3DGraphics _title3DGraphics;

        int _bevelPrecisionItem;
        /// <summary>
        /// 斜面精度
        /// </summary>
        public int BevelPrecisionItem
        {
            set
            {
                if (_bevelPrecisionItem != value)
                {
                    // The field is stored and notified before any write, so the view shows the new
                    // value even when neither object nor plugin receives it.
                    _bevelPrecisionItem = value;
                    Notify("BevelPrecisionItem");

                    // Runs before the title, graphics or plugin is written; setting the same value
                    // returns earlier and skips it.
                    Document.PrepareDoAction();
                    // Indices 0 to 5 are the built-in modes shown in BevelModesList; index 6,
                    // CustomBevelModeIndex, and above send the value to the plugin instead of the
                    // object.
                    if (_bevelModelSelectIndex < CustomBevelModeIndex)
                    {
                        // Resolves the target again on every write, so edits go to whatever
                        // Title3DRenderTarget currently holds.
                        GetBevelObject(Title3DRenderTarget);
                        if (_title3DTitle != null)
                        {
                            _title3DTitle.SetPrecision(_bevelPrecisionItem);
                        }
                        else if (_title3DGraphics != null)
                        {
                            _title3DGraphics.SetPrecision(_bevelPrecisionItem);
                        }
                    }
                    else
                    {
                        // The plugin takes values as strings keyed by the BevelAttributeName name
                        // at the current Keyframe; a precision of 4 is sent as "4". Title3DPlugin
                        // is only assigned by LoadBevelPluginData or its public setter.
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Precision.ToString(), Convert.ToString(_bevelPrecisionItem), Keyframe);
                    }

                    // This event carries no data (null), unlike UpdateBevelData, which sends all
                    // six values in a BevelAttributeData.
                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelPrecisionItem; }
        }

        /// <summary>
        /// 斜面精度項目集
        /// </summary>
        public ObservableCollection<int> BevelPrecisionList
        {
            get
            {
                // A new collection holding 0 through 9 is built on every read, so each binding
                // read gets a different instance with the same ten items.
                return new ObservableCollection<int>()
                {
                    0,
                    1,
                    2,
                    3,
                    4,
                    5,
                    6,
                    7,
                    8,
                    9
                };
            }
        }

        int _bevelModelSelectIndex;
        /// <summary>
        /// 斜面模式列表
        /// </summary>
        public int BevelModelSelectIndex
        {
            set
            {
                if (_bevelModelSelectIndex != value)
                {
                    _bevelModelSelectIndex = value;
                    Notify("BevelModelSelectIndex");

                    Document.PrepareDoAction();
                    // For a built-in mode the list index is cast straight to BevelMode, so the
                    // order of BevelModesList must match the numeric values of that enum.
                    if (_bevelModelSelectIndex < CustomBevelModeIndex)
                    {
                        GetBevelObject(Title3DRenderTarget);
                        if (_title3DTitle != null)
                        {
                            _title3DTitle.SetBevelMode((BevelMode)_bevelModelSelectIndex);
                        }
                        else if (_title3DGraphics != null)
                        {
                            _title3DGraphics.SetBevelMode((BevelMode)_bevelModelSelectIndex);
                        }

                        // A built-in mode change sends the full set of current values in one
                        // event, read back through the public getters.
                        UpdateBevelData();
                    }
                    else
                    {
                        // Choosing the custom mode writes nothing to the object or plugin and
                        // raises no attribute event; it only announces the current plugin, its
                        // data path and the keyframe through TitlePluginChangedEvent.
                        TitlePluginChangedEvent?.Invoke(this, new TitlePluginChangedEventArgs(TitlePluginTypeChangedAction.ValueChanged, TitlePluginType.CustomBevelPlugin,
                            new PluginData()
                            {
                                title3DPlugin = Title3DPlugin,
                                dataPath = _pluginDataPath,
                                keyframe = Keyframe,
                            }));
                    }

                    
                }
            }

            get { return _bevelModelSelectIndex; }
        }

        int _bevelExtrusionValue;
        /// <summary>
        /// 挤压大小
        /// </summary>
        public int BevelExtrusionValue
        {
            set
            {
                if (_bevelExtrusionValue != value)
                {
                    _bevelExtrusionValue = value;
                    Notify("BevelExtrusionValue");

                    Document.PrepareDoAction();
                    if (_bevelModelSelectIndex < CustomBevelModeIndex)
                    {
                        GetBevelObject(Title3DRenderTarget);
                        if (_title3DTitle != null)
                        {
                            _title3DTitle.SetExtrudeSize(_bevelExtrusionValue);
                        }
                        else if (_title3DGraphics != null)
                        {
                            _title3DGraphics.SetExtrudeSize(_bevelExtrusionValue);
                        }
                    }
                    else
                    {
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Extrusion.ToString(), Convert.ToString(_bevelExtrusionValue), Keyframe);
                    }

                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelExtrusionValue; }
        }

        int _bevelBorderValue;
        /// <summary>
        /// 边框尺寸
        /// </summary>
        public int BevelBorderValue
        {
            set
            {
                if (_bevelBorderValue != value)
                {
                    _bevelBorderValue = value;
                    Notify("BevelBorderValue");

                    Document.PrepareDoAction();
                    if (_bevelModelSelectIndex < CustomBevelModeIndex)
                    {
                        GetBevelObject(Title3DRenderTarget);
                        if (_title3DTitle != null)
                        {
                            _title3DTitle.SetBevelSize(_bevelBorderValue);
                        }
                        else if (_title3DGraphics != null)
                        {
                            _title3DGraphics.SetBevelSize(_bevelBorderValue);
                        }
                    }
                    else
                    {
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Board.ToString(), Convert.ToString(_bevelBorderValue), Keyframe);
                    }

                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelBorderValue; }
        }

        int _bevelDepthValue;
        /// <summary>
        /// 深度
        /// </summary>
        public int BevelDepthValue
        {
            set
            {
                if (_bevelDepthValue != value)
                {
                    _bevelDepthValue = value;
                    Notify("BevelDepthValue");

                    Document.PrepareDoAction();
                    if (_bevelModelSelectIndex < CustomBevelModeIndex)
                    {
                        GetBevelObject(Title3DRenderTarget);
                        if (_title3DTitle != null)
                        {
                            _title3DTitle.SetBevelDepth(_bevelDepthValue);
                        }
                        else if (_title3DGraphics != null)
                        {
                            _title3DGraphics.SetBevelDepth(_bevelDepthValue);
                        }
                    }
                    else
                    {
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Depth.ToString(), Convert.ToString(_bevelDepthValue), Keyframe);
                    }

                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelDepthValue; }
        }

        int _bevelWeightValue;
        /// <summary>
        /// 重量
        /// </summary>
        public int BevelWeightValue
        {
            set
            {
                if (_bevelWeightValue != value)
                {
                    _bevelWeightValue = value;
                    Notify("BevelWeightValue");

                    Document.PrepareDoAction();
                    if (_bevelModelSelectIndex < CustomBevelModeIndex)
                    {
                        GetBevelObject(Title3DRenderTarget);
                        if (_title3DTitle != null)
                        {
                            _title3DTitle.SetBevelExpand(_bevelWeightValue);
                        }
                        else if (_title3DGraphics != null)
                        {
                            _title3DGraphics.SetBevelExpand(_bevelWeightValue);
                        }
                    }
                    else
                    {
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Weight.ToString(), Convert.ToString(_bevelWeightValue), Keyframe);
                    }

                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelWeightValue; }
        }

        /// <summary>
        /// 斜角模式列表
        /// </summary>
        ObservableCollection<string> _bevelModesList;
        public ObservableCollection<string> BevelModesList
        {
            get
            {
                if (_bevelModesList == null)
                {
                    // Six entries at positions 0 to 5 match the built-in modes;
                    // LoadBevelPluginData appends the custom entry as the seventh, at index 6. A
                    // missing resource gives a null entry through the as-cast.
                    _bevelModesList = new ObservableCollection<string>()
                    {
                        System.Windows.Application.Current.Resources["Skin_NoneBevelMode_String"] as string,
                        System.Windows.Application.Current.Resources["Skin_FlatBevelMode_String"] as string,
                        System.Windows.Application.Current.Resources["Skin_RountBevelMode_String"] as string,
                        System.Windows.Application.Current.Resources["Skin_ChiseledBevelMode_String"] as string,
                        System.Windows.Application.Current.Resources["Skin_RoundChiseledBevelMode_String"] as string,
                        System.Windows.Application.Current.Resources["Skin_ChiseledRoundBevelMode_String"] as string,
                    };
                }

                return _bevelModesList;
            }
        }

        /// <summary>
        /// 订制斜面模式列表
        /// </summary>
        ObservableCollection<string> _bevelCustomList;
        public ObservableCollection<string> BevelCustomList
        {
            get
            {
                if (_bevelCustomList == null)
                {
                    _bevelCustomList = new ObservableCollection<string>();
                    // The loop runs i from 1 to 30, giving 30 entries made of the resource text
                    // followed by "1" through "30".
                    for (int i = 1; i < 31; i++)
                    {
                        _bevelCustomList.Add((System.Windows.Application.Current.Resources["Skin_Custom_String"] as string) + i.ToString());
                    }
                }

                return _bevelCustomList;
            }
        }

        int _bevelFrontSelectedIndex;
        /// <summary>
        /// 斜面前列表
        /// </summary>
        public int BevelFrontSelectedIndex
        {
            set
            {
                if (_bevelFrontSelectedIndex != value)
                {
                    _bevelFrontSelectedIndex = value;
                    Notify("BevelFrontSelectedIndex");

                    // Front and back reach the plugin only in custom mode; in a built-in mode only
                    // the field changes, yet the event below still fires. Neither setter calls
                    // PrepareDoAction.
                    if (_bevelModelSelectIndex >= CustomBevelModeIndex)
                    {
                        // The list index is zero-based while the plugin value is one-based, so
                        // selecting index 0 sends "1"; LoadBevelPluginData subtracts 1 on the way
                        // back.
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Front.ToString(), Convert.ToString(_bevelFrontSelectedIndex + 1), Keyframe);
                    }

                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelFrontSelectedIndex; }
        }

        int _bevelBackSelectedIndex;
        public int BevelBackSelectedIndex
        {
            set
            {
                if (_bevelBackSelectedIndex != value)
                {
                    _bevelBackSelectedIndex = value;
                    Notify("BevelBackSelectedIndex");

                    if (_bevelModelSelectIndex >= CustomBevelModeIndex)
                    {
                        Title3DPlugin.SetPluginDataByUIDescription(BevelAttributeName.Back.ToString(), Convert.ToString(_bevelBackSelectedIndex + 1), Keyframe);
                    }

                    TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, null));
                }
            }

            get { return _bevelBackSelectedIndex; }
        }

        /// <summary>
        /// The time at which plugin values are read and written; both incoming handlers keep it at
        /// 0 or above, and LoadBevelPluginData takes it from the received PluginData.
        /// </summary>
        public double Keyframe { set; get; }

        Title3DPlugin _title3DPlugin;
        public Title3DPlugin Title3DPlugin
        {
            set
            {
                if (_title3DPlugin != value)
                {
                    // Assigning only stores the reference; unlike Title3DRenderTarget it triggers
                    // no load or notification.
                    _title3DPlugin = value;
                }
            }

            get { return _title3DPlugin; }
        }
        #endregion

        #region Members

        /// <summary>
        /// Taken from the last PluginData received and sent back out in TitlePluginChangedEvent
        /// when the custom mode is chosen.
        /// </summary>
        string _pluginDataPath;
        #endregion

        #region Methods

        public TitleBevelAttributeViewModel(Title3DRenderTarget title3DRenderTarget, IDocument document)
        {
            Document = document;
            // Going through the property loads the bevel data for a non-null target, because the
            // field starts null; a null target leaves every field at its default and loads
            // nothing.
            this.Title3DRenderTarget = title3DRenderTarget;
        }

        /// <summary>
        /// 实现ITitleAttributeChanged接口
        /// </summary>
        public void TitleAttributeChanged(object sender, TitleAttributeChangedEventArgs e)
        {
            if (sender != this)
            {
                // ChangedValue is unboxed to double, so any other boxed type or null throws here;
                // negative values clamp to 0, so -2.5 becomes 0.
                Keyframe = (double)e.ChangedValue < 0 ? 0 : (double)e.ChangedValue;

                LoadBevelData(sender, e);
            }
        }

        public event EventHandler<TitleAttributeChangedEventArgs> TitleAttributeChangedEvent;

        public event EventHandler<TitlePluginChangedEventArgs> TitlePluginChangedEvent;

        public void PreviewPlayerStatusChanged(object sender, PreviewPlayerStatusChangedEventArgs e)
        {
            if (sender != this)
            {
                // NaN positions are ignored and Keyframe keeps its value; this handler only moves
                // Keyframe and reloads nothing.
                if (!double.IsNaN(e.Position))
                {
                    Keyframe = e.Position < 0 ? 0 : e.Position;
                }
            }
        }

        /// <summary>
        /// 加载斜面数据
        /// </summary>
        void LoadBevelData(object sender = null, TitleAttributeChangedEventArgs e = null)
        {
            // Plugin-change arguments choose the plugin path; any other arguments, or null as
            // passed from the target setter, choose the object path.
            if (e is TitleBevelPluginChangedEventArgs)
            {
                LoadBevelPluginData(e as TitleBevelPluginChangedEventArgs, sender);  // 读取各个斜面item和订制斜面插件数据
            }
            else
            {
                LoadGeneralBevelData(sender);   // 读取除订制斜面外的各个斜面item数据
            }
        }

        /// <summary>
        /// 读取除订制斜面外的各个斜面item数据
        /// </summary>
        void LoadGeneralBevelData(object sender = null)
        {
            // Mode 0 and precision 3 remain when no title or graphics object is found; the other
            // four fields then keep whatever they held.
            _bevelModelSelectIndex = 0;
            _bevelPrecisionItem = 3;

            // Assigning backing fields instead of properties means loading neither calls
            // PrepareDoAction, writes back to the object, nor raises any event.
            if (Title3DRenderTarget != null)
            {
                GetBevelObject(Title3DRenderTarget);
                if (_title3DTitle != null)
                {
                    _bevelModelSelectIndex = (int)_title3DTitle.GetBevelMode();
                    _bevelBorderValue = _title3DTitle.GetBevelSize();
                    _bevelDepthValue = _title3DTitle.GetBevelDepth();
                    _bevelExtrusionValue = _title3DTitle.GetExtrudeSize();
                    _bevelWeightValue = _title3DTitle.GetBevelExpand();
                    _bevelPrecisionItem = _title3DTitle.GetPrecision();
                }
                else if (_title3DGraphics != null)
                {
                    _bevelModelSelectIndex = (int)_title3DGraphics.GetBevelMode();
                    _bevelBorderValue = _title3DGraphics.GetBevelSize();
                    _bevelDepthValue = _title3DGraphics.GetBevelDepth();
                    _bevelExtrusionValue = _title3DGraphics.GetExtrudeSize();
                    _bevelWeightValue = _title3DGraphics.GetBevelExpand();
                    _bevelPrecisionItem = _title3DGraphics.GetPrecision();
                }

                // Notifications are raised only when a target exists, except the mode notification
                // below, which always runs so the view shows the mode even without a target.
                Notify("BevelBorderValue");
                Notify("BevelDepthValue");
                Notify("BevelExtrusionValue");
                Notify("BevelWeightValue");
                Notify("BevelPrecisionItem");
            }

            Notify("BevelModelSelectIndex");
        }

        /// <summary>
        /// 读取各个斜面item和订制斜面插件数据
        /// </summary>
        void LoadBevelPluginData(TitleBevelPluginChangedEventArgs e, object sender = null)
        {
            var pluginArgs = e.TitlePluginChangedEventArgs;

            // Only the custom bevel plugin type sets the mode to CustomBevelModeIndex; other
            // plugin types keep the current mode index but still add the list entry and read the
            // plugin data.
            switch (pluginArgs.PluginType)
            {
                case TitlePluginType.CustomBevelPlugin:
                    {
                        _bevelModelSelectIndex = CustomBevelModeIndex;
                    }
                    break;

                default:
                    break;
            }

            // The Contains check stops a repeat load from adding the custom entry twice; with the
            // six built-in entries already present, it lands at index 6, matching
            // CustomBevelModeIndex.
            if (!BevelModesList.Contains(System.Windows.Application.Current.Resources["Skin_CustomBevelBevelMode_String"] as string))
            {
                BevelModesList.Add(System.Windows.Application.Current.Resources["Skin_CustomBevelBevelMode_String"] as string);
                Notify("BevelModesList");
            }

            Notify("BevelModelSelectIndex");

            // If ChangedValue is not PluginData, only the mode and list change and the numeric
            // fields keep their previous values.
            if (pluginArgs.ChangedValue is PluginData)
            {
                var data = (PluginData)pluginArgs.ChangedValue;
                _pluginDataPath = data.dataPath;
                Keyframe = data.keyframe;
                Title3DPlugin = data.title3DPlugin;

                // The description is read at the keyframe that just came from the data, so the
                // loaded values reflect that time.
                var description = Title3DPlugin.GetUIDataDescription(Keyframe);

                // 挤压大小
                var desValue = description.GetUIDataDescription(BevelAttributeName.Extrusion.ToString());
                // Convert.ToInt32 turns the description value into the field, so "12" gives 12; a
                // non-numeric string throws a FormatException.
                _bevelExtrusionValue = Convert.ToInt32(desValue);
                Notify("BevelExtrusionValue");

                // 重量
                desValue = description.GetUIDataDescription(BevelAttributeName.Weight.ToString());
                _bevelWeightValue = Convert.ToInt32(desValue);
                Notify("BevelWeightValue");

                // 边框
                desValue = description.GetUIDataDescription(BevelAttributeName.Board.ToString());
                _bevelBorderValue = Convert.ToInt32(desValue);
                Notify("BevelBorderValue");

                // 深度
                desValue = description.GetUIDataDescription(BevelAttributeName.Depth.ToString());
                _bevelDepthValue = Convert.ToInt32(desValue);
                Notify("BevelDepthValue");

                // 斜面精度
                desValue = description.GetUIDataDescription(BevelAttributeName.Precision.ToString());
                _bevelPrecisionItem = Convert.ToInt32(desValue);
                Notify("BevelPrecisionItem");

                // 斜面
                desValue = description.GetUIDataDescription(BevelAttributeName.Front.ToString());
                // The plugin's front value is one-based, so "1" becomes list index 0.
                _bevelFrontSelectedIndex = Convert.ToInt32(desValue) - 1;
                Notify("BevelFrontSelectedIndex");

                // 背面
                desValue = description.GetUIDataDescription(BevelAttributeName.Back.ToString());
                _bevelBackSelectedIndex = Convert.ToInt32(desValue) - 1;
                Notify("BevelBackSelectedIndex");
            }
        }

        /// <summary>
        /// 更新斜面item数据
        /// </summary>
        void UpdateBevelData()
        {
            // Reads the public getters, so the event carries the values as they are now, including
            // a mode just set; this instance is the sender.
            TitleAttributeChangedEvent?.Invoke(this, new TitleAttributeChangedEventArgs(TitleAttributeType.Bevel, new BevelAttributeData()
            {
                BevelBorderValue = this.BevelBorderValue,
                BevelDepthValue = this.BevelDepthValue,
                BevelExtrusionValue = this.BevelExtrusionValue,
                BevelModelSelectIndex = this.BevelModelSelectIndex,
                BevelPrecisionValue = this.BevelPrecisionItem,
                BevelWeightValue = this.BevelWeightValue
            }) );
        }

        /// <summary>
        /// 获取斜面目标
        /// </summary>
        void GetBevelObject(Title3DRenderTarget title3DRenderTarget)
        {
            // A null target clears both fields; a target that is neither a title nor graphics
            // leaves both fields at their previous values.
            if (title3DRenderTarget == null)
            {
                _title3DTitle = null;
                _title3DGraphics = null;
            }
            else if (title3DRenderTarget.GetObjectType() == ObjectType.Title)
            {
                // The cast follows the type the target reports, so a target that reports Title has
                // to be a Title3DTitle instance.
                _title3DTitle = (Title3DTitle)title3DRenderTarget;
                _title3DGraphics = null;
            }
            else if(title3DRenderTarget.GetObjectType() == ObjectType.Graphics)
            {
                _title3DTitle = null;
                _title3DGraphics = (Title3DGraphics)title3DRenderTarget;
            }
        }
        #endregion
    }
}
