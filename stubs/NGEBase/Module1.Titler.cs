// Stand-in for the native titler (IMG) entry points of the S_iaf_NGEBase mixed assembly that CIRTTitler calls; each title object the player connects has one titler; without the engine a titler's scene holds no objects, looks or disc buttons, and the titler keeps only what is set on it (mode, safe areas, fonts, looks, edited text).
using System;
using System.Collections.Generic;
using System.Text;
using Braveren.TaltaNia;

internal partial class Module1
{
	// The scene object's id; its objects would follow it.
	internal const int TitlerSceneId = 1;

	private sealed class TitlerInstance
	{
		public IMGMode Mode;
		public bool RenderNaturalPosition;
		public SafeAreaType SafeAreas;
		public readonly List<string> Fonts = new List<string>();
		public int CurrentFont = -1;
		public readonly List<int> Looks = new List<int>();
		public int CurrentLook = -1;
		public readonly Dictionary<int, bool> ExpandedDetails = new Dictionary<int, bool>();
		public readonly Dictionary<int, string> ButtonLabels = new Dictionary<int, string>();
		public readonly Dictionary<int, StringBuilder> Texts = new Dictionary<int, StringBuilder>();
		public readonly Dictionary<int, List<int>> LetterFonts = new Dictionary<int, List<int>>();
		public int EditObject = -1;
		public int Cursor;
		public int SelectStart;
		public int SelectCount;
		public double[] SelectionRectangle;
	}

	private static readonly Dictionary<uint, TitlerInstance> _titlers = new Dictionary<uint, TitlerInstance>();

	private static TitlerInstance Titler(uint titlerId)
	{
		lock (_titlers)
		{
			TitlerInstance titler;
			if (!_titlers.TryGetValue(titlerId, out titler))
			{
				titler = new TitlerInstance();
				_titlers[titlerId] = titler;
			}
			return titler;
		}
	}

	// The titler of each title object (by document and object path): connecting the object again gives the same scene.
	private static readonly Dictionary<string, uint> _objectTitlers = new Dictionary<string, uint>();

	internal static uint TitlerOpen(uint docId, uint[] objectPath)
	{
		string key = docId + ":" + string.Join("/", objectPath);
		lock (_objectTitlers)
		{
			uint titlerId;
			if (!_objectTitlers.TryGetValue(key, out titlerId))
			{
				titlerId = (uint)_objectTitlers.Count + 1;
				_objectTitlers[key] = titlerId;
			}
			return titlerId;
		}
	}

	internal static void TitlerReset(uint titlerId)
	{
		lock (_titlers)
		{
			_titlers.Remove(titlerId);
		}
	}

	// Scene and objects: the scene is empty, so every object query answers "no such object".
	internal static uint TitlerGetSceneWidth(uint titlerId) { return 0u; }
	internal static uint TitlerGetSceneHeight(uint titlerId) { return 0u; }
	internal static double TitlerGetSceneDuration(uint titlerId) { return 0.0; }
	internal static bool TitlerGetSceneStereoscopic(uint titlerId) { return false; }
	internal static double TitlerGetTextLayerDepth(uint titlerId) { return 0.0; }
	internal static uint TitlerGetChildCount(uint titlerId, int objectId) { return 0u; }
	internal static int TitlerGetChild(uint titlerId, int objectId, uint index) { return -1; }

	// Every object lies in the scene; the scene has no parent.
	internal static int TitlerGetParent(uint titlerId, int objectId)
	{
		return objectId == TitlerSceneId ? -1 : TitlerSceneId;
	}

