/*
 * Parses one editor condition from an XML element and later evaluates it against an operator's
 * parameters or the runtime environment at a given time. The constructor reads the attributes in a
 * fixed order (ID, then either a parameter or an environment branch, then relation, action and
 * sub-condition IDs) and sets IsValid only if every step succeeds. UpdateDependcies must then be
 * called with all parsed conditions keyed by ID, so the sub-condition IDs become object
 * references. On the first DoCheck, Init lazily converts the stored attribute text into a typed
 * and a numeric value for the target parameter. DoCheck compares the current value with that
 * numeric value and ANDs in the results of the resolved sub-conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

using Braveren.TaltaNia;
using Braveren.AppFramework;

/// <summary>
/// Instances are built once per XML condition element; if any parse step fails, the object stays
/// with IsValid false, and DoCheck then always returns false.
/// </summary>
class CXMLOperatorEditorConditionDescription
{
    private const string CustomType = "CXMLOperatorEditorConditionDescription";
    /// <summary>
    /// Both values are passed to every ResDebug.wPrintf call in this class to select its diagnostic
    /// output.
    /// </summary>
    private const uint DebugMask = 201;
    private const uint DebugLevel = 21;

    public int ID
    {
        get { return _ID; }
    }

    public bool IsValid
    {
        get { return _IsValid; }
    }
    /// <summary>
    /// True only for conditions read from the keyframe-enabled attribute; all other branches set or
    /// leave it false.
    /// </summary>
    public bool IsKeyCondition
    {
        get { return _IsKeyCondition; }
    }

    /// <summary>
    /// sDesc is only used as context text in the log messages. Each early return leaves _IsValid
    /// false and skips the remaining attributes.
    /// </summary>
    public CXMLOperatorEditorConditionDescription(XmlElement pConditionElement, string sDesc)
    {
        _IsValid = false;
        _IsInitialized = false;
        _ConditionType = ConditionType.CT_NONE;

        if (!pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_ID))
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType + "::" + CustomType +
                             " " + sDesc +
                             " No condition ID.\n");

            return;
        }

        // The ID is also the key other conditions use to reference this one as a sub-condition and
        // the entry pushed onto the recursion path in DoCheck.
        if (!Module1.ParseInt(ref _ID, pConditionElement, OperatorXMLTags.UIDesc_Editor_Condition_ID))
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType + "::" + CustomType +
                             " " + sDesc +
                             " Invalid condition ID.\n");
            GC.KeepAlive(this);
            return;
        }

        // A ParamID attribute selects a parameter-based condition; without it, the element must
        // describe an environment condition instead.
        if (pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_ParamID))
        {
            if (!Module1.ParseInt(ref _ParamID, pConditionElement, OperatorXMLTags.UIDesc_Editor_Condition_ParamID))
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " Invalid condition ID.\n");
                GC.KeepAlive(this);
                return;
            }

            // The next three attributes are collected first, and their combination is checked
            // afterwards, so the order in which they appear in the XML does not matter.
            string sConditionInactiveValue = null;
            if (pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Inactive))
            {
                sConditionInactiveValue = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Inactive);
            }

            string sConditionStringValue = null;
            if (pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Value))
            {
                sConditionStringValue = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Value);
            }

            string sConditionKFEValue = null;
            if (pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_KeyframeEnabled))
            {
                sConditionKFEValue = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_KeyframeEnabled);
            }

            if (sConditionInactiveValue == null && sConditionStringValue == null && sConditionKFEValue == null)
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " No condition value.\n");

                return;
            }

            // The element is rejected only when all three attributes are present. When exactly two
            // are present, the branch order below decides: Value wins over Inactive, and Inactive
            // wins over KeyframeEnabled.
            if (sConditionInactiveValue != null && sConditionStringValue != null && sConditionKFEValue != null)
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " inactiveValue and parameterValue specified.\n");
                return;
            }

            // Whichever attribute wins, its raw text is kept in _StringParameterValue and is only
            // converted later in Init, once the parameter's type is known.
            if(sConditionStringValue != null)
            {
                _StringParameterValue = sConditionStringValue;
                _ConditionType = ConditionType.CT_PARAMDEFAULT;
                _IsKeyCondition = false;
            }
            else if (sConditionInactiveValue != null)
            {
                _StringParameterValue = sConditionInactiveValue;
                _ConditionType = ConditionType.CT_PARAMINACTIVE;
                _IsKeyCondition = false;
            }
            else if (sConditionKFEValue != null)
            {
                _StringParameterValue = sConditionKFEValue;
                _ConditionType = ConditionType.CT_KEYFRAMEENABLED;
                _IsKeyCondition = true;
            }
        }
        else
        {
            // if no parameterID is specified an environment condition is formulated

            if (!pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Environment))
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " No parameterID and no environment.\n");
                return;
            }

            string sEnvironmentType = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Environment);
            // The allowed names come from a ';'-separated list and are matched by position: index
            // 0 is stereo, 1 platform, 2 product and 3 system. The comparison is exact and
            // case-sensitive.
            string[] sTestEnvironmentType = OperatorXMLTags.UIDesc_Editor_Condition_EnvTypeEnum.Split(';');
            if (sEnvironmentType == sTestEnvironmentType[0])
            {
                _EnvironmentType = EnvironmentType.ET_STEREO;
                _ConditionType = ConditionType.CT_ENVIRONMENT;
            }
            else if (sEnvironmentType == sTestEnvironmentType[1])
            {
                _EnvironmentType = EnvironmentType.ET_PLATFORM;
                _ConditionType = ConditionType.CT_ENVIRONMENT;
            }
            else if (sEnvironmentType == sTestEnvironmentType[2])
            {
                _EnvironmentType = EnvironmentType.ET_PRODUCT;
                _ConditionType = ConditionType.CT_ENVIRONMENT;
            }
            else if (sEnvironmentType == sTestEnvironmentType[3])
            {
                _EnvironmentType = EnvironmentType.ET_SYSTEM;
                _ConditionType = ConditionType.CT_ENVIRONMENT;
            }
            else
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " unknown environment type.\n");
                return;
            }

            string sEnvironmentValue = null;
            if (pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_EnvValue))
            {
                sEnvironmentValue = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_EnvValue);
            }

            // Every environment type needs a value: "TRUE"/"FALSE" for stereo, or a text that is
            // looked up in the environment's sets for the other types.
            if (sEnvironmentValue == null)
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " no environmentValue specified.\n");

                return;
            }
            else
            {
                _StringParameterValue = sEnvironmentValue;
            }
        }

        if (!pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Relation))
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType + "::" + CustomType +
                             " " + sDesc +
                             " No condition relation.\n");
            return;
        }
        string sConditionRelation = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Relation);
        // Relations are matched by position in the ';'-separated list: 0 Equal, 1 NotEqual, 2
        // Less, 3 LessEqual, 4 Greater, 5 GreaterEqual.
        string[] sTestConditionRelation = OperatorXMLTags.UIDesc_Editor_Condition_RelationEnum.Split(';');
        if (sConditionRelation == sTestConditionRelation[0])
        {
            _Relation = ConditionRelation.CR_EQUAL;
        }
        else if (sConditionRelation == sTestConditionRelation[1])
        {
            _Relation = ConditionRelation.CR_NOTEQUAL;
        }
        else if (sConditionRelation == sTestConditionRelation[2])
        {
            _Relation = ConditionRelation.CR_LESS;
        }
        else if (sConditionRelation == sTestConditionRelation[3])
        {
            _Relation = ConditionRelation.CR_LESSEQUAL;
        }
        else if (sConditionRelation == sTestConditionRelation[4])
        {
            _Relation = ConditionRelation.CR_GREATER;
        }
        else if (sConditionRelation == sTestConditionRelation[5])
        {
            _Relation = ConditionRelation.CR_GREATEREQUAL;
        }
        else
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType + "::" + CustomType +
                             " " + sDesc +
                             " Invalid condition relation.\n");
            return;
        }

        if (!pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Action))
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType + "::" + CustomType +
                             " " + sDesc +
                             " No condition relation.\n");
            return;
        }
        string sConditionAction = pConditionElement.GetAttribute(OperatorXMLTags.UIDesc_Editor_Condition_Action);
        // Index 0 maps to None and index 1 to Disable. Check returns this action when the
        // condition holds and the other one when it does not.
        string[] sTestConditionAction = OperatorXMLTags.UIDesc_Editor_Condition_ActionEnum.Split(';');

        if (sConditionAction == sTestConditionAction[0])
        {
            _Action = ConditionAction.None;
        }
        else if (sConditionAction == sTestConditionAction[1])
        {
            _Action = ConditionAction.Disable;
        }
        else
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType + "::" + CustomType +
                             " " + sDesc +
                             " Invalid condition action.\n");
            return;
        }

        // The list is created even when there are no sub-conditions, so UpdateDependcies sees an
        // empty list instead of null.
        _DependencyIDs = new List<int>();

        if (pConditionElement.HasAttribute(OperatorXMLTags.UIDesc_Editor_Condition_SubConditions))
        {
            if (!Module1.ParseIntList(_DependencyIDs, pConditionElement, OperatorXMLTags.UIDesc_Editor_Condition_SubConditions))
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                 "*** " + CustomType + "::" + CustomType +
                                 " " + sDesc +
                                 " Invalid sub condition list.\n");
                GC.KeepAlive(this);
                return;
            }
        }

        // This is the only place _IsValid becomes true, so a valid condition has a parsed ID, a
        // condition type, a relation, an action and a non-null ID list.
        _IsValid = true;

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Resolves the sub-condition IDs into references. It has to run after every condition has been
    /// constructed and put into AvailableConditions under its ID. A self-reference or an unknown ID
    /// is logged and skipped, so the remaining IDs still resolve. For example, the IDs [3, 7, 3]
    /// with 3 present add condition 3 twice.
    /// </summary>
    public void UpdateDependcies(Dictionary<int, CXMLOperatorEditorConditionDescription> AvailableConditions)
    {
        if (_DependencyIDs != null && (_DependencyIDs.Count > 0) &&
            AvailableConditions != null && (AvailableConditions.Count > 0))
        {
            foreach (int dependencyid in _DependencyIDs)
            {
                // check if this condition does not refer to itself
                if (dependencyid == _ID)
                {
                    ResDebug.wPrintf(DebugMask, DebugLevel,
                                     "* " + CustomType + "::UpdateDependcies" +
                                     " Condition " + _ID.ToString() + "may not contain itself as sub condition.\n");
                }
                else if (!AvailableConditions.ContainsKey(dependencyid))
                {
                    ResDebug.wPrintf(DebugMask, DebugLevel,
                                     "* " + CustomType + "::UpdateDependcies" +
                                     " Condition " + _ID.ToString() +
                                     ": sub condition " + dependencyid.ToString() +
                                     "not found.\n");
                }
                else
                {
                    // _DependencyConditions stays null until the first ID resolves. Each call
                    // appends, so calling this method again adds the same references a second
                    // time.
                    if (_DependencyConditions == null)
                    {
                        _DependencyConditions = new List<CXMLOperatorEditorConditionDescription>();
                    }
                    _DependencyConditions.Add(AvailableConditions[dependencyid]);
                }
            }
        }
    }

    /// <summary>
    /// Environment conditions do not depend on any parameter of the operator. They are the only
    /// type for which DoCheck reads env and does not call iOP.GetParameter.
    /// </summary>
    public bool IsEnviromentCondition() { return (_ConditionType == ConditionType.CT_ENVIRONMENT); }

    /// <summary>
    /// The condition's action when it holds (None for an activating condition, Disable for a
    /// deactivating one), the other of the two when it does not.
    /// </summary>
    public ConditionAction Check(IOperatorProperty iOP, MTime pos, IConditionEnvironment env)
    {
        // Each top-level check starts with an empty recursion path. Sub-conditions only receive
        // paths that already contain the IDs of the conditions above them.
        if (DoCheck(iOP, pos, env, new List<int>()))
        {
            return _Action;
        }
        // With two actions, a condition that does not hold yields the opposite one. For example, a
        // Disable condition that is false returns None.
        return _Action == ConditionAction.None ? ConditionAction.Disable : ConditionAction.None;
    }

    /// <summary>
    /// Returns false, without raising an error, for an invalid or uninitialized condition, a
    /// missing parameter or a type mismatch. Because _IsInitialized stays false after a failed
    /// Init, Init is retried and logs again on every call. path holds the IDs of the conditions
    /// already on the current evaluation chain.
    /// </summary>
    public bool DoCheck(IOperatorProperty iOP, MTime pos, IConditionEnvironment env, List<int> path)
    {
        if (!_IsValid) return false;

        if (!_IsInitialized)
        {
            Init(iOP);

            if (!_IsInitialized) return false;
        }

        double dValue;

        switch (_ConditionType)
        {
            case ConditionType.CT_PARAMDEFAULT:
            {
                IParameter p = iOP.GetParameter(_ParamID);
                if (p == null) return false;
                if (_ParameterValue == null) return false;

                // The parameter is sampled at pos, so an animated parameter can satisfy the
                // condition at one time and fail it at another.
                ParameterValue tmpParameterValue = p.InterpolatedValue(pos);

                // _ParameterValue was built in InitParam with the parameter's declared type, so
                // this rejects values whose runtime type differs from that declared type.
                if (tmpParameterValue.ValueType != _ParameterValue.ValueType) return false;

                switch (tmpParameterValue.ValueType)
                {
                    // Booleans become 1.0 or 0.0, matching the numeric value InitParam stores for
                    // "TRUE" or "FALSE", so Equal and NotEqual work on them like numbers.
                    case ParameterType.Boolean: dValue = ((Braveren.TaltaNia.TypedParameterValue<Boolean>)tmpParameterValue).Value ? 1.0 : 0.0; break;
                    case ParameterType.Byte: dValue = ((Braveren.TaltaNia.TypedParameterValue<Byte>)tmpParameterValue).Value; break;
                    case ParameterType.Int32: dValue = ((Braveren.TaltaNia.TypedParameterValue<int>)tmpParameterValue).Value; break;
                    case ParameterType.Enumeration: dValue = ((Braveren.TaltaNia.TypedParameterValue<int>)tmpParameterValue).Value; break;
                    case ParameterType.Double: dValue = ((Braveren.TaltaNia.TypedParameterValue<double>)tmpParameterValue).Value; break;
                    // String values are compared as text and returned here directly. That bypasses
                    // the numeric relation below, and the sub-conditions are not evaluated.
                    // Relations other than Equal and NotEqual yield false.
                    case ParameterType.String:
                    {
                        string thisValue = ((Braveren.TaltaNia.TypedParameterValue<string>)tmpParameterValue).Value;

                        switch (_Relation)
                        {
                            case ConditionRelation.CR_EQUAL: return (thisValue == _StringParameterValue);
                            case ConditionRelation.CR_NOTEQUAL: return (thisValue != _StringParameterValue);
                            default: return false;
                        }
                    }
                    default:
                        return false;
                }
            }
            break;
            case ConditionType.CT_PARAMINACTIVE:
            {
                IParameter p = iOP.GetParameter(_ParamID);
                if (p == null) return false;
                // An inactive condition only applies to parameters that can be deactivated. It
                // compares the parameter's numeric maximum, not its current value, with the
                // configured value.
                if (!p.CanDeactivate) return false;

                if (_ParameterValue == null) return false;

                switch (p.ValueType)
                {
                    case ParameterType.Boolean:
                    case ParameterType.Byte:
                    case ParameterType.Int32:
                    case ParameterType.Double:
                    case ParameterType.Enumeration:
                    {
                        double dDefault, dMinimum, dMaximum, dDelta;
                        if (!iOP.GetNumericParameterInfo(_ParamID, out dDefault, out dMinimum, out dMaximum, out dDelta))
                        {
                            return false;
                        }

                        dValue = dMaximum;       // aMaximum takes the dominance role in VirPar.
                    }
                    break;

                    case ParameterType.String:
                    default:
                        return false;
                }
            }
            break;
            case ConditionType.CT_ENVIRONMENT:
            {
                switch (_EnvironmentType)
                {
                    case EnvironmentType.ET_STEREO: if (env.Stereoscopic != StereoscopicType.None) { dValue = 1.0; } else { dValue = 0.0; } break;
                    // The stored text is lowercased before the lookup, so the environment's
                    // FeatureMatrix, ProductInfo and SystemInfo sets must hold lowercase entries
                    // to match. A hit gives 1.0, which InitEnv also stores as the comparison
                    // value. With relation Equal this means "present" and with NotEqual "absent".
                    case EnvironmentType.ET_PLATFORM: dValue = env.FeatureMatrix.Contains(_StringParameterValue.ToLowerInvariant()) ? 1.0 : 0.0; break;
                    case EnvironmentType.ET_PRODUCT: dValue = env.ProductInfo.Contains(_StringParameterValue.ToLowerInvariant()) ? 1.0 : 0.0; break;
                    case EnvironmentType.ET_SYSTEM: dValue = env.SystemInfo.Contains(_StringParameterValue.ToLowerInvariant()) ? 1.0 : 0.0; break;
                    default: return false;
                }
            }
            break;
            case ConditionType.CT_KEYFRAMEENABLED:
            {
                IParameter p = iOP.GetParameter(_ParamID);
                if (p == null) return false;

                // The configured value was turned into 1.0 or 0.0 by InitKFE, so Equal tests
                // whether keyframing is on or off for the parameter.
                dValue = p.KeyframesEnabled ? 1.0 : 0.0;
            }
            break;
            default:
                return false;
        }

        // The value first holds the result of this condition's own relation. For example, a Double
        // condition "0.5" with relation Greater and a current value of 0.7 gives true. The
        // sub-conditions are then ANDed in.
        bool bDependenciesSatisfied = false;

        switch (_Relation)
        {
            case ConditionRelation.CR_EQUAL :
                {
                    bDependenciesSatisfied = (dValue == _NumericParameterValue) ? true : false;
                }
                break;
            case ConditionRelation.CR_NOTEQUAL :
                {
                    bDependenciesSatisfied = (dValue != _NumericParameterValue) ? true : false;
                }
                break;
            case ConditionRelation.CR_GREATER :
                {
                    bDependenciesSatisfied = (dValue > _NumericParameterValue) ? true : false;
                }
                break;
            case ConditionRelation.CR_GREATEREQUAL :
                {
                    bDependenciesSatisfied = (dValue >= _NumericParameterValue) ? true : false;
                }
                break;
            case ConditionRelation.CR_LESS :
                {
                    bDependenciesSatisfied = (dValue < _NumericParameterValue) ? true : false;
                }
                break;
            case ConditionRelation.CR_LESSEQUAL :
                {
                    bDependenciesSatisfied = (dValue <= _NumericParameterValue) ? true : false;
                }
                break;
        }

        if (_DependencyConditions != null)
        {
            for (int i = 0; i < _DependencyConditions.Count; ++i)
            {
                // Evaluation stops at the first false, so later sub-conditions are not evaluated
                // once the result is false.
                if(!bDependenciesSatisfied) break;

                // A sub-condition already on the current chain is logged and skipped rather than
                // evaluated, and skipping it leaves the result unchanged. For example, if A
                // depends on B and B depends on A, checking A passes [A] to B, and B then skips A.
                if (path.Contains(_DependencyConditions[i]._ID))
                {
                    ResDebug.wPrintf(DebugMask, DebugLevel,
                                  "* " + CustomType + "::DoCheck" +
                                  " Recursion: " + _DependencyConditions[i]._ID.ToString() + "will be skipped.\n");
                }
                else
                {
                    // caution: it is neccessary to introduce the extra list
                    //          because the recursive function call
                    //          may add items otherwise
                    //          and an error is produced
                    List<int> extra_path = new List<int>(path);
                    // Only this condition's own ID is added to the copied path, so sibling
                    // sub-conditions each see the same ancestor chain.
                    extra_path.Add(_ID);
                    bDependenciesSatisfied &= _DependencyConditions[i].DoCheck(iOP, pos, env, extra_path);
                }
            }
        }

        return bDependenciesSatisfied;
    }

    /// <summary>
    /// Dispatches to the type-specific initializer. Each initializer sets _IsInitialized only on
    /// success, so a failure is retried on the next DoCheck.
    /// </summary>
    private void Init(IOperatorProperty iOP)
    {
        bool bOK = true;
        
        // Does nothing unless the condition is valid and not yet initialized.
        if (!(_IsValid && (_IsInitialized != bOK))) return;

        // CT_NONE matches no case and leaves the condition uninitialized, but a valid condition
        // always has one of the four types set.
        switch (_ConditionType)
        {
            case ConditionType.CT_PARAMDEFAULT:
                {
                    InitParam(iOP);
                }
                break;
            case ConditionType.CT_PARAMINACTIVE:
                {
                    InitParam(iOP);
                }
                break;
            case ConditionType.CT_ENVIRONMENT :
                {
                    InitEnv(iOP);
                }
                break;
            case ConditionType.CT_KEYFRAMEENABLED :
                {
                    InitKFE(iOP);
                }
                break;
        }
    }

    /// <summary>
    /// Converts _StringParameterValue into the parameter's declared type. Both the default and the
    /// inactive condition types use it, since both compare against a value of the parameter's type.
    /// </summary>
    private void InitParam(IOperatorProperty iOP)
    {
        IParameter parameter = iOP.GetParameter(_ParamID);

        if (parameter == null)
        {
            ResDebug.wPrintf(DebugMask, DebugLevel,
                             "*** " + CustomType +
                             "::InitParam Parameter not found. " +
                             _StringParameterValue + "\n");
        }
        else
        {
            try
            {
                switch (parameter.ValueType)
                {
                    case ParameterType.Boolean:
                    {
                        bool bVal = false;
                        // The comparison is case-insensitive, so "true", "True" and "TRUE" all
                        // parse. Any other text fails and leaves the condition uninitialized.
                        if (String.Compare(_StringParameterValue.ToUpper(), "TRUE") == 0)
                        {
                            bVal = true;
                        }
                        else if (String.Compare(_StringParameterValue.ToUpper(), "FALSE") == 0)
                        {
                            bVal = false;
                        }
                        else
                        {
                            ResDebug.wPrintf(DebugMask, DebugLevel,
                                             "*** " + CustomType +
                                             "::InitParam Failed to convert boolean value. " +
                                             _StringParameterValue + "\n");
                            return;
                        }

                        _NumericParameterValue = bVal ? 1.0 : 0.0;
                        _ParameterValue = new TypedParameterValue<bool>(ParameterType.Boolean, bVal);
                    }
                    break;

                    case ParameterType.Byte:
                    {
                        // Invalid or out-of-range text, such as "300" for a byte, makes XmlConvert
                        // throw. The catch below logs the exception and returns before
                        // _IsInitialized is set.
                        Byte bVal = XmlConvert.ToByte(_StringParameterValue);
                        _NumericParameterValue = bVal;
                        _ParameterValue = new TypedParameterValue<Byte>(ParameterType.Byte, bVal);
                    }
                    break;
                    case ParameterType.Enumeration :
                    case ParameterType.Int32 :
                    {
                        int iVal = XmlConvert.ToInt32(_StringParameterValue);
                        _NumericParameterValue = iVal;
                        // Enumerations and Int32 share this conversion but keep the parameter's
                        // own type, so the later type comparison in DoCheck matches either one.
                        _ParameterValue = new TypedParameterValue<int>(parameter.ValueType, iVal);
                    }
                    break;
                    case ParameterType.Double :
                    {
                        double dVal = XmlConvert.ToDouble(_StringParameterValue);
                        _NumericParameterValue = dVal;
                        _ParameterValue = new TypedParameterValue<double>(ParameterType.Double, dVal);
                    }
                    break;
                    case ParameterType.String :
                    {
                        // For strings, only the typed value is stored and _NumericParameterValue
                        // is left as it is, because DoCheck compares strings as text.
                        switch (_Relation)
                        {
                            case ConditionRelation.CR_EQUAL :
                            case ConditionRelation.CR_NOTEQUAL :
                                _ParameterValue = new TypedParameterValue<string>(ParameterType.String, _StringParameterValue);
                                break;
                            default:
                                ResDebug.wPrintf(DebugMask, DebugLevel,
                                    "*** " + CustomType + "::InitParam" +
                                    " Only Equal and NotEqual are allowed on string parameters\n");
                            return;
                        }
                    }
                    break;

                    // no condition allowed on binary parameter: can't compare binary objects
                    case ParameterType.Binary:
                    {
                        ResDebug.wPrintf(DebugMask, DebugLevel,
                            "*** " + CustomType + "::InitParam" +
                            " Conditions are not allowed on binary parameters\n");
                    }
                    return;

                    default:
                    {
                        {
                            ResDebug.wPrintf(DebugMask, DebugLevel,
                                "*** " + CustomType + "::InitParam" +
                                " Unknown parameter type\n");
                        }
                    }
                    // caution: return directly to prevent _IsInitialized = true
                    return;
                }
            }
            catch (Exception ex)
            {
                ResDebug.wPrintf(DebugMask, DebugLevel,
                                "*** " + CustomType + "::InitParam" +
                                " EXCEPTION " + ex.Message + "\n");

                return;
            }

            // This point is reached only through a case that ends with break, so Binary, unknown
            // types and failed conversions all stay uninitialized.
            _IsInitialized = true;
        }
    }

    /// <summary>
    /// Derives the comparison value for an environment condition. Stereo parses TRUE or FALSE,
    /// case-insensitively. The platform, product and system types always compare against 1.0,
    /// meaning the looked-up entry is present.
    /// </summary>
    private void InitEnv(IOperatorProperty iOP)
    {
        switch (_EnvironmentType)
        {
            case EnvironmentType.ET_STEREO:
            {
                {
                    if (String.Compare(_StringParameterValue.ToUpper(), "TRUE") == 0)
                    {
                        _NumericParameterValue = 1.0;
                        _ParameterValue = new TypedParameterValue<bool>(ParameterType.Boolean, true);
                    }
                    else if (String.Compare(_StringParameterValue.ToUpper(), "FALSE") == 0)
                    {
                        _NumericParameterValue = 0.0;
                        _ParameterValue = new TypedParameterValue<bool>(ParameterType.Boolean, false);
                    }
                    else
                    {
                        // Text other than TRUE or FALSE for stereo returns before _IsInitialized
                        // is set, so the condition then evaluates as false on every check.
                        ResDebug.wPrintf(DebugMask, DebugLevel,
                                         "*** " + CustomType +
                                         "::InitEnv Failed to convert boolean value. " +
                                         _StringParameterValue + "\n");
                        return;
                    }
                }
                break;
            }
            case EnvironmentType.ET_PLATFORM :
            {
                _NumericParameterValue = 1.0;
            }
            break;
            case EnvironmentType.ET_PRODUCT :
            {
                _NumericParameterValue = 1.0;
            }
            break;
            case EnvironmentType.ET_SYSTEM:
            {
                _NumericParameterValue = 1.0;
            }
            break;
            default :
                return;
        }

        _IsInitialized = true;
    }

    /// <summary>
    /// Text equal to "TRUE" in any letter case gives 1.0; any other text, such as "yes", gives 0.0.
    /// This conversion cannot fail, so the condition is always marked initialized.
    /// </summary>
    private void InitKFE(IOperatorProperty iOP)
    {
        double dVal = (String.Compare(_StringParameterValue.ToUpper(), "TRUE") == 0) ? 1.0 : 0.0;

        _NumericParameterValue = dVal;
        _IsInitialized = true;
    }

    private int _ID;
    private int _ParamID;
    private ConditionRelation _Relation;
    private ConditionAction _Action;
    private bool _IsValid;
    private bool _IsKeyCondition;
    private bool _IsInitialized;

    private ConditionType _ConditionType;

    /// <summary>
    /// Holds the raw attribute text from Value, Inactive, KeyframeEnabled or the environment value,
    /// whichever the constructor selected. It is converted later by the Init methods.
    /// </summary>
    private string _StringParameterValue;
    /// <summary>
    /// Typed form of the configured value, set by InitParam and by the stereo branch of InitEnv.
    /// The parameter condition types in DoCheck require it to be non-null.
    /// </summary>
    private ParameterValue _ParameterValue;
    /// <summary>
    /// Numeric form of the configured value that the relation compares against. Booleans and on/off
    /// settings become 1.0 or 0.0, and environment lookups use 1.0.
    /// </summary>
    private double _NumericParameterValue;

    private EnvironmentType _EnvironmentType;

    /// <summary>
    /// Sub-condition IDs as read from the XML, before UpdateDependcies resolves them.
    /// </summary>
    private List<int> _DependencyIDs;
    /// <summary>
    /// Resolved sub-conditions, shared references to other instances. It is null when none
    /// resolved, and DoCheck then uses only this condition's own relation.
    /// </summary>
    private List<CXMLOperatorEditorConditionDescription> _DependencyConditions ;
}
