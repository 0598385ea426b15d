/*
 * Provides the shared base for edit commands that act on a SMART collection, and stores and
 * restores that collection's global parameters. The native OnCanDoEdit and OnDoEdit entry points
 * cast their target to MetricPair* and forward it to OnCanDoEditSmart and OnDoEditSmart. By
 * default those run NativeEdit.Apply, and subclasses override them and supply OnIsInitialized.
 * WriteGlobalParameters saves each operator parameter as a string under the SMART/GlobalParameters
 * settings path. ApplyGloblalParameters reads the collection's current theme, overlays the saved
 * strings onto its operator properties and writes them back into the collection. Both directions
 * share one path field and the same space-stripped names, so a value written by one is found by
 * the other.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.ElrenoServices;

  [Serializable]
  abstract class BaseSmartCommand : BaseSingleObjectCommand, ISmartEditCommand
  {   
    /// <summary>
    /// The standard COM HRESULT for an unspecified failure; unchecked is needed because 0x80004005
    /// exceeds int.MaxValue.
    /// </summary>
    private const int E_FAIL = unchecked((int)0x80004005);

    private string _parametersTagPath;

    public BaseSmartCommand()
    {
      // Builds the settings path "SMART/GlobalParameters", under which every parameter is read and
      // written.
      _parametersTagPath = "SMART" + @"/" + "GlobalParameters";
    }     

    #region BaseSingleObjectCommand Members
    
    public override CommandContext TargetContext
    {
      get { return CommandContext.Empty; }
    }

    public override CommandContext OperationContext
    {
      get { return CommandContext.Empty; }
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so OnIsInitialized is only consulted once the base class
    /// reports initialized.
    /// </summary>
    public override bool IsInitialized
    {
      [return: MarshalAs(UnmanagedType.U1)]
			get { return (base.IsInitialized && OnIsInitialized()) ? true : false; }
    }
    #endregion

    #region ISmartEditCommand Members
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetSmartCollection(ID iD)
    {
		// An invalid ID returns false and leaves TargetObjectId unchanged.
		if (iD.IsInvalid())
			return false;
		// The as cast yields null when iD is not an NGID, yet the method still returns true.
		TargetObjectId = iD as NGID;
		return true;
	}

    
    /// <summary>
    /// The "can do" check runs the same edit as OnDoEditSmart, so both report the result of
    /// NativeEdit.Apply unless a subclass overrides them.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public virtual bool OnCanDoEditSmart(MetricPair* iNGCollection) { return OnDoEditSmart(iNGCollection); }

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public virtual bool OnDoEditSmart(MetricPair* iNGCollection) { return NativeEdit.Apply(this, iNGCollection); }
    // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditSmart((MetricPair*)cpTarget) ? cpTarget : null; }
    /// <summary>
    /// Returns the target pointer on success and null on failure, turning the bool result into the
    /// pointer form the base class expects.
    /// </summary>
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditSmart((MetricPair*)cpTarget) ? cpTarget : null; }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsSimulateAbsolute()
    {
		return true;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool OnIsInitialized();

    #endregion ISmartEditCommand Members

    #region Smart Folder parameters
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool WriteGlobalParameters(IOperatorProperty parameters)
    {
      // Without a settings service nothing is written and the method reports failure.
      ISettings iSettings = PublicInterface.Get<ISettings>();
      if (iSettings == null)
        return false;
      foreach (IParameter iP in parameters.Parameters)
      {
        // Each parameter is sampled at time zero, so only its value at the start is saved.
        string strParameterValue = SerialiseParameterValue(iP.InterpolatedValue((MTime)0), iP.ValueType);
        // Stops at the first parameter that fails, so parameters before it may already be stored.
        if (strParameterValue == null)	// Can't serialise value type
          return false;
		// remove empty space character as they are not supported in XML element names
		string strParameterName = iP.name.Replace(" ", "");
		// Example: a parameter named "Fade Length" is stored as element FadeLength under
		// SMART/GlobalParameters.
		if (!iSettings.WriteSettingString(_parametersTagPath, strParameterName, strParameterValue))
          return false;
      }
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe protected bool DoApplyGlobalParameters(MetricPair *iNGCollection, OperatorId currentTheme) 
    {
      // Order matters: the theme's properties are fetched, then overlaid with the saved settings,
      // and only then rewritten into the collection.
      IOperatorProperty iOP = GetParameters(currentTheme);
      if (iOP == null)
        return false;
      else if (0 != ModifyParametersFromSettings(iOP))
        return false;
      return RewriteProperty(iNGCollection, iOP);
    }     

    /// <summary>
    /// Applies the global parameters to the collection's current theme.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe protected bool ApplyGloblalParameters(MetricPair *iNGCollection)
    {
      return DoApplyGlobalParameters(iNGCollection, GetCurrentTheme(iNGCollection));
    }

    // The collection's theme and its properties are kept by the engine.
    unsafe protected OperatorId GetCurrentTheme(MetricPair *iNGCollection)
    {
      return Module1.GetCurrentTheme(iNGCollection);
    }

    protected IOperatorProperty GetParameters(OperatorId operatorId)
    {
      IOperatorManager operatorManager = PublicInterface.Get<IOperatorManager>();
      if(operatorManager == null)
        return null;
      return operatorManager.GetOperatorProperties(operatorId);
    }

/// <summary>
    /// Set operator element values from settings
    /// </summary>
    /// <returns>0 if succeed, otherwise HRESULT error code</returns>
    int ModifyParametersFromSettings(IOperatorProperty iOP)
    {
      ISettings iSett = PublicInterface.Get<ISettings>();
      if (iSett == null)
        return E_FAIL;
      foreach (IParameter iP in iOP.Parameters)
      {
        // Parameters with an ID above 1000 are skipped and keep their current value.
        if (iP.ID > 1000)
          continue;
		// remove empty space character as they are not supported in XML element names
		string strParameterName = iP.name.Replace(" ", "");
        // The "" default marks a missing setting, which is then skipped.
        string strValue = iSett.ReadSettingString(_parametersTagPath, strParameterName, "");
        if (strValue.Equals(String.Empty))
          continue; // setting not present - ignore
        ParameterValue newValue = DeserialiseParameterValue(strValue, iP.ValueType);
        ParameterValue currValue = iP.InterpolatedValue((MTime)0);
        // A value is set only when it parsed to a known type and differs from the value at time
        // zero; the first failed set aborts with E_FAIL, leaving earlier changes in place.
        if (newValue != null && newValue != currValue)
          if (! new RTFx2Wrapper().Parameter_SetStaticValue(iP, newValue))
            return E_FAIL;
      }
      return 0;
    }

    /// <summary>
    /// Convert settings string variant of parameter's value in to ParameterValue struct
    /// </summary>
    /// <param name="strParameterValue">Input parameter value as string</param>
    /// <param name="valueType">Parameter type</param>
    /// <returns>New ParameterValue struct</returns>
    private ParameterValue DeserialiseParameterValue(string strParameterValue, ParameterType valueType)
    {
      ParameterValue pvNewValue = null;
      // Any type other than the four handled here yields null, so that setting is ignored; Convert
      // throws on text it cannot parse.
      switch (valueType)
        {
          case ParameterType.Boolean:
          pvNewValue = new TypedParameterValue<bool>(valueType, Convert.ToBoolean(strParameterValue));
          break;
          case ParameterType.Integer:
          pvNewValue = new TypedParameterValue<int>(valueType, Convert.ToInt32(strParameterValue));
          break;
          case ParameterType.Float:
          pvNewValue = new TypedParameterValue<double>(valueType, Convert.ToDouble(strParameterValue));
          break;
          case ParameterType.String:
          pvNewValue = new TypedParameterValue<string>(valueType, strParameterValue);
          break;
        }
      return pvNewValue;
    }

    /// <summary>
    /// Convert ParameterValue struct in to a storable string
    /// </summary>
    /// <param name="parameterValue">ParameterValue struct</param>
    /// <param name="valueType">Parameter type</param>
    /// <returns>string version</returns>
    private string SerialiseParameterValue(ParameterValue parameterValue, ParameterType valueType)
    {
      string strValue = null;
      // Returns null for unhandled types, which makes WriteGlobalParameters fail; the Convert
      // calls use the current culture, as does the parse on read.
      switch (valueType)
      {
        case ParameterType.Boolean:
        strValue = Convert.ToString(((TypedParameterValue<bool>)parameterValue).Value);
        break;
        case ParameterType.Integer:
        strValue = Convert.ToString(((TypedParameterValue<int>)parameterValue).Value);
        break;
        case ParameterType.Float:
        strValue = Convert.ToString(((TypedParameterValue<double>)parameterValue).Value);
        break;
        case ParameterType.String:
        strValue = ((TypedParameterValue<string>)parameterValue).Value;
        break;
      }
      return strValue;
    }

    #endregion
  }
