/*
 * Holds value objects and title-edit commands that cross into native code, which is why every bool
 * is marshalled as a single byte. FontDetails and ObjectGeometry are fixed once constructed, while
 * the two media parameter classes are mutable property bags, each with a constant Description.
 * CBaseTitleCommand turns the generic single-object edit hooks into title edits: OnCanDoEdit and
 * OnDoEdit cast the resolved target to ColorPair*, run the title hook, and return the target on
 * success or null on failure. Each concrete command keeps its parameters in nullable fields filled
 * by write-only setters, and its OnIsInitialized decides which combination is enough. Callers must
 * set InstanceId and the required parameters first, because IsInitialized and
 * ThrowIfNotInitialized check them.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using System.Runtime.InteropServices;
using vfcore;
using Braveren.AppFramework;

#region Generic classes

#region FontDetails

/// <summary>
/// Read-only snapshot of font attributes together with the DoesSelectionInclude flags; nothing can
/// change after construction, so one instance can be handed around and serialized as is.
/// </summary>
[Serializable]
class FontDetails : IFontDetails
{
    private string _fontFamily;
    private int _pointsHeight;

    private bool _isBold;
    private bool _isItalic;
    private bool _isUnderline;
    private bool _isStrikeThrough;
    private bool _doesSelectionInludeOtherFontFamilies;
    private bool _doesSelectionIncludeOtherFontSizes;
    private bool _doesSelectionIncludeOtherFontBolds;
    private bool _doesSelectionIncludeOtherFontUnderlines;
    private bool _doesSelectionIncludeOtherFontItalics;

    /// <summary>
    /// Each bool parameter is marshalled as UnmanagedType.U1, one byte, instead of the default
    /// four-byte Win32 BOOL, so native callers pass one byte per flag. Arguments are stored in
    /// order with no validation, and a null FontFamily is kept as null.
    /// </summary>
    public FontDetails(string FontFamily,
                       int PointsHeight,
                       [MarshalAs(UnmanagedType.U1)] bool IsBold,
                       [MarshalAs(UnmanagedType.U1)] bool IsItalic,
                       [MarshalAs(UnmanagedType.U1)] bool IsUnderline,
                       [MarshalAs(UnmanagedType.U1)] bool IsStrikeThrough,
                       [MarshalAs(UnmanagedType.U1)] bool DoesSelectionInludeOtherFontFamilies,
                       [MarshalAs(UnmanagedType.U1)] bool DoesSelectionIncludeOtherFontSizes,
                       [MarshalAs(UnmanagedType.U1)] bool DoesSelectionIncludeOtherFontBolds,
                       [MarshalAs(UnmanagedType.U1)] bool DoesSelectionIncludeOtherFontUnderlines,
                       [MarshalAs(UnmanagedType.U1)] bool DoesSelectionIncludeOtherFontItalics)
    {
        _fontFamily = FontFamily;
        _pointsHeight = PointsHeight;
        _isBold = IsBold;
        _isItalic = IsItalic;
        _isUnderline = IsUnderline;
        _isStrikeThrough = IsStrikeThrough;
        _doesSelectionInludeOtherFontFamilies = DoesSelectionInludeOtherFontFamilies;
        _doesSelectionIncludeOtherFontSizes = DoesSelectionIncludeOtherFontSizes;
        _doesSelectionIncludeOtherFontBolds = DoesSelectionIncludeOtherFontBolds;
        _doesSelectionIncludeOtherFontUnderlines = DoesSelectionIncludeOtherFontUnderlines;
        _doesSelectionIncludeOtherFontItalics = DoesSelectionIncludeOtherFontItalics;
    }

    public virtual string FontFamily
    {
        get { return _fontFamily; }
    }

    public virtual int PointsHeight
    {
        get { return _pointsHeight; }
    }

    public virtual bool IsBold
    {
        // The one-byte return marshalling on this and the other bool getters matches the
        // constructor's parameter marshalling, so a flag keeps the same width in both directions.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isBold; }
    }

    public virtual bool IsItalic
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isItalic; }
    }

    public virtual bool IsUnderline
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isUnderline; }
    }

    public virtual bool IsStrikeThrough
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isStrikeThrough; }
    }

    public virtual bool DoesSelectionInludeOtherFontFamilies
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _doesSelectionInludeOtherFontFamilies; }
    }

    public virtual bool DoesSelectionIncludeOtherFontSizes
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _doesSelectionIncludeOtherFontSizes; }
    }

    public virtual bool DoesSelectionIncludeOtherFontBolds
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _doesSelectionIncludeOtherFontBolds; }
    }

    public virtual bool DoesSelectionIncludeOtherFontUnderlines
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _doesSelectionIncludeOtherFontUnderlines; }
    }

    public virtual bool DoesSelectionIncludeOtherFontItalics
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _doesSelectionIncludeOtherFontItalics; }
    }
}

#endregion

#region CMediaLayerParameters

/// <summary>
/// Mutable parameter bag whose default constructor leaves MediaFileName null and all four doubles
/// at 0 until each is set; the setters take any value, including negative sizes.
/// </summary>
[Serializable]
class CMediaLayerParameters : IMediaLayerParameters, IPublicInterface
{
    private string _mediaFileName;
    private double _positionX;
    private double _positionY;
    private double _width;
    private double _height;

    public CMediaLayerParameters()
    {
    }

    public virtual string MediaFileName
    {
        get { return _mediaFileName; }
        set { _mediaFileName = value; }
    }

    public virtual double PositionX
    {
        get { return _positionX; }
        set { _positionX = value; }
    }

    public virtual double PositionY
    {
        get { return _positionY; }
        set { _positionY = value; }
    }

    public virtual double Width
    {
        get { return _width; }
        set { _width = value; }
    }

    public virtual double Height
    {
        get { return _height; }
        set { _height = value; }
    }

    /// <summary>
    /// Fixed label for the type; it does not change with the stored values.
    /// </summary>
    public virtual string Description
    {
        get { return "MediaLayerParameters"; }
    }
}

#endregion

#region CShapeLayerMediaParameters

/// <summary>
/// Has the same shape as CMediaLayerParameters but implements IShapeLayerMediaParameters and has
/// its own Description, so the two types cannot be used in place of each other.
/// </summary>
[Serializable]
class CShapeLayerMediaParameters : IShapeLayerMediaParameters, IPublicInterface
{
    private string _mediaFileName;
    private double _positionX;
    private double _positionY;
    private double _width;
    private double _height;

    public CShapeLayerMediaParameters()
    {
    }

    public virtual string MediaFileName
    {
        get { return _mediaFileName; }
        set { _mediaFileName = value; }
    }

    public virtual double PositionX
    {
        get { return _positionX; }
        set { _positionX = value; }
    }

    public virtual double PositionY
    {
        get { return _positionY; }
        set { _positionY = value; }
    }

    public virtual double Width
    {
        get { return _width; }
        set { _width = value; }
    }

    public virtual double Height
    {
        get { return _height; }
        set { _height = value; }
    }

    public virtual string Description
    {
        get { return "ShapeLayerMediaParameters"; }
    }
}

#endregion

#region ObjectGeometry

/// <summary>
/// Rectangle given by its left-top and right-bottom corners; the constructor does not check that
/// left-top is less than right-bottom, and, unlike the other holders here, the class is not marked
/// Serializable.
/// </summary>
class ObjectGeometry : IObjectGeometry
{
    private double _leftTopX;
    private double _leftTopY;
    private double _rightBottomX;
    private double _rightBottomY;

    public ObjectGeometry(double leftTopX, double leftTopY, double rightBottomX, double rightBottomY)
    {
        _leftTopX = leftTopX;
        _leftTopY = leftTopY;
        _rightBottomX = rightBottomX;
        _rightBottomY = rightBottomY;
    }

    public virtual double LeftTopX
    {
        get { return _leftTopX; }
    }

    public virtual double LeftTopY
    {
        get { return _leftTopY; }
    }

    public virtual double RightBottomX
    {
        get { return _rightBottomX; }
    }

    public virtual double RightBottomY
    {
        get { return _rightBottomY; }
    }
}

#endregion

#region Global Title Command

/// <summary>
/// Base for title edits: the target object comes from SourceId, a native instance comes from
/// InstanceId, and readiness combines the base check, the subclass's OnIsInitialized and a set
/// InstanceId.
/// </summary>
[Serializable]
abstract class CBaseTitleCommand : BaseSingleObjectCommand, ITitleCommand
{
    // The title source is the target object of the edit.
    public virtual ID SourceId
    {
        // The cast uses as, so an ID that is not an NGID stores null in _idTargetObject rather
        // than throwing.
        set { _idTargetObject = value as NGID; }
    }

    /// <summary>
    /// Both static fields belong to the class, not to an instance, so one value is shared by every
    /// title command of every subclass.
    /// </summary>
    protected static bool _finalizeSimulate = false;
    /// <summary>
    /// Exposed read-only through SimulationStartVersion and null until something assigns it.
    /// </summary>
    static int? _simulationStartVersion = default(int?);

    /// <summary>
    /// Nullable so that an InstanceId that was never set can be told apart from zero; IsInitialized
    /// depends on this.
    /// </summary>
    protected uint? _instanceId;
    protected bool _updateTitle;
    protected bool _testOnly;
    protected MTime? _tDuration;
    protected string _uniqueName;

    /// <summary>
    /// A new command defaults to updating the title, is not test-only and has no unique name.
    /// </summary>
    public CBaseTitleCommand()
    {
        _updateTitle = true;
        _testOnly = false;
        _uniqueName = null;
    }

    public override bool IsInitialized
    {
        // The && chain short-circuits, so OnIsInitialized runs only when the base is already
        // initialized, and _instanceId is checked last.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return base.IsInitialized && OnIsInitialized() && _instanceId.HasValue; }
    }

    public virtual int InstanceId
    {
        // Reading before any set throws InvalidOperationException from Nullable.Value. The value
        // travels int to uint to int, so in an unchecked context -1 is stored as 4294967295 and
        // read back as -1.
        get { return (int)_instanceId.Value; }
        set { _instanceId = (uint)value; }
    }
    public virtual string UniqueName
    {
        // Write-only; the command keeps null unless a caller supplies a name.
        set { _uniqueName = (value); }
    }

    public static int? SimulationStartVersion
    {
        get { return _simulationStartVersion; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsSimulateAbsolute()
    {
        // Every title command reports absolute simulation, because no subclass here overrides
        // this.
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCommit(CPNGObject* cpEdited, CObjPath* editedPath)
    {
        // Passes the commit straight to BaseSingleObjectCommand with the same pointers.
        return base.OnCommit(cpEdited, editedPath);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool OnStartSimulate()
    {
        // Default hook that lets simulation start without any extra checks.
        return true;
    }

    public void ThrowIfNotInitialized()
    {
        // Gives callers one guard to call before running the command; it uses the same
        // IsInitialized test, including the InstanceId check.
        if (!IsInitialized)
        {
            throw new InvalidOperationException("Command is not initialized properly. Set all mandatory parameters!");
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnDoEditTitle(ColorPair* iTitle) { return NativeEdit.Apply(this, iTitle); }
    // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditTitle((ColorPair*)cpTarget) ? cpTarget : null; }
    /// <summary>
    /// Same as OnCanDoEdit: p0 is ignored, the target is reinterpreted as ColorPair*, and a false
    /// result becomes a null return, which marks the edit as failed.
    /// </summary>
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditTitle((ColorPair*)cpTarget) ? cpTarget : null; }
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool OnIsInitialized();

    protected virtual TitlerChangeType GetTitlerChangeType()
    {
        // By default a title change is reported as full; the selection commands narrow it to
        // frame-only.
        return TitlerChangeType.TCTFull;
    }
}

#endregion

#region Specific Title Commands

[Serializable]
partial class CSelectRegionTitleCommand : CBaseTitleCommand, ISelectRegionTitleCommand
{
    /// <summary>
    /// Each field is nullable, so calling a setter marks that parameter as supplied, even with a
    /// value of 0.
    /// </summary>
    protected double? _Left;
    protected double? _Top;
    protected double? _Width;
    protected double? _Height;
    protected bool? _Toggle;

    /// <summary>
    /// The Name and Description strings contain literal quote characters, so the quotes appear
    /// wherever the text is shown.
    /// </summary>
    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Select Title Objects By Region\""; } }
    public override string Description { get { return "\"Select Title Objects By Region\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.ISelectRegionTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // All five values must be set. Setting Toggle to false still counts as set, because only
        // HasValue is tested.
        return (_Left.HasValue &&
               _Top.HasValue &&
               _Width.HasValue &&
               _Height.HasValue &&
               _Toggle.HasValue);
    }
    public virtual double Left
    {
        set { _Left = (value); }
    }
    public virtual double Top
    {
        set { _Top = (value); }
    }
    public virtual double Width
    {
        set { _Width = (value); }
    }
    public virtual double Height
    {
        set { _Height = (value); }
    }
    public virtual bool Toggle
    {
        set { _Toggle = (value); }
    }

    protected override TitlerChangeType GetTitlerChangeType()
    {
        // Changing the selection reports a frame-only change rather than the base class's full
        // change.
        return TitlerChangeType.TCTFrameOnly;
    }
}

[Serializable]
partial class CSelectObjectsTitleCommand : CBaseTitleCommand, ISelectObjectsTitleCommand
{
    /// <summary>
    /// The setter stores the caller's list reference as given.
    /// </summary>
    protected IList<int> _ObjectIds;
    protected bool? _Toggle;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Select Title Object\""; } }
    public override string Description { get { return "\"Select Title Object By ID\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.ISelectObjectsTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // A null list or an empty list both leave the command uninitialized; for example,
        // ObjectIds = { 7 } with Toggle set passes, and ObjectIds = { } fails.
        return (_ObjectIds != null && _ObjectIds.Count > 0 && _Toggle.HasValue);
    }
    public virtual IList<int> ObjectIds
    {
        set { _ObjectIds = (value); }
    }
    public virtual bool Toggle
    {
        set { _Toggle = (value); }
    }

    protected override TitlerChangeType GetTitlerChangeType()
    {
        return TitlerChangeType.TCTFrameOnly;
    }
}

[Serializable]
partial class CClearObjectSelectionTitleCommand : CBaseTitleCommand, IClearObjectSelectionTitleCommand
{
    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Clear Selection Title Object\""; } }
    public override string Description { get { return "\"Clear Selection\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.IClearObjectSelectionTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized() { return true; }
}

[Serializable]
partial class CSetObjectVisibilityTitleCommand : CBaseTitleCommand, ISetObjectVisibilityTitleCommand
{
    protected int? _ObjectId;
    protected bool? _IsVisible;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Set Object Visibility\""; } }
    public override string Description { get { return "\"Set Object Visibility By ID\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.ISetObjectVisibilityTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Both the object and the visibility must be supplied; IsVisible = false counts as
        // supplied.
        return (_ObjectId.HasValue && _IsVisible.HasValue);
    }
    public virtual int ObjectId
    {
        set { _ObjectId = (value); }
    }
    public virtual bool IsVisible
    {
        set { _IsVisible = (value); }
    }
}

[Serializable]
partial class CDuplicateObjectTitleCommand : CBaseTitleCommand, IDuplicateObjectTitleCommand
{
    protected int? _ObjectId;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Duplicate Title Object\""; } }
    public override string Description { get { return "\"Duplicate Title Object\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.IDuplicateObjectTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Only the source object is required for a duplicate.
        return (_ObjectId.HasValue);
    }
    public virtual int ObjectId
    {
        set { _ObjectId = (value); }
    }
}

[Serializable]
partial class CDestroyObjectsTitleCommand : CBaseTitleCommand, IDestroyObjectsTitleCommand
{
    protected IList<int> _ObjectIds;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Destroy Title Object\""; } }
    public override string Description { get { return "\"Destroy Title Object\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.IDestroyObjectsTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized() { return true; }
    public virtual IList<int> ObjectIds
    {
        set { _ObjectIds = (value); }
    }
}

[Serializable]
partial class COrderObjectTitleCommand : CBaseTitleCommand, IOrderObjectTitleCommand
{
    protected IList<int> _ObjectIds;
    protected int? _AfterObjectId;
    protected OrderTypes? _OrderType;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Order Title Object\""; } }
    public override string Description { get { return "\"Order Title Object\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.IOrderObjectTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Either form is enough. With only OrderType set the result is true. With AfterObjectId
        // set but ObjectIds null and no OrderType the result is false. With AfterObjectId and
        // ObjectIds both set the result is true without OrderType.
        return ((_AfterObjectId.HasValue && _ObjectIds != null) ||
               _OrderType.HasValue);
    }
    public virtual IList<int> ObjectIds
    {
        set { _ObjectIds = (value); }
    }
    public virtual int AfterObjectId
    {
        set { _AfterObjectId = (value); }
    }
    public virtual OrderTypes OrderType
    {
        set { _OrderType = (value); }
    }
}

[Serializable]
partial class CReconnectObjectTitleCommand : CBaseTitleCommand, IReconnectObjectTitleCommand
{
    protected IList<int> _ObjectIds;
    protected int? _NewParentId;
    protected int? _AfterObjectId;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Reconnect Title Object\""; } }
    public override string Description { get { return "\"Reconnect Title Object\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.IReconnectObjectTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Either target is enough. ObjectIds is not checked, so a command with NewParentId set and
        // no ObjectIds still counts as initialized.
        return (_AfterObjectId.HasValue || _NewParentId.HasValue);
    }
    public virtual IList<int> ObjectIds
    {
        set { _ObjectIds = (value); }
    }
    public virtual int NewParentId
    {
        set { _NewParentId = (value); }
    }
    public virtual int AfterObjectId
    {
        set { _AfterObjectId = (value); }
    }
}

[Serializable]
partial class CReplaceObjectTitleCommand : CBaseTitleCommand, IReplaceObjectTitleCommand
{
    protected int? _OldObjectId;
    protected int? _NewObjectId;

    public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool SubCommand { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
    public override string Name { get { return "\"Set Parent For Title Object\""; } }
    public override string Description { get { return "\"Set Parent For Title Object\""; } }
    public override Type GetPublicType() { return typeof(global::Braveren.TaltaNia.IReplaceObjectTitleCommand); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle) { return OnDoEditTitle(iTitle); }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Both the old and the new object must be set before the command counts as initialized.
        return (_OldObjectId.HasValue && _NewObjectId.HasValue);
    }
    public virtual int OldObjectId
    {
        set { _OldObjectId = (value); }
    }
    public virtual int NewObjectId
    {
        set { _NewObjectId = (value); }
    }
}

#endregion

#endregion