	internal static TitlerObjectTypes TitlerGetObjectType(uint titlerId, int objectId) { return TitlerObjectTypes.Unknown; }
	internal static bool TitlerIsObjectVisible(uint titlerId, int objectId) { return false; }
	internal static string TitlerGetObjectName(uint titlerId, int objectId) { return string.Empty; }
	internal static uint TitlerGetSelectedObjectCount(uint titlerId) { return 0u; }
	internal static int TitlerGetSelectedObject(uint titlerId, uint index) { return -1; }
	internal static int TitlerGetObject(uint titlerId, double positionX, double positionY) { return -1; }
	internal static IObjectGeometry TitlerGetObjectGeometry(uint titlerId, int objectId) { return null; }
	// An object's yes/no properties by name (text layer uses its name, look accepted, regroup possible...): none set without objects.
	internal static bool TitlerGetObjectFlag(uint titlerId, int objectId, string flag) { return false; }
	internal static int TitlerGetInputStart(uint titlerId) { return 0; }
	internal static int TitlerGetInputCount(uint titlerId) { return 0; }
	internal static int TitlerGetSelectedInputId(uint titlerId) { return -1; }
	internal static double TitlerGetObjectTimeStart(uint titlerId, int objectId) { return 0.0; }
	internal static double TitlerGetObjectTimeEnd(uint titlerId, int objectId) { return 0.0; }
	internal static TextAlignTypes TitlerGetObjectTextAlignType(uint titlerId, int objectId) { return TextAlignTypes.Unknown; }
	internal static TextFlowTypes TitlerGetObjectTextFlowType(uint titlerId, int objectId) { return TextFlowTypes.Unknown; }
	internal static int TitlerGetObjectRotationQuadrant(uint titlerId, int objectId) { return 0; }

	// Parameters and motions of an object: none without one.
	internal static uint TitlerGetParametersCount(uint titlerId, int objectId) { return 0u; }
	internal static TitlerParameter TitlerGetParameter(uint titlerId, int objectId, uint index) { return null; }
	internal static TitlerParameter TitlerGetParameter(uint titlerId, int objectId, string parameterName) { return null; }
	internal static string TitlerGetParameterStringValue(uint titlerId, int objectId, uint index) { return string.Empty; }
	internal static string TitlerGetParameterStringValue(uint titlerId, int objectId, string parameterName) { return string.Empty; }
	internal static TitlerParameterCollection TitlerGetBehaviorParameter(uint titlerId, int objectId, string behaviorName) { return null; }
	internal static TitlerParameterCollection TitlerGetSpacingParameter(uint titlerId, int objectId, double duration) { return null; }
	internal static TitlerParameterCollection TitlerGetBackgroundOpacityParameter(uint titlerId, int objectId, double duration, double frameLength) { return null; }
	internal static TitlerParameterCollection TitlerGetBackgroundFillParameter(uint titlerId, int objectId, double duration, double frameLength) { return null; }
	internal static int TitlerGetMotion3DId(uint titlerId, int objectId, bool isInMotion) { return -1; }
	internal static int TitlerGetMotionId(uint titlerId, int objectId) { return -1; }
	internal static string TitlerGetMotionName(uint titlerId, int objectId, MotionTypes motion) { return string.Empty; }
	internal static double TitlerGetMotionDuration(uint titlerId, int objectId, MotionTypes motion) { return 0.0; }
	internal static bool TitlerHasMotion(uint titlerId, int objectId, MotionTypes motion, bool motion3D) { return false; }
	internal static Motion3DSelectType TitlerGetMotion3DSelectType(uint titlerId, int objectId) { return Motion3DSelectType.None; }
	internal static List<int> TitlerGetMotion3DSelectIndex(uint titlerId, int objectId) { return new List<int>(); }
	internal static bool TitlerGetIsFlat(uint titlerId, int objectId, Motion3DSelectType type) { return true; }

	// Hit tests and the rubber band.
	internal static MouseFeedbackTypes TitlerGetMouseFeedbackType(uint titlerId, double positionX, double positionY, double width, double height) { return MouseFeedbackTypes.None; }

	internal static void TitlerSetSelectionRectangle(uint titlerId, double[] rectangle)
	{
		Titler(titlerId).SelectionRectangle = rectangle;
	}

	// The titler's pending notifications, taken from its transaction manager: the stand-in engine makes no change of its own, so none are pending.
	internal static unsafe List<vfcore.TitlerNotification> TitlerTakeNotifications(vfcore.ThreadHandle* transactionManager, uint titlerId)
	{
		return new List<vfcore.TitlerNotification>();
	}

	// The scene as data: an empty title.
	internal static string TitlerGetTitleData(uint titlerId) { return string.Empty; }

