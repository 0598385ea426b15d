/*
 * Declares the contract a title editor is driven through: read the scene, walk and select its
 * objects, edit text layers, and query motions, looks, the background and menu buttons, then save
 * or copy the result. Objects are named by int ids that the tree and selection members hand out
 * (GetTopLevelLayers, GetChild, GetSelectedObject, GetObject at a point), and many other members
 * take those ids back. Counted lists come as a count member plus an indexed getter, so a caller
 * reads the count first and then indexes from 0 to count minus 1. Most TextLayer_ members take no
 * object id, so they work on the layer the implementation holds as current;
 * TextLayer_EnterTextEditMode is the one that names a layer.
 */
namespace Braveren.TaltaNia
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices.ComTypes;

    public interface ITitler : IRTInterface
    {
        void RequestSeek();

        event EventHandler<TitleChangedEventArgs> Changed;

        /// <summary>
        /// Typed uint while object ids elsewhere are int, so comparing it with an id from GetChild
        /// or GetSelectedObject needs a conversion.
        /// </summary>
        uint SelectedObject { get; }

        int GetTitlerID();

        /// <summary>
        /// Pairs with the index overloads of GetParameter and GetParameterStringValue on the same
        /// objectId; the string overloads look the same parameter up by name instead.
        /// </summary>
        uint GetParametersCount(int objectId);

        TitlerParameter GetParameter(int objectId, uint index);

        string GetParameterStringValue(int objectId, uint index);

        TitlerParameter GetParameter(int objectId, string parameterName);

        string GetParameterStringValue(int objectId, string parameterName);

        /// <summary>
        /// isInMotion picks one of the object's two motion slots; pass the same flag to
        /// GetMotion3DId, GetMotionParameter, GetMotionValue and GetMotion3DProperty to read one
        /// motion consistently.
        /// </summary>
        int GetMotion3DId(int objectId, bool isInMotion);

        TitlerParameterCollection GetMotionParameter(int objectId, bool isInMotion);

        /// <summary>
        /// Samples a single parameter of that motion at the given time, whereas GetMotionParameter
        /// returns the whole collection.
        /// </summary>
        TitlerValue GetMotionValue(int objectId, bool isInMotion, TitlerMotion3DParameterID id, double time);

        IOperatorProperty GetMotion3DProperty(int objectId, bool isInMotion);

        int GetObjectRotationQuadrant(int objectId);


        /// <summary>
        /// These take timing (a duration, and for the background also a frame length) besides the
        /// id, so the property returned depends on what the caller passes, not only on the object.
        /// </summary>
        IOperatorProperty GetLineLetterSpacing(int objectId, double duration);

        IOperatorProperty GetBackgroundOpacity(int objectId, double duration, double frameLength);

        IOperatorProperty GetBackgroundFill(int objectId, double duration, double frameLength);

        int GetMotionId(int objectId);

        IOperatorProperty GetMotionProperty(int objectId);

        /// <summary>
        /// Groups the object's motion properties by select level, each key holding a list; nothing
        /// here promises that every level is a key, so read with TryGetValue.
        /// </summary>
        Dictionary<Motion3DSelectType, List<IOperatorProperty>> GetAllMotionProperty(int objectId);

        int GetScene();
        uint GetSceneWidth();
        uint GetSceneHeight();
        double GetSceneDuration();
        bool GetSceneStereoscopic();
        double GetTextLayerDepth();

        /// <summary>
        /// With GetChild this walks one level of the tree: GetChild(objectId, i) for i from 0 to
        /// GetChildCount(objectId) minus 1; GetParent climbs back up.
        /// </summary>
        uint GetChildCount(int objectId);
        int GetChild(int objectId, uint index);
        int GetParent(int objectId);
        bool IsObjectVisible(int objectId);
        bool IsObjectLayerType(int Id);
        string GetObjectName(int ObjectId);
        /// <summary>
        /// Pairs with GetSelectedObject the same way; GetGroupCount and GetGroupObject, below,
        /// follow the same pattern for a group.
        /// </summary>
        uint GetSelectedObjectCount();
        int GetSelectedObject(uint index);
        bool DoesSelectionIncludeNonTextLayerObject();
        IList<int> GetTopLevelLayers();
        int GetLayerCount();
        uint GetGroupCount(int groupObjectId);
        int GetGroupObject(int groupObjectId, uint index);
        bool CanRegroup();
        /// <summary>
        /// Hit-tests the scene at a position and returns an id from the same id space as GetChild.
        /// </summary>
        int GetObject(double positionX, double positionY);
        bool IsObjectSelected(int objectId);
        TitlerObjectTypes GetObjectType(int objectId);


        /// <summary>
        /// Classifies what a pointer at the position is over, given the view's width and height, as
        /// a MouseFeedbackTypes value such as a scale handle or the text pointer.
        /// </summary>
        MouseFeedbackTypes GetMouseFeedbackType(double positionX, double positionY, double width, double height);


        int GetInputStart();
        int GetInputCount();
        int GetSelectedInputId();

        /// <summary>
        /// Create, then Adjust while the drag moves, then Destroy; Adjust takes the same four
        /// corner coordinates again.
        /// </summary>
        void CreateSelectionRectangle(double startx, double starty, double endx, double endy);
        void AdjustSelectionRectangle(double startx, double starty, double endx, double endy);
        void DestroySelectionRectangle();

        bool SaveSceneToFile(string filePath);

        string GetTitleData();

        void TextLayer_EnterTextEditMode(int ObjectId);

        void TextLayer_ExitTextEditMode();

        /// <summary>
        /// Selects a start and a count, read back through TextLayer_GetSelectStart and
        /// TextLayer_GetSelectCount; start 2 with count 3 spans positions 2, 3 and 4.
        /// </summary>
        void TextLayer_SetSelect(int selectStart, int selectCount);

        void TextLayer_SelectWord();

        void TextLayer_SelectLine();

        void TextLayer_SetCurrentFont(string FontFamily, int FontSize, bool IsItalic, bool IsBold, bool IsUnderline, bool IsStrikeout);

        void TextLayer_InsertText(string Text, int FontId, int LookId, int Kerning, bool DeleteExisting, bool DeleteSelected);

        void TextLayer_DeleteText(TextDeleteTypes DeleteType);

        void TextLayer_SetCurrentCursor(int currentCursor);

        int TextLayer_GetCurrentCursor();

        int TextLayer_GetSelectStart();

        int TextLayer_GetSelectCount();

        /// <summary>
        /// Pairs with TextLayer_GetLetterCode, read per letter index from 0 to count minus 1.
        /// </summary>
        int TextLayer_GetLetterCount();

        int TextLayer_GetLetterCode(int letterIndex);

        string TextLayer_GetText();

        string TextLayer_GetWordWrapText();

        bool TextLayer_GetUseName(int objectID);

        int TextLayer_GetFont(int LetterIndex);

        void TextLayer_SelectTextLayerText(int start, int count);

        /// <summary>
        /// Returns a font id of the kind TextLayer_InsertText takes as FontId and TextLayer_GetFont
        /// returns.
        /// </summary>
        int CreateTextFont(string FontFamily, int FontSize, bool IsItalic, bool IsBold, bool IsUnderline, bool IsStrikeout);

        int CreateTextFont(string FontFamily, int FontSize, bool IsItalic, bool IsBold, bool IsUnderline, bool IsStrikeout, bool IsAddNewLayer);

        IFontDetails CalculateCurrentFont();

        int GetCurrentFont();

        /// <summary>
        /// GetFontMinSize and GetFontMaxSize give the size range that these growing and shrinking
        /// steps move within.
        /// </summary>
        int GetFontGrowSize(int CurrentSize);

        int GetFontShrinkSize(int CurrentSize);

        int GetFontMinSize();

        int GetFontMaxSize();

        bool DoesSelectionIncludeOtherFontFamilies();

        bool DoesSelectionIncludeOtherFontSizes();


        TextAlignTypes GetObjectTextAlignType(int ObjectId);

        /// <summary>
        /// The Calculate forms take no object id, so they work from the current selection or edit
        /// state; TextAlignTypes has an Unknown member that a result can carry.
        /// </summary>
        TextAlignTypes CalculateTextAlignType();

        TextFlowTypes GetObjectTextFlowType(int ObjectId);

        TextFlowTypes CalculateTextFlowType();


        double GetObjectTimeStart(int objectId);
        double GetObjectTimeEnd(int objectId);

        bool HasEnterMotion(int objectId);
        bool HasEmphasisMotion(int objectId);
        bool HasExitMotion(int objectId);

        double GetEnterMotionDuration(int objectId);
        double GetExitMotionDuration(int objectId);

        string GetEnterMotionName(int objectId);
        string GetEmphasisMotionName(int objectId);
        string GetExitMotionName(int objectId);


        bool HasMotion(int objectId);


        bool HasEnterMotion3D(int objectId);
        bool HasEmphasisMotion3D(int objectId);


        Motion3DSelectType GetMotion3DSelectType(int objectId);
        List<int> GetMotion3DSelectIndex(int objectId);

        bool GetIsFlat(int objectId, Motion3DSelectType type);


        IList<ILookDetail> GetLookDetails(int LookId, double duration);

        /// <summary>
        /// Beware the other GetLookDetail overload, which takes (LookId, DetailIndex) and returns a
        /// detail id: GetLookDetail(5, 2) resolves to that one, and only GetLookDetail(5, 2.0)
        /// reaches this one.
        /// </summary>
        ILookDetail GetLookDetail(int DetailId, double duration);

        int CalculateCurrentLook();

        int GetCurrentLook();

        bool DoesSelectionAcceptLooks();

        bool DoesObjectAcceptLooks(int objectId);

        /// <summary>
        /// Pairs with GetLookDetail(LookId, DetailIndex) for indexes 0 to count minus 1.
        /// </summary>
        int GetLookDetailCount(int LookId);

        int GetLookDetail(int LookId, int DetailIndex);

        bool IsLookUsedByNonSelectedObjects();

        /// <summary>
        /// DuplicateLook and CreateDefaultLook return look ids that ApplyLookToSelected takes.
        /// </summary>
        int DuplicateLook(int LookId);

        int CreateDefaultLook();

        /// <summary>
        /// IsLookUsedByNonSelectedObjects tells beforehand whether objects outside the selection
        /// share the look, which is what the reset flag concerns.
        /// </summary>
        void ApplyLookToSelected(int LookId, bool resetLookUsedByUnselected);

        bool DoesSelectionIncludeOtherLooks();

        void ExpandDetail(int DetailId, bool IsExpanded);



        BackgroundType GetBackgroundType();


        /// <summary>
        /// Sampled at a time, while the gradient and image getters take none.
        /// </summary>
        ISolidColorBrushParameterValue GetBackgroundColor(double time);

        ILinearGradientBrushParameterValue GetBackgroundGradient();

        IImageParameterValue GetBackgroundImage();

        int GetBackgroundID();

        double GetBackgroundOpacityValue();


        BackgroundFitModeTypes GetBackgroundFitModeType();

        bool HasBackgroundLumaKeyer();

        double GetBackgroundVideoMarkIn();

        double GetFillVideoMarkIn(int DetailId);

        int GetBackgroundAudioID();

        int GetBackgroundAudioSourceRefID();

        double GetBackgroundAudioFadeDuration();


        void SetRenderNaturalPosition(bool RenderNaturalPosition, bool refresh);

        bool GetRenderNaturalPosition();


        /// <summary>
        /// Values combine by sum: All is 0x1 + 0x10 = 0x11, and eSafeAreaOff is 0.
        /// </summary>
        void ShowSafeAreas(SafeAreaType showSafeAreas);

        SafeAreaType AreSafeAreasShown();

        void ReplaceStringInTitle(string original, string replacement);

        IMGMode GetIMGMode();

        void SetIMGMode(IMGMode NewMode);


        bool IsDVDButton(int objectId);

        bool IsDVDButtonMember(int objectId);

        bool IsDVDButtonAutoType(int objectId);

        int GetDVDButtonID(int objectId);

        int GetDVDButtonRefID(int objectId);

        bool DoesSelectionIncludeDVDMediaLayer();

        bool IsDVDButtonMedia(int objectId);

        /// <summary>
        /// GetDVDButton(i) for i from 0 to this count minus 1 yields ids that the IsDVDButton and
        /// GetDVDButton queries take.
        /// </summary>
        int GetDVDButtonCount();

        int GetDVDButton(int buttonIndex);

        DVDButtonType GetDVDButtonType(int objectId);

        DVDButtonHighlightType GetDVDButtonHighlightType(int objectId);

        bool IsDVDButtonDefault(int objectId);

        bool IsDVDButtonAutoPlay(int objectId);

        bool IsDVDButtonStillThumbnail(int objectId);


        ISolidColorBrushParameterValue GetDVDButtonNormalColor();

        ISolidColorBrushParameterValue GetDVDButtonActiveColor();

        ISolidColorBrushParameterValue GetDVDButtonSelectedColor();

        /// <summary>
        /// Takes a reference id, the kind GetDVDButtonRefID returns, not an object id.
        /// </summary>
        void SetButtonLabel(int objectRefId, string newLabel);


        void ReleaseIMGInstance();


        string CopySelectedObjects();


        IObjectGeometry GetObjectGeometry(int objectId);

        void Reset();
    }
}
