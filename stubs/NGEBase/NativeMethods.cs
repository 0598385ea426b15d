// Stand-in for the native helper functions that the S_iaf_NGEBase mixed assembly calls through NativeMethods, compiled into 009's project.
internal static partial class NativeMethods
{
	// Continues a command's checksum over one of its values.
	internal static uint UpdateCrc(uint value, uint crc)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}

	// Without the engine the XML EDL property holds no native memory.
	internal static unsafe void DeleteXmlEdlProperty(XmlEDL_Property* property)
	{
	}

	// Without the engine the interface pointers and keyframes a handle is given carry no reference
	// count to move from the old value to the new one.
	internal static unsafe void AssignAtlValueA(vfcore.AtlValueA* current, vfcore.AtlValueA* value)
	{
	}

	internal static unsafe void AssignAtlValueB(vfcore.AtlValueB* current, vfcore.AtlValueB* value)
	{
	}

	internal static unsafe void AssignKeyFrame(vfcore.CNGKeyframe* current, vfcore.CNGKeyframe* value)
	{
	}

	// The engine asks the instance it is given whether a creative element is locked; without the
	// engine it is only kept, and there is no lock cache to flush.
	private static CreativeElementsPixie _nativePixieInstance;

	internal static void SetNativePixieInstance(CreativeElementsPixie instance)
	{
		_nativePixieInstance = instance;
	}

	internal static void FlushNativePixieCache()
	{
	}

	// The engine's bitmaps: without the engine a DIB holds no pixels.
	internal static unsafe byte* GetDibPixels(vfcore.CPTCDib* dib)
	{
		return null;
	}

	internal static unsafe uint GetDibByteCount(vfcore.CPTCDib* dib)
	{
		return 0;
	}

	internal static unsafe uint GetDibWidth(vfcore.CPTCDib* dib)
	{
		return 0;
	}

	internal static unsafe uint GetDibHeight(vfcore.CPTCDib* dib)
	{
		return 0;
	}

	internal static unsafe uint GetDibBitsPerPixel(vfcore.CPTCDib* dib)
	{
		return 0;
	}

	// The engine builds the clip graph that renders an object's thumbnail or waveform between mark in
	// and mark out; without the engine there is no graph to build.
	internal static unsafe CPNGObject* CreateCompileClip(CPNGObject* p0, CPNGObject* obj, vfcore.mtime* tMI, vfcore.mtime* tMO, vfcore.mtime* tPosition)
	{
		return null;
	}

	internal static unsafe CPNGObject* CreateWaveformCompileClip(CPNGObject* p0, CPNGObject* obj, vfcore.mtime* tMI, vfcore.mtime* tMO, vfcore.mtime* tPosition)
	{
		return null;
	}

	// A document of the engine: the stand-in store keeps objects, not files, and its documents use no
	// media: no file name, an empty used-media list. Which of its objects are creative elements only
	// the engine knows, and the licence stand-in unlocks none, so a document always counts as holding
	// locked content.
	internal static unsafe string GetDocumentFileName(vfcore.SessionHandle* document)
	{
		return null;
	}

	internal static unsafe bool HasLockedContent(vfcore.SessionHandle* document)
	{
		return true;
	}

	private static unsafe vfcore.CPUsedMediaList* _emptyUsedMediaList;

	internal static unsafe vfcore.CPUsedMediaList* GetUsedMediaList(vfcore.SessionHandle* document)
	{
		if (_emptyUsedMediaList == null)
		{
			_emptyUsedMediaList = (vfcore.CPUsedMediaList*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(vfcore.CPUsedMediaList));
			*_emptyUsedMediaList = new vfcore.CPUsedMediaList();
		}
		return _emptyUsedMediaList;
	}

	// The renderer's preview of a mask track (its properties and panel object): without the renderer
	// there is no preview to update.
	// The engine's title renderer draws a disc project's menus in the given mode (which button is
	// shown selected or activated); without the engine nothing is drawn.
	internal static unsafe void SetIMGRenderMode(CPNGObject* obj, Braveren.TaltaNia.IMGMode mode)
	{
	}

	internal static unsafe void SyncMaskProperty(CPNGObject* preview, NGID sequenceId, NGID trackId, bool displayPanelObj)
	{
	}

	internal static unsafe void SyncMaskPanelAssetPreview(CPNGObject* preview, NGID sequenceId, NGID trackId, bool resetPanelObj)
	{
	}

	// The engine's clip of a media file, and its raw clip of an asset database record's media:
	// the stand-in engine decodes no media, so it opens none.
	internal static unsafe ChannelHandle* OpenFileClip(string fileName)
	{
		return null;
	}

	internal static unsafe CPNGObject* GetDbRecordObject(System.Guid dbRecord)
	{
		return null;
	}

	// The engine copies the clip's color corrections into the color grade preview's clip; the
	// stand-in engine renders no preview to take them.
	internal static unsafe void SyncColorGradeCorrections(CPNGObject* preview, NGID trackId, uint clipIndex)
	{
	}

	// The engine's default corrections of each asset type and its default format operator; the
	// stand-in engine installs no effect operators, so it names none.
	internal static System.Collections.Generic.Dictionary<uint, Braveren.TaltaNia.OperatorId[]> GetDefaultCorrectionOperators()
	{
		return new System.Collections.Generic.Dictionary<uint, Braveren.TaltaNia.OperatorId[]>();
	}

	internal static Braveren.TaltaNia.OperatorId GetDefaultFormatOperator()
	{
		return Braveren.TaltaNia.OperatorId.Empty;
	}
}