	// The engine's scene file format stands nowhere without it: nothing is saved.
	internal static bool TitlerSaveSceneToFile(uint titlerId, string filePath) { return false; }

	internal static string TitlerCopySelectedObjects(uint titlerId) { return string.Empty; }

	// Text editing of one layer: its text, cursor, selection and the font of each letter.
	internal static void TitlerEnterTextEditMode(uint titlerId, int objectId)
	{
		TitlerInstance titler = Titler(titlerId);
		titler.EditObject = objectId;
		if (!titler.Texts.ContainsKey(objectId))
		{
			titler.Texts[objectId] = new StringBuilder();
			titler.LetterFonts[objectId] = new List<int>();
		}
		titler.Cursor = titler.Texts[objectId].Length;
		titler.SelectStart = titler.Cursor;
		titler.SelectCount = 0;
	}

	internal static void TitlerExitTextEditMode(uint titlerId)
	{
		Titler(titlerId).EditObject = -1;
	}

	private static StringBuilder EditText(TitlerInstance titler)
	{
		StringBuilder text;
		return titler.Texts.TryGetValue(titler.EditObject, out text) ? text : new StringBuilder();
	}

	private static List<int> EditFonts(TitlerInstance titler)
	{
		List<int> fonts;
		return titler.LetterFonts.TryGetValue(titler.EditObject, out fonts) ? fonts : new List<int>();
	}

	internal static void TitlerSetSelect(uint titlerId, int selectStart, int selectCount)
	{
		TitlerInstance titler = Titler(titlerId);
		int length = EditText(titler).Length;
		titler.SelectStart = Math.Max(0, Math.Min(selectStart, length));
		titler.SelectCount = Math.Max(0, Math.Min(selectCount, length - titler.SelectStart));
		titler.Cursor = titler.SelectStart + titler.SelectCount;
	}

	// Selects the run around the cursor that holds no separator (a word: no white space; a line: no line break).
	internal static void TitlerSelectAround(uint titlerId, bool line)
	{
		TitlerInstance titler = Titler(titlerId);
		StringBuilder text = EditText(titler);
		Func<char, bool> separator = line ? (Func<char, bool>)(c => c == '\r' || c == '\n') : char.IsWhiteSpace;
		int start = Math.Min(titler.Cursor, text.Length);
		while (start > 0 && !separator(text[start - 1]))
			start--;
		int end = Math.Min(titler.Cursor, text.Length);
		while (end < text.Length && !separator(text[end]))
			end++;
		TitlerSetSelect(titlerId, start, end - start);
	}

	// The look and kerning of inserted letters are the engine's; the stand-in keeps the text and fonts.
	internal static void TitlerInsertText(uint titlerId, string text, int fontId, int lookId, int kerning, bool deleteExisting, bool deleteSelected)
	{
		TitlerInstance titler = Titler(titlerId);
		StringBuilder edit = EditText(titler);
		List<int> fonts = EditFonts(titler);
		if (deleteExisting)
		{
			edit.Clear();
			fonts.Clear();
			titler.Cursor = 0;
		}
		else if (deleteSelected)
		{
			TitlerDeleteText(titlerId, TextDeleteTypes.Selected);
		}
		text = text ?? string.Empty;
		int at = Math.Min(titler.Cursor, edit.Length);
		edit.Insert(at, text);
		for (int i = 0; i < text.Length; i++)
			fonts.Insert(at + i, fontId);
		titler.Cursor = at + text.Length;
		titler.SelectStart = titler.Cursor;
		titler.SelectCount = 0;
	}

	// With a selection every kind deletes it; otherwise Left deletes the letter before the cursor, Right the one after it.
	internal static void TitlerDeleteText(uint titlerId, TextDeleteTypes deleteType)
	{
		TitlerInstance titler = Titler(titlerId);
		StringBuilder edit = EditText(titler);
		List<int> fonts = EditFonts(titler);
		int start = titler.SelectStart;
		int count = titler.SelectCount;
		if (count == 0)
		{
			if (deleteType == TextDeleteTypes.Left && titler.Cursor > 0)
			{
				start = titler.Cursor - 1;
				count = 1;
			}
			else if (deleteType == TextDeleteTypes.Right && titler.Cursor < edit.Length)
			{
				start = titler.Cursor;
				count = 1;
			}
		}
		if (count > 0)
		{
			edit.Remove(start, count);
			fonts.RemoveRange(start, Math.Min(count, fonts.Count - start));
			titler.Cursor = start;
		}
		titler.SelectStart = titler.Cursor;
		titler.SelectCount = 0;
	}

