/*
 * Wraps a COM project model for DVD menus. It loads a template into a project object and tracks
 * which menu, main or chapter, is current. It exposes that menu's buttons, texts, overlays,
 * groups, background and background audio to a screen-pixel UI. Nearly every member re-reads
 * CurrentMenu, so changing CurrentMenuMode redirects all later edits. Positions and sizes are
 * converted between a canvas set by setCanvasSize and the model's -1..1 space, whose y axis points
 * up. Edits are bracketed by BeginUndo and EndUndo, which, with Undo and Redo, keep a modification
 * counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyDVDUtility;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Documents;
using DVDTitleAuthor.Utility;
using Cyrofen.MyDVDApp.Utility.General;

namespace MyDVDProjectDataMgr {
    /// <summary>
    /// Holds at most one project at a time in m_projectData. LoadTemplate replaces it and Uninit
    /// clears it. setCanvasSize must be given nonzero values before any screen-to-model conversion,
    /// because those conversions divide by m_width and m_height.
    /// </summary>
    public class CDVDProjectDataMgr {

        /// <summary>
        /// Loaded project. It is null until LoadTemplate(string) succeeds and again after Uninit.
        /// Most members check it and return false, null or 0 when it is absent.
        /// </summary>
        private DSProjectData.CDSProjectData m_projectData;
        /// <summary>
        /// Created with the instance. Template loading, element creation and deletion, and
        /// background and audio changes are all routed through this proxy.
        /// </summary>
        private DSProjectUtilitiesCOMLib.CDSProjectUtilitiesProxy m_projectUtilitiesProxy = new DSProjectUtilitiesCOMLib.CDSProjectUtilitiesProxyClass();
        /// <summary>
        /// Starts at the enum's default value. CurrentMenu returns null unless this is MainMenu or
        /// ChapterMenu.
        /// </summary>
        private MenuMode m_currentMenuMode;

        /// <summary>
        /// Canvas size in screen pixels. Every model/screen conversion scales by these two values.
        /// </summary>
        private float m_width;
        private float m_height;

        /// <summary>
        /// Incremented by a committed EndUndo and by Redo, decremented by Undo, and reset to 0 by
        /// LoadTemplate(string) and Uninit. Callers may also overwrite it through ModifyCount.
        /// </summary>
        private int m_modifyCount;

        #region Native method and struct declaration
        /// <summary>
        /// GDI entry points that GetTextWidthAndHeight uses to measure a string on a display device
        /// context.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern IntPtr CreateDC(string driverName, string deviceName, string output, IntPtr lpinitData);
        [DllImport("gdi32.dll")]
        static extern bool DeleteDC(IntPtr DC);
        [DllImport("gdi32.dll")]
        static extern IntPtr CreateFont(
                        int nHeight,               // height of font
                        int nWidth,                // average character width
                        int nEscapement,           // angle of escapement
                        int nOrientation,          // base-line orientation angle
                        int nWeight,               // font weight
                        int bItalic,               // italic attribute option
                        int bUnderline,            // underline attribute option
                        int cStrikeOut,            // strikeout attribute option
                        int nCharSet,            // character set identifier
                        int nOutPrecision,         // output precision
                        int nClipPrecision,        // clipping precision
                        int nQuality,              // output quality
                        int nPitchAndFamily,       // pitch and family
                        string fontFamily         // typeface name
                        );

        [DllImport("gdi32.dll")]
        static extern bool SelectObject(IntPtr DC, IntPtr obj);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        static extern bool DeleteObject(IntPtr obj);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        static extern bool GetTextExtentPoint32(IntPtr hdc,string s,int len,out SIZE size);

        /// <summary>
        /// Matches the Win32 SIZE layout that GetTextExtentPoint32 fills: cx is the width and cy is
        /// the height, in device units.
        /// </summary>
        struct SIZE
        {

            public int cx;
            public int cy;

        }
        #endregion

        /// <summary>
        /// Reference canvas for measured text sizes. GetTextBoundingRect and GetTextWidthAndHeight
        /// multiply a measured size by m_width / 1037 and m_height / 583. For example, 100 px
        /// measured on a 720-wide canvas becomes about 69.4.
        /// </summary>
        private const float TEXT_DEFAULT_CANVAS_W = 1037.0f;
        private const float TEXT_DEFAULT_CANVAS_H = 583.0f;
        /// <summary>
        /// Intermediate pixel space for text extents. A model extent is first scaled into this
        /// space, then _TextPixelSizeWToCanvasW/H rescale it to the canvas. These fields are
        /// static, so every instance shares them.
        /// </summary>
        private static float m_textPixelSizeW = 640.0f;
        private static float m_textPixelSizeH = 480.0f;

        /// <summary>
        /// Step sizes, in model units, that _CalcNewTextPosition uses to stagger new texts. The
        /// full model width and height are each 2.
        /// </summary>
        private const float ADD_TEXT_OFFSET_X = 0.03f;
        private const float ADD_TEXT_OFFSET_Y = 0.05f;

        /// <summary>
        /// True from a successful BeginUndo until the next EndUndo. While it is set, a second
        /// BeginUndo is refused.
        /// </summary>
        private bool _isUndoState;

        #region Constructor
        /// <summary>
        /// Does nothing beyond creating the proxy field. No project exists until
        /// LoadTemplate(string) is called.
        /// </summary>
        public CDVDProjectDataMgr()
            : base()
        {                        
        }
        #endregion

        #region Getter and Setter
        public DSProjectData.CDSProjectData ProjectData
        {
            get
            {
                return this.m_projectData;
            }
        }

        public int ModifyCount {
            get { return m_modifyCount; }
            set { m_modifyCount = value; }
        }

        /// <summary>
        /// Queries the proxy again on every read, so members that read this property several times
        /// make several proxy calls. Returns null when no project is loaded or when the mode is
        /// neither menu.
        /// </summary>
        public DSProjectData.CDSMenu CurrentMenu {
            get {
                switch (CurrentMenuMode)
                {
                case MenuMode.MainMenu:
                    return (DSProjectData.CDSMenu) GetMainMenu();
                case MenuMode.ChapterMenu:
                    return (DSProjectData.CDSMenu) GetChapterMenu();
                default:
                    return null;
                }
            }
        }
        /// <summary>
        /// Only stores the mode. Nothing is reloaded; the next read of CurrentMenu simply resolves
        /// the other menu.
        /// </summary>
        public MenuMode CurrentMenuMode
        {
            get
            {
                return m_currentMenuMode;
            }
            set
            {
                if (m_currentMenuMode != value)
                {
                    m_currentMenuMode = value;
                }
            }                
        }

        /// <summary>
        /// Stores the flag as 1 or 0 on the current menu. Returns false and changes nothing when
        /// there is no current menu.
        /// </summary>
        public bool SetMenuBackgroundAudioMute(bool mute)
        {
            DSProjectData.IDSMenu dsMenu = CurrentMenu;
            if (dsMenu == null)
                return false;
            dsMenu.BackgroundAudioMute = Convert.ToInt32(mute);
            return true;
        }

        /// <summary>
        /// Returns false both when the audio is not muted and when there is no current menu, so a
        /// caller cannot tell the two cases apart.
        /// </summary>
        public bool GetMenuBackgroundAudioMute()
        {
            DSProjectData.IDSMenu dsMenu = CurrentMenu;
            if (dsMenu == null)
                return false;
            return Convert.ToBoolean(dsMenu.BackgroundAudioMute);
        }

        /// <summary>
        /// Same pattern as the audio mute: the flag is written as 1 or 0, and the method returns
        /// false without a current menu.
        /// </summary>
        public bool SetMenuBackgroundMute(bool mute)
        {
            DSProjectData.IDSMenu dsMenu = CurrentMenu;
            if (dsMenu == null)
                return false;
            dsMenu.BackgroundMute = Convert.ToInt32(mute);
            return true;
        }

        /// <summary>
        /// Nonzero BackgroundMute reads as true. Without a current menu the result is false.
        /// </summary>
        public bool GetMenuBackgroundMute()
        {
            DSProjectData.IDSMenu dsMenu = CurrentMenu;
            if (dsMenu == null)
                return false;
            return Convert.ToBoolean(dsMenu.BackgroundMute);
        }

        #endregion

        #region Interface

        #region project & template method
        /// <summary>
        /// Always builds a fresh project object and loads the theme into it, replacing whatever the
        /// caller's reference held. m_projectData is not touched. Returns false only for a missing
        /// proxy or an empty path.
        /// </summary>
        public bool LoadTemplate(string strTemplatePath, ref DSProjectData.CDSProjectData projectDataObj)
        {
           
            if (m_projectUtilitiesProxy == null || String.IsNullOrEmpty(strTemplatePath))
            {
                return false;
            }
            
            projectDataObj = new DSProjectData.CDSProjectDataClass();
            // The third argument is passed as 1 through Convert.ToInt32(true).
            this.m_projectUtilitiesProxy.LoadTheme(projectDataObj,strTemplatePath, Convert.ToInt32(true));
            return true;
        }

        /// <summary>
        /// Loads into a temporary object first, so a rejected path leaves the current project
        /// untouched. Only after that is the old project cleared and the new one installed, with
        /// the modify count reset.
        /// </summary>
        public bool LoadTemplate(string strTemplatePath)
        {
            DSProjectData.CDSProjectData tempData = null;
            if (!LoadTemplate(strTemplatePath, ref tempData))
                return false;
           
            // Uninit must run before the assignment so that the previous project's Clear is called
            // and not simply dropped.
            Uninit();
            m_projectData = tempData;
            m_modifyCount = 0;
            return true;
        }

        /// <summary>
        /// Renames title-tagged texts of the given menu, including the titles bound to its buttons,
        /// using a 1-based command index. For example, format "Chapter {0}" with CommandIndex 2
        /// yields "Chapter 3". Texts with a negative CommandIndex keep their string.
        /// </summary>
        public void SetRootMenuTitleText(DSProjectData.IDSMenu menu, string format)
        {
            List<DSProjectData.IDSMenuText> list = new List<DSProjectData.IDSMenuText>();
            this.GetAllTexts(list, menu);
            foreach (var item in list)
            {
                if (item.Tag == (uint)TextTag.TextTagMenuTitle && item.CommandIndex >= 0)
                {
                    item.String = String.Format(format, item.CommandIndex + 1);
                }
            }
        }

        /// <summary>
        /// Returns false if any argument is null. Otherwise the proxy applies the source main and
        /// chapter menus onto the currently loaded project.
        /// </summary>
        public bool ApplyTemplate(DSProjectData.CDSProjectData srcProjectDataObj,DSProjectData.IDSMenu srcMainMenu,DSProjectData.IDSMenu srcChapMenu)
        {

            if (srcProjectDataObj == null || srcMainMenu == null || srcChapMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.ApplyNativeTemplate(this.m_projectData, srcMainMenu, srcChapMenu);
                     
            return true;
        }

        /// <summary>
        /// Clears and drops the project and resets the modify count. Calling it again with no
        /// project only resets the count; it always returns true.
        /// </summary>
        public bool Uninit()
        {
            if (m_projectData != null)
            {
                m_projectData.Clear();
                m_projectData = null;
            }
            
            m_modifyCount = 0;
            return true;
        }
        #endregion

        #region project pre set attribute
        /// <summary>
        /// Must be set before any screen/model conversion. For a 720 x 480 canvas, model x = -1
        /// maps to pixel 0 and x = 1 maps to pixel 720.
        /// </summary>
        public void setCanvasSize(float width, float height)
        {
            m_width = width;
            m_height = height;
        }

        public void getCanvasSize(out float width, out float height)
        {
            width = m_width;
            height = m_height;
        }

        #endregion    

        #region button api
        /// <summary>
        /// Appends, without clearing, the current menu's buttons; button indexes are 1-based.
        /// Returns the menu's ButtonCount, not list.Count, so earlier items in the list are not
        /// counted. CurrentMenu is re-read on every iteration.
        /// </summary>
        public uint GetAllButtons(List<DSProjectData.IDSMenuButton> list)
        {
            uint uiCount = 0;
            if (CurrentMenu != null)
            {

                uiCount = (uint)CurrentMenu.ButtonCount;

                for (int i = 0; i < (int)uiCount; ++i)
                {
                    list.Add((DSProjectData.IDSMenuButton)CurrentMenu.GetButton(i + 1));
                }
            }

            return uiCount;
        }

        /// <summary>
        /// Fills a screen-space center and size for a button. If the button has a normal overlay,
        /// its size is converted with the overlay media's aspect ratio. Otherwise, a bound title
        /// text is measured as text. Otherwise, the button's plain width and height are scaled to
        /// the canvas. The button position is converted as a point and written to center.
        /// </summary>
        public void GetButtonBoundingRect(DSProjectData.IDSMenuButton button, ref System.Windows.Point center, ref System.Windows.Size size,out float rotation)
        {
            rotation = 0.0f;
            if (button == null) return;

            DSProjectData.FloatPoint leftTopP = new DSProjectData.FloatPoint();
            float width, height;

            // Looks up the normal-state, default-source overlay. Its presence decides which of the
            // three branches below runs.
            DSProjectData.IDSMenuOverlay overlay = this._GetButtonOverlay(button, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
            DSProjectData.IDSMenuText title = GetButtonTitleText(button);

            if (overlay != null)
            {
                button.GetPosition(out leftTopP.x, out leftTopP.y);
                button.GetWidthHeight(out width, out height);
                int w, h;
                overlay.TryGetSourceMediaSize(out w, out h);
                // Aspect ratio of the overlay's media. For example, 1920 x 1080 gives about 1.78,
                // which the aspect-aware conversions compare with the canvas ratio.
                float scale = (float)w / h;
                // Math.Abs is needed because the height conversion negates, and a negative model
                // size would otherwise produce a negative screen size.
                size.Width = Math.Abs(_ModelToScreenWidth(width, height, scale));
                size.Height = Math.Abs(_ModelToScreenHeight(width, height, scale));

                DSProjectData.FloatPoint sp = _ModelToScreenPoint(leftTopP);

                center.X = sp.x;
                center.Y = sp.y;
                rotation = button.Rotation;
            }

            else if (title != null)
            {
                // A button with no overlay but a bound title text takes the text's measured bounds
                // and rotation instead.
                GetTextBoundingRect(title, ref center, ref size,out rotation);
            }
            else
            {
                button.GetPosition(out leftTopP.x, out leftTopP.y);
                button.GetWidthHeight(out width, out height);
                size.Width = Math.Abs(_ModelToScreenWidth(width));
                size.Height = Math.Abs(_ModelToScreenHeight(height));

                DSProjectData.FloatPoint sp = _ModelToScreenPoint(leftTopP);

                center.X = sp.x;
                center.Y = sp.y;
                rotation = button.Rotation;
            }

        }

        /// <summary>
        /// Returns null when the button is null or when its bound object is not a menu text.
        /// </summary>
        public DSProjectData.IDSMenuText GetButtonTitleText(DSProjectData.IDSMenuButton button)
        {
            DSProjectData.IDSMenuText text = null;
            if (button != null)
            {
                text = button.GetButtonBindText() as DSProjectData.IDSMenuText;
            }

            return text;
        }

        /// <summary>
        /// The proxy answers with an integer, and any nonzero value becomes true.
        /// </summary>
        public bool IsStillImage(string path)
        {
            return Convert.ToBoolean(m_projectUtilitiesProxy.IsStillImage(path));
        }
        // 按钮的象
        public string GetButtonSource(DSProjectData.IDSMenuButton button)
        {
            // Returns an empty string, not null, when the button is null or has no normal-state
            // default-source overlay.
            DSProjectData.IDSMenuOverlay dsOverlayObj = this._GetButtonOverlay(button, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
            if (dsOverlayObj == null)
            {
                return "";
            }            
            return dsOverlayObj.Source;            
        }

        public DSProjectData.IDSMenuOverlay GetButtonBindOverlay(DSProjectData.IDSMenuButton button)
        {
            return this._GetButtonOverlay(button, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
        }

        /// <summary>
        /// The proxy fills a pixel pointer and a width and height. If the pointer or either
        /// dimension is zero, the method returns null. Otherwise it copies w * h * 4 bytes into a
        /// new premultiplied-ARGB bitmap.
        /// </summary>
        public System.Drawing.Bitmap GetOverlayThumbnail(DSProjectData.IDSMenuOverlay overlay)
        {
            if (overlay == null)
                return null;

            IntPtr pData = System.IntPtr.Zero;
            int w = 0, h = 0;
            overlay.ExtractThumbnail(ref pData,ref w, ref h);

            if (pData == IntPtr.Zero || w == 0 || h == 0)
            {
                return null;
            }
            return GetBitmapFromBinaryData(pData, w, h);
        }

        /// <summary>
        /// Returns the thumbnail of the button's normal-state overlay, or null when the button has
        /// no such overlay.
        /// </summary>
        public System.Drawing.Bitmap GetButtonThumbnail(DSProjectData.IDSMenuButton button)
        {
            DSProjectData.IDSMenuOverlay overlay = this._GetButtonOverlay(button, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
            return GetOverlayThumbnail(overlay);
        }

        /// <summary>
        /// Reads the selected-state overlay's source. Returns an empty string for a null button or
        /// when no selected overlay exists.
        /// </summary>
        public string GetButtonHightSource(DSProjectData.IDSMenuButton button)
        {
            string source = "";
            if (button == null)
            {
                return source;
            }

            DSProjectData.IDSMenuOverlay dsOverlayObj = this._GetButtonOverlay(button, DSProjectData.OverlayHighlight.OVERLAY_STATE_SELECTED, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
            if (dsOverlayObj != null)
            {
                source = dsOverlayObj.Source;
            }
            return source;
        }

        /// <summary>
        /// Returns null for a path that does not exist on disk. Otherwise the proxy builds a
        /// detached button from the XML file, which SetNavButtonStyle uses as a style sample.
        /// </summary>
        public DSProjectData.IDSMenuButton GetButtonFromXml(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            return m_projectUtilitiesProxy.GetButtonFromXml(filePath) as DSProjectData.IDSMenuButton;
        }

        #endregion

        #region text api
        /// <summary>
        /// Same as the two-argument overload, applied to the current menu.
        /// </summary>
        public uint GetAllTexts(List<DSProjectData.IDSMenuText> list)
        {
            return GetAllTexts(list, CurrentMenu);
        }

        /// <summary>
        /// Flattens a menu's texts: standalone text elements plus each button's bound title, in
        /// element order. Overlays are skipped. Items are appended, so the returned list.Count
        /// includes anything the list already held.
        /// </summary>
        public uint GetAllTexts(List<DSProjectData.IDSMenuText> list, DSProjectData.IDSMenu menu)
        {
            List<DSProjectData.IDSMenuElement> allEles = new List<DSProjectData.IDSMenuElement>();

            GetAllElements(allEles, menu);
            foreach (var item in allEles)
            {
                if (item is DSProjectData.IDSMenuText)
                {
                    list.Add(item as DSProjectData.IDSMenuText);
                }
                else if (item is DSProjectData.IDSMenuButton)
                {
                    DSProjectData.IDSMenuText title = GetButtonTitleText(item as DSProjectData.IDSMenuButton);
                    if (title != null)
                    {
                        list.Add(title);
                    }
                }
            }
            return (uint)list.Count;
        }

        /// <summary>
        /// The center comes from the model extent converted to screen. The size comes from a WPF
        /// FormattedText layout at the text's height, font and style flags, rescaled from the 1037
        /// x 583 reference canvas. The size therefore follows the string's rendered extent, not the
        /// stored extent.
        /// </summary>
        public void GetTextBoundingRect(DSProjectData.IDSMenuText text,ref System.Windows.Point pt,ref System.Windows.Size sz,out float rotation)
        {
            rotation = 0.0f;
            if (text == null)
            {
                return;
            }

            DSProjectData.FloatRect rect = text.GetExtent();
            rect = _ModelToScreenRect(rect);
            pt.X = (rect.fLeft + rect.fRight) / 2;
            pt.Y = (rect.fTop + rect.fBottom) / 2;

            // pixelsPerDip is 1, so the measured Width and Height are in device-independent units
            // at the text's stored height.
            FormattedText formattedText = new FormattedText(text.String, System.Globalization.CultureInfo.CurrentUICulture, System.Windows.FlowDirection.LeftToRight, new Typeface(text.Font), text.height, System.Windows.Media.Brushes.Black, 1d);
            if (this.IsTextBlod(text))
            {
                formattedText.SetFontWeight(FontWeights.Bold);
            }
            if (this.IsTextItalic(text))
            {
                formattedText.SetFontStyle(FontStyles.Italic);
            }
            if (this.IsTextUnderLine(text))
            {
                formattedText.SetTextDecorations(TextDecorations.Underline);
            }
            // For example, a measured width of 200 on a 720-wide canvas gives 200 * 720 / 1037,
            // about 138.9.
            sz.Width = (formattedText.Width * m_width) / TEXT_DEFAULT_CANVAS_W;
            sz.Height = (formattedText.Height * m_height) / TEXT_DEFAULT_CANVAS_H;

            rotation = text.Rotation;
        }

        /// <summary>
        /// Without char-wrap, both center and size come from the model extent. With char-wrap, the
        /// width comes from the text box width instead, and a box width of 0 falls back to the
        /// extent width. Either way the results are screen pixels and the rotation is copied from
        /// the text.
        /// </summary>
        public void GetTextActualRect(DSProjectData.IDSMenuText text, ref System.Windows.Point pt, ref System.Windows.Size sz, out float rotation)
        {
            rotation = 0.0f;
            if (text == null)
            {
                return;
            }

            if (text.Justify != (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CHAR_WRAP)
            {
                    DSProjectData.FloatRect rect = text.GetExtent();
                DSProjectData.FloatRect rcScreen = _ModelToScreenRect(rect);
                pt.X = (rcScreen.fLeft + rcScreen.fRight) / 2;
                pt.Y = (rcScreen.fTop + rcScreen.fBottom) / 2;

                // Model width goes to text-pixel space first. For example, 0.5 gives 0.5 * 640 / 2
                // = 160, and the next step rescales that to the canvas: 160 / 640 * 720 = 180.
                sz.Width = Math.Abs(_ModelToScreenWidth(rect.fRight - rect.fLeft, m_textPixelSizeW));
                sz.Height = Math.Abs(_ModelToScreenHeight(rect.fBottom - rect.fTop, m_textPixelSizeH));

                // The two steps together equal a direct model-to-canvas scale, so the intermediate
                // 640 x 480 space does not change the final pixel size.
                sz.Width = _TextPixelSizeWToCanvasW((float)sz.Width);
                sz.Height = _TextPixelSizeHToCanvasH((float)sz.Height);
            }
            else
            {
                DSProjectData.FloatRect rect = text.GetExtent();
                DSProjectData.FloatRect rcScreen = _ModelToScreenRect(rect);
                pt.X = (rcScreen.fLeft + rcScreen.fRight) / 2;
                pt.Y = (rcScreen.fTop + rcScreen.fBottom) / 2;

                float width = text.GetTextBoxWidth();
                // A stored box width of 0 means none is set. The screen extent's width is used in
                // that case; otherwise the stored model width is scaled to the canvas.
                width = (width == 0.0f ? rcScreen.fRight - rcScreen.fLeft : _ModelToScreenWidth(width));

                sz.Width = Math.Abs(width);
                sz.Height = Math.Abs(rcScreen.fBottom - rcScreen.fTop);
            }
            rotation = text.Rotation;
        }

        /// <summary>
        /// The proxy creates the text in the current menu. SelectedStyleId -1 marks it as not
        /// following a preset style, and the text is then offset so repeated additions do not stack
        /// on one spot.
        /// </summary>
        public DSProjectData.IDSMenuText AddText(string sText)
        {


            DSProjectData.IDSMenuText tempText = m_projectUtilitiesProxy.AddTextObject(m_projectData, CurrentMenu, sText) as DSProjectData.IDSMenuText;

            if (tempText == null)
            {
                return null;
            }

            tempText.SelectedStyleId = -1;
            _CalcNewTextPosition(tempText);

            return tempText;
        }

        /// <summary>
        /// Measures the bounding width before and after changing the string, then shifts the
        /// position by half the change. Left-justified texts move one way and right-justified texts
        /// the other; centered and wrapping texts keep their position. For example, growing from
        /// 100 to 140 px on a 720 canvas gives a 20 px, or about 0.056 model-unit, shift.
        /// </summary>
        public void SetTextString(DSProjectData.IDSMenuText text, string sText)
        {
            if (text == null)
            {
                return;
            }

            System.Windows.Point oldCenter = new System.Windows.Point(0.0, 0.0), newCenter = new System.Windows.Point(0.0, 0.0);
            System.Windows.Size oldBoundingSize = new System.Windows.Size(0.0, 0.0), newBoundingSize = new System.Windows.Size(0.0, 0.0);
            float rotation = 0.0f;
            GetTextBoundingRect(text, ref oldCenter, ref oldBoundingSize, out rotation);

            
            text.String = sText;

            GetTextBoundingRect(text, ref newCenter, ref newBoundingSize, out rotation);

            // Half the screen-width change is converted to model units; the same amount is added
            // or subtracted depending on the justification.
            float horizonalOffset = _ScreenToModelWidth((float)(newBoundingSize.Width - oldBoundingSize.Width) / 2);
            float top, left;
            text.GetPosition(out left, out top);

            switch (text.Justify)
            {
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_LEFT:
                    text.SetPosition(left + horizonalOffset, top);
                    break;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_RIGHT:
                    text.SetPosition(left - horizonalOffset, top);
                    break;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CHAR_WRAP:
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_WORDWRAP:
                    break;
                default:
                    break;
                    
            }
        }
        /// <summary>
        /// Deletes only texts whose IsEditable flag is set, identifying each through the proxy by
        /// its ID widened to ulong. Non-editable texts in the list are silently kept.
        /// </summary>
        public void DeleteText(List<DSProjectData.IDSMenuText> texts)
        {
            if (texts.Count == 0)
            {
                return;
            }

            for (int i = 0; i < texts.Count; i++)
            {
                if (IsTextEditable(texts[i]))
                {
                    m_projectUtilitiesProxy.DeleteElement(m_projectData, (ulong)texts[i].ID);
                }
            }
        }

        /// <summary>
        /// Non-submenu texts get the font directly and lose their preset style link. Any single
        /// submenu text in the selection instead causes every submenu text of the current menu to
        /// be updated, keeping them uniform.
        /// </summary>
        public void SetTextFont(List<DSProjectData.IDSMenuText> texts, string sFont)
        {
            if (texts.Count == 0)
            {
                return;
            }

            bool hasSubMenuText = false;
            foreach (var item in texts)
            {
                if (item.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    hasSubMenuText = true;
                    continue;
                }

                item.Font = sFont;
                item.SelectedStyleId = -1;
            }

            if (hasSubMenuText)
            {
                List<DSProjectData.IDSMenuText> subMenuTextList = this.GetAllSubMenuText();
                foreach (var item in subMenuTextList)
                {
                    item.Font = sFont;
                    item.SelectedStyleId = -1;
                }
            }
        }

        /// <summary>
        /// Splits the focus-state color with red in the lowest byte. For example, 0x00336699 gives
        /// r = 0x99, g = 0x66 and b = 0x33. The return value is the color with its top byte masked
        /// off. A null text yields 0 and zeroed outputs.
        /// </summary>
        public uint GetTextColorRGB(DSProjectData.IDSMenuText text, out byte r, out byte g, out byte b)
        {
            r = g = b = 0;
            if (text == null)
            {
                return 0;
            }

            uint uiColor = text.GetColor(DSProjectData.TextColor.TEXT_COLOR_FOCUS);
            r = (byte)(uiColor & 0x000000ff);
            g = (byte)((uiColor & 0x0000ff00) >> 8);
            b = (byte)((uiColor & 0x00ff0000) >> 16);

            return (uiColor & 0x00ffffff);
        }

        /// <summary>
        /// Same focus-color read without splitting. The top byte is cleared, so only the 24 color
        /// bits are returned.
        /// </summary>
        public uint GetTextColorRGB(DSProjectData.IDSMenuText text)
        {
            if (text == null)
            {
                return 0;
            }

            uint uiColor = text.GetColor(DSProjectData.TextColor.TEXT_COLOR_FOCUS);

            return (uiColor & 0x00ffffff);
        }

       

        /// <summary>
        /// Writes one color into the focus, default and selected states so that the text looks the
        /// same in every highlight state. It then clears the preset style link. Submenu texts
        /// follow the same all-or-none rule as SetTextFont.
        /// </summary>
        public void SetTextColor(List<DSProjectData.IDSMenuText> texts, uint rgb)
        {
            if (texts.Count == 0)
            {
                return;
            }

            bool hasSubMenuText = false;
            foreach (var item in texts)
            {
                if (item.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    hasSubMenuText = true;
                    continue;
                }

                item.SetColor(DSProjectData.TextColor.TEXT_COLOR_FOCUS, rgb);
                item.SetColor(DSProjectData.TextColor.TEXT_COLOR_DEFAULT, rgb);
                item.SetColor(DSProjectData.TextColor.TEXT_COLOR_SELECTED, rgb);

                item.SelectedStyleId = -1;
            }

            if (hasSubMenuText)
            {
                List<DSProjectData.IDSMenuText> subMenuTextList = this.GetAllSubMenuText();
                foreach (var item in subMenuTextList)
                {
                    item.SetColor(DSProjectData.TextColor.TEXT_COLOR_FOCUS, rgb);
                    item.SetColor(DSProjectData.TextColor.TEXT_COLOR_DEFAULT, rgb);
                    item.SetColor(DSProjectData.TextColor.TEXT_COLOR_SELECTED, rgb);
                    item.SelectedStyleId = -1;
                }
            }
        }
        /// <summary>
        /// Stores the size in the text's height field as an int. SetTextFontSize does not touch
        /// SelectedStyleId, unlike the other setters.
        /// </summary>
        public void SetTextFontSize(List<DSProjectData.IDSMenuText> texts, uint size)
        {
            if (texts.Count == 0)
            {
                return;
            }

            bool hasSubMenuText = false;
            foreach (var text in texts)
            {
                if (text.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    hasSubMenuText = true;
                    continue;
                }

                text.height = (int)size;
            }

            if (hasSubMenuText)
            {
                List<DSProjectData.IDSMenuText> subMenuTextList = this.GetAllSubMenuText();
                foreach (var item in subMenuTextList)
                {
                    item.height = (int)size;
                }
            }
        }

        /// <summary>
        /// Applies a preset style to the selection. Submenu texts trigger a pass over every submenu
        /// text of the current menu, as with the other setters.
        /// </summary>
        public void SetTextTemplate(List<DSProjectData.IDSMenuText> texts, Cyrofen.MyDVDApp.Utility.General.TextStyleItem textStyleItem)
        {
            if (texts.Count == 0)
            {
                return;
            }

            bool hasSubMenuText = false;
            foreach (var text in texts)
            {
                if (text.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    hasSubMenuText = true;
                    continue;
                }

                this.SetTextTemplateInternal(text, textStyleItem);
            }

            if (hasSubMenuText)
            {
                List<DSProjectData.IDSMenuText> subMenuTextList = this.GetAllSubMenuText();
                foreach (var item in subMenuTextList)
                {
                    this.SetTextTemplateInternal(item, textStyleItem);
                }
            }
        }

        /// <summary>
        /// Copies the preset's color into all three color states, along with its font family and
        /// id. Keeping StyleId here, instead of -1, is what marks the text as following that
        /// preset.
        /// </summary>
        private void SetTextTemplateInternal(DSProjectData.IDSMenuText text, Cyrofen.MyDVDApp.Utility.General.TextStyleItem textStyle)
        {

            text.Style = textStyle.FontItalicStyle;
            text.Style = textStyle.FontBlodStyle;
            text.Style = textStyle.FontUnderlineStyle;

            text.SetColor(DSProjectData.TextColor.TEXT_COLOR_FOCUS, textStyle.FontColor);
            text.SetColor(DSProjectData.TextColor.TEXT_COLOR_DEFAULT, textStyle.FontColor);
            text.SetColor(DSProjectData.TextColor.TEXT_COLOR_SELECTED, textStyle.FontColor);

            text.Font = textStyle.FontFamily;
            text.SelectedStyleId = textStyle.StyleId;
        }
        /// <summary>
        /// The value is a bit mask that IsTextBlod, IsTextItalic and IsTextUnderLine test bit by
        /// bit. Setting it directly detaches the text from any preset.
        /// </summary>
        public void SetTextStyle(List<DSProjectData.IDSMenuText> texts, uint style)
        {
            if (texts.Count == 0)
            {
                return;
            }

            bool hasSubMenuText = false;
            foreach (var text in texts)
            {
                if (text.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    hasSubMenuText = true;
                    continue;
                }

                text.Style = style;
                text.SelectedStyleId = -1;
            }

            if (hasSubMenuText)
            {
                List<DSProjectData.IDSMenuText> subMenuTextList = this.GetAllSubMenuText();
                foreach (var item in subMenuTextList)
                {
                    item.Style = style;
                    item.SelectedStyleId = -1;
                }
            }
        }

        /// <summary>
        /// Stores the flag as uint. GetTextAligment, SetTextString and the text-box helpers all
        /// branch on this value.
        /// </summary>
        public void SetTextJustify(List<DSProjectData.IDSMenuText> texts, DSProjectData.TextJustifyFlags flags)
        {
            if (texts.Count == 0)
            {
                return;
            }

            bool hasSubMenuText = false;
            foreach (var text in texts)
            {
                if (text.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    hasSubMenuText = true;
                    continue;
                }

                text.Justify = (uint)flags;
            }

            if (hasSubMenuText)
            {
                List<DSProjectData.IDSMenuText> subMenuTextList = this.GetAllSubMenuText();
                foreach (var item in subMenuTextList)
                {
                    item.Justify = (uint)flags;
                }
            }
        }

        /// <summary>
        /// Null counts as not editable. Any nonzero IsEditable counts as editable.
        /// </summary>
        public bool IsTextEditable(DSProjectData.IDSMenuText text)
        {
            if (text == null)
            {
                return false;
            }

            return (text.IsEditable != 0);
        }
		
        /// <summary>
        /// Tests one bit of Style. The text must not be null, since there is no check here.
        /// </summary>
        public bool IsTextUnderLine(DSProjectData.IDSMenuText text)
        {
            return ((text.Style & (uint)DSProjectData.TextStyle.TEXT_STYLE_UNDERLINE) != 0);
        }

        /// <summary>
        /// Tests the bold bit of Style. As with the other style tests, the caller must pass a
        /// non-null text.
        /// </summary>
        public bool IsTextBlod(DSProjectData.IDSMenuText text)
        {
            return ((text.Style & (uint)DSProjectData.TextStyle.TEXT_STYLE_BOLD) != 0);
        }

        public bool IsTextItalic(DSProjectData.IDSMenuText text)
        {
            return ((text.Style & (uint)DSProjectData.TextStyle.TEXT_STYLE_ITALIC) != 0);
        }

        /// <summary>
        /// Maps justify flags to WPF alignment. Char-wrap becomes Justify, while word-wrap, unknown
        /// values and a null text all become Left.
        /// </summary>
        public TextAlignment GetTextAligment(DSProjectData.IDSMenuText text)
        {
            if (text == null)
            {
                return System.Windows.TextAlignment.Left;
            }
            switch (text.Justify)
            {
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_LEFT:
                    return System.Windows.TextAlignment.Left;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_RIGHT:
                    return System.Windows.TextAlignment.Right;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CENTER:
                    return System.Windows.TextAlignment.Center;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CHAR_WRAP: 
                    return System.Windows.TextAlignment.Justify;
                default:
                    return System.Windows.TextAlignment.Left;
            }
        }

        /// <summary>
        /// Collects the submenu-typed texts of the current menu, button titles included. The
        /// setters use this list to apply a change to every submenu text at once.
        /// </summary>
        public List<DSProjectData.IDSMenuText> GetAllSubMenuText()
        {
            List<DSProjectData.IDSMenuText> subMenu = new List<DSProjectData.IDSMenuText>();
            List<DSProjectData.IDSMenuText> texts = new List<DSProjectData.IDSMenuText>();
            this.GetAllTexts(texts);
            foreach (var item in texts)
            {
                if (item.TextType == DSProjectData.TextType.TEXT_TYPE_SUBMENU)
                {
                    subMenu.Add(item);
                }
            }

            return subMenu;
        }
        #endregion

        #region elements public interface
        /// <summary>
        /// Counts the standalone texts the current menu holds at this point. The new text is then
        /// moved left by 0.03 and down by 0.05 model units per count, cycling every 19. After each
        /// full cycle, x shifts right by 0.03, wrapping to 0 past 1.0. For example, a count of 1
        /// gives (-0.03, -0.05), and a count of 20 gives (0, -0.05).
        /// </summary>
        private void _CalcNewTextPosition(DSProjectData.IDSMenuText menuText)
        {
            int nTextCount = 0;

            List<DSProjectData.IDSMenuText> menuTextList = new List<DSProjectData.IDSMenuText>();
            GetAllTexts(menuTextList);

            foreach (var item in menuTextList)
            {
                if (item.TextType == DSProjectData.TextType.TEXT_TYPE_STAND_ALONE)
                {
                    nTextCount++;
                }
            }
            float left, top;
            menuText.GetPosition(out left, out top);

            int nRepeat = 19;
            int mode = nTextCount;
            float offset_x = 0.0f;
            while (mode > nRepeat)
            {
                mode -= nRepeat;
                offset_x = (offset_x + ADD_TEXT_OFFSET_X) > 1.0f ? 0.0f : offset_x + ADD_TEXT_OFFSET_X;
            }

            mode = mode < 0 ? mode + nRepeat : mode;
            // Model y grows upward, so subtracting from top moves the text down on screen.
            menuText.SetPosition(left + offset_x - mode * ADD_TEXT_OFFSET_X, top - mode * ADD_TEXT_OFFSET_Y);
        }

        #endregion

        #region common elements interface
        /// <summary>
        /// Same as the two-argument overload, applied to the current menu.
        /// </summary>
        public uint GetAllElements(List<DSProjectData.IDSMenuElement> list)
        {
            return this.GetAllElements(list, CurrentMenu);
        }

        /// <summary>
        /// Appends, without clearing, the menu's elements in stacking order; element indexes are
        /// 1-based. Returns ElementCount, or 0 when the menu is null.
        /// </summary>
        public uint GetAllElements(List<DSProjectData.IDSMenuElement> list, DSProjectData.IDSMenu menu)
        {

            uint uiCount = 0;
            if (menu != null)
            {

                uiCount = (uint)menu.ElementCount;

                for (int i = 0; i < (int)uiCount; ++i)
                {
                    list.Add(menu.GetMenuElement(i + 1));
                }
            }

            return uiCount;
        }

        /// <summary>
        /// Restacks an element or a whole group. It first finds the block's indexes in the element
        /// list. It then finds the neighbouring block below and the one above, each widened to its
        /// whole group when grouped. The id must resolve to an element or a non-empty group,
        /// because curOrders[0] is read without a check.
        /// </summary>
        public void SetElementZOrder(int id, Order order)
        {
            if (CurrentMenu == null)
            {
                return;
            }


            List<DSProjectData.IDSMenuElement> allEles = new List<DSProjectData.IDSMenuElement>();
            GetAllElements(allEles);

            List<int> curOrders = new List<int>();
            
            // An id that names a group collects the sorted indexes of all its members. Otherwise
            // the indexes of elements with that id are collected.
            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(id);
            if (groupNode != null)
            {
                int nSize;
                groupNode.GetGroupSize(out nSize);

                for (int i = 0; i < nSize; i++)
                {
                    int nEleId = new Int32();
                    groupNode.GetElementIDInGroup(i, ref nEleId);

                    for (int j = 0; j < allEles.Count; j++)
                    {
                        if (allEles[j].ID == nEleId)
                        {
                            curOrders.Add(j);
                        }
                    }
                }

                curOrders.Sort();
            }
            else
            {
                for (int i = 0; i < allEles.Count; i++)
                {
                    if (allEles[i].ID == id)
                    {
                        curOrders.Add(i);
                    }
                }
            }

            //get pre id's order
            List<int> preOrders = new List<int>();
            // The element just below the block decides preOrders: all indexes of its group below
            // the block, or just that single index.
            if(curOrders[0] - 1 >= 0)
            {
                DSProjectData.IGroupInfoNode groupNode2 = this.GetGroupByElementID(allEles[curOrders[0] - 1].ID);
                if (groupNode2 != null)
                {
                    int nSize;
                    groupNode2.GetGroupSize(out nSize);

                    for (int i = 0; i < nSize; i++)
                    {
                        int nEleId = new Int32();
                        groupNode2.GetElementIDInGroup(i, ref nEleId);

                        for (int j = 0; j < curOrders[0]; j++)
                        {
                            if (allEles[j].ID == nEleId)
                            {
                                preOrders.Add(j);
                            }
                        }
                    }

                    preOrders.Sort();
                }
                else
                {
                    preOrders.Add(curOrders[0] - 1);
                }
             }
            //get next id's order
            List<int> nextOrders = new List<int>();
            // The element just above the block decides nextOrders in the same way, scanning only
            // indexes past the block's top.
            if(curOrders[curOrders.Count - 1] + 1 <= allEles.Count - 1)
            {
                DSProjectData.IGroupInfoNode groupNode3 = this.GetGroupByElementID(allEles[curOrders[curOrders.Count - 1] + 1].ID);
                if (groupNode3 != null)
                {
                    int nSize;
                    groupNode3.GetGroupSize(out nSize);

                    for (int i = 0; i < nSize; i++)
                    {
                        int nEleId = new Int32();
                        groupNode3.GetElementIDInGroup(i, ref nEleId);

                        for (int j = curOrders[curOrders.Count - 1] + 1; j < allEles.Count; j++)
                        {
                            if (allEles[j].ID == nEleId)
                            {
                                nextOrders.Add(j);
                            }
                        }
                    }

                    nextOrders.Sort();
                }
                else
                {
                    nextOrders.Add(curOrders[curOrders.Count - 1] + 1);
                }
            }

            // Each move is repeated once per block member, always passing the same source index.
            // For example, a two-member block at 1 and 2 of four elements makes two calls moving
            // index 1 to index 3 for BringtoFront.
            switch (order)
            {
                case Order.BringtoFront:
                    for (int i = 0; i < curOrders.Count; ++i)
                    {
                        CurrentMenu.MoveElementOrder(curOrders[0], allEles.Count - 1);
                    }
                    break;
                // Targets the top index of the block above. When nothing lies above, nextOrders is
                // empty and no move is made.
                case Order.BringForward:
                    for (int i = 0; i < curOrders.Count; ++i)
                    {
                        if (nextOrders.Count > 0)
                        {
                            CurrentMenu.MoveElementOrder(curOrders[0], nextOrders[nextOrders.Count - 1]);
                        }
                    }
                    break;
                // Mirrors BringForward downward, moving from the block's top index to the lowest
                // index of the block below.
                case Order.BringBackward:
                    for (int i = curOrders.Count - 1; i >= 0; --i)
                    {
                        if (preOrders.Count > 0)
                        {
                            CurrentMenu.MoveElementOrder(curOrders[curOrders.Count - 1], preOrders[0]);
                        }
                    }
                    break;
                // Repeatedly moves the block's top index to position 0, once per member.
                case Order.BringtoBack:
                    for (int i = curOrders.Count - 1; i >= 0; --i)
                    {
                        CurrentMenu.MoveElementOrder(curOrders[curOrders.Count - 1], 0);
                    }
                    break;
                default:
                    break;
            };
        }

        /// <summary>
        /// pt is a screen center converted to a model point. Texts are only moved so that their
        /// extent center lands there, and sz is ignored for them. Buttons and overlays are moved
        /// and resized with the media aspect ratio when one is available. Other elements get a
        /// plain position and absolute size.
        /// </summary>
        public void SetElementBoundingRect(DSProjectData.IDSMenuElement ele, ref System.Windows.Point pt, ref System.Windows.Size sz)
        {
            DSProjectData.FloatPoint sp = new DSProjectData.FloatPoint();
            sp.x = (float)pt.X;
            sp.y = (float)pt.Y;
            DSProjectData.FloatPoint mp = _ScreenToModelPoint(sp);

            if (GetElementTypeByID(ele.ID) == ElementType.TypeText)
            {
                DSProjectData.FloatRect rect = ele.GetExtent();
                DSProjectData.FloatPoint center = new DSProjectData.FloatPoint();
                center.x = (rect.fLeft + rect.fRight) / 2;
                center.y = (rect.fTop + rect.fBottom) / 2;
                // _Move takes the model-space offset between the requested center and the current
                // extent center.
                _Move(ele, mp.x - center.x, mp.y - center.y);

            }
            else if (GetElementTypeByID(ele.ID) == ElementType.TypeButton)
            {

                DSProjectData.IDSMenuButton button = ele as DSProjectData.IDSMenuButton;
                DSProjectData.IDSMenuOverlay overlay = _GetButtonOverlay(button, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);

                float width;
                float height;
                if (overlay != null)
                {
                    int w, h;
                    overlay.TryGetSourceMediaSize(out w, out h);
                    float ratio = (float)w / (float)h;
                    // Aspect-aware conversion, the inverse of the one GetButtonBoundingRect uses.
                    // This lets a size read from the screen round-trip back to the same model
                    // size.
                    width = _ScreenToModelWidth((float)sz.Width, (float)sz.Height, ratio);
                    height = _ScreenToModelHeight((float)sz.Width, (float)sz.Height, ratio);
                }
                else
                {
                    width = _ScreenToModelWidth((float)sz.Width);
                    height = _ScreenToModelHeight((float)sz.Height);
                }
                _SetButtonBoundingRect(ele as DSProjectData.IDSMenuButton, mp, width, height);

            }
            else if (GetElementTypeByID(ele.ID) == ElementType.TypeOverlay)
            {
                DSProjectData.IDSMenuOverlay overlay = ele as DSProjectData.IDSMenuOverlay;
                if (overlay != null)
                {
                    int w, h;
                    overlay.TryGetSourceMediaSize(out w, out h);
                    float ratio = (float) w / (float) h;
                    float width = this._ScreenToModelWidth((float)sz.Width, (float)sz.Height, ratio);
                    float height = this._ScreenToModelHeight((float)sz.Width, (float)sz.Height, ratio);

                    overlay.SetPosition(mp.x, mp.y);
                    overlay.SetSize((float)Math.Abs(width), (float)Math.Abs(height));
                }
            }
            else
            {
                float width = _ScreenToModelWidth((float)sz.Width);
                float height = _ScreenToModelHeight((float)sz.Height);

                ele.SetPosition(mp.x, mp.y);
                ele.SetWidthHeight(Math.Abs(width), Math.Abs(height));
            }

        }

        public void SetElementRotation(DSProjectData.IDSMenuElement ele, float rotation)
        {
            if (ele == null)
            {
                return;
            }

            ele.Rotation = rotation;
        }

        /// <summary>
        /// dx and dy are screen pixels converted to model units before each element is moved. The y
        /// sign flips because model y grows upward. For example, 10 px down on a 480 canvas becomes
        /// -10 * 2 / 480, about -0.042.
        /// </summary>
        public void Move(List<DSProjectData.IDSMenuElement> list, float dx, float dy)
        {
            if (list.Count == 0)
            {
                return;
            }

            dx = _ScreenToModelWidth(dx);
            dy = _ScreenToModelHeight(dy);

            for (int i = 0; i < list.Count; i++)
            {
                _Move(list[i], dx,dy);
            }
        }

        /// <summary>
        /// Looks the id up as an element first and only then as a group. Returns TypeNone without a
        /// project or when the id matches neither.
        /// </summary>
        public ElementType GetElementTypeByID(int id)
        {
            if (this.m_projectData == null)
            {
                return ElementType.TypeNone;
            }

            DSProjectData.IDSMenuElement ele = GetElementByID(id);
            if (ele == null)
            {
                if (GetGroupByGroupID(id) != null)
                {
                    return ElementType.TypeGroup;
                }

                return ElementType.TypeNone;
            }

            return _GetElementType(ele);
        }

        /// <summary>
        /// The proxy returns the containing group through an out object. The cast yields null for
        /// ungrouped elements.
        /// </summary>
        public DSProjectData.IGroupInfoNode GetGroupByElementID(int nEleId)
        {
            if (CurrentMenu == null)
            {
                return null;
            }

            object groupNode;

            CurrentMenu.GetGroupIDByElementID(nEleId, out groupNode);

            return groupNode as DSProjectData.IGroupInfoNode;
        }

        /// <summary>
        /// Resolves a group by its own id within the current menu. Returns null when there is no
        /// current menu or no such group.
        /// </summary>
        public DSProjectData.IGroupInfoNode GetGroupByGroupID(int id)
        {
            if (CurrentMenu == null)
            {
                return null;
            }

            object groupNode;
            CurrentMenu.GetGroupByGroupID(id, out groupNode);

            return groupNode as DSProjectData.IGroupInfoNode;
        }

        /// <summary>
        /// Converts pt and sz with the width and height scalings, not the point conversion, so no
        /// origin shift is applied. For example, (360, 240) on 720 x 480 becomes (1, -1), not (0,
        /// 0). GetGroupRect reverses the same scaling.
        /// </summary>
        public void SetGroupRect(int groupID, ref System.Windows.Point pt, ref System.Windows.Size sz)
        {
            if (CurrentMenu == null)
            {
                return;
            }


            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            if (groupNode != null)
            {
                DSProjectData.tagPOINTF originPoint = new DSProjectData.tagPOINTF();
                DSProjectData.tagPOINTF size = new DSProjectData.tagPOINTF();

                originPoint.x = (float) _ScreenToModelWidth((float)pt.X);
                originPoint.y = (float)_ScreenToModelHeight((float)pt.Y);

                size.x = (float) _ScreenToModelWidth((float)sz.Width);
                size.y = (float)_ScreenToModelHeight((float)sz.Height);


                groupNode.SetGroupRect(originPoint,size);
            }
        }

        /// <summary>
        /// Passes the rotation straight through to the group node. Nothing happens for an unknown
        /// group or without a current menu.
        /// </summary>
        public void SetGroupRotation(int groupID, double dRotation)
        {
            if (this.CurrentMenu == null)
            {
                return;
            }

            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            if (groupNode == null)
            {
                return;
            }

            groupNode.SetGroupRotation(dRotation);
        }

        /// <summary>
        /// nSize stays 0 for a missing menu or group, so a loop over member indexes simply runs no
        /// times.
        /// </summary>
        public void GetGroupSize(int groupID, out int nSize)
        {
            nSize = 0;
            if (CurrentMenu == null)
            {
                return ;
            }

            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            if (groupNode != null)
            {
                groupNode.GetGroupSize(out nSize);
            }
        }

        /// <summary>
        /// nEleId stays 0 when the menu or group is missing.
        /// </summary>
        public void GetElementIDInGroup(int groupID, int nIndexr, out int nEleId)
        {
            nEleId = 0;
            if (CurrentMenu == null)
            {
                return ;
            }

            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            if (groupNode != null)
            {
                groupNode.GetElementIDInGroup(nIndexr, ref nEleId);
            }
        }


        /// <summary>
        /// Reverses SetGroupRect's scaling. leftTop scaled by width and height lands in center, and
        /// because the height scaling negates, size.Height carries the negated scaled value.
        /// </summary>
        public void GetGroupRect(int groupID, ref System.Windows.Point center , ref System.Windows.Size size)
        {
            if (CurrentMenu == null)
            {
                return;
            }

            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            DSProjectData.tagPOINTF leftTop = new DSProjectData.tagPOINTF(), szMode = new DSProjectData.tagPOINTF();
            if (groupNode != null)
            {
                groupNode.GetGroupRect(ref leftTop, ref szMode);

                center.X = _ModelToScreenWidth(leftTop.x);
                center.Y = _ModelToScreenHeight(leftTop.y);
                size.Width = _ModelToScreenWidth(szMode.x);
                size.Height = _ModelToScreenHeight(szMode.y);
            }
        }

        /// <summary>
        /// dRotation stays 0.0 when the menu or group is missing.
        /// </summary>
        public void GetGroupRotation(int groupID, out double dRotation)
        {
            dRotation = 0.0;
            if (this.CurrentMenu == null)
            {
                return;
            }

            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            if (groupNode == null)
            {
                return;
            }

            groupNode.GetGroupRotation(ref dRotation);

        }


        /// <summary>
        /// The project lookup goes first, and any exception it throws is turned into null by
        /// FindByID. Button titles are not found that way, so the method then scans the current
        /// menu's buttons for a bound title with that id.
        /// </summary>
        public DSProjectData.IDSMenuElement GetElementByID(int id)
        {
            if (this.m_projectData == null)
            {
                return null;
            }

            object obj = FindByID(id);
            if (obj != null)
            {
                return obj as DSProjectData.IDSMenuElement;
            }
            else
            {
                List<DSProjectData.IDSMenuButton> buttons = new List<DSProjectData.IDSMenuButton>();
                GetAllButtons(buttons);
                foreach (var item in buttons)
                {
                    DSProjectData.IDSMenuText title = GetButtonTitleText(item);
                    if (title != null && title.ID == id)
                    {
                        return title;
                    }
                }
            }

            return null;
        }

     
        /// <summary>
        /// Deletes by raw id through the proxy. Unlike DeleteText, there is no editable check here.
        /// </summary>
        public void DeleteElements(List<int> elements)
        {
            if (elements.Count == 0)
            {
                return;
            }

            for (int i = 0; i < elements.Count; i++)
            {
                m_projectUtilitiesProxy.DeleteElement(m_projectData, (ulong)elements[i]);
            }
        }

        /// <summary>
        /// Passes the aspect value to the group node when the group exists in the current menu.
        /// </summary>
        public void SetGroupOriginAspect(int groupID, double aspect)
        {
            if (this.CurrentMenu == null)
            {
                return;
            }

            DSProjectData.IGroupInfoNode groupNode = this.GetGroupByGroupID(groupID);
            if (groupNode != null)
            {
                groupNode.SetGroupOriginAspect(aspect);
            }
            
        }
        #endregion

        #region overlay api
        /// <summary>
        /// The proxy adds the media to the current menu. Marking the overlay as external keeps
        /// SetButtonStyle from replacing its source later.
        /// </summary>
        public DSProjectData.IDSMenuOverlay AddOverlay(string strMediaPath)
        {
            DSProjectData.IDSMenuOverlay overlay = m_projectUtilitiesProxy.AddOverlay(m_projectData, CurrentMenu, strMediaPath) as DSProjectData.IDSMenuOverlay;
            if (overlay == null)
            {
                return null;
            }

            overlay.OverlayType = DSProjectData.OverlayTypes.OVERLAY_TYPES_EXTERNAL;
            return overlay;
        }

        /// <summary>
        /// The overlay position is converted as a point and returned as the center. The size is
        /// converted with the aspect ratio of the source media, so it matches the scaling
        /// SetElementBoundingRect applies on the way back.
        /// </summary>
        public void GetOverlayBoundingRect(DSProjectData.IDSMenuOverlay dsMenuOverlay, ref System.Windows.Point center, ref System.Windows.Size size, out float rotation)
        {
            rotation = 0.0f;
            if (null == dsMenuOverlay)
                return;

           DSProjectData.FloatPoint leftTop = new DSProjectData.FloatPoint();
            dsMenuOverlay.GetPosition(ref leftTop.x, ref leftTop.y);

            float w, h;
            dsMenuOverlay.GetSize(out w, out h);//w, h are depend on original ratio and new ratio of image.
            DSProjectData.FloatPoint spt = _ModelToScreenPoint(leftTop);
            center.X = spt.x;
            center.Y = spt.y;

            int nWidth, nHeight;
            dsMenuOverlay.TryGetSourceMediaSize(out nWidth, out nHeight);
            float ratio = (float)nWidth / (float)nHeight;
            size.Width =Math.Abs(_ModelToScreenWidth(w, h, ratio));
            size.Height = Math.Abs(_ModelToScreenHeight(w, h, ratio));
            rotation = dsMenuOverlay.Rotation;
        }

        /// <summary>
        /// The crop values are copied as the overlay reports them, with no screen/model conversion.
        /// </summary>
        public void GetOverlayCropedRect(DSProjectData.IDSMenuOverlay dsMenuOverlay,ref System.Windows.Point cropedC, ref System.Windows.Size cropedSz)
        {
            if (null == dsMenuOverlay)
                return;
            double cX, cY, cW, cH;
            dsMenuOverlay.GetCropedRect(out cX, out cY, out cW, out cH);
            cropedC.X = cX;
            cropedC.Y = cY;
            cropedSz.Width = cW;
            cropedSz.Height = cH;
        }

        /// <summary>
        /// Writes the crop rectangle unchanged, in the same units GetOverlayCropedRect returns.
        /// </summary>
        public void SetOverlayCropedRect(DSProjectData.IDSMenuOverlay dsMenuOverlay, System.Windows.Point cropedC, System.Windows.Size cropedSz)
        {
            if (null == dsMenuOverlay)
                return;

            dsMenuOverlay.SetCropedRect(cropedC.X, cropedC.Y, cropedSz.Width, cropedSz.Height);
        }				
		#endregion
        
        #region audio api
        /// <summary>
        /// Returns false without a project, a menu or a path. Otherwise the proxy sets the audio by
        /// menu id with the given in and out points.
        /// </summary>
        private bool InternalReplaceMenuBackgroundMusic(string audioFilePath, DSProjectData.IDSMenu menu, double inpoint, double outpoint)
        {
            if (m_projectData == null || menu == null || string.IsNullOrEmpty(audioFilePath))
            {
                return false;
            }
            m_projectUtilitiesProxy.SetMenuBackgroundAudio(this.m_projectData, menu.ID, audioFilePath, inpoint, outpoint);
            return true;
        }
        /// <summary>
        /// Only m_projectData is checked before CurrentMenu.ID is read, so a current menu must
        /// exist.
        /// </summary>
        public bool GetIsUseNativeBackgroundAudio()
        {
            if (this.m_projectData == null)
                return false;

            return Convert.ToBoolean(m_projectUtilitiesProxy.IsBackgroundUseNativeAudio(this.m_projectData, this.CurrentMenu.ID));
        }
        /// <summary>
        /// Applies the music to the current menu only. The result is that of the internal call.
        /// </summary>
        public bool ReplaceMenuBackgroundMusic(string audioFilePath, double inpoint, double outpoint)
        {
            if (!InternalReplaceMenuBackgroundMusic(audioFilePath, CurrentMenu, inpoint, outpoint))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Main menu first, then chapter menu. A main-menu failure skips the chapter menu, while a
        /// chapter-menu failure leaves the main menu already changed.
        /// </summary>
        public bool ReplaceAllMenuBackgroundMusic(string audioFilePath, double inpoint, double outpoint)
        {
            if (!InternalReplaceMenuBackgroundMusic(audioFilePath, GetMainMenu(), inpoint, outpoint))
            {
                return false;
            }

            if (!InternalReplaceMenuBackgroundMusic(audioFilePath, GetChapterMenu(), inpoint, outpoint))
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// The flag goes to the proxy as 1 or 0. Returns false without a project or current menu.
        /// </summary>
        public bool SetMenuBackgroundAudioFadeEnable(bool enable)
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }
            m_projectUtilitiesProxy.SetMenuBackgroundAudioFadeEnable(m_projectData, CurrentMenu.ID, Convert.ToInt32(enable));
            return true;
        }

        public bool GetMenuBackgroundAduioFadeEanble()
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }
            return Convert.ToBoolean(m_projectUtilitiesProxy.GetMenuBackgroundAudioFadeEnable(m_projectData, CurrentMenu.ID));
        }

        /// <summary>
        /// Passes the volume through unchanged. Returns false without a project or current menu.
        /// </summary>
        public bool SetMenuBackgroundAudioVolume(double volume)
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.SetMenuBackgroundAudioVolume(m_projectData,CurrentMenu.ID,volume);
            return true;
        }

        /// <summary>
        /// Returns 0 when there is no project or current menu, the same as a real zero volume.
        /// </summary>
        public double GetMenuBackgroundAudioVolume()
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return 0;
            }

            return m_projectUtilitiesProxy.GetMenuBackgroundAudioVolume(m_projectData, CurrentMenu.ID);
        }

        public bool RemoveMenuBackgroundMusic()
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.RemoveMenuBackgroundMusic(m_projectData,CurrentMenu.ID);
            return true;

        }

        /// <summary>
        /// True when the proxy reports that background music exists for the current menu.
        /// </summary>
        public bool IsMenuBackgroundMusicModified()
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            return m_projectUtilitiesProxy.IsMenuBackgroundMusicExist(m_projectData,CurrentMenu.ID)!=0;
        }
        #endregion

        #region background api
        public bool IsMediaFileValid(string strMedia)
        {
            return Convert.ToBoolean(m_projectUtilitiesProxy.IsMediaFileValid(strMedia));
        }

        /// <summary>
        /// inpoint and outpoint default to 0 when omitted. Returns false for a missing project,
        /// menu or path.
        /// </summary>
        private bool InternalReplaceBackground(string strMediaFile, DSProjectData.IDSMenu menu, double inpoint = 0d, double outpoint = 0d)
        {
            if (m_projectData == null || menu == null || string.IsNullOrEmpty(strMediaFile))
            {
                return false;
            }

            m_projectUtilitiesProxy.SetMenuBackground(this.m_projectData, menu.ID, strMediaFile, inpoint, outpoint);
            return true;
        }
        /// <summary>
        /// Repeats the checks of InternalReplaceBackground for the current menu before delegating
        /// to it.
        /// </summary>
        public bool ReplaceMenuBackground(string strMediaFile, double inpoint = 0d, double outpoint = 0d)
        {
            if (m_projectData == null || CurrentMenu == null || string.IsNullOrEmpty(strMediaFile))
            {
                return false;
            }

            return InternalReplaceBackground(strMediaFile, CurrentMenu, inpoint, outpoint);
        }

        /// <summary>
        /// Same order and partial-failure behaviour as ReplaceAllMenuBackgroundMusic: the main menu
        /// first, then the chapter menu.
        /// </summary>
        public bool ReplaceAllMenuBackground(string strMediaFile, double inpoint = 0d, double outpoint = 0d)
        {
            if (!InternalReplaceBackground(strMediaFile, GetMainMenu(), inpoint, outpoint))
            {
                return false;
            }

            if (!InternalReplaceBackground(strMediaFile, GetChapterMenu(), inpoint, outpoint))
            {
                return false;
            }
            return true;
            
        }

        public bool SetMenuBackgroundVolume(double volume)
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.SetMenuBackgroundVolume(m_projectData,CurrentMenu.ID,volume);
            return true;
        }

        public double GetMenuBackgroundVolume()
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return 0;
            }

            return m_projectUtilitiesProxy.GetMenuBackgroundVolume(m_projectData, CurrentMenu.ID);
        }

        public  bool  RemoveMenuBackground()
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.RemoveMenuBackground(m_projectData, CurrentMenu.ID);
            return true;
        
        }

        /// <summary>
        /// isFit is sent to the proxy as 1 or 0.
        /// </summary>
        public bool ResizeMenuBackground(bool isFit)
        {
            if (m_projectData == null  || CurrentMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.ResizeMenuBackground(m_projectData,CurrentMenu.ID, (isFit == true) ? 1 : 0);
            return true;
        }

        public bool SetMenuBackgroundFadeInOut(bool enable)
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            m_projectUtilitiesProxy.SetMenuBackgroundFadeInOut(m_projectData,CurrentMenu.ID, Convert.ToInt32(enable));
            return true;
        }

       
        /// <summary>
        /// The proxy answers nonzero when the background is the default one, so only a 0 answer
        /// counts as modified.
        /// </summary>
        public  bool IsMenuBackgroundModified()
        {
            if(m_projectData == null || CurrentMenu == null)
            {
                return false;
            }

            return  m_projectUtilitiesProxy.IsDefaultMenuBackground(m_projectData,CurrentMenu.ID)==0;
        }

        /// <summary>
        /// Reads the fade flag from the menu itself, not through the proxy. Nonzero counts as
        /// enabled.
        /// </summary>
        public bool GetMenuBackgroundFadeInEnable()
        {
            if (CurrentMenu == null)
            {
                return false;
            }
            return Convert.ToBoolean(CurrentMenu.GetMenuBackgroundFadeInOut());
        }

        /// <summary>
        /// CurrentMenu.ID is read without a check, so a current menu must exist. The arguments go
        /// to the proxy in top, left, bottom, right order.
        /// </summary>
        public void SetMenuBackgroundCrop(float top, float left, float bottom, float right)
        {
            m_projectUtilitiesProxy.SetMenuBackgroundCrop(m_projectData, this.CurrentMenu.ID, top, left, bottom, right);
        }

        /// <summary>
        /// Like the setter, this requires a current menu; the out values come straight from the
        /// proxy.
        /// </summary>
        public void GetMenuBackgroundCrop(out float top, out float left, out float bottom, out float right)
        {
             m_projectUtilitiesProxy.GetMenuBackgroundCrop(m_projectData, this.CurrentMenu.ID, out top, out left,out  bottom,out right);
        }
        /// <summary>
        /// Returns 0 when there is no current menu.
        /// </summary>
        public double GetMenuBackgroundAspectRatio()
        {
            if(CurrentMenu == null)
            {
                return 0.0f;
            }

            return CurrentMenu.GetMenuBackgroundAspectRatio();
        }
        public bool IsMenuBackgroundFill()
        {
            if(CurrentMenu == null)
            {
                return false;
            }

            return  CurrentMenu.IsMenuBackgroundFill()!=0;
        }

        /// <summary>
        /// isCrop becomes 1 or 0 for the proxy. A current menu must exist.
        /// </summary>
        public void SetMenuBackgroundCropMode(bool isCrop)
        {
            m_projectUtilitiesProxy.SetMenuBackgroundCropMode(m_projectData, this.CurrentMenu.ID, isCrop==true? 1 : 0);
        }
        /// <summary>
        /// Requires a current menu. Any nonzero proxy answer means the background is a video file.
        /// </summary>
        public bool IsMenuBackgroundVideoType()
        {
            return Convert.ToBoolean(m_projectUtilitiesProxy.IsMenuBackgroundVideofile(m_projectData,CurrentMenu.ID));

        }

        public bool GetIsMenuBackgroundLoopPlay()
        {
            if(CurrentMenu == null)
            {
                return false;
            }

            return CurrentMenu.IsMenuBackgroundLoopPlay!=0;
        }

        /// <summary>
        /// Asks the menu for a raw pixel buffer of the requested size. The buffer is copied into a
        /// bitmap and released with FreeHGlobal. The bitmap is then encoded as PNG into a memory
        /// stream that a WPF BitmapImage decodes. Returns null without a current menu or when no
        /// buffer comes back.
        /// </summary>
        public System.Windows.Media.ImageSource ExtrackBackgroundThumbnail(int nThumbnailWidth, int nThumbnailHeight)
        {
            if (CurrentMenu == null)
            {
                return null;
            }

            
            IntPtr ip = System.IntPtr.Zero;

            ip = CurrentMenu.ExtractBackgroundThumbnail(nThumbnailWidth, nThumbnailHeight);
            if (ip == IntPtr.Zero)
            {
                return null;
            }
            Bitmap BackgroundBmp = GetBitmapFromBinaryData(ip, nThumbnailWidth, nThumbnailHeight); //转为bitmap对象
            
            Marshal.FreeHGlobal(ip); //释放非托管对象
            MemoryStream ms = new MemoryStream();
            BackgroundBmp.Save(ms, ImageFormat.Png);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // Save leaves the stream at its end, so the position must be reset before BitmapImage
            // reads from it.
            ms.Seek(0, SeekOrigin.Begin);
            bi.StreamSource = ms;
            bi.EndInit();
            return bi;
        }

        /// <summary>
        /// Expects width * height * 4 bytes of premultiplied ARGB with no row padding. For example,
        /// 160 x 90 gives 57,600 bytes. The data is copied through a managed array into the locked
        /// bitmap.
        /// </summary>
        private Bitmap GetBitmapFromBinaryData(IntPtr ptr, int nThumbnailWidth , int nThumbnailHeight )
        {
            byte[] imagebits = new byte[nThumbnailWidth * nThumbnailHeight * 4];
            Marshal.Copy(ptr, imagebits, 0, nThumbnailWidth * nThumbnailHeight * 4);
            Bitmap bitmapFile = new Bitmap(nThumbnailWidth, nThumbnailHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            BitmapData data = bitmapFile.LockBits(new Rectangle(0, 0, nThumbnailWidth, nThumbnailHeight),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            Marshal.Copy(imagebits, 0, data.Scan0, nThumbnailWidth * nThumbnailHeight * 4);
            bitmapFile.UnlockBits(data);
            return bitmapFile;
        }
        #endregion 

       

        public void AddMusic(string sPath)
        {
        }

        #region element button api
        /// <summary>
        /// The proxy fills two objects, which are cast to a button and a text. Either may come back
        /// null, and both refs are left unchanged without a project or menu.
        /// </summary>
        public void GetTempCmdButtonAndSubMenuText(ref DSProjectData.IDSMenuButton dsTempCmdButton,ref DSProjectData.IDSMenuText dsTempSubMenuText)
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return;
            }
            object cmdButton = null, subMenu = null;
            m_projectUtilitiesProxy.GetTempCmdBtnAndSubMenuText(this.m_projectData, this.CurrentMenu.ID, ref cmdButton, ref subMenu);

            dsTempCmdButton = cmdButton == null ? null : cmdButton as DSProjectData.IDSMenuButton;
            dsTempSubMenuText = subMenu == null ? null : subMenu as DSProjectData.IDSMenuText;
       }

        /// <summary>
        /// Passes the row and column counts, the style as an int, and the sample button and text to
        /// the proxy's layout call for the current menu.
        /// </summary>
        public void AdjustContentLayout(int row, int col, DSProjectData.ContentStyle style, DSProjectData.IDSMenuButton dsTempCmdButton,DSProjectData.IDSMenuText dsTempSubMenuText)
        {
            if (m_projectData == null || CurrentMenu == null)
            {
                return;
            }

            m_projectUtilitiesProxy.SetContentLayout(this.m_projectData, this.CurrentMenu, row, col, (int)style, dsTempCmdButton, dsTempSubMenuText);
        }
        /// <summary>
        /// The proxy returns short counts, which are widened. Both stay 0 without a project or
        /// menu.
        /// </summary>
        public void GetContentRowColNum(out int rows, out int cols)
        {
            rows = cols = 0;
            if (m_projectData == null || CurrentMenu == null)
            {
                return;
            }
            short sRow, sCol;
            m_projectUtilitiesProxy.GetButtonLayout(m_projectData, CurrentMenu, out sRow, out sCol);
            rows = sRow;
            cols = sCol;
        }
        /// <summary>
        /// For every button whose Tag equals type, the overlay matching overlayHL takes the new
        /// source. The selected-source overlay of that state is then resized to a fraction of its
        /// size. Title-nav buttons without such an overlay go through SetTitleNavButtonStyle. With
        /// overlayHL at none, non-external plain overlays also take the new source.
        /// </summary>
        public void SetButtonStyle(string filePath, DSProjectData.ButtonTypes type, DSProjectData.OverlayHighlight overlayHL)
        {

            if (CurrentMenu == null)
            {
                return;
            }

            List<DSProjectData.IDSMenuElement> allEles = new List<DSProjectData.IDSMenuElement>();
            uint elesCount = GetAllElements(allEles);

            if (elesCount == 0)
            {
                return;
            }

            for (int i = 0; i < elesCount; i++)
            {

                ElementType type1 = GetElementTypeByID(allEles[i].ID);
                if (type1 == ElementType.TypeButton)
                {
                    DSProjectData.IDSMenuButton button = allEles[i] as DSProjectData.IDSMenuButton;
                    if (allEles[i].Tag == (uint)type && button != null)
                    {
                        DSProjectData.IDSMenuOverlay dsOverlayObj = this._GetButtonOverlay(allEles[i] as DSProjectData.IDSMenuButton, overlayHL, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
                        if (dsOverlayObj == null)
                        {
                            if (type == DSProjectData.ButtonTypes.BUTTON_TYPE_TITLE_NAV)
                            {
                                this.SetTitleNavButtonStyle(filePath);
                            }
                            continue;
                        }

                        dsOverlayObj.Source = filePath;
                        // For example, a 0.4 x 0.2 overlay becomes 0.34 x 0.17 when the path
                        // contains "moniker::", and stays 0.4 x 0.2 otherwise.
                        float scale = filePath.Contains("moniker::") ? 0.85f : 1.0f;

                        DSProjectData.IDSMenuOverlay dsHLOverlayObj = this._GetButtonOverlay(allEles[i] as DSProjectData.IDSMenuButton, overlayHL, DSProjectData.SourceTypes.SOURCE_TYPE_SELECTED);
                        if (dsHLOverlayObj != null)
                        {
                            float width, height;
                            dsOverlayObj.GetSize(out width, out height);
                            dsHLOverlayObj.SetSize(width * scale, height * scale);
                        }
                    }
                }
                else if (type1 == ElementType.TypeOverlay && overlayHL == DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE)
                {
                    DSProjectData.IDSMenuOverlay overlay = allEles[i] as DSProjectData.IDSMenuOverlay;
                    DSProjectData.OverlayTypes ott = overlay.OverlayType;
                    if (ott != DSProjectData.OverlayTypes.OVERLAY_TYPES_EXTERNAL)
                    {
                        overlay.Source = filePath;
                    }
                }
            }
        }

        /// <summary>
        /// filePath must contain "Next.xml", which is stripped to get a prefix. Each navigation
        /// button then loads its sibling file, so "skin/Next.xml" makes the previous-nav button
        /// read "skin/Previous.xml". Replace removes every occurrence, not only a trailing one.
        /// isHomeTitle leaves title-nav buttons unchanged.
        /// </summary>
        public bool SetNavButtonStyle(string filePath, bool isHomeTitle = false)
        {
            if (CurrentMenu == null)
            {
                return false;
            }

            //获取下一步按钮的XML 文件 路径
            const string NEXT_XML_END = "Next.xml";
            if (!filePath.Contains(NEXT_XML_END))
            {
                return false;
            }

            filePath = filePath.Replace(NEXT_XML_END, "");

            List<DSProjectData.IDSMenuButton> allEles = new List<DSProjectData.IDSMenuButton>();
            uint elesCount = this.GetAllButtons(allEles);


            if (elesCount == 0)
            {
                return false;
            }

            for (int i = 0; i < elesCount; i++)
            {
                string newFilePath = filePath;
                bool getXML = false;
                switch (allEles[i].Tag)
	            {
                    case (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_MAIN_NAV:
                        {
                            newFilePath = filePath + "Next.xml";
                            getXML = true;
                        }
                        break;
                case (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_PREVIOUS_NAV:
                        {
                             newFilePath = filePath + "Previous.xml";
                            getXML = true;
                        }
                break;
                    case (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_TITLE_NAV:
                        {
                            if (!isHomeTitle)
                            {
                                newFilePath = filePath + "Home.xml";
                                getXML = true;
                            }
                        }
                break;
                    case (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_INTRO:
                        {
                            newFilePath = filePath + "Up.xml";
                            getXML = true;
                        }
                        break;
                    default:
                    break;
	            }

                // Buttons of other types, or with a missing sibling file, are skipped rather than
                // failing the call.
                if(!getXML ||

                !File.Exists(newFilePath))
                {
                    continue;
                }

                DSProjectData.IDSMenuButton newButton = this.GetButtonFromXml(newFilePath);
                if (newButton != null)
                {
                    // Copies the sample's normal and highlight sources onto the existing overlays,
                    // adjusting their size for the new media's aspect ratio.
                    DSProjectData.IDSMenuOverlay oldNormalOverlay = this._GetButtonOverlay(allEles[i], DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
                    DSProjectData.IDSMenuOverlay newNormalOverlay = this._GetButtonOverlay(newButton, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
                    if (oldNormalOverlay != null && newNormalOverlay != null)
                    {
                        this.ReplaceOverlaySourceAndAutoadjustSize(oldNormalOverlay, newNormalOverlay.Source);
                    }

                    DSProjectData.IDSMenuOverlay oldHLOverlay = this._GetButtonOverlay(allEles[i], DSProjectData.OverlayHighlight.OVERLAY_STATE_SELECTED, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
                    DSProjectData.IDSMenuOverlay newHLOverlay = this._GetButtonOverlay(newButton, DSProjectData.OverlayHighlight.OVERLAY_STATE_SELECTED, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
                    if (oldHLOverlay != null && newHLOverlay != null)
                    {
                        this.ReplaceOverlaySourceAndAutoadjustSize(oldHLOverlay, newHLOverlay.Source);
                    }

                    // The target has no normal overlay but the sample does, so the proxy turns the
                    // button's text into an overlay. The highlight source is passed when the
                    // sample has one, or an empty string otherwise.
                    if (oldNormalOverlay == null && newNormalOverlay != null)
                    {
                        m_projectUtilitiesProxy.ReplaceTextToOverlay(this.m_projectData, allEles[i], newNormalOverlay.Source, newHLOverlay != null ? newHLOverlay.Source : string.Empty);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Restyles only the first title-nav button found; the loop breaks after it. If that button
        /// has no normal overlay, its text is converted to an overlay with the file as source.
        /// Returns false for a missing file or an empty menu.
        /// </summary>
        public bool SetTitleNavButtonStyle(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            List<DSProjectData.IDSMenuButton> allEles = new List<DSProjectData.IDSMenuButton>();
            uint elesCount = this.GetAllButtons(allEles);

            if (elesCount == 0)
            {
                return false;
            }


            for (int i = 0; i < elesCount; i++)
            {

               if (allEles[i].Tag == (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_TITLE_NAV)
                {
                   DSProjectData.IDSMenuOverlay dsOverlayObj = this._GetButtonOverlay(allEles[i] as DSProjectData.IDSMenuButton, DSProjectData.OverlayHighlight.OVERLAY_STATE_NONE, DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT);
                   if (dsOverlayObj == null)
                   {
                       m_projectUtilitiesProxy.ReplaceTextToOverlay(this.m_projectData, allEles[i], filePath, string.Empty);
                       break;
                   }
                   this.ReplaceOverlaySourceAndAutoadjustSize(dsOverlayObj, filePath);
                   break;
                }
            }

            return true;
        }

        #region for overlay keep aspect ratio when size is changed by new image
        /// <summary>
        /// Treats values closer than 1e-6 as equal, for the aspect comparisons against 16/9.
        /// </summary>
        private bool FloatEqual(float a, float b)
        {
            const double TINY = 0.000001;
            return Math.Abs(a - b) < TINY;
        }

        /// <summary>
        /// Rescales an overlay when its media changes aspect ratio, branching on where the old and
        /// new ratios lie relative to 16:9. For example, old 2.0 and new 2.4, both wider, give H =
        /// 1.2 * H. Old 1.33 and new 1.0, both narrower, give W = 1.33 * W. When both ratios equal
        /// 16:9, no branch matches and the size is kept.
        /// </summary>
        private void CalculateAdjustOverlaySize(float orgScale, float curScale, ref float overlayW, ref float overlayH)
        {

            float standardScale = 16.0f / 9.0f;
            if (orgScale < standardScale && curScale < standardScale)
            {
                overlayW = orgScale / curScale * overlayW;
                return;
            }

            if (orgScale > standardScale && curScale > standardScale)
            {
                overlayH = curScale / orgScale * overlayH;
                return;
            }

            if (orgScale < standardScale && curScale > standardScale)
            {
                overlayW = overlayW * orgScale / standardScale;
                overlayH = overlayH * curScale / standardScale;
                return;
            }

            if (orgScale > standardScale && curScale < standardScale)
            {
                overlayW = overlayW / curScale * standardScale;
                overlayH = overlayH / orgScale * standardScale;
                return;
            }

            if (FloatEqual(orgScale, standardScale) && curScale < standardScale)
            {
                overlayW = overlayW / curScale * standardScale;
                return;
            }

            if (FloatEqual(orgScale, standardScale) && curScale > standardScale)
            {
                overlayH = overlayH * curScale / standardScale;
                return;
            }

            if (orgScale < standardScale && FloatEqual(curScale, standardScale))
            {
                overlayW = overlayW * orgScale / standardScale;
                return;
            }

            if (orgScale > standardScale && FloatEqual(curScale, standardScale))
            {
                overlayH = overlayH / orgScale * standardScale;
                return;
            }
        }

        /// <summary>
        /// The old media's size must be read before Source is assigned, because afterwards
        /// TryGetSourceMediaSize reports the new media. The stored overlay size is then adjusted
        /// from the old ratio to the new ratio.
        /// </summary>
        private void ReplaceOverlaySourceAndAutoadjustSize(DSProjectData.IDSMenuOverlay overlay, string filePath)
        {
            if (overlay == null)
            {
                return;
            }

            float overlayW, overlayH;
            overlay.GetSize(out overlayW, out overlayH);

            int oldW, oldH;
            overlay.TryGetSourceMediaSize(out oldW, out oldH);
            float orgScale = (float)oldW / (float)oldH;

            overlay.Source = filePath;

            int newW, newH;
            overlay.TryGetSourceMediaSize(out newW, out newH);
            float curScale = (float)newW / (float)newH;

            CalculateAdjustOverlaySize(orgScale, curScale, ref overlayW, ref overlayH);

            overlay.SetSize(overlayW, overlayH);
        }
        #endregion        

        /// <summary>
        /// Asks the proxy for the project's root menu and casts the result.
        /// </summary>
        public DSProjectData.IDSMenu GetRootMenu()
        {
            return m_projectUtilitiesProxy.GetRootMenu(this.m_projectData) as DSProjectData.IDSMenu;
        }

        /// <summary>
        /// Takes the first navigation button of the current menu tagged as main-nav and returns the
        /// menu it links to. Returns null when no such button exists.
        /// </summary>
        public DSProjectData.IDSMenu GetNextMenu()
        {
            IEnumerable navBtns = m_projectUtilitiesProxy.GetNavButtons(CurrentMenu) as IEnumerable;
            DSProjectData.IDSMenu nextMenu = null;
            if (navBtns != null)
            {
                foreach (var navBtn in navBtns)
                {
                    DSProjectData.IDSMenuButton ms = navBtn as DSProjectData.IDSMenuButton;
                    if (ms.Tag == (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_MAIN_NAV)
                    {
                        nextMenu = (DSProjectData.IDSMenu)m_projectUtilitiesProxy.GetLinkedMenu(ms);
                        break;
                    }
                }
            }

            return nextMenu;
        }

        /// <summary>
        /// Same search as GetNextMenu, using the previous-nav tag.
        /// </summary>
        public DSProjectData.IDSMenu GetPreviousMenu()
        {
            IEnumerable navBtns = m_projectUtilitiesProxy.GetNavButtons(CurrentMenu) as IEnumerable;
            DSProjectData.IDSMenu preMenu = null;
            if (navBtns != null)
            {
                foreach (var navBtn in navBtns)
                {
                    DSProjectData.IDSMenuButton ms = navBtn as DSProjectData.IDSMenuButton;
                    if (ms.Tag == (uint)DSProjectData.ButtonTypes.BUTTON_TYPE_PREVIOUS_NAV)
                    {
                        preMenu = (DSProjectData.IDSMenu)m_projectUtilitiesProxy.GetLinkedMenu(ms);
                        break;
                    }
                }
            }

            return preMenu;
        }

       
        /// <summary>
        /// Uses the current menu's encoding parameters when the menu supports them. Falls back to
        /// 16:9 when the cast fails or there is no current menu.
        /// </summary>
        public DSProjectData.AspectRatio GetAspectRatio()
        {
            DSProjectData.IDSEncodingParams pEncoding = this.CurrentMenu as DSProjectData.IDSEncodingParams;
            if (pEncoding != null)
            {
                return pEncoding.AspectRatio;
            }
            else
            {
                return DSProjectData.AspectRatio.H16x9;
            }
        }
        #endregion

        #region group op
        /// <summary>
        /// Sorts the selection by stacking index. With no selected group, a new group is created
        /// from the first element and the rest are added to it; otherwise everything joins the
        /// first selected group and the other selected groups are removed. Finally, each element in
        /// sorted order is moved to the highest original index so that the members end up
        /// contiguous.
        /// </summary>
        public void Group(List<int> selectObjIDs, List<int> selectGroupIDs)
        {
            if (selectObjIDs.Count == 0)
            {
                return;
            }
            int nMaxIndex = -1;
            List<IDIndexCombination> orderObjs = new List<IDIndexCombination>();

            //首先按在列表中出现的先后顺序排序
            for (int i = 0; i < selectObjIDs.Count; i++)
            {
                int nIndex = _GetElementIndexByID(selectObjIDs[i]);
                orderObjs.Add(new IDIndexCombination { Index = nIndex, ID = selectObjIDs[i] });

                nMaxIndex = Math.Max(nMaxIndex, nIndex);
            }

            orderObjs.Sort(delegate(IDIndexCombination obj1, IDIndexCombination obj2)
            {
                return obj1.Index >= obj2.Index ? 1 : -1;
            });

            if (selectGroupIDs.Count == 0)
            {
                //创建一个Group, 如果该element在Group内，则Ungroup,再添加到新建的Group内
                int nGroupId = -1;

                // Passing -1 as the group id creates a new group. Its id is then found back
                // through the first element.
                CurrentMenu.AddtoGroup(orderObjs[0].ID, nGroupId);

                DSProjectData.IGroupInfoNode curGroupNode = this.GetGroupByElementID(orderObjs[0].ID);
                for (int i = 1; i < orderObjs.Count; i++)
                {
                    CurrentMenu.AddtoGroup(orderObjs[i].ID, curGroupNode.ID);
                }

                // The new group id is appended to the caller's list, so the caller learns which
                // group was created.
                selectGroupIDs.Add(curGroupNode.ID);
            }
            else
            {
                for (int i = 0; i < orderObjs.Count; i++)
                {
                    DSProjectData.IGroupInfoNode groupNode = this.GetGroupByElementID(orderObjs[i].ID);
                    if (groupNode == null || groupNode.ID != selectGroupIDs[0])
                    {
                        CurrentMenu.AddtoGroup(orderObjs[i].ID, selectGroupIDs[0]);
                    }
                }

                for (int i = 1; i < selectGroupIDs.Count; i++)
                {
                    CurrentMenu.RemoveGroup(selectGroupIDs[i]);
                }
            }


            //重新给所有的Group和Obj排序,按原先的现后顺序
            for (int i = 0; i < orderObjs.Count; i++)
            {
                // Each element's index is looked up again before every move, because earlier moves
                // shift the indexes. For example, with [A, B, C, D], B and D: B moves from 1 to 3,
                // then D, now at 2, moves to 3.
                CurrentMenu.MoveElementOrder(_GetElementIndexByID(orderObjs[i].ID), nMaxIndex);
            }

        }

        /// <summary>
        /// Removes each listed group from the current menu. A current menu must exist when the list
        /// is not empty.
        /// </summary>
        public void UnGroup(List<int> selectGroupIDs)
        {
            if (selectGroupIDs.Count == 0)
            {
                return;
            }

            for (int i = 0; i < selectGroupIDs.Count; i++)
            {
                 CurrentMenu.RemoveGroup(selectGroupIDs[i]);
            }
        }
        #endregion

        #region undo & redo

        /// <summary>
        /// Opens one undo transaction on the project. A null project, an empty description or an
        /// already open transaction makes it return false, so transactions do not nest.
        /// </summary>
        public bool BeginUndo(string strUndoDesc)
        {
            if(m_projectData == null || String.IsNullOrEmpty(strUndoDesc) || _isUndoState)
            {
                return false;
            }

            m_projectData.BeginUndo(strUndoDesc);
            _isUndoState = true;
            return true;
        }

        /// <summary>
        /// Closes the open transaction and commits it or not as the proxy decides from bCommit.
        /// Only a commit increments the modify count. The undo state clears either way.
        /// </summary>
        public bool EndUndo(bool bCommit)
        {
            if (m_projectData == null || !_isUndoState)
            {
                return false;
            }

            m_projectData.EndUndo(Convert.ToInt32(bCommit));
            if(bCommit)
            {
                m_modifyCount++;
            }

            _isUndoState = false;
            return true;
        }

        /// <summary>
        /// Decrements the modify count on every call that has a project, so callers should check
        /// IsUndoEnable first to keep the count in step.
        /// </summary>
        public void Undo()
        {
            if (m_projectData == null)
            {
                return;
            }

            m_projectData.UndoOperation();
            this.m_modifyCount--;
        }

        /// <summary>
        /// Increments the modify count on every call that has a project, mirroring Undo.
        /// </summary>
        public void Redo()
        {
            if (m_projectData == null)
            {
                return;
            }

            m_projectData.RedoOperation();
            this.m_modifyCount++;
        }

        /// <summary>
        /// False without a project; otherwise the project's own undo flag.
        /// </summary>
        public bool IsUndoEnable
        {
            get
            {

                if (m_projectData == null)
                {
                    return false;
                }

                return m_projectData.UndoEnable;
            }
        }

        /// <summary>
        /// False without a project; otherwise the project's own redo flag.
        /// </summary>
        public bool IsRedoEnable
        {
            get
            {

                if (m_projectData == null)
                {
                    return false;
                }

                return m_projectData.RedoEnable;
            }
        }
        #endregion
        #endregion

        #region Tool Method
        // Coordinates conversion(Screen Coordinates -> Model Coordinates)
        // ScreenCoords[0 ~ width] X [0 ~ height]
        // ModelCoords[-1 ~ 1] X [-1 ~ 1] 
        //horizontal increment direction:left->right
        //vertical increment direction: up->down
        private DSProjectData.FloatPoint _ScreenToModelPoint(DSProjectData.FloatPoint point)
        {
            // For example, on 720 x 480, the pixel (180, 120) becomes (180 * 2 / 720 - 1, 1 - 120
            // * 2 / 480) = (-0.5, 0.5).
            DSProjectData.FloatPoint p = new DSProjectData.FloatPoint();
            p.x = point.x * (2.0f / m_width) - 1.0f;
            p.y = 1.0f - point.y * (2.0f / m_height);
            return p;
        }

        /// <summary>
        /// Converts the two corners separately, so the model top ends up with the larger y value.
        /// </summary>
        private DSProjectData.FloatRect _ScreenToModelRect(DSProjectData.FloatRect rect)
        {
            DSProjectData.FloatRect newRect = new DSProjectData.FloatRect();
            DSProjectData.FloatPoint lp = new DSProjectData.FloatPoint();
            DSProjectData.FloatPoint rp = new DSProjectData.FloatPoint();
            lp.x = rect.fLeft;
            lp.y = rect.fTop;
            rp.x = rect.fRight;
            rp.y = rect.fBottom;
            lp = _ScreenToModelPoint(lp);
            rp = _ScreenToModelPoint(rp);
            newRect.fLeft = lp.x;
            newRect.fTop = lp.y;
            newRect.fRight = rp.x;
            newRect.fBottom = rp.y;
            return newRect;
        }


        /// <summary>
        /// The inverse of _ScreenToModelPoint. For example, (-0.5, 0.5) on 720 x 480 maps back to
        /// (180, 120).
        /// </summary>
        private DSProjectData.FloatPoint _ModelToScreenPoint(DSProjectData.FloatPoint point)
        {
            DSProjectData.FloatPoint p;
            p.x = (point.x + 1.0f) * m_width / 2.0f;
            p.y = (1.0f - point.y) * m_height / 2.0f;
            return p;
        }

        /// <summary>
        /// Converts the two corners separately, so a model rect with top above bottom becomes a
        /// screen rect with top below bottom.
        /// </summary>
        private DSProjectData.FloatRect _ModelToScreenRect(DSProjectData.FloatRect rect)
        {
            DSProjectData.FloatRect newRect = new DSProjectData.FloatRect();
            DSProjectData.FloatPoint lp = new DSProjectData.FloatPoint();
            DSProjectData.FloatPoint rp = new DSProjectData.FloatPoint();
            lp.x = rect.fLeft;
            lp.y = rect.fTop;
            rp.x = rect.fRight;
            rp.y = rect.fBottom;
            lp = _ModelToScreenPoint(lp);
            rp = _ModelToScreenPoint(rp);
            newRect.fLeft = lp.x;
            newRect.fTop = lp.y;
            newRect.fRight = rp.x;
            newRect.fBottom = rp.y;
            return newRect;
        }

        /// <summary>
        /// When the source is narrower than the canvas, the width is scaled against srcscale *
        /// m_height instead of m_width. For example, on 720 x 480 with a 4:3 source, dx 0.5 scales
        /// against 640 and gives 160; with a 16:9 source it gives 180.
        /// </summary>
        public float _ModelToScreenWidth(float dx, float dy, float srcscale)
        {
            float scale = m_width / m_height;
            if (srcscale < scale)
            {
                float width = srcscale * m_height;
                return _ModelToScreenWidth(dx, width);
            }
            else
            {
                return _ModelToScreenWidth(dx);
            }
        }

        /// <summary>
        /// A source at least as wide as the canvas scales the height against m_width / srcscale.
        /// For example, 16:9 on 720 gives 405, so dy 0.5 becomes -101.25. A narrower source uses
        /// the full canvas height.
        /// </summary>
        public float _ModelToScreenHeight(float dx, float dy, float srcscale)
        {
            float displayscale = m_width / m_height;
            if (srcscale < displayscale)
            {
                return _ModelToScreenHeight(dy);
            }
            else
            {
                float height = m_width / srcscale;
                return _ModelToScreenHeight(dy, height);
            }

        }

        private float _ModelToScreenWidth(float dx)
        {
            return dx * m_width / 2.0f;
        }

        /// <summary>
        /// Negated because model y grows upward while screen y grows downward.
        /// </summary>
        private float _ModelToScreenHeight(float dy)
        {
            return -dy * m_height / 2.0f;
        }

        private float _ModelToScreenWidth(float dx, float width)
        {
            return dx * width / 2.0f;
        }

        private float _ModelToScreenHeight(float dy, float height)
        {
            return -dy * height / 2.0f;
        }

        /// <summary>
        /// The inverse of the aspect-aware width conversion. For example, 160 px with a 4:3 scale
        /// on 720 x 480 gives 160 * 2 / 640 = 0.5.
        /// </summary>
        private float _ScreenToModelWidth(float dx, float dy, float scale)
        {
            float displayscale = m_width / m_height;
            if (scale < displayscale)
            {
                float height = m_height * scale;
                return _ScreenToModelWidth(dx, height);
            }
            else
            {
                return _ScreenToModelWidth(dx);
            }
        }

        /// <summary>
        /// The inverse of the aspect-aware height conversion. A source at least as wide as the
        /// canvas divides by m_width / scale, so -101.25 px at 16:9 returns to about 0.5.
        /// </summary>
        private float _ScreenToModelHeight(float dx, float dy, float scale)
        {
            float displayscale = m_width / m_height;
            if (scale < displayscale)
            {
                return _ScreenToModelHeight(dy);
            }
            else
            {
                float width = m_width / scale;
                return _ScreenToModelHeight(dy, width);
            }

        }

        /// <summary>
        /// For example, 180 px on a 720 canvas gives 0.5 model units.
        /// </summary>
        private float _ScreenToModelWidth(float dx)
        {
            return dx * 2.0f / m_width;
        }

        /// <summary>
        /// Negated like its model-to-screen counterpart, so a downward screen delta becomes a
        /// negative model delta.
        /// </summary>
        private float _ScreenToModelHeight(float dy)
        {
            return -dy * 2.0f / m_height;
        }

        private float _ScreenToModelWidth(float dx, float width)
        {
            return dx * 2.0f / width;
        }

        private float _ScreenToModelHeight(float dy, float height)
        {
            return -dy * 2.0f / height;
        }
        /// <summary>
        /// Rescales a width from the 640-wide text pixel space to the canvas. For example, 160
        /// becomes 180 on a 720 canvas.
        /// </summary>
        private float _TextPixelSizeWToCanvasW(float dw)
        {
            return dw / m_textPixelSizeW * m_width;
        }

        private float _TextPixelSizeHToCanvasH(float dh)
        {
            return dh / m_textPixelSizeH * m_height;
        }
        /// <summary>
        /// Returns the first overlay of the button whose highlight state and source type both
        /// match, skipping entries that are not overlays. Returns null for a null button or when
        /// nothing matches.
        /// </summary>
        private DSProjectData.IDSMenuOverlay _GetButtonOverlay(DSProjectData.IDSMenuButton button, DSProjectData.OverlayHighlight hi, DSProjectData.SourceTypes st)
        {
            if (button == null)
            {
                return null;
            }

            DSProjectData.IDSMenuOverlay ret = null;
            int nCount = button.ButtonOverlayCount;

            for (int i = 0; i < nCount; ++i)
            {
                DSProjectData.IDSMenuOverlay dsOverlayObj = button.GetButtonOverlay(i) as DSProjectData.IDSMenuOverlay;
                if (dsOverlayObj == null)
                {
                    continue;
                }

                DSProjectData.SourceTypes nst = DSProjectData.SourceTypes.SOURCE_TYPE_DEFAULT;
                int nMediaType = 0;
                dsOverlayObj.GetSourceType(ref nst, ref nMediaType);
                if (nst == st && dsOverlayObj.Highlight == hi)
                {
                    ret = dsOverlayObj;
                    break;
                }

            }

            return ret;

        }

        /// <summary>
        /// The button check comes before the text and overlay checks, so an object that implements
        /// several of these interfaces is classified as a button.
        /// </summary>
        private ElementType _GetElementType(DSProjectData.IDSMenuElement ele)
        {
            if (ele == null)
            {
                return ElementType.TypeNone;
            }
            if (ele is DSProjectData.IDSMenuButton)
            {
                return ElementType.TypeButton;
            }
            else if (ele is DSProjectData.IDSMenuText)
            {
                return ElementType.TypeText;
            }
            else if (ele is DSProjectData.IDSMenuOverlay)
            {
                return ElementType.TypeOverlay;
            }

            return ElementType.TypeNone;
        }

        /// <summary>
        /// dx and dy are in model units. Buttons move through their own Move, while other elements
        /// have the offset added to their stored position.
        /// </summary>
        public void _Move(DSProjectData.IDSMenuElement ele, float dx, float dy)
        {
            if (GetElementTypeByID(ele.ID) == ElementType.TypeButton)
            {
                (ele as DSProjectData.IDSMenuButton).Move(dx, dy);
            }
            else
            {
                float x, y;
                ele.GetPosition(out x, out y);
                x += dx;
                y += dy;
                ele.SetPosition(x, y);
            }
        }

        /// <summary>
        /// Any exception from the project lookup becomes null, so callers only test for null.
        /// </summary>
        private object FindByID(int id)
        {
            try
            {
                return m_projectData.FindByID(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the loaded project when none is passed. Returns null when neither is available.
        /// </summary>
        public DSProjectData.IDSMenu GetMainMenu(DSProjectData.CDSProjectData projectData = null)
        {
            if (projectData == null)
            {
                projectData = m_projectData;
            }
            if (projectData == null)
            {
                return null;
            }
            return m_projectUtilitiesProxy.GetMainTemplateMenu(projectData) as DSProjectData.IDSMenu;
        }

        /// <summary>
        /// Same fallback as GetMainMenu, resolving the chapter template menu instead.
        /// </summary>
        public DSProjectData.IDSMenu GetChapterMenu(DSProjectData.CDSProjectData projectData = null)
        {
            if (projectData == null)
            {
                projectData = m_projectData;
            }
            if (projectData == null)
            {
                return null;
            }
            return m_projectUtilitiesProxy.GetChapterTemplateMenu(projectData) as DSProjectData.IDSMenu;
        }

        /// <summary>
        /// Returns the 0-based position in the current menu's element list, or -1 when the id is
        /// absent.
        /// </summary>
        private int _GetElementIndexByID(int id)
        {
            List<DSProjectData.IDSMenuElement> allEles = new List<DSProjectData.IDSMenuElement>();
            this.GetAllElements(allEles);

            for (int i = 0; i < allEles.Count; i++)
            {
                if (allEles[i].ID == id)
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Moves the button by the difference between the target and its current position, so the
        /// change goes through the button's own Move. It then stores the absolute size.
        /// </summary>
        private void _SetButtonBoundingRect(DSProjectData.IDSMenuButton button, DSProjectData.FloatPoint center, float w, float h)
        {
            float x, y;
            button.GetPosition(out x, out y);
            button.Move(center.x - x, center.y - y);

            button.SetWidthHeight(Math.Abs(w), Math.Abs(h));
        }

        private void _SetTextBoundingRect(DSProjectData.IDSMenuText text, DSProjectData.FloatPoint center, float w, float h)
        {
            DSProjectData.FloatRect rect = new DSProjectData.FloatRect();
            rect.fLeft = center.x - w / 2;
            rect.fRight = center.x + w / 2;
            rect.fTop = center.y - h / 2;
            rect.fBottom = center.y + h / 2;
        }

        /// <summary>
        /// Realigns a text inside textBoxRect, in model units. Left-justified text gets its left
        /// edge on the box left, right-justified text its right edge on the box right, and centered
        /// or char-wrapped text is centered; the text is vertically centered in every case. The
        /// width round trip through text-pixel and canvas space returns the original magnitude, for
        /// example 0.4 to 128 to 144 and back to 0.4.
        /// </summary>
        private void _ResetTextActualPos(DSProjectData.IDSMenuText text, DSProjectData.FloatRect textBoxRect)
        {
            if (text == null)
            {
                return;
            }

            float center_x = 0.0f, center_y;
            float actual_center_x, actual_center_y;
            float width, height;

            DSProjectData.FloatRect rect = text.GetExtent();

            actual_center_x = (rect.fLeft + rect.fRight) / 2;
            actual_center_y = (rect.fTop + rect.fBottom) / 2;

            width = rect.fRight - rect.fLeft;
            width = _ModelToScreenWidth(width, m_textPixelSizeW);
            width = _TextPixelSizeWToCanvasW(width);
            width = Math.Abs(_ScreenToModelWidth(width));

            switch (text.Justify)
            {
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_LEFT:
                    center_x = textBoxRect.fLeft + width / 2.0f;
                    break;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CENTER:
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CHAR_WRAP:
                    center_x = (textBoxRect.fRight + textBoxRect.fLeft) / 2.0f;
                    break;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_RIGHT:
                    center_x = textBoxRect.fRight - width / 2.0f;
                    break;
                default:
                    break;
            }

            center_y = (textBoxRect.fTop + textBoxRect.fBottom) / 2.0f;

            float offset_x = center_x - actual_center_x;
            float offset_y = center_y - actual_center_y;

            // Skips the move when the text is already in place.
            if(offset_x != 0.0f || offset_y != 0.0f)
            {
                _Move(text, offset_x, offset_y);
            }
        }

        /// <summary>
        /// Builds a screen rect whose height comes from the extent and whose width comes from the
        /// stored text box width, or the extent width when that is 0. The justification decides
        /// which edge stays anchored to the extent: left keeps the left edge, right keeps the right
        /// edge, and center or char-wrap centers the box on the extent center.
        /// </summary>
        private DSProjectData.FloatRect _GetScreenTextBoxRect(DSProjectData.IDSMenuText text)
        {
            DSProjectData.FloatRect modelRect = text.GetExtent();

            DSProjectData.FloatPoint modelP = new DSProjectData.FloatPoint();

            modelP.x = (modelRect.fLeft + modelRect.fRight) / 2;
            modelP.y = (modelRect.fTop + modelRect.fBottom) / 2;

            DSProjectData.FloatPoint screenP = _ModelToScreenPoint(modelP);

            float width = Math.Abs(_ModelToScreenWidth(modelRect.fRight - modelRect.fLeft, m_textPixelSizeW));
            float height = Math.Abs(_ModelToScreenWidth(modelRect.fBottom - modelRect.fTop, m_textPixelSizeH));

            width = _TextPixelSizeWToCanvasW(width);
            height = _TextPixelSizeHToCanvasH(height);

            float actualWidth = text.GetTextBoxWidth();
            if (actualWidth == 0.0f)
            {
                actualWidth = modelRect.fRight - modelRect.fLeft;
            }
            actualWidth = Math.Abs(_ModelToScreenWidth(actualWidth));

            float left = 0.0f, right = 0.0f;
            switch (text.Justify)
            {
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_LEFT:
                    left = screenP.x - width / 2;
                    right = left + actualWidth;
                    break;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CENTER:
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_CHAR_WRAP:
                    left = screenP.x - actualWidth / 2;
                    right = screenP.x + actualWidth / 2;
                    break;
                case (uint)DSProjectData.TextJustifyFlags.TEXT_JUSTIFY_FLAG_RIGHT:
                    right = screenP.x + width / 2;
                    left = right - actualWidth;
                    break;
                default:
                    break;
            }

            DSProjectData.FloatRect screenRect = new DSProjectData.FloatRect();
            screenRect.fLeft = left;
            screenRect.fRight = right;
            screenRect.fTop = screenP.y - height / 2;
            screenRect.fBottom = screenP.y + height / 2;

            return screenRect;
        }


        /// <summary>
        /// Measures a string with GDI on the display device. The font's width parameter is 0.48
        /// times its height, so height 20 gives 9, and its weight is 500. The extent is then
        /// rescaled from the 1037 x 583 reference canvas to the current canvas. Both outputs stay 0
        /// when the font cannot be created.
        /// </summary>
        private void GetTextWidthAndHeight(int height, string font, string text,out float w,out float h)
        {
            w = h = 0.0f;
             IntPtr hdc = CreateDC("DISPLAY", null, null, IntPtr.Zero);


            IntPtr hfont = CreateFont(height,
                        (int)(height * 0.48),               // average character width
                        0,           // angle of escapement
                        0,          // base-line orientation angle
                        500,               // font weight
                        0,               // italic attribute option
                        0,            // underline attribute option
                        0,            // strikeout attribute option
                        0,            // character set identifier
                        0,         // output precision 0 OUT_DEFAULT_PRECIS
                        0,        // clipping precision 0 CLIP_DEFAULT_PRECIS
                        0,              // output quality 0 DEFAULT_QUALITY
                        0,       // pitch and family
                        font         // typeface name
                        );

            SIZE size = new SIZE();

            if (hfont != IntPtr.Zero)
            {
                SelectObject(hdc, hfont);

                GetTextExtentPoint32(hdc, text, text.Length,out size);
                w = size.cx / TEXT_DEFAULT_CANVAS_W * m_width;
                h = size.cy / TEXT_DEFAULT_CANVAS_H * m_height;

            }
            DeleteDC(hdc);
        }

        #endregion
       
    }

}
