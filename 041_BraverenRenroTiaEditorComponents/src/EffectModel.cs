/*
 * Backs an effect editor. It holds one effect and caches its operator property per object version.
 * Parameter, keyframe and preset edits coming from the property bag become commands that run on
 * CommandSequence. Setting TheEffect stores the old effect's expanded group states, re-initialises
 * through Init and restores the new effect's states, and each CurrentPos change rechecks whether a
 * keyframe sits at that position. Edits are routed by context: virtual models raise
 * VirtualPropertyChanged, clips on virtual tracks also update the matching effects on linked
 * tracks, and plain clips get one interpolation command. The static preset members write parameter
 * values to XML files, read them back, and match the current values against file and built-in
 * presets.
 */
namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Windows;
  using System.Xml;
  using Braveren.AppFramework;
  using Braveren.AppFramework.WPF;
  using Braveren.RenroTia.Api;
  using Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;
  using Braveren.RenroTia.EditorComponents.Util;
  using Braveren.RenroTia.ElromexTools;
  using Braveren.TaltaNia;
  using Braveren.TaltaNia.Commands.Sequence;
  using SourceCategories = Braveren.TaltaNia.SourceCategories;

  public class EffectModel : EffectPropertyModel, IEffectModel
  {
    /// <summary>
    /// Every command built in this class is locked and run through this sequence, so it has to be
    /// assigned before any edit, preset or keyframe call reaches a command path.
    /// </summary>
    public ICommandSequence CommandSequence { get; set; }
        #region Audio Noise Reduction Processing
        /// <summary>
        /// Created once in the constructor with this model as its owner and never replaced, so
        /// every read returns the same instance for the model's lifetime.
        /// </summary>
        public AudioNoiseProfileModel NoiseProfileModel
        {
            get { return audioNoiseProfileModel; }
        }
        private AudioNoiseProfileModel audioNoiseProfileModel;
        #endregion 

    /// <summary>
    /// The effect.
    /// </summary>
    protected IEffect iE;

    private IOperatorEditorDescription iEditorDescOED;

    /// <summary>
    /// Object version of the effect the cached property belongs to.
    /// </summary>
    private ChangeCount _EffectObjectVersion;

    /// <summary>
    /// Flag indicating if the effect has parameters that support keyframes.
    /// </summary>
    private bool _EffectHasKeyframableParameters;

    /// <summary>
    /// Expanded states per effect.
    /// </summary>
    protected Dictionary<ID, IList<bool>> _expandedStates = new Dictionary<ID, IList<bool>>();

    #region constructors

    /// <summary>
    /// C'tor.
    /// </summary>
    public EffectModel()
    {
      // FrameLength becomes the KeySnapTolerance of each interpolation command this instance
      // builds, so it stays zero until a caller sets the length of one frame.
      this.FrameLength = MTime.Zero;
      // The noise profile model gets a reference back to this model at construction, before
      // Initialize has run.
      this.audioNoiseProfileModel = new AudioNoiseProfileModel(this);
    }

    #endregion constructors

    #region IModel IInitable interface implementation

    /// <summary>
    /// Gets the description of the model.
    /// </summary>
    public string Description
    {
      // A fixed text that does not depend on the loaded effect.
      get { return "Effect Editor Model"; }
    }

    /// <summary>
    /// Shutdown this model.
    /// </summary>
    /// <returns>Always returns true.</returns>
    public override bool Shutdown()
    {
      // Detaches exactly the five handlers that Initialize attached, so a bag that outlives this
      // model stops calling back into it; the null check mirrors the one in Initialize.
      if (this._EffectPropertyBag != null)
      {
        this._EffectPropertyBag.QueryCustomUI -= this.OnQueryCustomUI;
        this._EffectPropertyBag.QueryAuto -= this.OnQueryAuto;
        this._EffectPropertyBag.QueryStabilize -= this.OnQueryStabilize;
        this._EffectPropertyBag.QueryCustomUIModeless -= this.OnQueryCustomUIModeless;
        this._EffectPropertyBag.QueryActivateTool -= this.OnActivateTool;
      }

      // Clearing TheEffect goes through its setter: the current effect's expanded states are
      // stored, then Refresh finds no effect, drops the cached property and calls Deinit, and only
      // then does the base shutdown run.
      this.TheEffect = null;
      base.Shutdown();
      return true;
    }

    /// <summary>
    /// Initialize the model
    /// </summary>
    /// <param name="info">Information needed to initialize the Model.</param>
    public override void Initialize(MVCInfo info)
    {
      // The bag is read only after base.Initialize; if it is null at that point, no query event is
      // forwarded and Shutdown later has nothing to detach.
      base.Initialize(info);

      if (this._EffectPropertyBag != null)
      {
        this._EffectPropertyBag.QueryCustomUI += this.OnQueryCustomUI;
        this._EffectPropertyBag.QueryAuto += this.OnQueryAuto;
        this._EffectPropertyBag.QueryStabilize += this.OnQueryStabilize;
        this._EffectPropertyBag.QueryCustomUIModeless += this.OnQueryCustomUIModeless;
        this._EffectPropertyBag.QueryActivateTool += this.OnActivateTool;
      }
    }

    #endregion IModel IInitable interface implementation

    #region models

    /// <summary>
    /// Sync keyframes on source or not
    /// </summary>
    protected bool _syncKeyframes = true;
    /// <summary>
    /// Sync keyframes on source or not
    /// </summary>
    public bool SyncKeyframes
    {
      // Copied into the interpolation command of OnEffectParametersChanged and into the parameter
      // commands of OnEffectParametersChanged2 and SetEffectLockTime; a change raises no
      // notification and only affects commands built afterwards.
      get { return _syncKeyframes; }
      set
      {
        if (_syncKeyframes != value)
        {
          _syncKeyframes = value;
        }
      }
    }

    /// <summary>
    /// Descriptor ID
    /// </summary>
    private int _EditorDescriptorID;

    /// <summary>
    /// Descriptor ID
    /// </summary>
    public int EditorDescriptorID
    {
      get { return _EditorDescriptorID; }
      set
      {
        // A new ID re-runs Init on the current property when an effect is set, and a failed Init
        // drops the effect through the TheEffect setter. With no effect the ID is only stored for
        // the next Init, and assigning the same ID does nothing.
        if (_EditorDescriptorID != value)
        {
          _EditorDescriptorID = value;
          if (iE != null && !Init(this.TheEffectProperty, this.EditorDescriptorID, this.ExtendedParameters, this.AllowKeyframes == EffectModelKeyframeMode.Allow))
          {
            this.TheEffect = null;
          }
        }
      }
    }

    /// <summary>
    /// Effect Category Source/Clip
    /// </summary>
    public SourceCategories EffectCategory
    {
      get
      {
        if (iE != null)
        {
          // An effect whose Categories lack the Effect flag counts as a source, so the result is
          // Effect or Source; the 0 returned below without an effect matches neither.
          if ((iE.Categories & SourceCategories.Effect) == 0)
            return SourceCategories.Source;
          else
            return SourceCategories.Effect;
        }
        return 0;
      }
    }

    /// <summary>
    /// Extended parameters
    /// </summary>
    private bool _ExtendedParameters;

    /// <summary>
    /// Extended parameters
    /// </summary>
    public bool ExtendedParameters
    {
      // Read by each Init call; changing it does not re-initialise by itself, so it takes effect
      // on the next Refresh, descriptor change or virtual property.
      get { return _ExtendedParameters; }
      set { _ExtendedParameters = value; }
    }

    /// <summary>
    /// Keyframe mode
    /// </summary>
    private EffectModelKeyframeMode _AllowKeyframes;

    /// <summary>
    /// Keyframe mode
    /// </summary>
    public EffectModelKeyframeMode AllowKeyframes
    {
      get { return _AllowKeyframes; }
      set
      {
        if (_AllowKeyframes != value)
        {
          // CanEnableKeyframes is announced too because it is derived from this mode. Allow
          // becomes Init's keyframe flag, while Optional drives the keyframe scans in Refresh and
          // TheEffectProperty.
          _AllowKeyframes = value;
          OnPropertyChanged("AllowKeyframes");
          OnPropertyChanged("CanEnableKeyframes");
        }
      }
    }

    /// <summary>
    /// Pixie
    /// </summary>
    private IPixieHelper _isFeatureEnabled = null;

    /// <summary>
    /// Pixie
    /// </summary>
    public IPixieHelper IsFeatureEnabled
    {
      // Looked up through PublicInterface on first use and cached; because ?? only tests for null,
      // a null lookup result is retried on the next read.
      get { return _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>()); }
    }

    public bool CanEnableKeyframes
    {
      get
      {
        // True only when keyframes are optional, the last Refresh found a parameter with a
        // supported interpolation type, and the feature helper reports the keyframe-parameter
        // feature as enabled; the TheEffect setter raises its notification after every assignment.
        return (_AllowKeyframes == EffectModelKeyframeMode.Optional) && _EffectHasKeyframableParameters &&
               IsFeatureEnabled[PixieFeatureenum.KeyFramesParameter.ToString()];
      }
    }

    /// <summary>
    /// Flag indicating if the effect is a virtual track effect
    /// </summary>
    bool _isVirtual = false;

    /// <summary>
    /// Flag indicating if the effect is a virtual track effect
    /// </summary>
    public bool IsVirtual
    {
      get { return _isVirtual; }
      set
      {
        if (_isVirtual != value)
        {
          // IsVirtual makes OnEffectParametersChanged and OnEffectPresetChanged raise
          // VirtualPropertyChanged instead of building commands, and it makes an unforced Refresh
          // reload values without re-running Init.
          _isVirtual = value;
          OnPropertyChanged("IsVirtual");
        }
      }
    }

    /// <summary>
    /// Virtual property
    /// </summary>
    IOperatorProperty _virtualProperty = null;

    /// <summary>
    /// Virtual property
    /// </summary>
    public IOperatorProperty VirtualProperty
    {
      get { return _virtualProperty; }
      set
      {
        if (_virtualProperty != value)
        {
          _virtualProperty = value;
          if (_virtualProperty != null)
          {
            // The setter initialises a virtual property with keyframes off.
            if (!Init(_virtualProperty, EditorDescriptorID, ExtendedParameters, false))
            {
              // A failed Init re-enters this setter with null. That inner call stores null, skips
              // Init and raises the VirtualProperty notification once; the return keeps the outer
              // call from raising it a second time.
              VirtualProperty = null;
              return;
            }
            SetOperatorExpandedStates();
          }
          OnPropertyChanged("VirtualProperty");
        }
      }
    }
    /// <summary>
    /// Maps the Dependents count of the effect's object version to the preset index last chosen for
    /// it; PresetIndex is the only member here that reads or writes it.
    /// </summary>
    public Dictionary<long, int> presetIndexDic = new Dictionary<long, int>();
    /// <summary>
    /// Preset index per effect object version. Preset index and effect object version can be reused,
    /// so the dependents count of the version is used as the dictionary key.
    /// </summary>
    public int PresetIndex
    {
      get
      {
        if (this.iE == null)
        {
          return -1;
        }

        // Example: the first read while Dependents is 4 finds no key, inserts 4 → -1 and returns
        // -1, so even a read grows the dictionary; a later set with the same count overwrites that
        // entry.
        long id = this.iE.ObjectVersion.Dependents;
        if (presetIndexDic.ContainsKey(id))
        {
          return presetIndexDic[id];
        }

        presetIndexDic.Add(id, -1);
        return -1;

      }
      set
      {
        if (this.iE == null)
        {
          return;
        }

        long id = this.iE.ObjectVersion.Dependents;
        if (presetIndexDic.ContainsKey(id))
        {
          presetIndexDic[id] = value;
          return;
        }

        presetIndexDic.Add(id, value);

      }
    }
    /// <summary>
    /// Refresh it.
    /// </summary>
    /// <param name="bForceRefresh"></param>
    public void Refresh(bool bForceRefresh = false)
    {
      // Cleared first and rebuilt only in the Optional branch below, so CanEnableKeyframes turns
      // false after any refresh where keyframes are not optional or no effect is set.
      this._EffectHasKeyframableParameters = false;
      if (this.iE != null)
      {
        // Fetched only so its operator ID can be compared with the cached property's ID.
        var effectProperty = this.iE.GetProperty(this.EffectCategory);

        // Without force, a virtual model never re-runs Init here; dropping the cache makes
        // TheEffectProperty fetch a fresh property when UpdateValues reads it.
        if (!bForceRefresh && this._isVirtual)
        {
          this._iEP = null;
          this.UpdateValues();
        }
        else if (!bForceRefresh && this.__iEP != null && this.__iEP.ID == effectProperty.ID)
        {
          // Same operator as before: the cached property is kept and only the values are reloaded;
          // TheEffectProperty still re-fetches if the object version has moved on.
          this.UpdateValues();
        }
        else
        {
          // Forced refresh or a different operator: the cache is dropped so TheEffectProperty
          // fetches the current property before Init sees it.
          this._iEP = null;

          // On failure the effect is cleared through its setter, which refreshes again with no
          // effect and calls Deinit; the return skips restoring expanded states and the keyframe
          // scan.
          if (!Init(this.TheEffectProperty, this.EditorDescriptorID, this.ExtendedParameters, this.AllowKeyframes == EffectModelKeyframeMode.Allow))
          {
            this.TheEffect = null;
            return;
          }
        }
        // Restores the expanded states stored for this effect's ID, or collapses single-shape
        // groups for an effect that has not been shown before.
        this.SetOperatorExpandedStates();

        // Only Optional mode needs to know whether the effect can take keyframes at all, because
        // only there can the user switch keyframing on.
        if (this._AllowKeyframes == EffectModelKeyframeMode.Optional)
        {
          foreach (var param in this._iEP.Parameters)
          {
            // Any parameter offering an interpolation type other than Unassigned makes the effect
            // keyframable, and the scan stops at the first such parameter.
            if (param.SupportedInterpolationTypes != InterpolationTypes.Unassigned)
            {
              _EffectHasKeyframableParameters = true;
              break;
            }
          }
        }
      }
      else
      {
        // With no effect the cached property is dropped and the base is de-initialised, which is
        // the state Shutdown leaves behind.
        this._iEP = null;
        this.Deinit();
      }
    }

    /// <summary>
    /// The effect itself.
    /// </summary>
    public IEffect TheEffect
    {
      get { return iE; }
      set
      {
        // The order matters: expanded states are stored while iE still points at the old effect,
        // then the new effect is assigned and Refresh restores its own stored states.
        if (this.iE != value)
        {
          this.GetOperatorExpandedStates();
          this.iE = value;
          this.Refresh();
        }
        else
        {
          // Re-assigning the same effect does not re-run Init; it only reloads values from the
          // current property.
          this.UpdateValues();
        }

        // Both calls follow either branch, so the keyframe-at-position flag and the
        // CanEnableKeyframes binding are recomputed even when the same effect is assigned again.
        this.RefreshHasKeyframe();
        this.OnPropertyChanged("CanEnableKeyframes");
      }
    }

    #endregion models

    #region overridables

    protected override IOperatorEditorDescription GetAlternateEditorDescription()
    {
      if (this.iE == null)
      {
        return null;
      }

      // The editor description comes from the effect itself when it exposes IAccessProperty, asked
      // for the same category that EffectCategory reports; otherwise null.
      IAccessProperty accessPrononSequence = iE.As<IAccessProperty>();
      if (accessPrononSequence == null)
      {
        return null;
      }

      return accessPrononSequence.GetEditorDescription(this.EffectCategory);
    }
 
    /// <summary>
    /// Keyframe mode flag
    /// </summary>
    private bool _KeyframesEnabled;

    /// <summary>
    /// Keyframe mode flag
    /// </summary>
    public bool KeyframesEnabled
    {
      get { return _KeyframesEnabled; }
      set
      {
        if (_KeyframesEnabled != value)
        {
          // The change is announced before the command is sent. The command is sent only when a
          // bag and a non-empty parameter list exist; otherwise only the flag changes.
          _KeyframesEnabled = value;
          OnPropertyChanged("KeyframesEnabled");
          if (_EffectPropertyBag != null && _iEP != null && _iEP.Parameters != null && _iEP.Parameters.Count > 0)
          {
            // Example: enabling keyframes on an effect with parameters A, BlendMode and B sends
            // one EnableKeyframes action for the IDs of A and B at the bag's current position.
            OperatorParameterAction act = (value) ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
            List<int> parameters = new List<int>();
            for (int i = 0; i < _iEP.Parameters.Count; ++i)
            {
              if (IsParameterNotEnableKeyframe(_iEP.Parameters[i].name))
                continue;
              else
                parameters.Add(_iEP.Parameters[i].ID);
            }
            // The parameter-level path resets the preset selection, raises ChangingProperties and
            // hands the enable position to the command only when enabling.
            OnEffectParametersChanged2(act, _EffectPropertyBag.CurrentPos, parameters.ToArray());
          }
        }
      }
    }

    public override MTime CurrentPos
    {
      get { return base.CurrentPos; }
      set
      {
        // Only a real change rechecks the keyframe flag, so setting the same position again raises
        // nothing.
        if (base.CurrentPos != value)
        {
          base.CurrentPos = value;
          this.RefreshHasKeyframe();
        }
      }
    }

    /// <summary>
    /// Keyframe mode flag
    /// </summary>
    private bool _HasKeyframe;

    /// <summary>
    /// Keyframe mode flag
    /// </summary>
    public bool HasKeyframe
    {
      get { return _HasKeyframe; }
      set
      {
        if (_HasKeyframe != value)
        {
          _HasKeyframe = value;
          OnPropertyChanged("HasKeyframe");
          // A change made through this setter is passed on to ToggleKeyframe; RefreshHasKeyframe
          // writes the field directly, so recomputing the flag never calls ToggleKeyframe.
          this.ToggleKeyframe(value);
        }
      }
    }

    private bool IsParameterNotEnableKeyframe(string name)
    {
      // These five parameter names are left out of the list KeyframesEnabled builds, so switching
      // keyframing on or off never touches them.
      return name == "LUT Profile" || name == "IsCheckShowPivotPoint" || name == "SaturationB" || name == "BlendMode" || name == "CameraIsDollyZoom";
    }

    /// <summary>
    /// RefreshHasKeyframe
    /// </summary>
    private void RefreshHasKeyframe()
    {
      // Reading TheEffectProperty may re-fetch the property and, under Optional, update
      // KeyframesEnabled as a side effect.
      IOperatorProperty op = this.TheEffectProperty;
      if (op == null || op.Parameters == null)
      {
        return;
      }
      bool bHas = false;
      foreach (var param in op.Parameters)
      {
        // A parameter counts only if its keyframes are enabled and the bag knows its ID; the bag
        // is dereferenced without a check, so it has to exist whenever the effect has parameters.
        if (param.KeyframesEnabled && this._EffectPropertyBag.IsIDExist(param.ID))
        {
          var kfs = param.Keyframes;
          if (kfs != null && kfs.Count != 0)
          {
            foreach (Keyframe kf in kfs)
            {
              // Times must be exactly equal, with no frame tolerance; a keyframe half a frame away
              // does not count, and the search stops at the first hit.
              if (kf.key.Time == this.CurrentPos)
              {
                bHas = true;
                break;
              }
            }
            if (bHas) break;
          }

        }
      }
      // Written to the field, not the property, and announced only on change.
      if (this._HasKeyframe != bHas)
      {
        this._HasKeyframe = bHas;
        this.OnPropertyChanged("HasKeyframe");
      }
    }
    public bool AnyParameterKeyframeEnabled
    {
      get
      {
        // Uses the cached property without re-fetching it. It is true when some parameter has
        // keyframing switched on, even if that parameter holds no keyframe yet.
        if (this._iEP == null || this._iEP.Parameters == null || this._iEP.Parameters.Count < 1)
        {
          return false;
        }
        // NextKeyframe and PreviousKeyframe return at once when this is false.
        foreach (IParameter param in this._iEP.Parameters)
        {
          if (param.KeyframesEnabled)
          {
            return true;
          }
        }
        return false;
      }
    }
    public IOperatorProperty TheEffectProperty
    {
      get
      {
        // No effect or an invalid one: the keyframe flag is forced off with a notification so
        // bound views clear, and callers get null.
        if (this.iE == null || !this.iE.Valid)
        {
          if (this._KeyframesEnabled != false)
          {
            this._KeyframesEnabled = false;
            this.OnPropertyChanged("KeyframesEnabled");
          }
          return null;
        }

        // A cache hit needs the effect's object version to equal the one stored at the last fetch,
        // so any change to the effect object leads to a fresh fetch.
        if (this.iE.ObjectVersion.Equals(this._EffectObjectVersion) && this._iEP != null)
        {
          return this._iEP;
        }

        this._iEP = this.iE.GetProperty(this.EffectCategory);
        // A freshly fetched property gets the model's Duration, because the Duration setter only
        // updated the instance cached before.
        this._iEP.Duration = this._Duration;
        this._EffectObjectVersion = this.iE.ObjectVersion;
        // Under Optional, KeyframesEnabled is derived from the data: it becomes true when some
        // parameter has keyframing on and holds at least one keyframe; a parameter switched on but
        // empty does not count.
        if (this._AllowKeyframes == EffectModelKeyframeMode.Optional)
        {
          bool keyframesEnabled = false;
          foreach (IParameter param in this._iEP.Parameters)
          {
            if (param.KeyframesEnabled)
            {
              IList<Keyframe> kfs = param.Keyframes;
              if (kfs != null && kfs.Count > 0)
              {
                keyframesEnabled = true;
                break;
              }
            }
          }
          // Only a real change is announced, so repeated reads of an unchanged effect raise no
          // notifications.
          if (this._KeyframesEnabled != keyframesEnabled)
          {
            this._KeyframesEnabled = keyframesEnabled;
            this.OnPropertyChanged("KeyframesEnabled");
          }
        }

        return _iEP;
      }

      set
      {
        if (this.iE == null)
        {
          return;
        }

        // Replacing the whole property always resets the preset selection, even when
        // DisableResetPresetOnParamChange is set; with no effect the value is ignored.
        this.ResetCurrentPreset();

        var registry = PublicInterface.Get<ICommandRegistry>();
        var cmd = registry.CreateCommand<IEffectPropertySetCommand>();
        if (cmd != null)
        {
          cmd.EffectId = this.iE.ObjectId;
          cmd.Simulate = false;
          // The duration comes from the cached property, so one must have been fetched before the
          // setter runs; the new value is not cached here and reaches the cache only through a
          // later fetch.
          cmd.EffectDuration = this._iEP.Duration;
          cmd.SetNewProp(value);

          // If the context lock cannot be taken, the command is dropped without a retry; every
          // command path in this class follows this rule.
          if (this.CommandSequence.TryLockContext(cmd))
          {
            this.CommandSequence.Execute(cmd);
          }
        }
      }
    }

    protected IOperatorProperty _iEP
    {
      // Wraps __iEP, the cache that Refresh, TheEffectProperty and all edit paths read and clear.
      get { return this.__iEP; }
      set
      {
        this.__iEP = value;
      }
    }
    /// <summary>
    /// duration in MTime
    /// </summary>
    private MTime _Duration;

    /// <summary>
    /// Gets and sets the duration (in frames)
    /// </summary>
    public MTime Duration
    {
      get { return this._Duration; }
      set
      {
        // The value is pushed into the cached property and also stored, so a later fetch copies it
        // onto the new instance; commands take their duration from the cached property.
        if (this._iEP != null)
        {
          this._iEP.Duration = value;
        }
        this._Duration = value;
      }
    }

    /// <summary>
    /// Length of one frame
    /// </summary>
    public MTime FrameLength
    {
      get;
      set;
    }
    /// <summary>
    /// Parent seqeunce
    /// </summary>
    public ISequence ParentSequence
    {
      get;
      set;
    }
    /// <summary>
    /// Parent track
    /// </summary>
    public ITrack ParentTrack
    {
      // Together with ParentSequence and ParentClip this decides where edits go: with no track
      // they target the effect directly, and with all three set the track's virtual flag and the
      // clip's extern effects choose the route.
      get;
      set;
    }
    /// <summary>
    /// Parent clip
    /// </summary>
    public IBaseClip ParentClip
    {
      get;
      set;
    }

    /// <summary>
    /// Flag 
    /// </summary>
    private bool _DisableResetPresetOnParamChange;

    /// <summary>
    /// Flag for disableing reset of preset selction when changing parameters
    /// </summary>
    public bool DisableResetPresetOnParamChange
    {
      // When true, parameter edits keep the selected preset; the edit paths check it, but the
      // TheEffectProperty setter resets regardless.
      get { return _DisableResetPresetOnParamChange; }
      set { _DisableResetPresetOnParamChange = value; }
    }

    /// <summary>
    /// Flag 
    /// </summary>
    private bool _PanoramaUpdate;

    /// <summary>
    /// Flag for updating Panorama vectors
    /// </summary>
    public bool PanoramaUpdate
    {
      // Only stored and returned in this class.
      get { return _PanoramaUpdate; }
      set { _PanoramaUpdate = value; }
    }

    #endregion overridables

    #region externals

    /// <summary>
    /// Notify update preset
    /// </summary>
    public void NotifyUpdatePreset()
    {
      // This and the next three methods raise change notifications under names that are not
      // properties of this class, so listeners treat the name only as a signal to reload the
      // matching preset list.
      this.OnPropertyChanged("UpdatePreset");
    }

    /// <summary>
    /// Notify update preset
    /// </summary>
    public void NotifyUpdateColorPreset()
    {
      this.OnPropertyChanged("UpdateColorPreset");
    }

    /// <summary>
    /// Notify update preset
    /// </summary>
    public void NotifyUpdatePropertyPreset()
    {
      this.OnPropertyChanged("UpdatePropertyPreset");
    }

    /// <summary>
    /// Notify update preset
    /// </summary>
    public void NotifyUpdateCorrectionPreset()
    {
      this.OnPropertyChanged("UpdateCorrectionPreset");
    }

    /// <summary>
    /// Gets the position of the current effect.
    /// </summary>
    /// <returns>-1 if not found.</returns>
    private int GetEffectPos()
    {
      // Without a track or clip there is no position, and -1 then tells GetExternEffect to look up
      // corrections and property overrides instead.
      if (ParentTrack == null || ParentClip == null)
      {
        return -1;
      }

      // The clip's index is looked up by object ID on each call, so the result follows clip moves
      // on the track.
      uint clipIndex = this.ParentTrack.GetClipIndex(this.ParentClip.ObjectId);
      IEffectCollection list = this.ParentTrack.GetClipEffects(clipIndex);
      if (list != null)
      {
        for (int index = 0; index < list.Count; index++)
        {
          // Matches by object ID and needs iE to be set whenever the list has entries.
          if (list[index].ObjectId == this.iE.ObjectId)
          {
            return index;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Gets the effect for a given track and clip position.
    /// </summary>
    /// <param name="trackIndex">I: Track index.</param>
    /// <param name="clipIndex">I: Clip index.</param>
    /// <param name="effectIndex">I: Effect index of the real effect, -1 for corrections or property overrides.</param>
    /// <param name="duration">O: Duration of the effect.</param>
    /// <param name="effect">O: External effect.</param>
    /// <returns>True if thefectis found.</returns>
    private bool GetExternEffect(uint trackIndex, uint clipIndex, int effectIndex, out IEffect effect, out MTime duration)
    {
      // Both outputs are set before any early return, so a false result always comes with a null
      // effect and an infinite duration.
      duration = MTime.PInfinity;
      effect = null;
      if (ParentSequence == null)
      {
        return false;
      }

      var track = this.ParentSequence.GetTrack(trackIndex);
      if (track == null)
      {
        return false;
      }

      // A negative index means this effect has no position in the clip list, so the linked clip's
      // correction is tried first, then its property override, each matched by operator ID.
      if (effectIndex < 0)
      {
        // Either match takes the linked clip's own duration, not this effect's.
        if (GetCorrections(track, clipIndex, out effect))
        {
          duration = track.GetDuration(clipIndex);
          return true;
        }
        else if (GetPropertyOverrides(track, clipIndex, out effect))
        {
          duration = track.GetDuration(clipIndex);
          return true;
        }
        return false;
      }

      // Otherwise the index is positional in the linked clip's extern effects; example: index 2
      // with three extern effects gives the third, and index 3 gives false.
      var coll = track.GetClipExternEffects(clipIndex);
      if (coll != null && effectIndex < coll.Count)
      {
        duration = track.GetDuration(clipIndex);
        effect = coll[effectIndex];
        return true;
      }
      return false;
    }

    private bool GetCorrections(ITrack track, uint clipIndex, out IEffect effect)
    {
      effect = null;
      if (track == null)
      {
        return false;
      }

      // A missing clip gives a null source, which is passed on to GetCollection unchanged.
      var clip = track.GetClip(clipIndex);
      var source = (clip == null) ? null : clip.As<ISource>();
      var coll = EffectCollectionHandler.GetCollection(source, EffectUsage.Correction);
      if (coll != null)
      {
        for (int index = 0; index < coll.Count; index++)
        {
          var prop = coll[index].GetProperty(SourceCategories.Effect);
          // The first correction whose operator ID equals this model's cached property wins, so
          // _iEP must be set when this runs.
          if (prop != null && prop.ID == this._iEP.ID)
          {
            effect = coll[index];
            // A matching correction that is inactive is switched on through a command before it is
            // returned, so this lookup changes the document even if the caller then applies
            // nothing.
            if (!coll.IsActive(index))
            {
              EffectCollectionHandler.SetEffectActive(source, index, true, EffectUsage.Correction, CommandSequence, true);
            }
            return true;
          }
        }
      }
      return false;
    }

    private bool GetPropertyOverrides(ITrack track, uint clipIndex, out IEffect effect)
    {
      // Same search and activation as GetCorrections, but in the property-override collection.
      effect = null;
      if (track == null)
      {
        return false;
      }

      var clip = track.GetClip(clipIndex);
      var source = (clip == null) ? null : clip.As<ISource>();
      var coll = EffectCollectionHandler.GetCollection(source, EffectUsage.PropertyOverride);
      if (coll != null)
      {
        for (int index = 0; index < coll.Count; index++)
        {
          var prop = coll[index].GetProperty(SourceCategories.Effect);
          if (prop != null && prop.ID == this._iEP.ID)
          {
            effect = coll[index];
            if (!coll.IsActive(index))
            {
              EffectCollectionHandler.SetEffectActive(source, index, true, EffectUsage.PropertyOverride, CommandSequence, true);
            }
            return true;
          }
        }
      }
      return false;
    }
    #region effect commands

    /// <summary>
    /// Set effect parameters.
    /// </summary>
    /// <remarks>
    /// Used for correction and property overrides.
    /// </remarks>
    /// <param name="actions">Changes.</param>
    /// <param name="commit">True to commit.</param>
    protected void SetExternEffectParameters(OperatorInterpolationAction[] actions, bool commit)
    {
      // No actions or a missing sequence, track or clip makes this a no-op, without resetting the
      // preset or raising ChangingProperties.
      if (actions.Length == 0 || ParentSequence == null || ParentTrack == null || ParentClip == null)
      {
        return;
      }

      // Resetting the preset and raising ChangingProperties before any command lets listeners
      // react before the document changes.
      if (!this.DisableResetPresetOnParamChange)
      {
        this.ResetCurrentPreset();
      }
      OnChangingProperties();

      // This effect is updated first with the cached property's duration, then each linked clip is
      // updated in turn.
      this.EffectParametersCommand(actions, this.iE, this.__iEP.Duration, commit);

      // This effect's position in its own clip list is reused as the position in each linked
      // clip's extern effects; -1 switches to the correction or property-override lookup.
      int effectIndex = this.GetEffectPos();

      uint trackIndex = ParentSequence.GetTrackIndex(ParentTrack);
      uint clipIndex = ParentTrack.GetClipIndex(ParentClip.ObjectId);

      IList<uint> trackItems, clipItems;
      // The handler returns two parallel lists where entry i of each names a track and a clip, so
      // both are read with the same counter.
      if (EffectCollectionHandler.CreateVirtualTrackClipLists(ParentSequence, trackIndex, clipIndex, out trackItems, out clipItems))
      {
        for (int index = 0; index < trackItems.Count; index++)
        {
          MTime duration;
          IEffect effect;
          // Each matched peer gets a separate command carrying its own clip duration; peers
          // without a match are skipped.
          if (GetExternEffect(trackItems[index], clipItems[index], effectIndex, out effect, out duration))
          {
            this.EffectParametersCommand(actions, effect, duration, commit);
          }
        }
      }
    }

    /// <summary>
    /// The effect parameters command.
    /// </summary>
    /// <param name="actions">The actions.</param>
    /// <param name="effect">The effect.</param>
    /// <param name="duration">The duration.</param>
    /// <param name="commit">The commit.</param>
    private void EffectParametersCommand(OperatorInterpolationAction[] actions, IEffect effect, MTime duration, bool commit)
    {
      // A fresh command is built for every target effect, and SyncKeyframes is not set on it.
      var registry = PublicInterface.Get<ICommandRegistry>();
      var command = registry.CreateCommand<IEffectInterpolationCommand>();
      command.EffectId = effect.ObjectId;
      command.SetActions(actions);
      command.KeySnapTolerance = this.FrameLength;
      // A commit runs synchronously; anything else is marked Simulate and run asynchronously
      // without callbacks.
      command.Simulate = !commit;
      command.EffectDuration = duration;

      // The same lock gate as the other command paths.
      if (CommandSequence.TryLockContext(command))
      {
        if (commit)
        {
          CommandSequence.Execute(command);
        }
        else
        {
          CommandSequence.ExecuteAsync(command, null, null);
        }
      }
    }
    private bool GetRealEfffect(int effectIndex, uint clipIndex, out IEffect effect)
    {
      effect = null;

      // A negative position from GetAllEffectPos means this effect is not among the clip's real
      // effects.
      if (effectIndex < 0)
      {
        return false;
      }

      var clipEffects = ParentTrack.GetClipEffects(clipIndex);
      if (effectIndex < clipEffects.Count)
      {
        effect = clipEffects[effectIndex];
        return true;
      }
      return false;
    }
    private int GetAllEffectPos()
    {
      if (ParentTrack == null || ParentClip == null)
      {
        return -1;
      }

      // ParentTrack is required, because GetRealEfffect reads the same track.
      uint clipIndex = this.ParentTrack.GetClipIndex(this.ParentClip.ObjectId);
      IEffectCollection list = this.ParentTrack.GetClipAllEffects(clipIndex);
      IEffectCollection externList = this.ParentTrack.GetClipExternEffects(clipIndex);
      if (list != null && externList != null)
      {
        for (int index = 0; index < list.Count; index++)
        {
          if (list[index].ObjectId == this.iE.ObjectId)
          {
            // Converts a position in the clip's full effect list into one in its real effect list
            // by subtracting the extern count; example: four effects with two extern ones and this
            // effect at 3 gives 1, while this effect at 0 gives -2, which callers treat as not
            // found.
            return index - externList.Count;
          }
        }
      }
      return -1;
    }
    /// <summary>
    /// Merge effectpoupup and effectdialog and effectwindow
    /// </summary>
    /// <param name="actions"></param>
    protected void SetEffectParameters(OperatorInterpolationAction[] actions, bool commit)
    {
      // Applies the edit to this effect's counterpart among the clip's real effects; a missing
      // sequence, track or clip makes it a no-op.
      if (actions.Length == 0 || this.ParentSequence == null || this.ParentTrack == null || this.ParentClip == null)
      {
        return;
      }

      if (!this.DisableResetPresetOnParamChange)
      {
        this.ResetCurrentPreset();
      }
      OnChangingProperties();

      // The counterpart is found by position in the full list, not by object or operator ID.
      var index = GetAllEffectPos();
      if (index >= 0)
      {
        uint clipIndex = ParentTrack.GetClipIndex(ParentClip.ObjectId);
        IEffect effect;
        if (GetRealEfffect(index, clipIndex, out effect))
        {
          // Uses this model's cached duration, not a per-clip one.
          this.EffectParametersCommand(actions, effect, __iEP.Duration, commit);
        }
      }
    }
    /// <summary>
    /// set the effect Params (only for real clip, both correction and property)
    /// </summary>
    /// <param name="actions"></param>
    /// <param name="commit"></param>
    protected void ClipEffectParameters(OperatorInterpolationAction[] actions, bool commit)
    {
      // Used when no track is known: it targets iE directly and makes no parent checks.
      if (actions.Length == 0)
      {
        return;
      }

      if (!this.DisableResetPresetOnParamChange)
      {
        this.ResetCurrentPreset();
      }
      OnChangingProperties();

      var registry = PublicInterface.Get<ICommandRegistry>();
      var command = registry.CreateCommand<IEffectInterpolationCommand>();
      // Unlike the routed path, this command gets no SyncKeyframes value.
      command.EffectId = iE.ObjectId;
      command.SetActions(actions);
      command.KeySnapTolerance = this.FrameLength;
      command.Simulate = !commit;
      // Needs a cached property for its duration.
      command.EffectDuration = this._iEP.Duration;
      this.ExecuteCommand(command, commit);
    }

    private void ExecuteCommand(ICommand command, bool commit)
    {
      // Shared gate for this class's own commands: lock first, then run synchronously on commit or
      // asynchronously otherwise.
      if (this.CommandSequence.TryLockContext(command))
      {
        if (commit)
        {
          this.CommandSequence.Execute(command);
        }
        else
        {
          this.CommandSequence.ExecuteAsync(command, null, null);
        }
      }
    }

    #endregion
    #region panel source commands

    protected override void TryDeletePanelSourcePanel(int deleteIndex)
    {
    }

    private void TryAsyncPanelSourceEffect(object action, int[] ids = null, MTime? curPos = null)
    {
      return;
    }

    private void OnDeleteImportShape(int deleteImportShapeId, bool commit)
    {
      // The effect source is the object at the effect's parent ID, inside the document that holds
      // the effect.
      ID primaryId = this.iE.ObjectId.GetParentID();
      IDocumentManager docMan = PublicInterface.Get<IDocumentManager>();
      IDocument effectDoc = docMan.GetDocument(this.iE.ObjectId);
      IObjectSnapshot effect = (effectDoc == null) ? null : effectDoc.GetObject(primaryId);
      IEffectSource effectSrc = (effect == null) ? null : effect.As<IEffectSource>();


      var registry = PublicInterface.Get<ICommandRegistry>();
      var deleteCommand = registry.CreateCommand<ISequencePanelSourceCommand_Delete>();
      // The source is dereferenced without a check, so the lookup above must succeed before a
      // shape can be deleted.
      deleteCommand.SetFilterSourceID(effectSrc.ObjectId);
      deleteCommand.SourceType = -2;
      deleteCommand.SourceShapeIndex = deleteImportShapeId;

      if (CommandSequence.TryLockContext(deleteCommand))
      {
        if (commit)
        {
          CommandSequence.Execute(deleteCommand);
        }
        else
        {
          CommandSequence.ExecuteAsync(deleteCommand, null, null);
        }
      }
    }


    protected override void TryDeleteSubProp(ValuePropertyBase sender)
    {
      object eventArguments;
      int shapeId;
      // The bag turns the deleted sub-property into interpolation actions and an imported-shape
      // index; -1 means no imported shape is involved.
      _EffectPropertyBag.GetActionsForDeleteSubProp(sender, out eventArguments, out shapeId);
      if (shapeId != -1)
      {
        // A sender that is still changing gives an uncommitted delete, run asynchronously.
        bool commit = !sender.Changing;
        this.OnDeleteImportShape(shapeId, commit);
      }

      // Only an action array goes on to OnEffectParametersChanged; any other argument ends here
      // after the shape delete.
      if (eventArguments is OperatorInterpolationAction[])
      {
        if (_iEP.ID == OperatorIDs.MaskOperatorID)
        {
          if ((eventArguments as OperatorInterpolationAction[]).Length == 1)
          {
            OperatorInterpolationAction action = (eventArguments as OperatorInterpolationAction[])[0];
            // The replacement applies only to a single SetValue action on the mask's shapes
            // parameter.
            if (action.type == OperatorInterpolationActionType.SetValue && action.ParameterID == OperatorIDs.MaskParameterID_Shapes)
            {
              if ((action.key.key.Value as TypedParameterValue<IOperatorProperty[]>).Value.Length == 0) //when delete all preset shape,must add one default shape
              {
                List<IOperatorProperty> defaultMaskShape = new List<IOperatorProperty>();

                IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
                IOperatorProperty shapeOP = opHelper.GetOperatorByID(OperatorIDs.MaskShapeGroupID);
                // The default shape's name is read at time zero from the shape-group template
                // operator.
                ParameterValue v = shapeOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(MTime.Zero);
                string name = (v as TypedParameterValue<String>).Value;
                IEffectSource effectSource = this.GetEffectSource();
                // Non-audio masks get a suffix, so a template name N becomes "N 1"; audio masks,
                // and a source that cannot be found, keep N.
                if (effectSource != null && effectSource.MaskType != MaskType.Audio)
                {
                  name = name + " " + 1;
                }
                OperatorInterpolationAction tempAction = new OperatorInterpolationAction();
                List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
                tempAction.type = OperatorInterpolationActionType.SetValue;
                tempAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_NameID;
                tempAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<string>(ParameterType.String, name), MTime.Zero), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
                actions.Add(tempAction);
                // ModifyOperator returns the template with the new name applied at time zero, and
                // that operator becomes the only shape in the list.
                shapeOP = opHelper.ModifyOperator(shapeOP, actions.ToArray(), MTime.Zero);
                defaultMaskShape.Add(shapeOP);
                // The original action's type and parameter ID are kept; only its key changes to
                // the one-shape list at time zero.
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, defaultMaskShape.ToArray()), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);

                // Replacing the argument array means the caller's routing sends the substituted
                // action instead of the empty list.
                eventArguments = new OperatorInterpolationAction[] { action };
              }
            }
          }
        }
        // The commit flag follows the sender: an edit still in progress goes out as a simulated,
        // asynchronous change.
        this.OnEffectParametersChanged(eventArguments as OperatorInterpolationAction[], !sender.Changing);
      }
    }

    private IEffectSource GetEffectSource()
    {
      // Same lookup as OnDeleteImportShape, but it returns null when the document or the object is
      // missing.
      ID primaryId = this.iE.ObjectId.GetParentID();
      IDocumentManager docMan = PublicInterface.Get<IDocumentManager>();
      IDocument effectDoc = docMan.GetDocument(this.iE.ObjectId);
      IObjectSnapshot effect = (effectDoc == null) ? null : effectDoc.GetObject(primaryId);
      IEffectSource effectSrc = (effect == null) ? null : effect.As<IEffectSource>();
      return effectSrc;
    }

    /// <summary>
    /// Merge effectpoupup and effectdialog and effectwindow
    /// </summary>
    /// <param name="actions"></param>
    protected override void OnEffectParametersChanged(OperatorInterpolationAction[] actions, bool commit)
    {
      // Routing order: virtual model, then no track, then missing parents, then virtual track,
      // then a clip with extern effects, then the plain command.
      if (this.IsVirtual)
      {
        if (this.VirtualPropertyChanged != null)
        {
          // A null preset name marks a parameter change; OnEffectPresetChanged raises the same
          // event with a name and null actions.
          this.VirtualPropertyChanged(null, actions, commit);
        }
        return;
      }
      else if (actions.Length > 0 && this.ParentTrack == null)
      {
        // No track: the effect is edited directly, whatever ParentSequence and ParentClip hold.
        this.ClipEffectParameters(actions, commit);
        return;
      }
      // With a track but without a sequence or clip, the edit is dropped.
      if (actions.Length == 0 || this.ParentSequence == null || this.ParentTrack == null || this.ParentClip == null)
      {
        return;
      }

      // ParentSequence, ParentTrack and ParentClip are all non-null from here on.
      uint trackIndex = ParentSequence.GetTrackIndex(ParentTrack);
      uint clipIndex = ParentTrack.GetClipIndex(ParentClip.ObjectId);

      // On a virtual track, SetExternEffectParameters updates this effect and the linked ones, and
      // the return keeps this effect from getting a second command below.
      if (EffectCollectionHandler.IsTrackSourceCategoriesVirtual(ParentSequence, trackIndex))
      {
        SetExternEffectParameters(actions, commit);
        return;
      }
      else if (ParentTrack.GetClipExternEffects(clipIndex) != null)
      {
        // A clip with extern effects also sends the actions to the matching real effect and then
        // continues, so iE gets its own command too and the preset reset and ChangingProperties
        // run twice on this path.
        SetEffectParameters(actions, commit);
      }

      if (!this.DisableResetPresetOnParamChange)
      {
        this.ResetCurrentPreset();
      }
      OnChangingProperties();

      if (commit)
      {
        this.TryAsyncPanelSourceEffect(actions);
      }

      // Plain path: one interpolation command for iE with the cached duration.
      var registry = PublicInterface.Get<ICommandRegistry>();
      var command = registry.CreateCommand<IEffectInterpolationCommand>();
      command.EffectId = iE.ObjectId;
      command.SetActions(actions);
      command.KeySnapTolerance = this.FrameLength;
      command.Simulate = !commit;
      // Only this interpolation command carries SyncKeyframes; the extern and real-effect paths
      // leave it unset.
      command.SyncKeyframes = _syncKeyframes;
      command.EffectDuration = this._iEP.Duration;
      if (this.CommandSequence.TryLockContext(command))
      {
        if (commit)
        {
          this.CommandSequence.Execute(command);
        }
        else
        {
          this.CommandSequence.ExecuteAsync(command, null, null);
        }
      }
    }

    /// <summary>
    /// Merge effectpoupup and effectdialog and effectwindow
    /// </summary>
    /// <param name="actions"></param>
    protected override void OnEffectParametersChanged2(OperatorParameterAction action, Braveren.TaltaNia.MTime cur_pos, int[] parameter_ids)
    {
      if (!this.DisableResetPresetOnParamChange)
      {
        this.ResetCurrentPreset();
      }
      OnChangingProperties();

      // Only enabling keyframes carries a position; disabling gets none.
      MTime? curPos = null;
      if (action == OperatorParameterAction.EnableKeyframes)
      {
        curPos = cur_pos;
      }
      this.TryAsyncPanelSourceEffect(action, parameter_ids, curPos);

      var registry = PublicInterface.Get<ICommandRegistry>();
      // If the registry cannot create the command, the preset reset and ChangingProperties have
      // already happened but nothing is sent.
      IEffectPropertyParameterCommand cmd = registry.CreateCommand<IEffectPropertyParameterCommand>();
      if (cmd != null)
      {
        cmd.EffectId = this.iE.ObjectId;
        cmd.SetAction(action);
        cmd.SetParameterIDs(parameter_ids);
        cmd.EffectDuration = this._iEP.Duration;
        cmd.SyncKeyframes = this._syncKeyframes;
        if (this._EffectPropertyBag != null)
        {
          // The bag decides the time type of parameter points when one exists; otherwise the
          // command keeps its own setting.
          cmd.SetParameterPointTimeType(this._EffectPropertyBag.ParameterPointTimeType);
        }
        if(action == OperatorParameterAction.EnableKeyframes)
        {
          cmd.SetPosition(cur_pos);
        }
        // This command always runs synchronously; there is no simulated form.
        if (this.CommandSequence.TryLockContext(cmd))
        {
          this.CommandSequence.Execute(cmd);
        }
      }
    }

    /// <summary>
    /// Upon preset change perform the command
    /// </summary>
    /// <param name="PresetName"></param>
    protected override void OnEffectPresetChanged(string PresetName)
    {
      // A virtual model passes the preset name with null actions and commit true to
      // VirtualPropertyChanged and sends no command.
      if (this.IsVirtual)
      {
        if (this.VirtualPropertyChanged != null)
        {
          this.VirtualPropertyChanged(PresetName, null, true);
        }
        return;
      }
      else if (this.ParentTrack != null)
      {
        // Having a track implies ParentSequence and ParentClip are set too, since both are
        // dereferenced here without a check.
        uint trackIndex = ParentSequence.GetTrackIndex(ParentTrack);
        uint clipIndex = ParentTrack.GetClipIndex(ParentClip.ObjectId);
        // On a virtual track the preset goes to this effect and the linked ones, and nothing else
        // runs.
        if (EffectCollectionHandler.IsTrackSourceCategoriesVirtual(ParentSequence, trackIndex))
        {
          this.SetExternEffectPreset(PresetName);
          return;
        }
        else if (ParentTrack.GetClipExternEffects(clipIndex) != null)
        {
          // A clip with extern effects also gets the preset on its real counterpart, then the code
          // falls through to apply it to iE.
          this.SetRealEffectPreset(PresetName);
        }
      }
      // A null name ends here, after any routing above.
      if (PresetName != null)
      {
        OnChangingProperties();
        EffectPresetApplyingEventArgs eventArgs = new EffectPresetApplyingEventArgs();
        // Listeners may put their own command in eventArgs.Command; otherwise a standard preset
        // command is created. Either way its effect ID and duration are set below.
        this.OnEffectPresetApplying(eventArgs);

        var registry = PublicInterface.Get<ICommandRegistry>();
        var cmd = (eventArgs.Command != null) ? eventArgs.Command : registry.CreateCommand<IEffectPropertyPresetCommand>();
        if (cmd != null)
        {
          cmd.EffectId = this.iE.ObjectId;
          cmd.EffectDuration = this._iEP.Duration;

          string name = null;
          // Name mapping: the localized no-preset entry sends null, the localized default entry
          // sends _Defaultpresetname, and any other entry is sent as given.
          if (PresetName != StringTranslator.GetString("Effect_NoPreset"))
          {
            if (PresetName != StringTranslator.GetString("Effect_Default"))
            {
              name = PresetName;
            }
            else
            {
              name = _Defaultpresetname;
            }
          }
          cmd.SetPresetName(name);
          if (CommandSequence.TryLockContext(cmd))
          {
            CommandSequence.Execute(cmd);
          }
        }
      }
    }

    private void SetRealEffectPreset(string PresetName)
    {
      // Uses the same position logic as SetEffectParameters but does not reset the preset
      // selection.
      if (PresetName != null)
      {
        OnChangingProperties();

        // A negative position means there is no real counterpart, and nothing is sent.
        var index = GetAllEffectPos();
        if (index >= 0)
        {
          uint clipIndex = ParentTrack.GetClipIndex(ParentClip.ObjectId);
          IEffect effect;
          if (GetRealEfffect(index, clipIndex, out effect))
          {
            this.EffectPresetCommand(PresetName, effect, __iEP.Duration);
          }
        }
      }
    }

    private void SetExternEffectPreset(string PresetName)
    {
      if (PresetName != null)
      {
        // The position is taken before any command runs and reused for every linked clip.
        int effectIndex = GetEffectPos();
        uint trackIndex = ParentSequence.GetTrackIndex(ParentTrack);
        uint clipIndex = ParentTrack.GetClipIndex(ParentClip.ObjectId);
        OnChangingProperties();

        // This effect gets the preset first, with the cached duration.
        this.EffectPresetCommand(PresetName, this.iE, this.__iEP.Duration);

        IList<uint> trackItems, clipItems;
        if (EffectCollectionHandler.CreateVirtualTrackClipLists(ParentSequence, trackIndex, clipIndex, out trackItems, out clipItems))
        {
          for (int index = 0; index < trackItems.Count; index++)
          {
            MTime duration;
            IEffect effect;
            // Each linked clip with a match gets its own command with its own clip duration.
            if (GetExternEffect(trackItems[index], clipItems[index], effectIndex, out effect, out duration))
            {
              this.EffectPresetCommand(PresetName, effect, duration);
            }
          }
        }
      }
    }

    private void EffectPresetCommand(string PresetName, IEffect effect, MTime duration)
    {
      if (PresetName != null)
      {
        // EffectPresetApplying is raised once per target effect, so a handler supplying commands
        // sees one event for each of them.
        EffectPresetApplyingEventArgs eventArgs = new EffectPresetApplyingEventArgs();
        this.OnEffectPresetApplying(eventArgs);

        var registry = PublicInterface.Get<ICommandRegistry>();
        // Same creation and name mapping as OnEffectPresetChanged, but aimed at the given effect
        // and duration.
        var cmd = (eventArgs.Command != null) ? eventArgs.Command : registry.CreateCommand<IEffectPropertyPresetCommand>();
        if (cmd != null)
        {
          cmd.EffectId = effect.ObjectId;
          cmd.EffectDuration = duration;
          
          string name = null;
          if (PresetName != StringTranslator.GetString("Effect_NoPreset"))
          {
            if (PresetName != StringTranslator.GetString("Effect_Default"))
            {
              name = PresetName;
            }
            else
            {
              name = _Defaultpresetname;
            }
          }
          cmd.SetPresetName(name);
          if (CommandSequence.TryLockContext(cmd))
          {
            CommandSequence.Execute(cmd);
          }
        }
      }
    }


    #endregion

    /// <summary>
    /// Update model parameters based on current interpolated values.
    /// </summary>
    public void UpdateValues()
    {
      //Note: TheEffectProperty is property from session.
      if (this.TheEffect != null && this.TheEffectProperty != null)
      {
        // The second read of TheEffectProperty is normally a cache hit because the object version
        // has not changed in between.
        this.UpdateValues(this.TheEffectProperty);
      }
    }
    public void SetEffectLockTime(OperatorParameterAction action, Braveren.TaltaNia.MTime cur_pos)
    {
      var registry = PublicInterface.Get<Braveren.AppFramework.ICommandRegistry>();
      Braveren.TaltaNia.IEffectPropertyParameterCommand cmd = registry.CreateCommand<IEffectPropertyParameterCommand>();
      if (cmd != null && this.iE != null)
      {
        // The property is fetched for all of the effect's categories rather than EffectCategory,
        // and not from the cache.
        IOperatorProperty mainEffectProperty = iE.GetProperty(iE.Categories);
        List<int> parameters = new List<int>();
        // Every parameter ID is sent, including those that KeyframesEnabled leaves out; the
        // duration still comes from the cached property.
        foreach (var param in mainEffectProperty.Parameters)
        {
          parameters.Add(param.ID);
        }
        cmd.EffectId = this.iE.ObjectId;
        cmd.SetAction(action);
        cmd.SetParameterIDs(parameters.ToArray());
        cmd.EffectDuration = this._iEP.Duration;
        cmd.SyncKeyframes = this._syncKeyframes;
        cmd.SetPosition(cur_pos);

        if (CommandSequence.TryLockContext(cmd))
        {
          CommandSequence.Execute(cmd);
        }
      }
    }
    #endregion externals
    #region xmlquerys
    /// <summary>
    /// Query custom UI event.
    /// </summary>
    public event EventHandler QueryCustomUI;

    /// <summary>
    /// Raises the QueryCustomUI event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnQueryCustomUI(object sender, EventArgs e)
    {
      // The bag's query events are raised again with this model as sender and fresh EventArgs, so
      // listeners see the model and not the bag.
      if (QueryCustomUI != null)
      {
        QueryCustomUI(this, new EventArgs());
      }
    }

    /// <summary>
    /// Query auto event.
    /// </summary>
    public event EventHandler QueryAuto;

    /// <summary>
    /// Raises the QueryAuto event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnQueryAuto(object sender, EventArgs e)
    {
      if (QueryAuto != null)
      {
        QueryAuto(this, new EventArgs());
      }
    }

    /// <summary>
    /// QueryStabilize event.
    /// </summary>
    public event EventHandler QueryStabilize;

    /// <summary>
    /// Raises the QueryStabilize event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnQueryStabilize(object sender, EventArgs e)
    {
      if (QueryStabilize != null)
      {
        QueryStabilize(this, new EventArgs());
      }
    }

    /// <summary>
    /// QueryCustomUIModeless event.
    /// </summary>
    public event EventHandler QueryCustomUIModeless;

    /// <summary>
    /// Raises the QueryCustomUIModeless event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnQueryCustomUIModeless(object sender, EventArgs e)
    {
      if (QueryCustomUIModeless != null)
      {
        QueryCustomUIModeless(this, new EventArgs());
      }
    }
    /// <summary>
    /// ActivateTool event.
    /// </summary>
    public event EventHandler QueryActivateTool;

    /// <summary>
    /// Raises the QueryActivateTool event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnActivateTool(object sender, EventArgs e)
    {
      if (QueryActivateTool != null)
      {
        // Unlike the other forwarders, the original sender and arguments are passed through
        // unchanged.
        this.QueryActivateTool(sender, e);
      }
    }

    #endregion xmlquerys

    #region corrections property overrides


    /// <summary>
    /// Event invoked when the virtual property is changed.
    /// </summary>
    public event VirtualPropertyChangedEvent VirtualPropertyChanged;

    #endregion

    public event EventHandler ChangingProperties;
    protected void OnChangingProperties()
    {
      // Raised before every edit or preset command is built, so listeners run before the document
      // changes.
      if (ChangingProperties != null)
      {
        this.ChangingProperties(this, new EventArgs());
      }
    }

    /// <summary>
    /// Event invoked just before the preset is applied.
    /// </summary>
    public event EventHandler<EffectPresetApplyingEventArgs> EffectPresetApplying;
    private void OnEffectPresetApplying(EffectPresetApplyingEventArgs args)
    {
      // Handlers run synchronously and can set args.Command, which callers use in place of a newly
      // created preset command.
      if (EffectPresetApplying != null)
      {
        EffectPresetApplying(this, args);
      }
    }

    #region Save personal preset

    private string ParamValToString(ParameterValue val, bool bUseF = true)
    {
      // A value of an unlisted type becomes an empty string, and a mismatched typed value would
      // fail on the cast result.
      switch (val.ValueType)
      {
        case ParameterType.Bool:
          return (val as TypedParameterValue<bool>).Value.ToString();
        case ParameterType.Byte:
          return (val as TypedParameterValue<byte>).Value.ToString();
        case ParameterType.Double:
          if (bUseF)
          {
            // "F" is fixed-point with the invariant culture's two decimals: 1.5 gives "1.50";
            // without bUseF the shortest form "1.5" is written.
            return (val as TypedParameterValue<double>).Value.ToString("F", CultureInfo.InvariantCulture);
          }
          return (val as TypedParameterValue<double>).Value.ToString(CultureInfo.InvariantCulture);
        case ParameterType.Int64:
          return (val as TypedParameterValue<Int64>).Value.ToString();
        case ParameterType.Int:
          return (val as TypedParameterValue<int>).Value.ToString();
        case ParameterType.String:
          return (val as TypedParameterValue<string>).Value.ToString();
        default:
          return "";
      }
    }

    public XmlDocument GetCurrentPropAsPreset(bool bOnlyInTimeZero = false, bool bKeepF = true)
    {
      // The preset holds only parameters that differ from the operator's defaults, as seen from
      // this model's current position.
      if (TheEffectProperty == null)
      {
        return null;
      }

      IOperatorManager op_man = PublicInterface.Get<IOperatorManager>();
      if (op_man == null)
      {
        return null;
      }

      // The defaults come from a fresh operator property with the same ID.
      IOperatorProperty op_prop_dflt = op_man.GetOperatorProperties(TheEffectProperty.ID);
      if (op_prop_dflt == null)
      {
        return null;
      }
      // The defaults take the same duration so keyframe times on both sides refer to the same
      // span.
      op_prop_dflt.Duration = TheEffectProperty.Duration;

      XmlDocument doc = new XmlDocument();
      XmlElement rootNode = doc.CreateElement(OperatorXMLTags.OperatorExtension_NodeName);
      rootNode.SetAttribute(OperatorXMLTags.Root_EngineGuid, TheEffectProperty.ID.Engine.ToString());
      rootNode.SetAttribute(OperatorXMLTags.Root_EffectGuid, TheEffectProperty.ID.Operator.ToString());

      XmlElement uidescreateNode = doc.CreateElement(OperatorXMLTags.UIDescExtension_NodeName);
      uidescreateNode.SetAttribute(OperatorXMLTags.UIDesc_UIGuid, TheEffectProperty.ID.UI.ToString());

      XmlElement presetCreateNode = doc.CreateElement(OperatorXMLTags.UIDesc_Preset_NodeName);
      // A placeholder name that the user is expected to replace.
      presetCreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Name, "Enter preset name here");

      IList<IParameter> paras = TheEffectProperty.Parameters;

      foreach (IParameter para in paras)
      {
        // Inactive, binary and unknown-type parameters are never written.
        if (!para.IsActivated ||
           para.ValueType == ParameterType.Binary ||
           para.ValueType == ParameterType.Unknown)
        {
          continue;
        }

        // Parameters without a default counterpart of the same type are skipped as well.
        IParameter dfpara = op_prop_dflt.GetParameter(para.ID);
        if (dfpara == null ||
           dfpara.ValueType != para.ValueType)
        {
          continue;
        }
        bool bHas = true;
        // When neither side has keyframes, only the values at CurrentPos are compared, and equal
        // values mean the parameter is left out.
        if ((!dfpara.KeyframesEnabled || dfpara.Keyframes.Count == 0) &&
           (!para.KeyframesEnabled || para.Keyframes.Count == 0))
        {
          if (para.InterpolatedValue(this.CurrentPos).EqualValues(dfpara.InterpolatedValue(this.CurrentPos)))
            continue;
        }
        else
        {
          // Otherwise values are compared at every keyframe time of the defaults, then at every
          // keyframe time of the current parameter, stopping at the first difference.
          int index = 0;
          for (; bHas && index < dfpara.Keyframes.Count; ++index)
          {
            MTime pt = dfpara.Keyframes[index].key.Time;
            bHas &= (para.InterpolatedValue(pt).EqualValues(dfpara.InterpolatedValue(pt)));
            // With bOnlyInTimeZero any keyframe away from time zero also counts as a difference;
            // example: equal values at 0 and at 2s still get the parameter written because of 2s.
            if (bOnlyInTimeZero)
            {
              bHas &= pt == MTime.Zero;
            }
          }
          index = 0;
          for (; bHas && index < para.Keyframes.Count; ++index)
          {
            MTime pt = para.Keyframes[index].key.Time;
            bHas &= (para.InterpolatedValue(pt).EqualValues(dfpara.InterpolatedValue(pt)));
            if (bOnlyInTimeZero)
            {
              bHas &= pt == MTime.Zero;
            }
          }
          // bHas still true means no difference was found, so the parameter is left out.
          if (bHas)
          {
            continue;
          }
        }

        XmlElement parametercreateNode = doc.CreateElement(OperatorXMLTags.UIDesc_Preset_Parameter_NodeName);
        parametercreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Parameter_ID, para.ID.ToString());
        // The plain value is taken at CurrentPos and always in "F" form, whatever bKeepF says.
        parametercreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Parameter_Value, ParamValToString(para.InterpolatedValue(this.CurrentPos), true));

        foreach (var kf in para.Keyframes)
        {
          XmlElement keyframecreateNode = doc.CreateElement(OperatorXMLTags.UIDesc_Preset_Keyframe_NodeName);
          keyframecreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Value, ParamValToString(kf.key.Value, bKeepF));
          if (bKeepF)
          {
            // The position is the keyframe time as a fraction of the duration: 2s in 8s gives
            // "0.25", and with "F" 1s in 3s is rounded to "0.33".
            keyframecreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Position, ((double)(kf.key.Time / TheEffectProperty.Duration)).ToString("F", CultureInfo.InvariantCulture));
          }
          else
          {
            keyframecreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Position, ((double)(kf.key.Time / TheEffectProperty.Duration)).ToString(CultureInfo.InvariantCulture));
          }
          // Step is written as "Hold"; interpolation types other than the three listed get no
          // attribute.
          switch (kf.Interpolation)
          {
            case InterpolationTypes.Step:
              {
                keyframecreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation, "Hold");
              }
              break;
            case InterpolationTypes.Linear:
              {
                keyframecreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation, "Linear");
              }
              break;
            case InterpolationTypes.Bezier:
              {
                keyframecreateNode.SetAttribute(OperatorXMLTags.UIDesc_Preset_Keyframe_Interpolation, "Bezier");
              }
              break;
          }
          parametercreateNode.AppendChild(keyframecreateNode);
        }
        presetCreateNode.AppendChild(parametercreateNode);
      }
      uidescreateNode.AppendChild(presetCreateNode);
      rootNode.AppendChild(uidescreateNode);
      doc.AppendChild(rootNode);
      return doc;
    }




    /// <summary>
    /// Saves the state of the current collapsed shape groups.
    /// </summary>
    protected void GetOperatorExpandedStates()
    {
      if (this.TheEffect == null)
      {
        return;
      }

      // Keyed by object ID, so each effect keeps its last stored state and storing again
      // overwrites it.
      _expandedStates[this.TheEffect.ObjectId] = GetExpandedStates();
    }

    /// <summary>
    /// Restore the state of the collapsed shape group items
    /// </summary>
    /// <remarks>
    /// A shape group whose state is not known yet (has not been opened in the editors before)
    /// is collapsed if there is only one shape.
    /// </remarks>
    protected void SetOperatorExpandedStates()
    {
      if (this.TheEffect == null)
      {
        return;
      }

      IList<bool> state;
      // A known effect gets back exactly what was stored for it.
      if (this._expandedStates.TryGetValue(this.TheEffect.ObjectId, out state))
      {
        this.SetExpandedStates(state);
      }
      else
      {
        // An effect not seen before gets the rule from the remarks above instead.
        this.SetAllGroupPositionExpandedByGraghCount();
      }
    }
    protected void SetAllGroupPositionExpandedByGraghCount()
    {
      // Needs the bag to be set; if it has no mask shapes sub-property the list stays empty and
      // nothing changes.
      OperatorPropertyBag p = _EffectPropertyBag;
      List<OperatorPropertyBag> lst = new List<OperatorPropertyBag>();
      if (_EffectPropertyBag.TheSubProps.ContainsKey(OperatorIDs.MaskParameterID_Shapes))
      {
        lst = p.TheSubProps[OperatorIDs.MaskParameterID_Shapes];
      }
      // The position property is looked up by its localized name.
      string groupPosition = StringTranslator.GetString("__AUTO__Position");
      foreach (var o in lst)
      {
        // Only groups whose position is still the default are considered.
        if (o == null || !o.IsShapeGroupPositionDefault())
        {
          continue;
        }

        var posP = o.TheBag.GetProperty(groupPosition) as ValuePropertyBag;
        if (posP == null)
        {
          continue;
        }

        List<OperatorPropertyBag> shapes = new List<OperatorPropertyBag>();
        if (o.TheSubProps.ContainsKey(OperatorIDs.MaskShapeGroupID_Shapes))
        {
          shapes = o.TheSubProps[OperatorIDs.MaskShapeGroupID_Shapes];
        }
        // Exactly one shape collapses the group's position entry; groups with more shapes are left
        // as they are, not expanded.
        if (shapes.Count == 1)
        {
          posP.IsExpanded = false;
        }
      }
    }
    #endregion

    #region prev/next keyframe

    public void ResetPreset()
    {
      // Delegates to the base, with no routing of its own.
      this.SetToDefaultPreset();
    }

    public void NextKeyframe()
    {
      // Moves CurrentPos to the earliest keyframe strictly after it, across all keyframe-enabled
      // parameters. Example: position 5, parameter A with keys 2, 7 and 9, and B with key 6: A
      // offers 7, B's 6 is earlier, so the position moves to 6.
      if (!AnyParameterKeyframeEnabled)
      {
        return;
      }
      MTime curRelPos = this.CurrentPos;
      MTime curAbsPos = curRelPos;
      MTime bestAbsPos = MTime.Unassigned;
      MTime bestRelPos = MTime.Unassigned;

      foreach (var param in this._iEP.Parameters)
      {
        if (param.KeyframesEnabled)
        {
          for (int i = 0; i < param.Keyframes.Count; ++i)
          {
            // bestRelPos is only the gap to the current position; a negative value means the
            // keyframe lies later.
            bestRelPos = curAbsPos - param.Keyframes[i].key.Time;
            if (bestRelPos < 0d)
            {
              if (!bestAbsPos.IsUnassigned)
              {
                // A later keyframe that is not earlier than the best found so far is skipped. The
                // break below relies on each parameter's keyframes being in ascending time order,
                // so the first later one found in a parameter is its nearest.
                if (bestAbsPos <= param.Keyframes[i].key.Time)
                {
                  continue;
                }
              }

              bestAbsPos = param.Keyframes[i].key.Time;
              break;
            }
          }
        }
      }

      // With no later keyframe the position stays put; setting it goes through the CurrentPos
      // override and rechecks HasKeyframe.
      if (bestAbsPos.IsAssigned)
      {
        this.CurrentPos = bestAbsPos;
      }
    }

    public void PreviousKeyframe()
    {
      if (!AnyParameterKeyframeEnabled)
      {
        return;
      }
      MTime curRelPos = this.CurrentPos;
      MTime curAbsPos = curRelPos;
      MTime bestAbsPos = MTime.Unassigned;
      MTime bestRelPos = MTime.Unassigned;

      foreach (var param in this._iEP.Parameters)
      {
        if (param.KeyframesEnabled)
        {
          // Mirror of NextKeyframe, scanning each parameter from its last keyframe to find the
          // latest one strictly before the position. Example: position 5, A with keys 2 and 7, B
          // with key 4: A offers 2, then B's 4 is later, so the position moves to 4.
          for (int i = param.Keyframes.Count - 1; i >= 0; --i)
          {
            bestRelPos = curAbsPos - param.Keyframes[i].key.Time;
            if (bestRelPos > 0d)
            {
              if (!bestAbsPos.IsUnassigned)
              {
                // A candidate that is not later than the best found so far is skipped.
                if (bestAbsPos >= param.Keyframes[i].key.Time)
                {
                  continue;
                }
              }

              bestAbsPos = param.Keyframes[i].key.Time;
              break;
            }
          }
        }
      }

      // No earlier keyframe leaves the position unchanged.
      if (bestAbsPos.IsAssigned)
      {
        this.CurrentPos = bestAbsPos;
      }
    }

    #endregion
    public virtual object GetKeyframeMunipulator()
    {
      // The bag must exist; the manipulator is always created for the base page.
      return _EffectPropertyBag.CreateMunipulator(PageType.Base);
    }

    #region  Preset

    public static int FindMatchPreset(EffectModel model, ObservableCollection<string> _presetList, string directoryPath, bool isHSLTuning = false)
    {
      // The result is an index into _presetList, and -1 means no match.
      if (model == null || model.TheEffectProperty == null)
      {
        return -1;
      }
      // All-zero values map to index 0, so the list's first entry has to be the no-preset entry.
      if (IsNoPreset(model))
      {
        return 0;
      }
      int index = -1;
      // Built-in presets are checked before saved files.
      if (IsFxtPreset(model, ref index))
      {
        if (index >= 0)
        {
          // The effect manager's index points into model.Presets and is turned into a list
          // position by name, which gives -1 when that name is not listed.
          return index = _presetList.IndexOf(model.Presets[index].PresetName);
        }
        return index;
      }
      // Saved files are tried from list position 1 on, skipping the no-preset entry, and the first
      // file that matches wins.
      for (int i = 1; i < _presetList.Count; ++i)
      {
        string filePath = GetSavePath(_presetList[i], directoryPath, false);

        if (File.Exists(filePath))
        {
          XmlNode root = GetXmlFirstChild(filePath);
          // A missing or unreadable file never matches, because GetXmlFirstChild then returns
          // null.
          if (Compare(root, model.TheEffectProperty, isHSLTuning))
          {
            return i;
          }
        }
      }

      return -1;
    }

    private static bool Compare(XmlNode property, IOperatorProperty iop, bool isHSLTuning)
    {
      // A preset file with no parameter nodes matches any property.
      if (property == null)
      {
        return false;
      }
      // Every child node must pass IsPresetNode, and one mismatch rejects the whole file.
      foreach (XmlNode node in property.ChildNodes)
      {
        if (IsPresetNode(node, iop, isHSLTuning))
        {
          continue;
        }

        return false;
      }
      return true;
    }

    /// <summary>
    /// Determines if a preset node modifies the operator properties beyond the default settings.
    /// </summary>
    /// <param name="node">Preset node.</param>
    /// <returns>True if unchanged.</returns>
    /// <remarks>
    /// Assumption: preset nodes are always sorted in ascending numerical ID order 
    /// and parameters are in the same order as in the operator database.
    /// </remarks>
    private static bool IsPresetNode(XmlNode node, IOperatorProperty iop, bool isHSLTuning)
    {
      // Nodes without an id attribute are ignored and count as matching.
      if (node.Attributes["id"] == null)
      {
        return true;
      }
      int id = Convert.ToInt32(node.Attributes["id"].Value);
      //hsl tunning is the special case , so use custom value
      if (id == OperatorIDs.ColorID_HSLTab && isHSLTuning)
      {
        // With isHSLTuning set, the HSL tab parameter counts as matching whatever value the file
        // holds.
        return true;
      }
      // The first parameter with the node's ID decides, using its value at time zero.
      foreach (var param in iop.Parameters)
      {
        if (id == param.ID)
        {
          if (param.ValueType == ParameterType.Double)
          {
            // A null or mis-typed value moves on to the next parameter instead of deciding.
            var value = param.InterpolatedValue(new MTime(0));
            if (value == null)
            {
              continue;
            }

            var typedValue = value as TypedParameterValue<double>;
            if (typedValue == null)
            {
              continue;
            }

            var comparand = Convert.ToDouble(node.Attributes["value"].Value);
            // The file value is parsed with the current culture, the same culture GetPresetString
            // wrote it with, and compared for exact equality without tolerance.
            return comparand == typedValue.Value;
          }
          else if (param.ValueType == ParameterType.Int)
          {
            var value = param.InterpolatedValue(new MTime(0));
            if (value == null)
            {
              continue;
            }

            var typedValue = value as TypedParameterValue<int>;
            if (typedValue == null)
            {
              continue;
            }

            // An integer parameter may be stored without a value attribute, as a Boolean type
            // whose text sits in the node's first grandchild; true compares as 1 and false as 0.
            if (node.Attributes["value"] == null)
            {
              if (node.Attributes["type"] != null && node.Attributes["type"].Value == "Boolean")
              {
                // That nested text must exist when the type is Boolean, or the read fails.
                int ret = Convert.ToInt32(Convert.ToBoolean(node.FirstChild.FirstChild.Value));
                return ret == typedValue.Value;
              }
              else
              {
                return false;
              }

            }
            var comparand = Convert.ToInt32(node.Attributes["value"].Value);
            return comparand == typedValue.Value;
          }
          else if (param.ValueType == ParameterType.Binary)
          {
            var value = param.InterpolatedValue(new MTime(0));
            if (value != null)
            {
              var typedValue = value as TypedParameterValue<byte[]>;
              if (typedValue != null)
              {
                // A missing value attribute means an empty array; otherwise three digits are
                // decoded per byte.
                var comparand = node.Attributes["value"] == null ? new byte[0] : StringToByteArray(node.Attributes["value"].Value);
                return ByteArrayEquals(comparand, typedValue.Value);
              }
            }
          }
        }
      }
      // No parameter with that ID, or one of a type not handled above, makes the node a mismatch.
      return false;
    }
    /// <summary>
    /// check if curentproperty equal to dafault preset
    /// also if some paramter value is the same
    /// treet it as enable keyframe the value is different...
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    private static bool IsNoPreset(EffectModel model)
    {
      // No preset means every Double and Int parameter is zero and every binary one is empty at
      // the current position, the same values ApplyDefaultPreset writes; other types are ignored
      // and an empty parameter list counts as no preset.
      if (model == null || model.TheEffectProperty == null)
      {
        return false;
      }
      foreach (IParameter param in model.TheEffectProperty.Parameters)
      {
        switch (param.ValueType)
        {
          case ParameterType.Double:
            {
              var value = param.InterpolatedValue(model.CurrentPos);
              if (value != null)
              {
                TypedParameterValue<double> typedValue = value as TypedParameterValue<double>;
                if (typedValue != null)
                {
                  if (typedValue.Value != 0)
                  {
                    return false;
                  }
                }
              }
            }
            break;
          case ParameterType.Int:
            {
              var value = param.InterpolatedValue(model.CurrentPos);
              if (value != null)
              {
                TypedParameterValue<int> typedValue = value as TypedParameterValue<int>;
                if (typedValue != null)
                {
                  if (typedValue.Value != 0)
                  {
                    return false;
                  }
                }
              }
            }
            break;
          case ParameterType.Binary:
            {
              var value = param.InterpolatedValue(model.CurrentPos);
              if (value != null)
              {
                TypedParameterValue<byte[]> typedValue = value as TypedParameterValue<byte[]>;
                if (typedValue != null)
                {
                  // A null byte array also counts as different here, because ByteArrayEquals
                  // rejects null.
                  if (!ByteArrayEquals(typedValue.Value, new byte[0]))
                  {
                    return false;
                  }
                }
              }
            }
            break;
          default:
            break;
        }
      }
      return true;
    }
    /// <summary>
    /// check if currentproperty equal to one fxt preset
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    private static bool IsFxtPreset(EffectModel model, ref int index)
    {
      // The effect manager is fetched before the null check and used only when a property exists.
      IEffectManager effectMan = PublicInterface.Get<IEffectManager>();
      if (model == null || model.TheEffectProperty == null)
      {
        return false;
      }

      // The manager ignores the parameters in IgnoreParameterIDs, and its answer is written back
      // through the ref argument even when it is -1.
      index = effectMan.IsPresetOrDefault(model.TheEffectProperty, model.IgnoreParameterIDs);
      return index != -1;
    }

    private static bool ByteArrayEquals(byte[] b1, byte[] b2)
    {
      // Two null arrays are not treated as equal.
      if (b1 == null || b2 == null)
      {
        return false;
      }

      if (b1.Length != b2.Length)
      {
        return false;
      }

      for (int i = 0; i < b1.Length; ++i)
      {
        if (b1[i] != b2[i])
        {
          return false;
        }
      }

      return true;
    }
    /// <summary>
    /// Get the path to save the preset. 
    /// </summary>
    /// <returns></returns>
    public static string GetSavePath(string fileName, string directoryPath, bool isCheckExists = true, List<string> presetNames = null)
    {
      // A blank directory yields an empty path, which SavePreset treats as a failure.
      if (string.IsNullOrWhiteSpace(directoryPath))
      {
        return string.Empty;
      }
      // The directory is created on demand, even when the caller only wants to test whether a file
      // exists.
      if (!Directory.Exists(directoryPath))
      {
        Directory.CreateDirectory(directoryPath);
      }
      string name = fileName;
      string filePath = Path.Combine(directoryPath, name + _extension);
      // The collision check applies only when asked for; FindMatchPreset and GetNewPresetIndex
      // skip it to get the path belonging to a listed name.
      if (isCheckExists)
      {
        int i = 1;
        // && binds tighter than ||, so a name collides when the non-empty preset list contains it
        // or its file exists; example: with "Warm" already used, the result is "Warm(1).preset",
        // then "Warm(2).preset".
        while (presetNames != null && presetNames.Count > 0 && presetNames.Contains(name) || File.Exists(filePath))
        {
          name = fileName + "(" + i + ")";
          filePath = Path.Combine(directoryPath, name + _extension);
          ++i;
        }
      }

      return filePath;
    }

    /// <summary>
    /// Every path this class builds carries this extension.
    /// </summary>
    const string _extension = ".preset";

    public string GetPresetString(string presetName, string EffectName)
    {
      // Stores only the values at the current position, never keyframes, as a Property element
      // holding Parameter children.
      if (TheEffectProperty == null)
      {
        return null;
      }

      XmlDocument doc = new XmlDocument();

      XmlElement root = doc.CreateElement("Property");
      root.SetAttribute("PresetName", presetName);
      root.SetAttribute("Effect", EffectName);
      // Only Double, Int and Binary parameters are written; all other types are left out.
      foreach (IParameter para in TheEffectProperty.Parameters)
      {
        switch (para.ValueType)
        {
          case ParameterType.Double:
            var dValue = para.InterpolatedValue(this.CurrentPos);
            if (dValue != null)
            {
              TypedParameterValue<double> typedValue = dValue as TypedParameterValue<double>;
              if (typedValue != null)
              {
                XmlElement node = doc.CreateElement("Parameter");
                node.SetAttribute("id", para.ID.ToString());
                node.SetAttribute("type", "Double");
                // Written with the current culture, which IsPresetNode and ApplyCustomPreset use
                // when they read it back.
                node.SetAttribute("value", typedValue.Value.ToString());
                root.AppendChild(node);
              }
            }
            break;
          case ParameterType.Int:
            {
              //here is the special case,hslvalue is binary
              //but its is not save as a huge xml, so same as double ,can save diretly
              //however ,then preset match method have special case .
              var iValue = para.InterpolatedValue(this.CurrentPos);
              // Integers are tagged "Long", the tag ApplyCustomPreset reads back as an Int value.
              if (iValue != null)
              {
                TypedParameterValue<int> typedValue = iValue as TypedParameterValue<int>;
                if (typedValue != null)
                {
                  XmlElement node = doc.CreateElement("Parameter");
                  node.SetAttribute("id", para.ID.ToString());
                  node.SetAttribute("type", "Long");
                  node.SetAttribute("value", typedValue.Value.ToString());
                  root.AppendChild(node);
                }
              }
            }
            break;
          case ParameterType.Binary:
            var value = para.InterpolatedValue(this.CurrentPos);
            if (value != null)
            {
              TypedParameterValue<byte[]> typedValue = value as TypedParameterValue<byte[]>;
              if (typedValue != null)
              {
                XmlElement node = doc.CreateElement("Parameter");
                node.SetAttribute("id", para.ID.ToString());
                node.SetAttribute("type", "Binary");
                node.SetAttribute("value", ByteArrayToString(typedValue.Value));
                root.AppendChild(node);
              }
            }
            break;
          default:
            break;
        }
      }
      doc.AppendChild(root);

      // InnerXml carries no XML declaration, so GetXmlFirstChild on a saved file returns the
      // Property element.
      return doc.InnerXml;
    }
    static string ByteArrayToString(byte[] array)
    {
      // Every byte takes exactly three characters, so the capacity is exact.
      StringBuilder sb = new StringBuilder(array.Length * 3);

      for (int i = 0; i < array.Length; i++)
      {
        // Example: the bytes 1 and 200 become "001200"; StringToByteArray reverses this.
        sb = sb.Append(array[i].ToString("D3"));
      }

      return sb.ToString();
    }
    static byte[] StringToByteArray(string str)
    {
      // Fewer than three characters decode to an empty array, which is also what an empty array
      // encodes to.
      if (str.Length < 3)//at least 001
      {
        return new byte[0];
      }
      // The length is divided by three, so one or two trailing digits are read but never stored.
      int nCount = str.Length / 3;
      byte[] arr = new byte[nCount];
      int index = 0;
      int value = 0;
      for (int i = 0; i < str.Length; ++i)
      {
        // Only the byte parse is guarded, so a non-digit character throws out of this method.
        value = value * 10 + Convert.ToInt32(str[i].ToString());
        if ((i + 1) % 3 == 0)
        {
          try
          {
            // A group above 255 fails to parse and is skipped without advancing the index, which
            // leaves a zero byte at the end of the array.
            byte b = byte.Parse(value.ToString());
            arr[index++] = b;
          }
          catch (Exception)
          {

          }
          value = 0;
        }
      }

      return arr;
    }

    public static DirectoryInfo GetDirectoryInfo(string directoryPath)
    {
      // The directory is created on demand, so listing presets also creates the preset folder.
      if (string.IsNullOrEmpty(directoryPath))
      {
        return null;
      }
      DirectoryInfo info;
      // Only null or empty paths are rejected here.
      if (!Directory.Exists(directoryPath))
      {
        Directory.CreateDirectory(directoryPath);
      }
      info = new DirectoryInfo(directoryPath);
      return info;
    }
    /// <summary>
    /// Apply default preset 
    /// </summary>
    /// <param name="model"></param>
    public static void ApplyDefaultPreset(EffectModel model)
    {
      // Writes zero to every Double and Int parameter and an empty array to every binary one, all
      // at time zero, which is exactly what IsNoPreset recognises.
      if (model == null || model.TheEffectProperty == null)
      {
        return;
      }
      List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
      // Other parameter types are left as they are.
      foreach (IParameter param in model.TheEffectProperty.Parameters)
      {
        switch (param.ValueType)
        {
          case ParameterType.Double:
            {
              OperatorInterpolationAction action;
              action = new OperatorInterpolationAction();
              action.type = OperatorInterpolationActionType.SetValue;
              action.ParameterID = param.ID;
              action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 0), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
              actions.Add(action);
            }
            break;
          case ParameterType.Int:
            {
              OperatorInterpolationAction action;
              action = new OperatorInterpolationAction();
              action.type = OperatorInterpolationActionType.SetValue;
              action.ParameterID = param.ID;
              action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 0), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
              actions.Add(action);

            }
            break;
          case ParameterType.Binary:
            {
              OperatorInterpolationAction action;
              action = new OperatorInterpolationAction();
              action.type = OperatorInterpolationActionType.SetValue;
              action.ParameterID = param.ID;
              action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, new byte[0]), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
              actions.Add(action);

            }
            break;
        }
      }

      // All resets go out as one committed command without keyframe sync.
      ExecuteCommand(model, actions.ToArray(), true);
    }

    /// <summary>
    /// Apply preset form save file
    /// </summary>
    /// <param name="model"></param>
    /// <param name="path"></param>
    /// <param name="CurEffectName"></param>
    /// <returns></returns>
    public static void ApplyCustomPreset(EffectModel model, string path, string CurEffectName, Func<bool> ApplyFxtPreset, Action LoadFileFailed)
    {
      // A missing file falls back to the built-in preset callback, and LoadFileFailed is called
      // only if that callback returns false; with no callback nothing happens.
      if (!File.Exists(path))
      {
        if (ApplyFxtPreset != null)
        {
          if (!ApplyFxtPreset())
          {
            LoadFileFailed();
          }
        }
      }
      else
      {
        // An unreadable or malformed file reports failure, so LoadFileFailed must be non-null
        // whenever the file exists.
        XmlNode root = GetXmlFirstChild(path);
        if (root == null)
        {
          LoadFileFailed();
          return;
        }

        // The file must name the current effect; a preset saved for another effect is rejected
        // without applying anything.
        if (root == null || root.Attributes["Effect"] == null || root.Attributes["Effect"].Value != CurEffectName)
        {
          LoadFileFailed();
          return;
        }

        List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

        foreach (XmlNode node in root.ChildNodes)
        {
          // Every child needs id and type attributes, because a missing one throws before any
          // command is sent.
          int id = Convert.ToInt32(node.Attributes["id"].Value);
          // The type tags mirror GetPresetString: Long, Double and Binary; any other tag is
          // skipped.
          if (node.Attributes["type"].Value == "Long")
          {
            int v = Convert.ToInt32(node.Attributes["value"].Value);
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = id;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, v), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
            actions.Add(action);
          }
          else if (node.Attributes["type"].Value == "Double")
          {
            var v = Convert.ToDouble(node.Attributes["value"].Value);
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = id;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, v), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
            actions.Add(action);
          }
          else if (node.Attributes["type"].Value == "Binary")
          {
            var v = node.Attributes["value"].Value;
            // Binary values are decoded three digits per byte, the same scheme IsPresetNode uses.
            byte[] arr = StringToByteArray(v);
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = id;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, arr), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.Unassigned);
            actions.Add(action);
          }
        }

        // All values are applied as one committed command at time zero.
        ExecuteCommand(model, actions.ToArray(), true);
      }
    }

    private static bool ExecuteCommand(EffectModel effectModel, OperatorInterpolationAction[] actions, bool bCommit, bool bSubCommand = false, bool SyncKeyframes = false)
    {
      // A null model, a missing root editor model, registry or command each return false before
      // anything is sent.
      if (effectModel == null)
      {
        return false;
      }
      // The snap tolerance comes from the root editor model's frame length, not from the model's
      // own FrameLength.
      IMovieEditorModel rootModel = effectModel.FindRootModel() as IMovieEditorModel;
      if (rootModel == null)
      {
        return false;
      }

      ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
      if (registry == null)
      {
        return false;
      }

      IEffectInterpolationCommand command = registry.CreateCommand<IEffectInterpolationCommand>();
      if (command == null)
      {
        return false;
      }

      command.SetActions(actions);
      command.SubCommand = bSubCommand;
      command.SyncKeyframes = SyncKeyframes;
      // TheEffect and its property must be set, since both are dereferenced here.
      command.EffectId = effectModel.TheEffect.ObjectId;
      command.EffectDuration = effectModel.TheEffectProperty.Duration;
      command.KeySnapTolerance = rootModel.FrameLength;
      command.Simulate = !bCommit;
      // CanDo replaces the context lock used by the instance paths.
      if (command.CanDo())
      {
        if (bCommit)
        {
          effectModel.CommandSequence.Execute(command);
        }
        else
        {
          effectModel.CommandSequence.ExecuteAsync(command, null, null);
        }
      }

      // True means only that a command was built, even when CanDo refused it.
      return true;
    }

    public static XmlNode GetXmlFirstChild(string path)
    {
      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources referenced by the file are not fetched.
      doc.XmlResolver = null;
      try
      {
        doc.Load(path);
      }
      catch (Exception ex)
      {
        return null;
      }

      // Any load error returns null, and callers treat null as an unreadable file.
      return doc.FirstChild;
    }
    /// <summary>
    /// Add filename to combobox
    /// </summary>
    /// <param name="directoryPath">directory of the preset files</param>
    /// <param name="presetList"></param>
    public void InitCombobox<T>(string directoryPath, ref ObservableCollection<T> presetList)
    {
      // Built-in presets go in first, so saved files whose names are already listed are not added
      // a second time.
      AddPresetsInFxt(ref presetList);
      DirectoryInfo info = GetDirectoryInfo(directoryPath);
      if (info == null)
      {
        return;
      }
      // Every file in the folder is read regardless of extension, and files that do not parse are
      // skipped.
      foreach (FileInfo file in info.GetFiles())
      {
        XmlDocument doc = new XmlDocument();
        if (File.Exists(file.FullName))
        {
          var node = GetXmlFirstChild(file.FullName);
          // Only files whose first node carries a PresetName are listed.
          if (node != null && node.Attributes["PresetName"] != null)
          {
            string presetName = node.Attributes["PresetName"].Value;
            // Only ExtendedPresetListEntry and string lists are filled; for any other element type
            // nothing is added from the files.
            if (typeof(T) == typeof(ExtendedPresetListEntry))
            {
              if (!string.IsNullOrEmpty(presetName) && !(presetList as ObservableCollection<ExtendedPresetListEntry>).Any(preset => preset.PresetName == presetName))
              {
                (presetList as ObservableCollection<ExtendedPresetListEntry>).Add(new ExtendedPresetListEntry(presetName));
              }
              continue;
            }
            else if (typeof(T) == typeof(string))
            {
              if (!string.IsNullOrEmpty(presetName) && !(presetList as ObservableCollection<string>).Contains(presetName))
              {
                (presetList as ObservableCollection<string>).Add(presetName);
              }
            }
          }
        }

      }
    }

    private void AddPresetsInFxt<T>(ref ObservableCollection<T> presetList)
    {
      // Entries come from Presets for the extended list and from the bag's presets for a plain
      // string list, and names already present are not added again.
      if (typeof(T) == typeof(ExtendedPresetListEntry))
      {
        if (this == null || this.Presets == null)
        {
          return;
        }

        foreach (var preset in Presets)
        {
          if (!(presetList as ObservableCollection<ExtendedPresetListEntry>).Any(obj => obj.PresetName == preset.PresetName))
          {
            (presetList as ObservableCollection<ExtendedPresetListEntry>).Add(preset);
          }
        }
      }
      else if (typeof(T) == typeof(string))
      {
        // A missing bag or an empty preset source leaves the list as it is.
        if (this == null || this.EffectPropertyBag == null || this.EffectPropertyBag.Presets == null)
        {
          return;
        }
        foreach (IOperatorPreset preset in EffectPropertyBag.Presets)
        {
          if (!(presetList as ObservableCollection<string>).Contains(preset.PresetName))
          {
            (presetList as ObservableCollection<string>).Add(preset.PresetName);
          }
        }
      }

    }

    /// <summary>
    /// Save current preset
    /// </summary>
    public bool SavePreset<T>(string directoryPath, string title, string EffectName, object DataContext, ref ObservableCollection<T> presetList, ref int _presetIndex)
    {
      // The dialog opens centred on the application's main window.
      EffectSavePresetDialog dlg = new EffectSavePresetDialog();
      dlg.Title = title;
      dlg.Owner = System.Windows.Application.Current.MainWindow;
      dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      dlg.DataContext = DataContext;

      bool ? res = dlg.ShowDialog();
      // Cancelling or entering an empty name returns false and writes nothing.
      if (res.Value && !string.IsNullOrEmpty(dlg.FileName))
      {
        var presetNames = new List<string>();
        // The list's current names feed the collision check, so a new preset never takes a name
        // that is already listed.
        if (typeof(T) == typeof(ExtendedPresetListEntry))
        {
          presetNames = (presetList as ObservableCollection<ExtendedPresetListEntry>).Select(preset => preset.PresetName).ToList();
        }
        else if (typeof(T) == typeof(string))
        {
          presetNames = (presetList as ObservableCollection<string>).ToList();
        }
        // An empty path means no usable preset directory.
        string filePath = GetSavePath(dlg.FileName, directoryPath, true, presetNames);
        if (filePath.Equals(string.Empty))
        {
          return false;
        }
        // The name stored in the file is the final file name without extension, suffix included,
        // e.g. "Warm(1)".
        string preset = GetPresetString(Path.GetFileNameWithoutExtension(filePath), EffectName);

        using (FileStream fs = new FileStream(filePath, FileMode.Create))
        {
          // The file is written as UTF-8, the encoding assumed when it is loaded without a declaration.
          Byte[] txt = Encoding.UTF8.GetBytes(preset);
          fs.Write(txt, 0, txt.Length);
          fs.Flush();
          fs.Close();
        }

        string str = Path.GetFileNameWithoutExtension(filePath);
        // The extended list gets the translated name, the string list the raw one.
        var entry = new ExtendedPresetListEntry(StringTranslator.GetString(Path.GetFileNameWithoutExtension(filePath)));
        if (typeof(T) == typeof(ExtendedPresetListEntry))
        {
          (presetList as ObservableCollection<ExtendedPresetListEntry>).Add(entry);
        }
        else if (typeof(T) == typeof(string))
        {
          (presetList as ObservableCollection<string>).Add(str);
        }
        // The new entry becomes the selection and is stored in PresetIndex against the effect's
        // current object version.
        _presetIndex = presetList.Count - 1;
        PresetIndex = _presetIndex;

        return true;
      }
      return false;
    }

    /// <summary>
    /// when open effect editor，by match curent preset to combobox's item
    /// then can show which choose
    /// </summary>
    /// <param name="presetList"></param>
    /// <param name="directoryPath"></param>
    /// <returns>match index</returns>
    public int GetMatchIndexInPresetAndOldIndex(ObservableCollection<string> presetList, string directoryPath, bool isHSLTuning = false)
    {
      // First finds a match, then prefers the earlier selection when it still matches.
      int matchIndex = EffectModel.FindMatchPreset(this, presetList, directoryPath, isHSLTuning);
      return GetNewPresetIndex(presetList, directoryPath, matchIndex, isHSLTuning);
    }

    /// <summary>
    /// Get the latest PresetIndex.
    /// According to Selection element in XML preset file.
    /// </summary>
    /// <param name="presetList"></param>
    /// <param name="directoryPath"></param>
    /// <param name="matchIndex"></param>
    /// <returns></returns>
    public int GetNewPresetIndex(ObservableCollection<string> presetList, string directoryPath, int matchIndex, bool isHSLTuning = false)
    {
      // An out-of-range match gives -1.
      if (matchIndex < 0 || matchIndex >= presetList.Count)
      {
        return -1;
      }
      if (matchIndex >= 0 || matchIndex < this.Presets.Count)
      {
        // Reading PresetIndex may insert a -1 entry for the current version.
        int oldIndex = this.PresetIndex;
        if (oldIndex == matchIndex)
        {
          return matchIndex;
        }
        // With no earlier selection, a match on the no-preset entry is shown as the default entry
        // when the list has one.
        if (oldIndex < 0)
        {
          if (presetList[matchIndex] == StringTranslator.GetString("Effect_NoPreset"))
          {
            int defaultIndex = presetList.IndexOf(StringTranslator.GetString("Effect_Default"));
            matchIndex = defaultIndex >= 0 ? defaultIndex : matchIndex;
            return matchIndex;
          }
        }
        else if (oldIndex < presetList.Count)
        {
          // The earlier selection is checked again, against its file if one exists, otherwise
          // against the built-in preset of that name.
          string filePath = GetSavePath(presetList[oldIndex], directoryPath, false);
          if (!File.Exists(filePath))
          {
            // A built-in preset is kept only if applying it to its baseline still equals the
            // current property.
            var entry = Presets.Where(p => p.PresetName == presetList[oldIndex]).FirstOrDefault();
            if (entry != null && this.Compare(entry.Preset, this.TheEffectProperty))
            {
              return oldIndex;
            }
            return matchIndex;
          }

          // If the file preset still matches, the earlier choice wins over the first match, which
          // matters when several presets hold the same values.
          XmlNode root = GetXmlFirstChild(filePath);
          if (Compare(root, this.TheEffectProperty, isHSLTuning))
          {
            return oldIndex;
          }
        }
        return matchIndex;
      }
      return -1;
    }

    private bool Compare(IOperatorPreset preset, IOperatorProperty iop)
    {
      // Builds a baseline property, applies the preset to it and compares the result with the
      // current property.
      if (preset == null)
      {
        return false;
      }
      IOperatorManager op_man = PublicInterface.Get<IOperatorManager>();


      if (op_man == null)
      {
        return false;
      }

      RTFx2Wrapper rtfx_helper = new RTFx2Wrapper();
      IOperatorProperty property;

      // ResetToDefault presets start from the current property's own XML; others start from the
      // operator manager's defaults for the same ID.
      if (preset.ResetToDefault)
      {
        property = rtfx_helper.Properties_Create(iop.XML.DocumentElement, iop.ID);
        rtfx_helper.Properties_SetWritable(property, true);
      }
      else
      {
        property = op_man.GetOperatorProperties(iop.ID);
        rtfx_helper.Properties_SetWritable(property, true);
      }
      property.Duration = iop.Duration;
      // The baseline takes the same duration before the preset is applied, so keyframe times line
      // up.
      property.ApplyPreset(preset);

      // Parameters in IgnoreParameterIDs are left out of the comparison.
      if (iop.Equals(property, IgnoreParameterIDs))
      {
        return true;
      }
      return false;
    }
    #endregion
  }
}
