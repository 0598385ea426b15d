/// <summary>
/// Supplies the element and attribute names of a smart source list XML layout as read-only static
/// properties, so code that builds or parses this layout can share one spelling of each name. Names
/// ending in _NodeName are element names, and those ending in _ParamName belong to the element
/// named by their prefix.
/// </summary>
internal class SourceList_XMLTags
{
    /// <summary>
    /// Each getter returns a fixed string literal. Editing one changes the tag for every user of
    /// this class.
    /// </summary>
    public static string Root_NodeName { get { return "SmartSourceList"; } }
    public static string List_NodeName { get { return "List"; } }
    /// <summary>
    /// XML names are case-sensitive, so this attribute must stay all upper case, unlike the other
    /// names.
    /// </summary>
    public static string List_Name_ParamName { get { return "NAME"; } }
    public static string Source_NodeName { get { return "Source"; } }
    public static string Source_MarkIn_ParamName { get { return "MarkIn"; } }
    public static string Source_Duration_ParamName { get { return "Duration"; } }
    public static string Reference_NodeName { get { return "Reference"; } }
    public static string Reference_Type_ParamName { get { return "Type"; } }
    public static string CollectionIDPath_NodeName { get { return "CollectionIDPath"; } }
    public static string Info_NodeName { get { return "Info"; } }
    public static string Info_Path_ParamName { get { return "Path"; } }
    public static string Info_DocumentId_ParamName { get { return "DocumentId"; } }
    public static string DBRecordID_NodeName { get { return "DBRecordID"; } }
    /// <summary>
    /// This name and the next carry the Info prefix even though they follow DBRecordID.
    /// </summary>
    public static string Info_Guid_ParamName { get { return "Guid"; } }
    public static string Info_Original_ParamName { get { return "Original"; } }
    public static string IDPath_NodeName { get { return "IDPath"; } }
}
