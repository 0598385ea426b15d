/*
 * Holds one anchor's description as values fixed at construction and handed out through the
 * IAnchorInfo getters, with no behaviour of its own; nothing in the class writes its fields after
 * the constructor, so every read returns what was passed in.
 */
using Braveren.TaltaNia;

public class CIAnchorInfo : IAnchorInfo
{

    #region construction / destruction
    /// <summary>
    /// Copies each argument into its field one for one with no checks, so null strings for linkName
    /// or label are kept and returned as null, and index or UID values are stored as given without
    /// any range check.
    /// </summary>
    public CIAnchorInfo(eAnchorType anchorType,
                                    uint anchorUID,
                                    uint linkUID,
                                    string linkName,
                                    MTime position,
                                    bool isSelected,
                                    string label,
                                    uint menuSequenceIndex,
                                    bool multipleMenuSequences,
                                    uint returnMenuIndex,
                                    uint returnMenuSequenceIndex)
    {
        _anchorType = anchorType;
        _anchorUID = anchorUID;
        _linkUID = linkUID;
        _linkName = linkName;
        _position = position;
        _isSelected = isSelected;
        _label = label;
        _menuSequenceIndex = menuSequenceIndex;
        _multipleMenuSequences = multipleMenuSequences;
        _returnMenuIndex = returnMenuIndex;
        _returnMenuSequenceIndex = returnMenuSequenceIndex;
    }
    #endregion

    #region IAnchorInfo
    public eAnchorType AnchorType
    {
        get { return _anchorType; }
    }

    public uint AnchorUID
    {
        get { return _anchorUID; }
    }

    public uint LinkUID
    {
        get { return _linkUID; }
    }

    public string LinkName
    {
        get { return _linkName; }
    }

    public MTime Position
    {
        get { return _position; }
    }

    public bool IsSelected
    {
        get { return _isSelected; }
    }

    public string Label
    {
        get { return _label; }
    }

    public uint MenuSequenceIndex
    {
        get { return _menuSequenceIndex; }
    }

    public bool MultipleMenuSequences
    {
        get { return _multipleMenuSequences; }
    }

    public uint ReturnMenuIndex
    {
        get { return _returnMenuIndex; }
    }

    public uint ReturnMenuSequenceIndex
    {
        get { return _returnMenuSequenceIndex; }
    }
    #endregion

    /// <summary>
    /// Backing fields for the getters above; they are not declared readonly, yet only the
    /// constructor assigns them.
    /// </summary>
    eAnchorType _anchorType;
    uint _anchorUID;
    uint _linkUID;
    string _linkName;
    MTime _position;
    bool _isSelected;
    string _label;
    uint _menuSequenceIndex;
    bool _multipleMenuSequences;
    uint _returnMenuIndex;
    uint _returnMenuSequenceIndex;
}
