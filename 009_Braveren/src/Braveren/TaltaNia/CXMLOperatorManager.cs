/*
 * Serves operator descriptions, property sets, inputs, buttons and presets built from an
 * operator's XML description. Most methods wrap the XmlDocument in a CXMLOperatorRecord and read
 * from it, and fall back to RTFx2Wrapper to create or adjust property sets when the record yields
 * none. The path properties and Directories read PluginSettings directly on each access. Property
 * sets built from XML in GetOperatorProperties and GetUpdatedOperatorProperties go through
 * TranslateStringValues before they are returned. One shared instance is reached through
 * Instance(), and Dispose clears two of the event subscriber lists.
 */
#region using directives
using System;
using System.Xml;
using System.Collections;

using System.Runtime.InteropServices;

using vfcore;
using System.Collections.Generic;
#endregion

namespace Braveren.TaltaNia
{
    public partial class CXMLOperatorManager : IOperatorManager, IEffectManager, IDisposable
    {
        #region IOperatorManager Members

        #region Properties

        /// <summary>
        /// Each path property forwards to PluginSettings on every read, so nothing is cached in
        /// this class and changes in the settings are seen at once.
        /// </summary>
        public virtual string V1PluginPath
        {
            get
            {
                return PluginSettings.V1PluginPath;
            }
        }

        public virtual string V2PluginPath
        {
            get
            {
                return PluginSettings.V2PluginPath;
            }
        }

        public virtual string SystemAudioPath
        {
            get
            {
                return PluginSettings.SystemAudioPath;
            }
        }


        public virtual string VSTPath
        {
            get
            {
                return PluginSettings.VSTPath;
            }
        }

        public virtual string SmartPath
        {
            get
            {
                return PluginSettings.SmartPath;
            }
        }
  
        public virtual string ContentPath
        {
            get
            {
                return PluginSettings.ContentPath;
            }
        }