	internal static void TitlerSetCurrentCursor(uint titlerId, int cursor)
	{
		TitlerInstance titler = Titler(titlerId);
		titler.Cursor = Math.Max(0, Math.Min(cursor, EditText(titler).Length));
		titler.SelectStart = titler.Cursor;
		titler.SelectCount = 0;
	}

	internal static int TitlerGetCurrentCursor(uint titlerId) { return Titler(titlerId).Cursor; }
	internal static int TitlerGetSelectStart(uint titlerId) { return Titler(titlerId).SelectStart; }
	internal static int TitlerGetSelectCount(uint titlerId) { return Titler(titlerId).SelectCount; }
	internal static string TitlerGetText(uint titlerId) { return EditText(Titler(titlerId)).ToString(); }
	// Without the engine's layout no line is wrapped.
	internal static string TitlerGetWordWrapText(uint titlerId) { return TitlerGetText(titlerId); }

	internal static int TitlerGetLetterFont(uint titlerId, int letterIndex)
	{
		List<int> fonts = EditFonts(Titler(titlerId));
		return letterIndex >= 0 && letterIndex < fonts.Count ? fonts[letterIndex] : -1;
	}

	// Fonts: one id for each distinct description, in the order they were made.
	// A new layer comes with the font only where the engine makes layers; the stand-in scene keeps none.
	internal static int TitlerCreateFont(uint titlerId, string fontFamily, int fontSize, bool isItalic, bool isBold, bool isUnderline, bool isStrikeout, bool isAddNewLayer)
	{
		TitlerInstance titler = Titler(titlerId);
		string description = string.Join("|", fontFamily, fontSize, isItalic, isBold, isUnderline, isStrikeout);
		int id = titler.Fonts.IndexOf(description);
		if (id < 0)
		{
			titler.Fonts.Add(description);
			id = titler.Fonts.Count - 1;
		}
		return id;
	}

	internal static void TitlerSetCurrentFont(uint titlerId, int fontId) { Titler(titlerId).CurrentFont = fontId; }
	internal static int TitlerGetCurrentFont(uint titlerId) { return Titler(titlerId).CurrentFont; }

	internal static string[] TitlerGetFont(uint titlerId, int fontId)
	{
		TitlerInstance titler = Titler(titlerId);
		return fontId >= 0 && fontId < titler.Fonts.Count ? titler.Fonts[fontId].Split('|') : null;
	}

	// Font sizes in points, one point a step.
	internal static int TitlerGetFontMinSize(uint titlerId) { return 1; }
	internal static int TitlerGetFontMaxSize(uint titlerId) { return 1000; }

	// Looks: the ids made here; details of a look are the engine's and stand nowhere without it.
	internal static int TitlerCreateLook(uint titlerId)
	{
		TitlerInstance titler = Titler(titlerId);
		int id = titler.Looks.Count + 1;
		titler.Looks.Add(id);
		return id;
	}

	// A copy has the engine's details of its look, which stand nowhere here: it is a new look.
	internal static int TitlerDuplicateLook(uint titlerId, int lookId) { return TitlerCreateLook(titlerId); }
	// Objects keep no look of their own in the empty scene: the look becomes the current one.
	internal static void TitlerApplyLookToSelected(uint titlerId, int lookId, bool resetLookUsedByUnselected) { TitlerSetCurrentLook(titlerId, lookId); }
	internal static void TitlerSetCurrentLook(uint titlerId, int lookId) { Titler(titlerId).CurrentLook = lookId; }
	internal static int TitlerGetCurrentLook(uint titlerId) { return Titler(titlerId).CurrentLook; }
	internal static int TitlerGetLookDetailCount(uint titlerId, int lookId) { return 0; }
	internal static int TitlerGetLookDetail(uint titlerId, int lookId, int detailIndex) { return -1; }
	internal static ILookDetail TitlerGetLookDetailValues(uint titlerId, int detailId, double duration) { return null; }

