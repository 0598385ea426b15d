/*
 * Builds and publishes the engine-facing services through PublicInterface, unless a marker file
 * sits beside the assembly, in which case Init publishes nothing and reports failure. Init
 * publishes the system singleton and a settings store first, then the runtime and global-settings
 * objects, and calls Init on each only after it is published. The runtime's Init looks up
 * ISettings through PublicInterface, so the settings store must already be registered by then. The
 * runtime copies stored values into NGEngine's runtime settings at start, and each property setter
 * writes both the store and the engine. On shutdown, runtime Exit writes the current values back
 * to the store before the system itself is shut down.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Braveren.AppFramework;
using Braveren.TaltaNia;

public class CSystemRegistration : ExtenderRegistration
{
	/// <summary>
	/// Depends on nothing, so this extender can load before any other; the four names match the
	/// interfaces that Init publishes first.
	/// </summary>
	public override ExtenderRegistration.Error GetDependencies( out string[] depending, out string[] publishing )
	{
        depending = new string[0];
		publishing = new string[4];
		publishing[0] = "ISystem";
        publishing[1] = "ISettings";
        publishing[2] = "IRuntime";
        publishing[3] = "IGlobalSettings";


        return Error.eNone;
	}

	public override ExtenderRegistration.Error Init()
	{
        // The marker path is the folder of the executing assembly's CodeBase, turned into a local
        // path through Uri, plus "\UseEVE.txt". If that file exists, Init stops here with a
        // failure code and none of the interfaces below are published.
        String SystemNEFile = Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\UseEVE.txt";
        if (File.Exists(SystemNEFile))
        {
            DebugLog.Trace(600, 0, "Liquid Video Engine (LVESystemN) found but being ignored");
            return ExtenderRegistration.Error.ePublicInterfaceCreationFailed;
        }

		Braveren.TaltaNia.Liquid.CSystem sys = Braveren.TaltaNia.Liquid.CSystem.Instance();
		if (sys == null)
			return ExtenderRegistration.Error.ePublicInterfaceCreationFailed;

        CSettings S = new CSettings();
        if(S == null)
            return ExtenderRegistration.Error.ePublicInterfaceCreationFailed;


		// The settings object must be published before RT.Init runs below, because CNGRuntime.Init
		// fetches ISettings through PublicInterface and returns false if it is missing.
		PublicInterface.Publish<Braveren.TaltaNia.ISystem>(sys);
        PublicInterface.Publish<ISettings>(S);

        
        // Each object is published before its Init call; the return values of both Init calls are
        // not checked, so a runtime that could not read its settings still stays published.
        Braveren.TaltaNia.CNGRuntime RT = new CNGRuntime();
        PublicInterface.Publish<Braveren.TaltaNia.IRuntime>(RT);
        RT.Init();

        Braveren.TaltaNia.CGlobalSettings GS = new CGlobalSettings();
        PublicInterface.Publish<Braveren.TaltaNia.IGlobalSettings>(GS);
        GS.Init();

        Braveren.TaltaNia.CConfiguration Config = CConfiguration.Instance();
        if (Config != null)
            PublicInterface.Publish<Braveren.TaltaNia.IConfiguration>(Config);

		return ExtenderRegistration.Error.eNone;
	}

	/// <summary>
	/// The order matters: the runtime and global settings are exited while the system is still up,
	/// and sys.Shutdown comes last.
	/// </summary>
	public override ExtenderRegistration.Error ShutDown()
	{
		Braveren.TaltaNia.Liquid.CSystem sys = Braveren.TaltaNia.Liquid.CSystem.Instance();
		if ( null == sys )
			return ExtenderRegistration.Error.ePublicInterfaceCreationFailed;

        // Runtime Exit stops the engine runtime and then persists the current runtime values to
        // ISettings, unless a restore flag says otherwise.
        PublicInterface.Get<Braveren.TaltaNia.IRuntime>().Exit();
        PublicInterface.Get<Braveren.TaltaNia.IGlobalSettings>().Exit();

		sys.Shutdown();
		return ExtenderRegistration.Error.eNone;
	}
}

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Singleton that holds fixed project-settings identifiers in static fields, plus a preset list
    /// that callers store in it.
    /// </summary>
    public class CConfiguration : IConfiguration
    {
        /// <summary>
        /// Created on the first Instance call and reused from then on.
        /// </summary>
        private static CConfiguration _instance = null;
        private static Guid _projectSettings_Id;
        private static string _controlPanel;
        private static string _projectSettings_inspectorModel;
        private static string _projectSettings_Description;
        /// <summary>
        /// Per-instance list that stays null until a caller assigns VideoFormatPresets.
        /// </summary>
        private IList<VideoSourceInfo> _videoFormatPresets;

        /// <summary>
        /// Guid.ToString() without a format gives the hyphenated form without braces, so the tag
        /// becomes "InspectorModel_d7bd1c67-ac2f-4496-a4f9-6b31e750e7b2".
        /// </summary>
        static CConfiguration()
        {
            _instance = null;
            _projectSettings_Id = new Guid("{D7BD1C67-AC2F-4496-A4F9-6B31E750E7B2}");
            _controlPanel = "ControlPanel";
            _projectSettings_inspectorModel = "InspectorModel_" + _projectSettings_Id.ToString().ToLower();
            _projectSettings_Description = "Project Settings";
        }

        private CConfiguration()
        {
        }

        /// <summary>
        /// The first call creates the instance and every later call returns that same object.
        /// </summary>
        public static CConfiguration Instance()
        {
            if (_instance == null)
            {
                _instance = new CConfiguration();
            }
            return _instance;
        }

        /// <summary>
        /// At log level 4 the option is logged as an argument, and at level 3 only the function
        /// name is logged. The option goes nowhere else, because the engine call takes no argument.
        /// The method returns false whatever the engine does.
        /// </summary>
        public virtual bool SetBackGroundRenderMode(BackgroundRenderOption option)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
                DebugLog.LogFunc(341, 4, "Braveren::TaltaNia::CConfiguration::SetBackGroundRenderMode", new object[] { option });
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
                DebugLog.LogFunc(341, 3, "Braveren::TaltaNia::CConfiguration::SetBackGroundRenderMode", new object[0]);

            NGEngine.SetBackgroundRenderMode();
            // Keeps this object reachable until the native engine call above has returned.
            GC.KeepAlive(this);
            return false;
        }

        public virtual bool SetHardwareAccelerationMode(HardwareAccelerationOption option)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
                DebugLog.LogFunc(341, 4, "Braveren::TaltaNia::CConfiguration::SetHardwareAccelerationMode", new object[] { option });
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
                DebugLog.LogFunc(341, 3, "Braveren::TaltaNia::CConfiguration::SetHardwareAccelerationMode", new object[0]);

            return false;
        }

        public virtual bool SetPreviewResolutionMode(PreviewResolutionOption option)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
                DebugLog.LogFunc(341, 4, "Braveren::TaltaNia::CConfiguration::SetPreviewResolutionMode", new object[] { option });
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
                DebugLog.LogFunc(341, 3, "Braveren::TaltaNia::CConfiguration::SetPreviewResolutionMode", new object[0]);

            return false;
        }

        public virtual HardwareAccelerationOption HardwareAccelerationMode
        {
            get
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
                    DebugLog.LogFunc(340, 1, "Braveren::TaltaNia::CConfiguration::HardwareAccelerationMode::get", new object[] { " NOT IMPLEMENTED " });
                throw new System.NotImplementedException();
            }
        }

        public virtual PreviewResolutionOption PreviewResolutionMode
        {
            get
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
                    DebugLog.LogFunc(340, 1, "Braveren::TaltaNia::CConfiguration::PreviewResolutionMode::get", new object[] { " NOT IMPLEMENTED " });
                throw new System.NotImplementedException();
            }
        }

        public virtual long AvailableMemory
        {
            get
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
                    DebugLog.LogFunc(340, 1, "Braveren::TaltaNia::CConfiguration::AvailableMemory::get", new object[] { " NOT IMPLEMENTED " });
                throw new System.NotImplementedException();
            }
        }

        public virtual String Description
        {
            get
            {
                return "Real Engine";
            }
        }

        /// <summary>
        /// Plain stored reference with no copy or validation, so a caller that later changes its
        /// list also changes what every reader sees.
        /// </summary>
        public virtual IList<VideoSourceInfo> VideoFormatPresets
        {
            get
            {
                return _videoFormatPresets;
            }
            set
            {
                _videoFormatPresets = value;
            }
        }


     

        #region FIELDS and PROPERTIES MODIFIED for LQ changes



        /// <summary>
        /// These four getters return the values set in the static constructor, so every caller sees
        /// the same strings and id.
        /// </summary>
        public virtual string RootSettingsTag_ControlPanel
        {
            get
            {
                return _controlPanel;
            }
        }

        public virtual string ProjectSettings_InspectorModel
        {
            get
            {
                return _projectSettings_inspectorModel;
            }
        }

        public virtual string ProjectSettings_Description
        {
            get
            {
                return _projectSettings_Description;
            }
        }

        public virtual Guid ProjectSettings_Id
        {
            get
            {
                return _projectSettings_Id;
            }
        }

        #endregion // FIELDS and PROPERTIES MODIFIED for LQ changes

    }
}



namespace Braveren.TaltaNia
{
	/// <summary>
	/// Only the memory-for-images setting reaches the engine; Init and Exit have no work to do and
	/// report success.
	/// </summary>
	public class CGlobalSettings : IGlobalSettings
	{

		public virtual bool Init()
		{ return true; }

		public virtual bool Exit()
		{ return true; }

		/// <summary>
		/// Returns true only for eMemoryForImages, after passing the value to the engine; any other
		/// identifier changes nothing and returns false.
		/// </summary>
		public virtual bool Set(GlobalSetting Ident, int value)
		{
			switch (Ident)
			{
				case GlobalSetting.eMemoryForImages:
					NGEngine.SetMemoryForImages(value);
					return (true);

				default:
					return (false);
			}
		}

		/// <summary>
		/// The float form is passed on as a whole number.
		/// </summary>
		public virtual bool Set(GlobalSetting Ident, float value)
		{
			// The cast truncates toward zero, so 2.9f is sent as 2 and -1.5f as -1.
			return Set(Ident, (int)value);
		}

		/// <summary>
		/// The switch has only a default branch, so every identifier reads as 0.
		/// </summary>
		public virtual float Get(GlobalSetting Ident)
		{
			switch (Ident)
			{
				default:
					return (0);
			}
		}



        public virtual String Description
        {
            get
            {
                return "Global settings";
            }
        }
    }
}






namespace Braveren.TaltaNia
{
	public partial class CNGRuntime : IRuntime
	{
		/// <summary>
		/// Static, so the callback is shared by every CNGRuntime instance and by the static Do
		/// helpers below.
		/// </summary>
		private static BlockBox m_BB = null;					// Callbacks to caller to do particual blocking stuff
		private static InfoProc m_IP = null;					// Callbacks to caller to do particual display stuff

		/// <summary>
		/// bAbort starts as true, so with no BlockBox registered the caller is told to abort. A
		/// registered callback overwrites it through its out argument.
		/// </summary>
		public static bool DoBlockBox(BBToDo eTodo, int JobID, float Progress)
		{
			bool bAbort = true;
			if (m_BB != null)
				m_BB(eTodo, JobID, Progress, out bAbort);
			return (bAbort);
		}

		/// <summary>
		/// Reports true whether or not an InfoProc is registered.
		/// </summary>
		public static bool DoInfoProc(IPType eType, Object Info)
		{
			if (m_IP != null)
				m_IP(eType, Info);
			return (true);
		}

		/// <summary>
		/// Static and null until Init finds a stored "RenderPath" or the RenderPath setter runs;
		/// Exit writes this field back, not the engine's value.
		/// </summary>
		private static string m_RenderPath = null;

		/// <summary>
		/// Hands the engine the runtime values that Exit stored; a value never stored keeps the
		/// engine's own.
		/// </summary>
		public virtual bool Init()
		{
			ISettings set = PublicInterface.Get<ISettings>();
			if (null == set)
				return false;

			// Each read below passes the engine's current value as the default, so a missing key
			// sets the engine to what it already holds. The engine setters are called directly
			// rather than through the properties, so nothing is written back to the store while
			// restoring.
			NGRuntimeSettings rs = NGEngine.GetRuntimeSettings();
			NGEngine.SetStillFieldDisplay(rs, (RTStillFieldDisplay)set.ReadSettingInt("Runtime", "StillFieldDisplay", (int)StillFieldDisplay));
			NGEngine.SetDisplayQuality(rs, (RTDisplayQuality)set.ReadSettingInt("Runtime", "DisplayQuality", (int)DisplayQuality));
			NGEngine.SetProcessingQuality(rs, (RTProcessingQuality)set.ReadSettingInt("Runtime", "ProcessingQuality", (int)ProcessingQuality));
			NGEngine.SetDefaultViewingMode(rs, (PlaybackDisplayMode)set.ReadSettingInt("Runtime", "DefaultViewingMode", (int)DefaultViewingMode));
			NGEngine.SetRenderYellow(rs, set.ReadSettingInt("Runtime", "RenderYellow", RenderYellow));
			NGEngine.SetBGRender(rs, set.ReadSettingBool("Runtime", "BGRender", BGRender));
			NGEngine.SetBGRenderWhilePlay(rs, (RTBGRenderWhilePlay)set.ReadSettingInt("Runtime", "BGRenderWhilePlay", (int)BGRenderWhilePlay));
			// Volume is stored as a double and narrowed back to float for the engine.
			NGEngine.SetAudioMonitorVolume(rs, (float)set.ReadSettingDouble("Runtime", "AudioMonitorVol", (double)NGEngine.GetAudioMonitorVolume(rs)));
			NGEngine.SetAudioMonitorMute(rs, set.ReadSettingBool("Runtime", "AudioMonitorMute", NGEngine.GetAudioMonitorMute(rs)));
			// A stored negative int turns into a large uint under this cast, for example -1
			// becomes 4294967295.
			NGEngine.SetHWOutput(rs, (uint)set.ReadSettingInt("Runtime", "HWOutput", HWOutput));
			NGEngine.SetHWOutStandard(rs, (RTHWOutStandard)set.ReadSettingInt("Runtime", "HWOutStandard", (int)HWOutStandard));
			NGEngine.SetStereoHardwareAlwaysOn(rs, set.ReadSettingBool("Runtime", "StereoHardwareAlwaysOn", StereoHardwareAlwaysOn));
			NGEngine.SetHardwareAcceleration(rs, (RTHardwareAcceleration)set.ReadSettingInt("Runtime", "HardwareAcceleration", (int)HardwareAcceleration));
			// The codec flag is read from the key "ThirdPartyState", the same key the
			// ThirdPartyCodec setter writes.
			NGEngine.SetThirdPartyCodec(rs, set.ReadSettingBool("Runtime", "ThirdPartyState", ThirdPartyCodec));
			NGEngine.SetFloatingPreviewThumbnail(rs, set.ReadSettingBool("Runtime", "FloatingPreviewThumbnail", FloatingPreviewThumbnail));

			// The render path goes to the engine only when one was stored. The MarshalStringW
			// wrapper is disposed by the using block right after SetRenderPath returns.
			m_RenderPath = set.ReadSettingString("Runtime", "RenderPath", null);
			if (m_RenderPath != null)
			{
				using (MarshalStringW m = new MarshalStringW(m_RenderPath))
					NGEngine.SetRenderPath(m);
			}

			// One Recompile after all values are applied, instead of one for each value as the
			// property setters do.
			NGEngine.Recompile();
			return (true);
		}

		/// <summary>
		/// Replaces the shared static callback for all instances; passing null makes DoBlockBox
		/// report abort again.
		/// </summary>
		public virtual bool SetBlockBox(BlockBox BB)
		{
			m_BB = BB;
			return (true);
		}

		public virtual bool SetInfoProc(InfoProc IP)
		{
			m_IP = IP;
			return (true);
		}

		public virtual bool DeleteRenderFiles()
		{
			return NGEngine.DeleteRenderFiles();
		}

		public virtual int GetWorkTime()
		{
			return NGEngine.GetWorkTime();
		}

		public virtual int PauseBR(bool bPause)
		{
			return NGEngine.PauseBackgroundRender(bPause);
		}

		public virtual void SetBRCurFrame(long nFrame)
		{
			NGEngine.SetBackgroundRenderFrame(nFrame);
		}

		/// <summary>
		/// One entry for each hardware output the engine found.
		/// </summary>
		public virtual RTHWOutputInfo[] GetHWOutputs()
		{
			// IDs start at 1, so three engine names give IDs 1, 2 and 3. The name is used for both
			// DriverName and OutputName.
			string[] outputs = NGEngine.GetHWOutputNames();
			RTHWOutputInfo[] infos = new RTHWOutputInfo[outputs.Length];
			for (int i = 0; i < outputs.Length; i++)
			{
				infos[i].ID = i + 1;
				infos[i].bNone = false;
				infos[i].DriverName = outputs[i];
				infos[i].OutputName = outputs[i];
			}
			return infos;
		}

		public virtual void ForceCPUDisplay(bool bActive)
		{
			NGEngine.ForceCPUDisplay(bActive);
		}

		public virtual bool CheckD3DDevice()
		{
			return NGEngine.CheckD3DDevice();
		}

		public virtual RTHardwareAcceleration AutoDetectHardwareAcceleration()
		{
			return (RTHardwareAcceleration)NGEngine.AutoDetectHardwareAcceleration();
		}

		public virtual bool Exit()
		{
			// The engine runtime is exited before anything is saved, and this happens even when
			// ISettings is missing and nothing gets persisted.
			NGEngine.ExitRuntime();

			ISettings set = PublicInterface.Get<ISettings>();
			if (null == set)
				return false;

            // When the restore flag is set, Exit only clears it and skips the writes, so the
            // values already in the store survive this exit and the flag applies to one exit only.
            if (set.ReadSettingBool("ControlPanelRestore", "RuntimeRestore", false))
            {
                set.WriteSettingBool("ControlPanelRestore", "RuntimeRestore", false);
            }
            else {
                // ThirdPartyState and FloatingPreviewThumbnail are not in this list; those keys
                // change only through their property setters.
                set.WriteSettingInt("Runtime", "StillFieldDisplay", (int)StillFieldDisplay);
                set.WriteSettingInt("Runtime", "DisplayQuality", (int)DisplayQuality);
                set.WriteSettingInt("Runtime", "ProcessingQuality", (int)ProcessingQuality);
                set.WriteSettingInt("Runtime", "DefaultViewingMode", (int)DefaultViewingMode);
                set.WriteSettingInt("Runtime", "RenderYellow", RenderYellow);
                set.WriteSettingBool("Runtime", "BGRender", BGRender);
                set.WriteSettingInt("Runtime", "BGRenderWhilePlay", (int)BGRenderWhilePlay);
                set.WriteSettingString("Runtime", "RenderPath", m_RenderPath);
                // There is no volume or mute property, so both are read straight from the engine's
                // runtime settings.
                set.WriteSettingDouble("Runtime", "AudioMonitorVol", (double)NGEngine.GetAudioMonitorVolume(NGEngine.GetRuntimeSettings()));
                set.WriteSettingBool("Runtime", "AudioMonitorMute", NGEngine.GetAudioMonitorMute(NGEngine.GetRuntimeSettings()));
                set.WriteSettingInt("Runtime", "HWOutput", (int)HWOutput);
                set.WriteSettingInt("Runtime", "HWOutStandard", (int)HWOutStandard);
                set.WriteSettingBool("Runtime", "StereoHardwareAlwaysOn", StereoHardwareAlwaysOn);
                set.WriteSettingInt("Runtime", "HardwareAcceleration", (int)HardwareAcceleration);
            }

			return (true);
		}

		/// <summary>
		/// Activate and Deactivate both call the same engine entry point, with true or false.
		/// </summary>
		public virtual bool Activate()
		{
			bool b = NGEngine.Activate(true);
			GC.KeepAlive(this);
			return (b);
		}

		public virtual bool Deactivate()
		{
			bool b = NGEngine.Activate(false);
			GC.KeepAlive(this);
			return (b);
		}

		public virtual bool Flush()
		{
			bool b = NGEngine.Flush();
			GC.KeepAlive(this);
			return (b);
		}

		public virtual void Recompile()
		{
			NGEngine.Recompile();
			return;
		}

		/// <summary>
		/// Setters here follow one order: write the store if ISettings is published, then update
		/// the engine, then Recompile. A missing store only skips the write.
		/// </summary>
		public virtual RTStillFieldDisplay StillFieldDisplay
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "StillFieldDisplay", (int)value);

				// Update RT:
				//
				NGEngine.SetStillFieldDisplay(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				// The engine value goes through the NG enum and then the RT enum. Enum casts keep
				// the underlying number, so the two enums must use the same numbers for the same
				// states.
				NGStillFieldDisplay stillField = (NGStillFieldDisplay)NGEngine.GetStillFieldDisplay(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTStillFieldDisplay)stillField;
			}
		}

		public virtual RTDisplayQuality DisplayQuality
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "DisplayQuality", (int)value);

				// Update RT:
				//
				NGEngine.SetDisplayQuality(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				NGDisplayQuality displayQuality = (NGDisplayQuality)NGEngine.GetDisplayQuality(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTDisplayQuality)displayQuality;
			}
		}

		public virtual RTProcessingQuality ProcessingQuality
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "ProcessingQuality", (int)value);

				// Update RT:
				//
				NGEngine.SetProcessingQuality(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				NGProcessingQuality processingQuality = (NGProcessingQuality)NGEngine.GetProcessingQuality(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTProcessingQuality)processingQuality;
			}
		}

		public virtual bool BGRender
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingBool("Runtime", "BGRender", value);

				// Update RT:
				//
				NGEngine.SetBGRender(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				bool b = NGEngine.GetBGRender(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return b;
			}
		}

		/// <summary>
		/// Unlike the other engine-backed setters, this one ends without calling Recompile.
		/// </summary>
		public virtual RTBGRenderWhilePlay BGRenderWhilePlay
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "BGRenderWhilePlay", (int)value);

				// Update RT:
				//
				NGEngine.SetBGRenderWhilePlay(NGEngine.GetRuntimeSettings(), value);

			}
			get
			{
				NGBGRenderWhilePlay bp = (NGBGRenderWhilePlay)NGEngine.GetBGRenderWhilePlay(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTBGRenderWhilePlay)bp;
			}
		}

		public virtual int RenderYellow
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "RenderYellow", value);

				// Update RT:
				//
				NGEngine.SetRenderYellow(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				int renderYellow = NGEngine.GetRenderYellow(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return renderYellow;
			}
		}

		public virtual int HWOutput
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "HWOutput", value);

				// Update RT:
				//
				NGEngine.SetHWOutput(NGEngine.GetRuntimeSettings(), (uint)value);

				NGEngine.Recompile();
			}
			get
			{
				uint hwOutput = NGEngine.GetHWOutput(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (int)hwOutput;
			}
		}

		public virtual RTHWOutStandard HWOutStandard
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "HWOutStandard", (int)value);

				// Update RT:
				//
				NGEngine.SetHWOutStandard(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				eHWStd hwStd = (eHWStd)NGEngine.GetHWOutStandard(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTHWOutStandard)hwStd;
			}
		}

		/// <summary>
		/// Here the engine is updated before the store, the reverse of the other setters. The value
		/// is also kept in m_RenderPath, which the getter and Exit return instead of asking the
		/// engine.
		/// </summary>
		public virtual String RenderPath
		{
			set
			{
				m_RenderPath = value;

				using (MarshalStringW m = new MarshalStringW(m_RenderPath))
					NGEngine.SetRenderPath(m);

				// Store the setting:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingString("Runtime", "RenderPath", m_RenderPath);
			}
			get { return m_RenderPath; }
		}

		/// <summary>
		/// Same store, engine and Recompile order as the other setters; the engine value reaches
		/// PlaybackDisplayMode through NGPlaybackDisplayMode by number.
		/// </summary>
		public virtual PlaybackDisplayMode DefaultViewingMode
		{
			set
			{
			    ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "DefaultViewingMode", (int)value);

				// Update RT:
				//
				NGEngine.SetDefaultViewingMode(NGEngine.GetRuntimeSettings(), value);
				NGEngine.Recompile();
			}
			get
			{
				NGPlaybackDisplayMode playMode = (NGPlaybackDisplayMode)NGEngine.GetDefaultViewingMode(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (PlaybackDisplayMode)playMode;
			}
		}

		/// <summary>
		/// Read-only and never stored; Init and Exit do not touch it.
		/// </summary>
		public virtual RTStereoHardware StereoHardware
		{
			get
			{
				NGStereoHardware stereoHardware = (NGStereoHardware)NGEngine.GetStereoHardware(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTStereoHardware)stereoHardware;
			}
		}

		/// <summary>
		/// Stored under the key "StereoHardwareAlwaysOn", which Init reads back and Exit writes.
		/// </summary>
		public virtual bool StereoHardwareAlwaysOn
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingBool("Runtime", "StereoHardwareAlwaysOn", value);

				// Update RT:
				//
				NGEngine.SetStereoHardwareAlwaysOn(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				bool stereoHardware = NGEngine.GetStereoHardwareAlwaysOn(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return stereoHardware;
			}
		}

		/// <summary>
		/// The store key "ThirdPartyState" differs from the property name; Init reads the same key.
		/// </summary>
		public virtual bool ThirdPartyCodec
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingBool("Runtime", "ThirdPartyState", value);

				// Update RT:
				//
				NGEngine.SetThirdPartyCodec(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				bool codec = NGEngine.GetThirdPartyCodec(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return codec;
			}
		}

		/// <summary>
		/// The getter comes before the setter here, but the setter uses the same store, engine and
		/// Recompile order as the others.
		/// </summary>
		public virtual RTHardwareAcceleration HardwareAcceleration
		{
			get
			{
				NGHardwareAcceleration eState = (NGHardwareAcceleration)NGEngine.GetHardwareAcceleration(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return (RTHardwareAcceleration)eState;
			}
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingInt("Runtime", "HardwareAcceleration", (int)value);

				// Update RT:
				//
				NGEngine.SetHardwareAcceleration(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
		}


		/// <summary>
		/// This value is written to the store only here, since Exit does not save it; Init reads it
		/// back at the next start.
		/// </summary>
		public virtual bool FloatingPreviewThumbnail
		{
			set
			{
				// Update Settings:
				//
				ISettings set = PublicInterface.Get<ISettings>();
				if (set != null)
					set.WriteSettingBool("Runtime", "FloatingPreviewThumbnail", value);

				// Update RT:
				//
				NGEngine.SetFloatingPreviewThumbnail(NGEngine.GetRuntimeSettings(), value);

				NGEngine.Recompile();
			}
			get
			{
				bool ifFloating = NGEngine.GetFloatingPreviewThumbnail(NGEngine.GetRuntimeSettings());
				GC.KeepAlive(this);
				return ifFloating;
			}
		}

        public virtual String Description
        {
            get
            {
                return "Runtime global settings";
            }
        }


	}
}
