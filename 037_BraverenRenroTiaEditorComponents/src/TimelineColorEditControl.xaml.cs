/*
 * Holds the color-grading editor control, a drawing canvas for a vector color mask, and two mouse
 * tools that draw on that canvas. The control watches the model's CurEditColor and swaps the
 * accordion's content template to match. It also exports the current grade as a .cube LUT. For
 * that it builds a 33×33×33 lattice of RGBA samples, runs each active color effect over it in a
 * fixed order through MultiPlayer.ApplyEffect using XML parameter strings, and passes the result
 * to a native writer. The brush and eraser tools edit the point list of the canvas's selected
 * VectorColorGraphBrush. The canvas calls native code to turn that brush's mask into a border
 * image.
 */
using System;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System.Runtime.InteropServices;  
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// TimelineColorEditControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimelineColorEditControl : UserControl
    {
        string _lutsPath;
        /// <summary>
        /// Operator id that ResetButtonClick matches against each color effect's property ID to
        /// find the effect it applies a preset command to.
        /// </summary>
        public static OperatorId HSLTuningID = new OperatorId(new Guid("92983A6D-9BFE-4753-96A4-1C7A633EC8EB"), new Guid("11589D16-8366-4784-88DD-A342CB72BD00"), new Guid("DC0010E6-53DB-4469-9245-69CBEC1A1ABE"));  
        public TimelineColorEditControl()
        {
            InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // FirstSwitchTime is a one-shot flag: on the first load with it set, the first
            // accordion item is selected and the flag is cleared, so later loads keep the user's
            // selection.
            TimelineMediaEditorModel m = DataContext as TimelineMediaEditorModel;
            if (m != null)
            {
                if (m.FirstSwitchTime == true)
                {
                    accordin.SelectedIndex = 0;
                    m.FirstSwitchTime = false;
                }

            }
            if (m != null)
            {
                // Loaded can fire more than once for the same control. Removing the handler before
                // adding it keeps exactly one subscription on the model.
                m.PropertyChanged -= OnModelPropertyChanged;              
                m.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel m = DataContext as TimelineMediaEditorModel;
            if (m != null)
            {
                // Detaches from the model so a control that has left the tree no longer reacts to
                // the model's property changes.
                m.PropertyChanged -= OnModelPropertyChanged;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {          
            // Marks the routed click as handled so it stops bubbling to ancestor elements.
            e.Handled = true;
        }

        public void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only CurEditColor switches templates; every other model property change is ignored
            // here.
            if (e.PropertyName == "CurEditColor")
            {               
                TimelineMediaEditorModel m = DataContext as TimelineMediaEditorModel;
                if (m == null)
                {
                    return;
                }
               
                    // Basic_Video and HSLTuning each get their own template. Any other color type
                    // falls back to the generic property template.
                    switch (m.CurEditColor)
                    {
                        case TimelineMediaEditorModel.ColorType.Basic_Video:
                            {                               
                                accordin.ContentTemplate = this.FindResource("ColorBasicContentTemplate") as DataTemplate;
                            }
                            break;
                        case TimelineMediaEditorModel.ColorType.HSLTuning:
                            {

                                accordin.ContentTemplate = this.FindResource("HSLTuningContentTemplate") as DataTemplate;
                            }
                            break;
                        default:
                            {
                                accordin.ContentTemplate = this.FindResource("PropertyContentTemplate") as DataTemplate;
                            }
                            break;
                    }
                              
            }

        }

        /// <summary>
        /// Native writer that saves a LUT table to the given path. The char array must end in '\0',
        /// which the caller appends. The caller treats a return value of 0 as success.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SaveAsLUT_Transform")]
        public static extern int GraphCalculate_SaveAsLUT_Transform(
               byte[] pLUTTable,
               char[] lutSavaPath, int nDimension, int nDimSize);

        /// <summary>
        /// Appends one Parameter element per supported parameter of iop to property, each sampled
        /// at the current effect's CurrentPos. Parameters of an unhandled type are skipped through
        /// continue and never appended. A null sample or a type mismatch aborts the whole property
        /// with false, and GetEffectProperty then drops that effect.
        /// </summary>
        private bool GetStringFromProperty(IOperatorProperty iop, System.Xml.XmlDocument doc,
                   XmlElement property, TimelineMediaEditorModel model)
        {
            foreach (IParameter ip in iop.Parameters)
            {

                XmlElement p = doc.CreateElement("Parameter");
                p.SetAttribute("id", ip.ID.ToString());

                switch (ip.ValueType)
                {
                    case ParameterType.Double:
                        // The type attribute is set before the value is sampled. On failure the
                        // element is never appended because the method returns early.
                        p.SetAttribute("type", "Double");
                        {
                            ParameterValue pv = ip.InterpolatedValue((model.CurrentEffectModel as EffectPropertyModel).CurrentPos);
                            if (pv == null)
                                return false;
                            TypedParameterValue<double> dpv = pv as TypedParameterValue<double>;
                            if (dpv == null)
                                return false;

                            // The value is formatted with the invariant culture.
                            p.SetAttribute("value", dpv.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                        break;
                    case ParameterType.Int64:
                        p.SetAttribute("type", "Long");
                        {
                            ParameterValue pv = ip.InterpolatedValue((model.CurrentEffectModel as EffectPropertyModel).CurrentPos);
                            if (pv == null)
                                return false;
                            TypedParameterValue<Int32> dpv = pv as TypedParameterValue<Int32>;
                            if (dpv == null)
                                return false;

                            p.SetAttribute("value", dpv.Value.ToString());
                        }
                        break;
                    case ParameterType.Binary:
                        p.SetAttribute("type", "Binary");
                        {
                            ParameterValue pv = ip.InterpolatedValue((model.CurrentEffectModel as EffectPropertyModel).CurrentPos);
                            if (pv == null)
                                return false;
                            TypedParameterValue<byte[]> dpv = pv as TypedParameterValue<byte[]>;
                            if (dpv == null)
                                return false;
                            // Binary parameters are stored as a hex string so they fit in an XML
                            // attribute.
                            string str = ConvertHelper.ByteArrayToHexString(dpv.Value);
                            p.SetAttribute("value", str);
                        }
                        break;
                    default:
                        continue;
                }
                property.AppendChild(p);
            }
            return true;
        }
        /// <summary>
        /// Serializes one color effect to an XML string for MultiPlayer.ApplyEffect, shaped like
        /// &lt;Property Effect="1"&gt;&lt;Parameter id=".." type="Double"
        /// value=".."/&gt;&lt;/Property&gt;. It returns null when there is no model, when the
        /// effect is missing or inactive, or when any parameter fails to serialize. The caller
        /// skips the effect in each of these cases.
        /// </summary>
        private string GetEffectProperty(OperatorId ID)
        {
            TimelineMediaEditorModel model =  DataContext as TimelineMediaEditorModel;
            if (model == null)
                return null;
            IOperatorProperty iop = model.GetColorProperty(ID);
            if (iop == null || iop.IsActive == false)
                return null;
            XmlDocument doc = new XmlDocument();

            XmlElement property = doc.CreateElement("Property");

            // Each of the four known operator ids gets a distinct Effect attribute. An id matching
            // none of them produces a Property element with no Effect attribute.
            if (ID == TimelineMediaEditorModel.enhanceID)
            {
                property.SetAttribute("Effect", "1");                                                                         
            }                
            else if(ID == TimelineMediaEditorModel.ToneCurveID)      
            {
                property.SetAttribute("Effect", "2");
            }
            else if(ID == TimelineMediaEditorModel.HSLTuningID)
            {
                property.SetAttribute("Effect", "3");
            }
            else if (ID == TimelineMediaEditorModel.ColorWheelID)
            {
                property.SetAttribute("Effect", "4");
            }
           
            //get Property
            if (!GetStringFromProperty(iop, doc, property, model))
                return null;
          
            // Clarity and Haze values are overwritten with "0" before export, so those two
            // parameters contribute their zero value to the LUT whatever the user set.
            foreach (XmlNode xn in property.ChildNodes)
            {
                if (xn.Attributes["id"].Value == OperatorIDs.ColorID_Clarity.ToString())
                {
                    xn.Attributes["value"].Value = "0";
                }
                else if (xn.Attributes["id"].Value == OperatorIDs.ColorID_Haze.ToString())
                {
                    xn.Attributes["value"].Value = "0";
                }
            }
            doc.AppendChild(property);           
            return doc.InnerXml;
        }
        /// <summary>
        /// Shows a save dialog for a .cube file and returns the chosen path, or null if the dialog
        /// is cancelled. It also remembers the chosen folder in _lutsPath for the next call.
        /// </summary>
        private string doBrowse()
        {
            string filter = StringTranslator.GetString("LUTProfile.AllFile");
            SaveFileDialog dialog = new SaveFileDialog();
          
            // The first call opens in a localized subfolder of the user's Documents folder,
            // creating it if needed. Later calls reopen the last folder used.
            if (_lutsPath != null)
            {
                dialog.InitialDirectory = _lutsPath;
            }
            else
            {
                string strPath = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineColorEditControl.LUTsPath");
                string strLutPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), strPath);
                if (!System.IO.Directory.Exists(strLutPath))
                {
                    System.IO.Directory.CreateDirectory(strLutPath);
                }
                dialog.InitialDirectory = strLutPath;
            }

            // The filter is the localized label followed by "(*.cube)|*.cube", so the dialog lists
            // only .cube files.
            filter += "(*.cube)|*.cube";
            
            dialog.Title = "";
            dialog.Filter = filter;       


            // ShowDialog returns a nullable bool, and Value is read directly. True means the user
            // confirmed a file name.
            if (dialog.ShowDialog().Value == true)
            {
                string[] results = dialog.FileNames;
                if (results.Length > 0)
                {

                    // The folder is everything before the last backslash. For example,
                    // "C:\luts\look.cube" stores "C:\luts".
                    int index = results[0].LastIndexOf('\\');
                    _lutsPath = results[0].Substring(0, index);
                    // The text after the last dot is compared with "cube". If it differs, the
                    // extension is replaced: "C:\luts\look.txt" becomes "C:\luts\look.cube".
                    index = results[0].LastIndexOf('.');
                    string testLut = results[0].Substring(index + 1);
                    if (testLut != "cube")
                    {
                        results[0] = results[0].Substring(0, index);
                        results[0] += ".cube";
                    }

                    return results[0];
                }
            }
            return null;
        }
        /// <summary>
        /// Fills data with an identity lattice of RGBA samples, 4 bytes each, for the 3-dimensional
        /// case only. With nDimSize 33, unit is 255/32 = 7.96875 and table[i] rounds unit*i. So
        /// table[0]=0, table[1]=8 (8.46875 truncated), and table[32]=255. The k loop is outermost
        /// and the j loop innermost, so byte 0 of each sample varies slowest and byte 2 fastest.
        /// Alpha is always 255. data must hold at least nDimSize^3*4 bytes.
        /// </summary>
        private void InitColorData(byte[] data, int nDimension, int nDimSize)
        {
            //初始化查找表
            int nDataSize = (int)(Math.Pow((double)nDimSize, (double)nDimension) + 0.5);

            byte[] table = new byte[nDimSize];
            float unit = 255.0f / (float)(nDimSize - 1);
            for (int i = 0; i < nDimSize; i++)
            {
                table[i] = (byte)((unit * ((float)i) + 0.5));
            }
            int nCount = 0;
            if (nDimension == 3)
            {
                for (int k = 0; k < nDimSize; ++k)
                {
                    for (int i = 0; i < nDimSize; ++i)
                    {
                        for (int j = 0; j < nDimSize; ++j)
                        {
                            data[nCount + 0] = table[k];
                            data[nCount + 1] = table[i];
                            data[nCount + 2] = table[j];
                            data[nCount + 3] = 255;
                            nCount += 4;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports the current color settings as a LUT. It picks a file, builds the identity
        /// lattice, pushes it through each active effect in turn, writes the cube natively, and on
        /// success adds the file to the LUT profile list.
        /// </summary>
        private void SaveColorChangeToLUT(object sender, RoutedEventArgs e)
        {          
            string str = doBrowse();
            if (str == null)
            {
                return;
            }

            //实质上Dimension为3， 这里为了以后可能的拓展性，采用了参数形式。 
            int nDimension = 3; 
            // 33 samples per axis. Math.Pow(33,3)+0.5 truncates to 35937 samples, so each buffer
            // is 143748 bytes.
            int nDimSize = 33;
            //1.生成初始色表
            int nDataSize = (int)(Math.Pow((double)nDimSize, (double)nDimension) + 0.5);
            //输入
            int nPixCount = (int)nDataSize; //尺寸
            int bytePerPix = 1;             //格式
            byte[] pInputData = new byte[nDataSize * 4];
            byte[] pOutData = new byte[nDataSize * 4];

            InitColorData(pInputData, nDimension, nDimSize);
            TimelineMediaEditorModel m = DataContext as TimelineMediaEditorModel;

            // Effects are chained in a fixed order: enhance, tone curve, HSL tuning, color wheel.
            // Copying pOutData back into pInputData after each step makes the next effect read the
            // previous effect's output. Changing the order changes the exported LUT. An inactive
            // effect is skipped and leaves the buffer unchanged.
            string FilterEffect = GetEffectProperty(TimelineMediaEditorModel.enhanceID);
            if(!string.IsNullOrEmpty(FilterEffect))
            {
                MultiPlayer.ApplyEffect(pInputData, pOutData, nPixCount, bytePerPix,
                        FilterEffect, null, null);
                pOutData.CopyTo(pInputData, 0);
            }


            FilterEffect = GetEffectProperty(TimelineMediaEditorModel.ToneCurveID);
            if (!string.IsNullOrEmpty(FilterEffect))
            {
                MultiPlayer.ApplyEffect(pInputData, pOutData, nPixCount, bytePerPix,
                    FilterEffect, null, null);
                pOutData.CopyTo(pInputData, 0);
            }

            FilterEffect = GetEffectProperty(TimelineMediaEditorModel.HSLTuningID);
            if (!string.IsNullOrEmpty(FilterEffect))
            {
                MultiPlayer.ApplyEffect(pInputData, pOutData, nPixCount, bytePerPix,
                    FilterEffect, null, null);
                pOutData.CopyTo(pInputData, 0);
            }
            
            FilterEffect = GetEffectProperty(TimelineMediaEditorModel.ColorWheelID);
            if (!string.IsNullOrEmpty(FilterEffect))
            {
                MultiPlayer.ApplyEffect(pInputData, pOutData, nPixCount, bytePerPix,
                    FilterEffect, null, null);
                pOutData.CopyTo(pInputData, 0);
            }

            //生成Cube并保存
            string strPath = str + '\0';
            // strPath already ends in '\0', so ToCharArray passes a terminated string to the
            // native writer.
            int ret = GraphCalculate_SaveAsLUT_Transform(pInputData, strPath.ToCharArray(), nDimension, nDimSize);
            if (ret == 0)
            {
                //成功加入列表，
                InspectorItemLUTProfile Item = VisualTree.FindChild<InspectorItemLUTProfile>(this);
                // Item comes from the first InspectorItemLUTProfile found in this control's visual
                // tree. The new file path is added to it so the saved LUT appears in the list.
                Item.AddItem(str);
              
            }
        }

        /// <summary>
        /// Finds the color effect whose property ID equals HSLTuningID and runs a preset command on
        /// it with a null preset name. It returns early when there are no color effects. Nothing
        /// happens if no effect matches or the command cannot be created.
        /// </summary>
        private void ResetButtonClick(object sender, RoutedEventArgs e)
        {
            string presetName = "Default";
            OperatorId filterID = TimelineColorEditControl.HSLTuningID;

            TimelineMediaEditorModel m = DataContext as TimelineMediaEditorModel;
            
            IEffectCollection ieffs = m.Get_effects_Colors();
            if ((ieffs == null) || (ieffs.Count == 0))
                return;
            IEffect ieff = null;
            for (int i = 0; i < ieffs.Count; ++i)
            {
                IEffect it = ieffs[i];
                // Each effect's property is fetched by its own Categories and compared by operator
                // id. The loop stops at the first match.
                IOperatorProperty iop = it.GetProperty(it.Categories);
                if (iop.ID == filterID)
                {
                    ieff = it;
                    break;
                }
            }
            if (( presetName != null) && ieff != null)
            {
                ICommandRegistry m_CmdReg = PublicInterface.Get<ICommandRegistry>();
                IEffectPropertyPresetCommand ieffcmd = m_CmdReg.CreateCommand<IEffectPropertyPresetCommand>();
                if (ieffcmd != null)
                { 
                    ieffcmd.EffectId = ieff.ObjectId;
                    ieffcmd.EffectDuration = m.Duration;
                    string str = null;
                    ieffcmd.SetPresetName(str);
                    // The command runs only if the command sequence grants the context lock. With
                    // a timeout argument of 0, a busy sequence means the command is not executed
                    // at all.
                    if (m.CommandSequence.TryLockContext(ieffcmd, 0))
                    {
                        m.CommandSequence.Execute(ieffcmd);
                    }

                }
            }
        }

        private void TimelineColor_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is System.Windows.UIElement)
            {
                // set logical focus on the clicked UIElement
                System.Windows.UIElement uiEle = sender as System.Windows.UIElement;
                // Sets logical focus inside the clicked element's focus scope. This is not the
                // same as giving it keyboard focus.
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(uiEle), uiEle);
            }
        }
    }

    /// <summary>
    /// Canvas that holds the vector color brush graph and renders its mask border through native
    /// code. Enabled is the only property that raises PropertyChanged. The brush and translucency
    /// setters change values silently.
    /// </summary>
    class VectorColorDrawingCanvas : DrawingCanvasBase, INotifyPropertyChanged
    {
        #region Event
        //属性变更时通知绑定
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        #region  Members  

        /// <summary>
        /// Opaque and half-transparent variants of the same border color. RefreshVectorColorArea
        /// packs only AreaBorderBrush's RGB into brushInfo.
        /// </summary>
        private SolidColorBrush _areaBorderBrush = new SolidColorBrush(Color.FromArgb(255, 0xF8, 0x99, 0x00));
        private SolidColorBrush _translucentAreaBorderBrush = new SolidColorBrush(Color.FromArgb(128, 0xF8, 0x99, 0x00));
        public bool _isShowTranslucentAreaBorderBrush = false;

        private bool _enabled = true;  
        #endregion

        #region  Constructors  

        public VectorColorDrawingCanvas()
        {
        }

        #endregion

        #region  Properties  

        public SolidColorBrush AreaBorderBrush
        {
            get
            {
                return _areaBorderBrush;
            }
            set
            {
                if (_areaBorderBrush != value)
                {
                    _areaBorderBrush = value;
                }
            }
        }
     
        public SolidColorBrush TranslucentAreaBorderBrush
        {
            get
            {
                return _translucentAreaBorderBrush;
            }
            set
            {
                if (_translucentAreaBorderBrush != value)
                {
                    _translucentAreaBorderBrush = value;                  
                }
            }
        }

        public bool IsShowTranslucentBrush
        {
            get
            {
                return _isShowTranslucentAreaBorderBrush;
            }
            set
            {
                if (_isShowTranslucentAreaBorderBrush != value)
                {
                    _isShowTranslucentAreaBorderBrush = value;
                }
            }
        }

        #endregion
        /// <summary>
        /// Returns the first selected graph in list order, or null if none is selected.
        /// </summary>
        public GraphBase GetSelectGraph()
        {
            foreach (GraphBase item in _graphicsList)
            {
                if (item.IsSelected)
                {
                    return item;
                }
            }
            return null;
        }
        public void RemoveGraphics(GraphBase g)
        {
            if (g != null)
            {
                _graphicsList.Remove(g);
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnPropertyChanged("Enabled");
                    // CanvasVis is derived from Enabled, so both notifications are raised together
                    // to keep bindings on either property current.
                    OnPropertyChanged("CanvasVis");  
                }
            }
        }
        public Visibility CanvasVis
        {
            get
            {
                if (!Enabled)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public void RemoveAllGraph()
        {            
                _graphicsList.Clear();
        }
        /// <summary>
        /// Only the graph at index 0 is checked. A brush graph stored anywhere else in the list is
        /// not detected.
        /// </summary>
        public bool IsCanvasContainBrushGraph()
        {
            GraphBase gb = GetGraph(0);
            if(gb != null && gb is VectorColorGraphBrush)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Native routine that reads a mask of nRows×nCols and writes an output image of
        /// nOutRows×nOutCols. Passing the first array element by ref hands the native side the
        /// start of each buffer. isAllErased is written back through its ref argument.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_VideoVector_MaskAndBorder")]
        public static extern bool GraphCalculate_VideoVector_MaskAndBorder(
               ref byte pMaskData,
               int nRows,
               int nCols,
               int[] brushInfo,
               ref byte pOutImgData,
               int nOutRows,
               int nOutCols,
               int toolType,//0:遮罩效果转为控制效果用; 1:将效果用于边框绘制;
               ref int isAllErased);
        /// <summary>
        /// Rebuilds the brush graph's AreaBorder image for the canvas's current size. It reads the
        /// mask at the model's image dimensions and asks the native routine, in border-drawing mode
        /// (toolType 1), to write a 4-bytes-per-pixel border at the canvas's pixel dimensions. For
        /// example, a 300×200 canvas allocates 240000 bytes.
        /// </summary>
        public void RefreshVectorColorArea()
        {
            ColorGradeView view = this.DataContext as ColorGradeView;
            TimelineMediaEditorModel model = view.Model as TimelineMediaEditorModel;
            GraphBase graph = GetGraph(0);
            if (model != null && graph != null && graph is VectorColorGraphBrush)
            {
                VectorColorGraphBrush linearGraph = graph as VectorColorGraphBrush;
                linearGraph.AreaBorder = new byte[(int)this.ActualHeight * (int)this.ActualWidth * 4];

                // The first four entries are -1 for the border and erase ranges. The remaining
                // entries are the brush diameter (radius*2), the packed RGB border color, and 1 or
                // 0 for a translucent border.
                int[] brushInfo =
                {
                    -1,//BorderMin
                    -1,//BorderMax
                    -1,//ErseMin
                    -1,//ErseMax
                    (int)linearGraph.BrushRadius*2,//BrushSize
                    (int)ParseRGB(this.AreaBorderBrush.Color),//AreaBorderBrush
                    this.IsShowTranslucentBrush ? 1 : 0,//isTranslucentBoarder（是否透明边框）
                };
                GraphCalculate_VideoVector_MaskAndBorder(ref linearGraph.VectorColorBrushMask[0], model.CurImageHeight, model.CurImageWidth,
                   brushInfo,
                   ref linearGraph.AreaBorder[0], (int)this.ActualHeight, (int)this.ActualWidth,
                   1,
                   ref linearGraph.IsAllErased[0]);

            }
        }
        /// <summary>
        /// Packs a color as 0xRRGGBB with alpha dropped. R=0x12, G=0x34, B=0x56 gives 0x123456.
        /// </summary>
        public UInt32 ParseRGB(Color color)
        {
            return Convert.ToUInt32(color.R) << 16 | Convert.ToUInt32(color.G) << 8 | Convert.ToUInt32(color.B);
        }
        public ColorGradeView ColorGradeView
        {
            get { return this.DataContext as ColorGradeView; }
        }
    }

    /// <summary>
    /// Mouse tool that creates the canvas's brush graph on the first left click and then keeps its
    /// newest point pair up to date while dragging. Cursors are cached per radius in _dic.
    /// </summary>
    class VectorColorDrawToolBrush : DrawToolBase
    {
        Dictionary<int, Cursor> _dic = new Dictionary<int, Cursor>();

        /// <summary>
        /// Copied into the graph on each mouse down, and used as the key for the cached cursor.
        /// </summary>
        public int BrushRadius = 10;
        public VectorColorDrawToolBrush()
        {
        }

        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            if (DrawCanvas == null) return;
            if (e.ChangedButton != MouseButton.Left)
                return;
            VectorColorDrawingCanvas canvas = DrawCanvas as VectorColorDrawingCanvas;
            System.Windows.Point position = Mouse.GetPosition(canvas);

            // With no brush graph at index 0, a new graph is created with one point. It is added,
            // selected as the last graph, and the mouse is captured so moves and the release still
            // reach this tool outside the canvas.
            if (!canvas.IsCanvasContainBrushGraph())
            {
                VectorColorGraphBrush graph = new VectorColorGraphBrush(canvas);
                graph.BrushRadius = BrushRadius;
                graph.AddPoint(position);
                canvas.AddGraph(graph);
                canvas.SelectGraph(canvas.GraphCount - 1);

                canvas.CaptureMouse();
            }
            else
            {
                GraphBase graph = canvas.GetSelectGraph();
                if (graph != null && graph is VectorColorGraphBrush)
                {
                    VectorColorGraphBrush colorGraphBrush = graph as VectorColorGraphBrush;
                    // With two or more points, the list behaves as a sliding pair: the last point
                    // moves to the second-to-last slot and the new position becomes last. For
                    // example, [A,B] plus a click at C gives [B,C], and the list does not grow.
                    // With one point, the position is appended.
                    if (colorGraphBrush.PointList.Count > 1)
                    {
                        colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 2] = colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1];
                        colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1] = position;
                    }
                    else
                    {
                        colorGraphBrush.AddPoint(position);
                    }
                    colorGraphBrush.BrushRadius = BrushRadius;
                }
            }
        }
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            VectorColorDrawingCanvas canvas = DrawCanvas as VectorColorDrawingCanvas;
            System.Windows.Point position = Mouse.GetPosition(DrawCanvas);
            GraphBase graphBrush = canvas.GetSelectGraph();

            // Points are updated only while the left button is held and the selected graph is a
            // brush graph. The update uses the same sliding pair as OnMouseDown.
            if (e.LeftButton == MouseButtonState.Pressed
                && graphBrush != null && graphBrush is VectorColorGraphBrush)
            {
                VectorColorGraphBrush colorGraphBrush = graphBrush as VectorColorGraphBrush;
                if (colorGraphBrush.PointList.Count > 1)
                {
                    colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 2] = colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1];
                    colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1] = position;
                }
                else
                {
                    colorGraphBrush.AddPoint(position);
                }
            }
        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            DrawCanvas.ReleaseMouseCapture();
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas == null)
                return;
            DrawCanvas.Cursor = GetBrushCursor();
        }

        /// <summary>
        /// Builds a cursor showing a white 2-pixel ring of BrushRadius around a transparent fill,
        /// with the hotspot at its center. For radius 10, the circle is centered at (11,11) in a
        /// 22×22 path. The result is cached per radius, so later calls with the same radius reuse
        /// it.
        /// </summary>
        private Cursor GetBrushCursor()
        {     
            if (_dic.ContainsKey(BrushRadius))
            {
                return _dic[BrushRadius];
            }

            EllipseGeometry geo = new EllipseGeometry(new Point(this.BrushRadius + 1, BrushRadius + 1), this.BrushRadius, BrushRadius);
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            path.Data = geo;
            path.Width = BrushRadius * 2 + 2;
            path.Height = BrushRadius * 2 + 2;
            path.Fill = new SolidColorBrush(Colors.Transparent);
            path.StrokeThickness = 2;
            path.Stroke = new SolidColorBrush(Colors.White);

            Cursor c = CursorHelper.CreateCursor(path, BrushRadius + 1, BrushRadius + 1, true);
            _dic.Add(BrushRadius, c);
            return c;
        }        
    }

    /// <summary>
    /// Mouse tool that never creates a graph. It only updates the point pair and radius of an
    /// already selected brush graph, using the same logic as the brush tool. It does not capture
    /// the mouse on press.
    /// </summary>
    class VectorColorDrawToolEraser : DrawToolBase
    {
        Dictionary<int, Cursor> _dic = new Dictionary<int, Cursor>();
        public int BrushRadius = 10;
       
        public VectorColorDrawToolEraser()
        {
        }

        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            if (DrawCanvas == null) return;
            if (e.ChangedButton != MouseButton.Left)
                return;
            VectorColorDrawingCanvas canvas = DrawCanvas as VectorColorDrawingCanvas;
            System.Windows.Point position = Mouse.GetPosition(canvas);

            // With no selected brush graph, the click does nothing.
            GraphBase graph = canvas.GetSelectGraph();
                if (graph != null && graph is VectorColorGraphBrush)
                {
                    VectorColorGraphBrush colorGraphBrush = graph as VectorColorGraphBrush;
                    if (colorGraphBrush.PointList.Count > 1)
                    {
                        colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 2] = colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1];
                        colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1] = position;
                    }
                    else
                    {
                        colorGraphBrush.AddPoint(position);
                    }
                    colorGraphBrush.BrushRadius = BrushRadius;
                }            
        }
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            VectorColorDrawingCanvas canvas = DrawCanvas as VectorColorDrawingCanvas;
            System.Windows.Point position = Mouse.GetPosition(DrawCanvas);
            GraphBase graphBrush = canvas.GetSelectGraph();

            // As in the brush tool, points are updated only while the left button is held and only
            // on a selected brush graph.
            if (e.LeftButton == MouseButtonState.Pressed
                && graphBrush != null && graphBrush is VectorColorGraphBrush)
            {
                VectorColorGraphBrush colorGraphBrush = graphBrush as VectorColorGraphBrush;
                if (colorGraphBrush.PointList.Count > 1)
                {
                    colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 2] = colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1];
                    colorGraphBrush.PointList[colorGraphBrush.PointList.Count - 1] = position;
                }
                else
                {
                    colorGraphBrush.AddPoint(position);
                }
            }
        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            DrawCanvas.ReleaseMouseCapture();
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas == null)
                return;
            DrawCanvas.Cursor = GetBrushCursor();
        }

        /// <summary>
        /// Same ring cursor as the brush tool's, cached in this tool's own dictionary keyed by
        /// radius.
        /// </summary>
        private Cursor GetBrushCursor()
        {
            if (_dic.ContainsKey(BrushRadius))
            {
                return _dic[BrushRadius];
            }

            EllipseGeometry geo = new EllipseGeometry(new Point(this.BrushRadius + 1, BrushRadius + 1), this.BrushRadius, BrushRadius);
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            path.Data = geo;
            path.Width = BrushRadius * 2 + 2;
            path.Height = BrushRadius * 2 + 2;
            path.Fill = new SolidColorBrush(Colors.Transparent);       
            path.StrokeThickness = 2;
            path.Stroke = new SolidColorBrush(Colors.White);
         
            Cursor c = CursorHelper.CreateCursor(path, BrushRadius + 1, BrushRadius + 1, true);
            _dic.Add(BrushRadius, c);
           return  c;
        }      
    }

    /// <summary>
    /// Base for graphs on the vector color canvas. It keeps the canvas passed to its constructor
    /// and exposes it read-only.
    /// </summary>
    abstract class VectorColorGraphBase : GraphBase
    {
        private DrawingCanvasBase _parentDrawingCanvas = null;
        public VectorColorGraphBase(DrawingCanvasBase parent)
        {
            _parentDrawingCanvas = parent;
        }
        public DrawingCanvasBase ParentDrawingCanvas
        {
            get { return _parentDrawingCanvas; }
        }
    }
}