	internal static void TitlerExpandDetail(uint titlerId, int detailId, bool isExpanded) { Titler(titlerId).ExpandedDetails[detailId] = isExpanded; }

	// Background: none.
	internal static BackgroundType TitlerGetBackgroundType(uint titlerId) { return BackgroundType.None; }
	internal static int TitlerGetBackgroundID(uint titlerId) { return -1; }
	internal static ISolidColorBrushParameterValue TitlerGetBackgroundColor(uint titlerId, double time) { return null; }
	internal static ILinearGradientBrushParameterValue TitlerGetBackgroundGradient(uint titlerId) { return null; }
	internal static IImageParameterValue TitlerGetBackgroundImage(uint titlerId) { return null; }
	internal static double TitlerGetBackgroundOpacityValue(uint titlerId) { return 0.0; }
	internal static BackgroundFitModeTypes TitlerGetBackgroundFitModeType(uint titlerId) { return BackgroundFitModeTypes.FitMode_None; }
	internal static bool TitlerHasBackgroundLumaKeyer(uint titlerId) { return false; }
	internal static double TitlerGetBackgroundVideoMarkIn(uint titlerId) { return 0.0; }
	internal static double TitlerGetFillVideoMarkIn(uint titlerId, int detailId) { return 0.0; }
	internal static int TitlerGetBackgroundAudioID(uint titlerId) { return -1; }
	internal static int TitlerGetBackgroundAudioSourceRefID(uint titlerId) { return -1; }
	internal static double TitlerGetBackgroundAudioFadeDuration(uint titlerId) { return 0.0; }

	// Settings of the titler's view.
	internal static void TitlerSetRenderNaturalPosition(uint titlerId, bool renderNaturalPosition) { Titler(titlerId).RenderNaturalPosition = renderNaturalPosition; }
	internal static bool TitlerGetRenderNaturalPosition(uint titlerId) { return Titler(titlerId).RenderNaturalPosition; }
	internal static void TitlerShowSafeAreas(uint titlerId, SafeAreaType safeAreas) { Titler(titlerId).SafeAreas = safeAreas; }
	internal static SafeAreaType TitlerAreSafeAreasShown(uint titlerId) { return Titler(titlerId).SafeAreas; }
	internal static void TitlerSetIMGMode(uint titlerId, IMGMode mode) { Titler(titlerId).Mode = mode; }
	internal static IMGMode TitlerGetIMGMode(uint titlerId) { return Titler(titlerId).Mode; }

	// Replaces in every text the titler keeps.
	internal static void TitlerReplaceString(uint titlerId, string original, string replacement)
	{
		foreach (StringBuilder text in Titler(titlerId).Texts.Values)
			text.Replace(original, replacement);
	}

	// Disc menu buttons: none in an empty scene; labels set are kept by button.
	internal static int TitlerGetDVDButtonCount(uint titlerId) { return 0; }
	internal static int TitlerGetDVDButton(uint titlerId, int buttonIndex) { return -1; }
	internal static int TitlerGetDVDButtonID(uint titlerId, int objectId) { return -1; }
	internal static int TitlerGetDVDButtonRefID(uint titlerId, int objectId) { return -1; }
	internal static DVDButtonType TitlerGetDVDButtonType(uint titlerId, int objectId) { return DVDButtonType.None; }
	internal static DVDButtonHighlightType TitlerGetDVDButtonHighlightType(uint titlerId, int objectId) { return DVDButtonHighlightType.Alpha; }
	internal static bool TitlerGetDVDButtonFlag(uint titlerId, int objectId, string flag) { return false; }
	internal static ISolidColorBrushParameterValue TitlerGetDVDButtonColor(uint titlerId, string state) { return null; }
	internal static void TitlerSetButtonLabel(uint titlerId, int objectRefId, string newLabel) { Titler(titlerId).ButtonLabels[objectRefId] = newLabel; }
}