        /// <summary>
        /// Builds a new list on every call, copying each directory entry's path in
        /// PluginSettings.TheList order; callers can change the returned list without affecting the
        /// settings.
        /// </summary>
        public virtual IList<string> Directories
        {
            get
            {
                List<String> dirList = new List<String>();
                foreach (XMLOperatorDirectory xDir in PluginSettings.TheList)
                {
                    dirList.Add(xDir.path);
                }
                return dirList;
            }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Returns null for a null document. The record is built only to read the operator id; the
        /// description itself is created from the document's root element, stamped with the time
        /// taken after the record was built, and given a caller label string.
        /// </summary>
        public virtual IOperatorTypeDescription GetOperatorTypeDescription(XmlDocument xml)
        {
            if (xml == null)
                return null;

            OperatorId id;
            DateTime dt;
            DateTime t1 = System.DateTime.Now;
            CXMLOperatorRecord r = new CXMLOperatorRecord(xml, t1);
            dt = System.DateTime.Now;
            id = r.ID;
            return new CXMLOperatorTypeDescription(xml.DocumentElement, id, dt, "->GetOperatorTypeDescription");

        } // GetOperatorTypeDescription

        /// <summary>
        /// Takes the parameters of a valid record first. If the record is invalid or has no
        /// parameters, the wrapper builds a property set from the root element with an empty
        /// operator id, and null is returned if that also fails. When bWritable is false the
        /// writable state is left as produced.
        /// </summary>
        public virtual IOperatorProperty GetOperatorProperties(XmlDocument xml, [MarshalAs(UnmanagedType.I1)] bool bWritable)
        {
            if (xml == null)
            {
                return null;
            }

            IOperatorProperty prop = null;

            CXMLOperatorRecord r;
            RTFx2Wrapper wrap = new RTFx2Wrapper();

            DateTime t1 = System.DateTime.Now;
            r = new CXMLOperatorRecord(xml, t1);

            if (r != null && r.IsValid)
                prop = r.Parameters;

            if (prop == null)
            {
                OperatorId id;
                id = OperatorId.Empty;
                prop = wrap.Properties_Create(xml.DocumentElement, id);
                if (prop == null)
                    return prop;
            }

            // Set before TranslateStringValues, which only toggles and restores the flag for sets
            // that are not already writable, so the set stays writable afterwards.
            if (bWritable == true)
            {
                wrap.Properties_SetWritable(prop, true);
            }

            TranslateStringValues(prop);

            return prop;

        }

        /// <summary>
        /// PresetID 0 means no preset, and the base properties for the id are returned. An unknown
        /// preset id also falls back to the unmodified base properties instead of failing.
        /// </summary>
        public virtual IOperatorProperty GetOperatorProperties(OperatorId ID, int PresetID)
        {
            IOperatorProperty prop = GetOperatorProperties(ID);
            if (PresetID == 0)
            {
                return prop;
            }

            IOperatorPreset preset = GetPreset(ID, PresetID);
            if (preset == null)
            {
                return prop;
            }

            RTFx2Wrapper wrap = new RTFx2Wrapper();
            wrap.Properties_ApplyPreset(prop, preset);

            return prop;
        }

        /// <summary>
        /// Rebuilds inProp against the defaults only when both are given, inProp's id is not empty
        /// and both ids match. The wrapper creates a new set from both XML roots, its strings are
        /// translated and inProp's Duration is carried over. In every other case, including a
        /// failed rebuild, inProp itself is returned.
        /// </summary>
        public virtual IOperatorProperty GetUpdatedOperatorProperties(IOperatorProperty inProp, IOperatorProperty defaultProp)
        {
            if (inProp != null && defaultProp != null)
            {
                if (!((OperatorId)inProp.ID).IsEmpty && inProp.ID == defaultProp.ID)
                {
                    RTFx2Wrapper wrap = new RTFx2Wrapper();
                    IOperatorProperty prop;
                    OperatorId id = (OperatorId)inProp.ID;
                    prop = wrap.Properties_Create(inProp.XML.DocumentElement, defaultProp.XML.DocumentElement, id);
                    if (prop == null)
                    {
                        return inProp;
                    }
                    TranslateStringValues(prop);
                    prop.Duration = inProp.Duration;
                    return prop;
                }
            }
            return inProp;
        }

        /// <summary>
        /// Overload for a native XML object pointer: returns null when Module1.mpg returns false.
        /// GC.KeepAlive on both paths keeps this manager reachable until the native work has
        /// finished.
        /// </summary>
        public virtual unsafe IOperatorInputs GetOperatorInputs(vfcore.CXMLObject* xml)
        {
            if (!Module1.mpg(xml))
            {
                GC.KeepAlive(this);
                return null;
            }

            IOperatorInputs I = new CXMLOperatorInputs(xml);
            GC.KeepAlive(this);
            return I;
        }

        public virtual IOperatorInputs GetOperatorInputs(XmlDocument xml)
        {
            if (xml == null)
                return null;

            return new CXMLOperatorInputs(xml.DocumentElement);
        }

        /// <summary>
        /// Linear search of the editor description's presets; returns the first preset whose
        /// PresetID matches, or null when there is no editor description or no match.
        /// </summary>
        public virtual IOperatorPreset GetPreset(OperatorId ID, int PresetID)
        {
            IOperatorEditorDescription ed = GetEditorDescription(ID);
            if (ed == null)
                return null;

            foreach (IOperatorPreset preset in ed.Presets)
            {
                if (preset.PresetID == PresetID)
                    return preset;
            }
            return null;
        }


        #endregion Properties

        #endregion IOperatorManager Members

        #region EVENTS

        #region PrioGroupInitialized

        public virtual event OperatorManagerPrioGroupInitializedHandler PrioGroupInitialized;

        /// <summary>
        /// True once every directory whose level is at or below prio, compared as UInt32, is
        /// initialized. For example, with directories at levels 0 and 2 and only the level-0 one
        /// initialized, prio 1 gives true and prio 2 gives false. With no directories the result is
        /// true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        public virtual bool IsPrioGroupInitialized(OperatorLoadingPriority prio)
        {
            foreach (XMLOperatorDirectory dir in PluginSettings.TheList)
            {
                if (dir.level <= (UInt32)prio && !dir.initialized)
                    return false;
            }
            return true;
        }

        #endregion // PrioGroupInitialized

        #region PostPrioGroupInitialized

        public virtual event OperatorManagerPrioGroupInitializedHandler PostPrioGroupInitialized;

        #endregion // PostPrioGroupInitialized

        #region Changed
        public virtual event OperatorManagerChangedEventHandler Changed;

        public void RaiseChanged(OperatorChangedAction action, IOperatorTypeDescription EffectTypeDescription)
        {
            raise_Changed(this, action, EffectTypeDescription);
        }

        #endregion //Changed

        #endregion EVENTS

        #region IOperatorManager Members

        #region Properties

        public virtual string Description
        {
            get
            {
                return "XML Operator Manager";
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the editor description only when the record built from the document is valid,
        /// and null otherwise.
        /// </summary>
        public virtual IOperatorEditorDescription GetOperatorEditorDescription(XmlDocument xml)
        {
            if (xml == null)
                return null;

            CXMLOperatorRecord r;

            DateTime t1 = System.DateTime.Now;
            r = new CXMLOperatorRecord(xml, t1);

            if (r != null && r.IsValid)
                return r.GetEffectEditorDescription();
            return null;
        }

        /// <summary>
        /// The record is constructed and not kept; the buttons are read straight from the root
        /// element.
        /// </summary>
        public virtual IOperatorButtons GetOperatorButtons(XmlDocument xml)
        {
            if (xml == null)
                return null;

            DateTime t1 = System.DateTime.Now;
            new CXMLOperatorRecord(xml, t1);

            return new CXMLOperatorButtons(xml.DocumentElement);
        }

        /// <summary>
        /// Returns 0 when iOP matches the operator defaults, or the PresetID of the first preset it
        /// matches. It returns -1 for a null input, missing defaults, no editor description, no
        /// presets or no match. The default check uses plain Equals, so IgnoreParameterIds only
        /// affects the preset comparisons.
        /// </summary>
        public virtual int IsPresetOrDefault(IOperatorProperty iOP, int[] IgnoreParameterIds)
        {
            if (iOP == null)
                return -1;

            RTFx2Wrapper wrap = new RTFx2Wrapper();
            // Default

            OperatorId oid = iOP.ID;

            IOperatorProperty prop;
            prop = GetOperatorProperties(oid);
            if (prop == null)
                return -1;
            // The fresh default set is made writable so iOP's Duration can be copied onto it
            // before the comparison.
            wrap.Properties_SetWritable(prop, true);
            prop.Duration = iOP.Duration;
            if (iOP.Equals(prop))
                return 0;

            oid = iOP.ID;
            // Presets
            IOperatorEditorDescription ed;
            ed = GetEditorDescription(oid);
            if (ed == null)
                return -1;

            IList<IOperatorPreset> presets = ed.Presets;
            if (presets != null && presets.Count > 0)
            {
                // Each preset is applied to a fresh base: the operator defaults when the preset
                // has ResetToDefault set, or else a set rebuilt from iOP's own XML. A preset that
                // changes only some parameters is therefore tested against iOP's remaining values.
                foreach (IOperatorPreset preset in presets)
                {
                    if (preset.ResetToDefault)
                    {
                        OperatorId opidnew = (OperatorId)iOP.ID;
                        prop = GetOperatorProperties(opidnew);
                        wrap.Properties_SetWritable(prop, true);
                    }
                    else
                    {
                        OperatorId opidnew = (OperatorId)iOP.ID;
                        prop = wrap.Properties_Create(iOP.XML.DocumentElement, opidnew);
                        wrap.Properties_SetWritable(prop, true);
                    }
                    prop.Duration = iOP.Duration;
                    prop.ApplyPreset(preset);

                    if (iOP.Equals(prop, IgnoreParameterIds) == true)
                        return preset.PresetID;
                }
                return -1;
            }
            return -1;
        }

        public virtual int IsPresetOrDefault(IOperatorProperty iOP)
        {
            return IsPresetOrDefault(iOP, null);
        }

        #region GetEffectInstance

        /// <summary>
        /// All three GetEffectInstance overloads return null without using their arguments.
        /// </summary>
        public virtual IEffect GetEffectInstance(OperatorId ID, int PresetID)
        {
            return null;
        }

        public virtual IEffect GetEffectInstance(OperatorId ID, string Preset)
        {
            return null;
        }

        public virtual IEffect GetEffectInstance(OperatorId ID)
        {
            return null;
        }

        #endregion GetEffectInstance

        #region Compatibility

        /// <summary>
        /// Both compatibility lookups delegate to Module1 and call GC.KeepAlive after the call
        /// returns, keeping this manager reachable until then.
        /// </summary>
        public virtual string GetMontageGroupNameByOperatorId(OperatorId ID)
        {
            string Ret = Module1.GetMontageGroupFromOperatorID(ID);
            GC.KeepAlive(this);
            return Ret;
        }

        public virtual string GetUniqueNameByOperatorId(OperatorId ID)
        {
            string Ret = Module1.GetUniqueNameFromOperatorID(ID);
            GC.KeepAlive(this);
            return Ret;
        }

        #endregion Compatibility

        /// <summary>
        /// Stream 0 maps to Bitmap_A and 1 to Bitmap_B; any other number, including a negative one,
        /// throws ArgumentException.
        /// </summary>
        public virtual System.Drawing.Bitmap GetDefaultStreamBitmap(int streamNumber)
        {
            switch (streamNumber)
            {
                case 0:
                    return Properties.Resources.Bitmap_A;
                case 1:
                    return Properties.Resources.Bitmap_B;
                default:
                    throw new System.ArgumentException("Only 2 input stream bitmaps defined");
            }
        }


        public virtual object GetThumbnailSource(OperatorId ID, int presetId)
        {
            return new CXMLThumbnailEffectSource(ID, presetId);
        }

        #endregion Methods

        #endregion IOperatorManager Members

        #region CTOR and DTOR

        #region Constructors

        /// <summary>
        /// Creates the shared instance on the first call and returns the same object afterwards;
        /// the private constructor forces callers through here.
        /// </summary>
        public static CXMLOperatorManager Instance()
        {
            if (gInstance == null)
                gInstance = new CXMLOperatorManager();

            return gInstance;
        }

        private static CXMLOperatorManager gInstance = null;

        private CXMLOperatorManager()
        {
        }

        #endregion CTOR

        #region Destructor

        /// <summary>
        /// When disposing, drops the Changed and PrioGroupInitialized subscribers.
        /// PostPrioGroupInitialized is not cleared, and nothing happens when disposing is false.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.I1)]bool disposing)
        {
            if (disposing)
            {
                this.Changed = null;
                this.PrioGroupInitialized = null;
            }
        }

        /// <summary>
        /// Runs the managed cleanup and then tells the garbage collector not to finalize this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
     
        #endregion DTOR

        #endregion CTOR and DTOR

        /// <summary>
        /// Runs each String parameter's value through CXMLOperatorTypeDescription.TranslateXMLTag
        /// and writes it back only if the text changed. A read-only set is made writable for the
        /// loop and set back to read-only afterwards. A null set is ignored.
        /// </summary>
        private void TranslateStringValues(IOperatorProperty prop)
        {

            if (prop != null)
            {
                RTFx2Wrapper wrap = new RTFx2Wrapper();
                // make sure that all String parameter values are translated.
                bool bWritable = prop.Writable;

                if (!bWritable)
                    wrap.Properties_SetWritable(prop, true);


                foreach (IParameter parameter in prop.Parameters)
                {
                    if (parameter.ValueType == ParameterType.String)
                    {

                        // The value at time 0 is read, and any changed text is written back as a
                        // single static value.
                        MTime t = 0.0;
                        string inval = ((TypedParameterValue<string>)parameter.InterpolatedValue(t)).Value;
                        string outval = CXMLOperatorTypeDescription.TranslateXMLTag(inval);
                        if (inval != outval)
                        {
                            wrap.Parameter_SetStaticValue(parameter, new TypedParameterValue<string>((ParameterType)ParameterType.String, outval));
                        }                        
                    }
                }

                if (!bWritable)
                    wrap.Properties_SetWritable(prop, false);
            }
        }
    }
} // namespace
