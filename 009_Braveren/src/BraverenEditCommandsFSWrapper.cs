/*
 * Holds serializable command objects that gather the parameters for a project audio format change
 * and for disc authoring edits such as adding items, pages and links, selecting and moving menus,
 * and deleting or selecting program chains. A caller creates a command, fills its write-only
 * properties or calls its Add methods, and the framework then asks IsInitialized whether enough
 * has been supplied. Every parameter field starts out null or empty, so readiness means that the
 * required fields have been set. The disc commands share CBaseDVDCommand, which holds the target
 * project set through DVDProjectId and hands the edit to NativeEdit.Apply. Each concrete command
 * reports its public interface through GetPublicType and returns false for progress, subcommand
 * and document version protection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

    #region IProjectSetCommand

	/// <summary>
	/// Command that records one audio format for the project and is ready as soon as a format has
	/// been given.
	/// </summary>
	[Serializable]
	internal class SetAudioFormatCommand
		: BaseObjectCommand
		, Braveren.TaltaNia.Commands.ISetAudioFormatCommand
	{
		
		/// <summary>
		/// Null until the AudioFormat setter runs, so HasValue separates "not yet set" from any
		/// real format value.
		/// </summary>
		private System.Nullable<Braveren.TaltaNia.AudioFormat> _audioFormat;
		public override bool ProvidesProgress { get { return false; } }
		public override bool SubCommand { get { return false; } }
		public override bool ProtectDocumentVesion { get { return false; } }
		public override System.String Name
		{ get { return "\"Set Audio Format\""; } }
		public override System.String Description
		{ get { return "\"Set Audio Format\""; } }
		public override System.Type GetPublicType()
		{ return typeof(Braveren.TaltaNia.Commands.ISetAudioFormatCommand); }
		public SetAudioFormatCommand()
		{
			
		}
		
		/// <summary>
		/// The U1 marshalling makes the bool cross the native boundary as a single byte, as every
		/// other override in this document does.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override unsafe bool OnCanDoEditObject(vfcore.HookHandle* cObject)
		{
			// The can-do check answers by running the same OnDoEditObject path, so it gives the
			// same result the edit would give for the same handle.
			return OnDoEditObject(cObject);
		}
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool OnIsInitialized()
		{
			// Any format value counts, including the enum's default; only never calling the setter
			// leaves the command unready.
			return _audioFormat.HasValue;
		}

		/// <summary>
		/// Write-only, so the stored value can be read only through _audioFormat inside this class.
		/// </summary>
		public virtual AudioFormat AudioFormat
		{
			set { _audioFormat = value; }
		}
	}

    #endregion

    #region DVD

    /// <summary>
    /// Abstract base for every disc authoring command: it holds the target project, combines the
    /// base readiness check with the subclass check, and turns the edit into a NativeEdit.Apply
    /// call on the target.
    /// </summary>
    [Serializable]
    internal abstract class CBaseDVDCommand : BaseSingleObjectCommand
    {
        protected NGID ObjectId;
        /// <summary>
        /// Set to false by the constructor; no member shown here reads it or changes it.
        /// </summary>
        protected bool _testOnly;

        public CBaseDVDCommand()
        {
            this._testOnly = false;
        }

        /// <summary>
        /// Reports simulation as absolute; every subclass overrides this and still returns true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {

            return true;
        }

        /// <summary>
        /// Declared virtual here and overridden by each subclass, which replaces this
        /// always-passing default with its own list of required fields.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool OnIsInitialized()
        {

            return true;
        }

        /// <summary>
        /// Ready only when the DVD project is set and the subclass's own check passes.
        /// </summary>
        public override bool IsInitialized
        {
            get { return base.IsInitialized && OnIsInitialized(); }
        }

        // The disc project is the target of every disc authoring command.
        public virtual Braveren.TaltaNia.ID DVDProjectId
        {
            // The as-cast leaves the target null instead of throwing when the supplied ID is not
            // an NGID.
            set { _idTargetObject = value as NGID; }
        }

        // The native part of the disc authoring edit, applied to the command's target object.
        public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEdit(p0, cpTarget); }
        /// <summary>
        /// The edit succeeds only when NativeEdit.Apply returns true, in which case cpTarget is
        /// passed back; otherwise null is returned. The p0 argument is not forwarded. OnCanDoEdit
        /// calls this method, so the check and the edit take the same path.
        /// </summary>
        public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return NativeEdit.Apply(this, cpTarget) ? cpTarget : null; }

        /// <summary>
        /// Guard used before reading required values such as _position.Value, so a caller gets a
        /// clear InvalidOperationException instead of a failure from reading a null nullable.
        /// </summary>
        public void ThrowIfNotInitialized()
        {

            if (!this.IsInitialized)
                throw new System.InvalidOperationException("Command is not initialized properly. Set all mandatory parameters!");
        }


}

/// <summary>
/// Adds one or more records to a disc project; only the list of insert records decides whether the
/// command is ready.
/// </summary>
[Serializable]
    internal class CDVDAddItemsCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDAddItemsCommand
    {
        /// <summary>
        /// The nullable fields below stay null until their setters run. None of them is checked by
        /// OnIsInitialized, so they are optional as far as readiness goes.
        /// </summary>
        protected System.Nullable<uint> _trackIndex;
        protected System.Nullable<Braveren.TaltaNia.MTime> _duration;
        protected System.Nullable<Braveren.TaltaNia.MTime> _defaultDuration;
        protected System.String _bucketName;
        protected System.String _bucketMetadata;
        protected System.Nullable<uint> _insertBeforeIndex;
        protected System.Nullable<int> _instanceID;
        /// <summary>
        /// Created in the constructor, so it is never null and Count can be read without a check.
        /// </summary>
        private System.Collections.Generic.List<Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo> _insertInfos;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Add Items\""; } }
        public override System.String Description
        { get { return "\"Add Items\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDAddItemsCommand); }
        public CDVDAddItemsCommand()
        {
            _insertInfos = new System.Collections.Generic.List<Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo>();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             // Ready after at least one AddInsertInfo call; for example, two AddInsertInfo calls
             // give Count 2, which passes, while setting only TrackIndex and Duration leaves Count
             // 0, which fails.
             return _insertInfos.Count > 0;
        }

        /// <summary>
        /// The int is wrapped into a nullable, so after any assignment, zero included, the field
        /// has a value.
        /// </summary>
        public virtual System.Int32 InstanceID
        { set { System.Nullable<System.Int32> nullableValue = value; _instanceID = nullableValue; } }

        public virtual string BucketMetadata
        {
            set { _bucketMetadata = value; }
        }

        public virtual string BucketName
        {
            set { _bucketName = value; }
        }

        public virtual MTime DefaultDuration
        {
            set { _defaultDuration = value; }
        }

        public virtual MTime Duration
        {
            set { _duration = value; }
        }

        public virtual uint InsertBeforeIndex
        {
            set { _insertBeforeIndex = value; }
        }

        public virtual uint TrackIndex
        {
            set { _trackIndex = value; }
        }

        /// <summary>
        /// Appends without a duplicate or null check; a null record still counts toward readiness.
        /// The method returns true in every case.
        /// </summary>
        public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
        {
            _insertInfos.Add(info);
            return true;
        }
    }
    /// <summary>
    /// Adds a page to the menu chosen by MenuIndex; it is ready once that index is set.
    /// </summary>
    [Serializable]
    internal class CDVDMenuAddPageCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDMenuAddPageCommand
    {
        protected System.Nullable<uint> _menuIndex;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Add Page\""; } }
        public override System.String Description
        { get { return "\"Add Page\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDMenuAddPageCommand); }
        public CDVDMenuAddPageCommand()
        {

        }

        public virtual System.UInt32 MenuIndex
        { set { System.Nullable<uint> nullableValue = value; _menuIndex = nullableValue; } }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             // Index 0 counts as set, because readiness tests HasValue and not the number.
             return _menuIndex.HasValue;
        }
    }
    /// <summary>
    /// Adds records and links them through a link UID; it needs both the records and that UID.
    /// </summary>
    [Serializable]
    internal class CDVDLinkNewItemsCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDLinkNewItemsCommand
    {
        protected System.Nullable<uint> _trackIndex;
        protected System.Nullable<Braveren.TaltaNia.MTime> _duration;
        protected System.Nullable<Braveren.TaltaNia.MTime> _defaultDuration;
        protected System.String _bucketName;
        protected System.String _bucketMetadata;
        private System.Collections.Generic.List<Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo> _insertInfos;
        protected System.Nullable<uint> _linkUID;
        /// <summary>
        /// Filled through NGID's implicit conversion from the public ID type, so callers can pass a
        /// plain ID.
        /// </summary>
        private NGID _bucketId;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Link Items\""; } }
        public override System.String Description
        { get { return "\"Add Items and Link htem to Menu\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDLinkNewItemsCommand); }
        public CDVDLinkNewItemsCommand()
        {
              _insertInfos = new System.Collections.Generic.List<Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo>();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             int result;
             if(_insertInfos.Count > 0 && this._linkUID.HasValue)
                   result = 1;
              else
                   result = 0;
              // Passes only when at least one record has been added and LinkUID has been set;
              // bucket name, metadata, durations and track index are not checked.
              return result != 0;
        }

        public virtual ID BucketId
        {
            // The conversion runs on each assignment, so the stored NGID always reflects the
            // latest ID passed in.
            set { _bucketId = NGID.op_Implicit(value); }
        }

        public virtual string BucketMetadata
        {
            set { _bucketMetadata = value; }
        }

        public virtual string BucketName
        {
            set { _bucketName = value; }
        }

        public virtual MTime DefaultDuration
        {
            set { _defaultDuration = value; }
        }

        public virtual MTime Duration
        {
            set { _duration = value; }
        }

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual uint TrackIndex
        {
            set { _trackIndex = value; }
        }

        public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
        {
            _insertInfos.Add(info);
            return true;
        }
    }
    /// <summary>
    /// Links a bucket anchor to a menu target that is addressed either by layer and instance or by
    /// menu, page and button.
    /// </summary>
    [Serializable]
    internal class CDVDLinkAnchorToLayerCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDLinkAnchorToLayerCommand
    {
        protected System.Nullable<uint> _menuIndex;
        protected System.Nullable<int> _layerID;
        /// <summary>
        /// Set only through AnchorUID; readiness needs it whichever way the target is addressed.
        /// </summary>
        protected System.Nullable<uint> _anchorUID;
        protected System.Nullable<int> _instanceID;
        protected System.Nullable<uint> _pageIndex;
        protected System.Nullable<uint> _buttonIndex;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Link Anchor To Layer\""; } }
        public override System.String Description
        { get { return "\"Link Bucket Anchor To Menu Layer\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDLinkAnchorToLayerCommand); }
        public CDVDLinkAnchorToLayerCommand()
        {

        }

        public virtual System.UInt32 MenuIndex
        { set { System.Nullable<uint> nullableValue = value; _menuIndex = nullableValue; } }
        public virtual System.Int32 LayerID
        { set { System.Nullable<System.Int32> nullableValue = value; _layerID = nullableValue; } }
        public virtual System.Int32 InstanceID
        { set { System.Nullable<System.Int32> nullableValue = value; _instanceID = nullableValue; } }
        public virtual System.UInt32 PageIndex
        { set { System.Nullable<uint> nullableValue = value; _pageIndex = nullableValue; } }
        public virtual System.UInt32 ButtonIndex
        { set { System.Nullable<uint> nullableValue = value; _buttonIndex = nullableValue; } }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             int result;
             // Because && binds tighter than ||, the rule reads (layer and instance, or menu and
             // page and button) and anchor. With LayerID 3, InstanceID 1 and AnchorUID 7 the
             // command is ready. With MenuIndex and PageIndex set but no ButtonIndex and no layer,
             // it is not ready even though AnchorUID is set.
             if((_layerID.HasValue && this._instanceID.HasValue || _menuIndex.HasValue && this._pageIndex.HasValue && this._buttonIndex.HasValue) && _anchorUID.HasValue)
                   result = 1;
              else
                   result = 0;
              return result != 0;
        }

        public virtual uint AnchorUID
        {
            set { _anchorUID = value; }
        }
    }
    /// <summary>
    /// Links a menu button to a time position on a bucket's timeline and exposes that position
    /// through a custom command info.
    /// </summary>
    [Serializable]
    internal class CDVDLinkButtonToPositionCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDLinkButtonToPositionCommand
    {
        protected System.Nullable<int> _instanceID;
        /// <summary>
        /// A reference-typed ID rather than a nullable, so readiness checks it against null.
        /// </summary>
        protected Braveren.TaltaNia.ID _bucketId;
        protected System.Nullable<uint> _linkUID;
        protected System.Nullable<Braveren.TaltaNia.MTime> _position;
        /// <summary>
        /// Required by readiness but not used anywhere else in this class.
        /// </summary>
        protected System.Nullable<int> _snapFrames;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Link To Position\""; } }
        public override System.String Description
        { get { return "\"Link a menu button to a potision on bucket's timeline\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDLinkButtonToPositionCommand); }
        public CDVDLinkButtonToPositionCommand()
        {

        }

        public virtual System.Int32 InstanceID
        { set { System.Nullable<System.Int32> nullableValue = value; _instanceID = nullableValue; } }
        public virtual Braveren.TaltaNia.ID BucketId
        { set { _bucketId = value; } }
        public virtual System.Int32 SnapFrames
        { set { System.Nullable<System.Int32> nullableValue = value; _snapFrames = nullableValue; } }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             int result;
             // All four fields, bucket, link UID, position and snap frames, must be set.
             // InstanceID is optional for this check.
             if(_bucketId != null && this._linkUID.HasValue && this._position.HasValue && this._snapFrames.HasValue)
                   result = 1;
              else
                   result = 0;
              return result != 0;
        }

        /// <summary>
        /// Builds the command info that carries the position so it can be reported along with the
        /// command's identity and state.
        /// </summary>
        public override Braveren.AppFramework.CommandInfo CustomCommandInfo
        {

            get
            {

                        // Must run before _position.Value below; when the position was never set,
                        // this throws InvalidOperationException with the "Set all mandatory
                        // parameters" message.
                        ThrowIfNotInitialized();
                        // Passes the public interface type, the success state from QuerySuccess,
                        // and the base's UniqueId, Simulate and ExecutionMode, followed by the
                        // stored position.
                        return new CPositionCommandInfo(this.GetPublicType(), ((BaseCommand)this).QuerySuccess(), UniqueId, Simulate, ExecutionMode, _position.Value);
            }

        }

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual MTime Position
        {
            set { _position = value; }
        }
    }
    /// <summary>
    /// Links a button, identified by its link UID, to the menu at MenuIndex.
    /// </summary>
    [Serializable]
    internal class CDVDLinkButtonToMenuCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDLinkButtonToMenuCommand
    {
        protected System.Nullable<uint> _menuIndex;
        protected System.Nullable<uint> _linkUID;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Link Button To Menu\""; } }
        public override System.String Description
        { get { return "\"Link Button To Menu\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDLinkButtonToMenuCommand); }

        public virtual System.UInt32 MenuIndex
        { set { System.Nullable<uint> nullableValue = value; _menuIndex = nullableValue; } }

        public CDVDLinkButtonToMenuCommand()
        {

        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             int result;
             // Both the link UID and the menu index must be set; either one alone leaves the
             // command unready.
             if(_linkUID.HasValue && this._menuIndex.HasValue)
                   result = 1;
              else
                   result = 0;
              return result != 0;
        }

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }
    }
    /// <summary>
    /// Deletes the menu link identified by LinkUID.
    /// </summary>
    [Serializable]
    internal class CDVDLinkDeleteCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDLinkDeleteCommand
    {
        protected System.Nullable<uint> _linkUID;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Delete Menu Link\""; } }
        public override System.String Description
        { get { return "\"Delete Link From A Menu Button\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDLinkDeleteCommand); }
        public CDVDLinkDeleteCommand()
        {

        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             // The link UID is the only required field, and zero counts as set.
             return _linkUID.HasValue;
        }

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }
    }
    /// <summary>
    /// Deletes program chains on the target project without any parameters of its own.
    /// </summary>
    [Serializable]
    internal class CDVDProgramChainDeleteCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDProgramChainDeleteCommand
    {

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Delete Program Chain(s)\""; } }
        public override System.String Description
        { get { return "\"Delete Program Chain(s)\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDProgramChainDeleteCommand); }
        public CDVDProgramChainDeleteCommand()
        {
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             // With no fields to check, readiness rests only on the base check in
             // CBaseDVDCommand.IsInitialized.
             return true;
        }
    }
    /// <summary>
    /// Sets where program chains return to, naming the chains by link UID and the destination by
    /// menu index or target link UID.
    /// </summary>
    [Serializable]
    internal class CDVDSetProgramChainReturnCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDSetProgramChainReturnCommand
    {
        /// <summary>
        /// Holds the list reference passed to LinkUIDs as is, so it stays null until that setter
        /// runs.
        /// </summary>
        protected System.Collections.Generic.IList<System.UInt32> _linkUIDs;
        protected System.Nullable<uint> _menuIndex;
        protected System.Nullable<uint> _targetLinkUID;


        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Link Button To Menu\""; } }
        public override System.String Description
        { get { return "\"Link Button To Menu\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDSetProgramChainReturnCommand); }
        public CDVDSetProgramChainReturnCommand()
        {

        }

        public virtual System.Collections.Generic.IList<System.UInt32> LinkUIDs
        { set { _linkUIDs = value; } }
        public virtual System.UInt32 MenuIndex
        { set { System.Nullable<uint> nullableValue = value; _menuIndex = nullableValue; } }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             int result;
             // The null test comes first so that Count is never read on a null list. For example,
             // LinkUIDs {4, 5} with TargetLinkUID 9 and no menu index is ready, while an empty
             // list is not ready whatever else is set.
             if(_linkUIDs != null && _linkUIDs.Count > 0 && (this._menuIndex.HasValue || this._targetLinkUID.HasValue))
                   result = 1;
              else
                   result = 0;
              return result != 0;
        }

        /// <summary>
        /// One of the two ways to name the return target; MenuIndex is the other, and either one
        /// meets the readiness rule.
        /// </summary>
        public virtual uint TargetLinkUID
        {
            set { _targetLinkUID = value; }
        }
    }
    /// <summary>
    /// Applies a menu template to the menu at MenuIndex.
    /// </summary>
    [Serializable]
    internal class CDVDSetMenuTemplateCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDSetMenuTemplateCommand
    {
        protected System.Nullable<uint> _menuIndex;
        protected System.Nullable<int> _instanceID;
        /// <summary>
        /// A record rather than a nullable, and not checked by readiness, so a template can be left
        /// out and the command still passes.
        /// </summary>
        protected Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo _menuTemplate;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Set Menu Template\""; } }
        public override System.String Description
        { get { return "\"Set Menu Template\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDSetMenuTemplateCommand); }
        public CDVDSetMenuTemplateCommand()
        {

        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             // Only the menu index is required; InstanceID and MenuTemplate are optional for this
             // check.
             return _menuIndex.HasValue;
        }

        public virtual System.UInt32 MenuIndex
        { set { System.Nullable<uint> nullableValue = value; _menuIndex = nullableValue; } }
        public virtual System.Int32 InstanceID
        { set { System.Nullable<System.Int32> nullableValue = value; _instanceID = nullableValue; } }

        public virtual Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo MenuTemplate
        {
            set { _menuTemplate = value; }
        }
    }
    /// <summary>
    /// Selects one or more menus with a selection type.
    /// </summary>
    [Serializable]
    internal class CDVDSelectMenuCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDSelectMenuCommand
    {
        protected System.Nullable<int> _instanceID;
        protected System.Nullable<Braveren.TaltaNia.SelectionType> _menuSelectionType;
        /// <summary>
        /// Created in the constructor and grown only by AddMenu, so it is never null.
        /// </summary>
        private System.Collections.Generic.List<System.UInt32> _menuIndices;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Select Menu\""; } }
        public override System.String Description
        { get { return "\"Select Menu\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDSelectMenuCommand); }
        public CDVDSelectMenuCommand()
        {
            _menuIndices = new System.Collections.Generic.List<System.UInt32>();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {

            return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
            int result;
            if(_menuIndices.Count > 0 && this._menuSelectionType.HasValue)
                    result = 1;
            else
                  result = 0;

            // Needs at least one menu added and a selection type set; for example, AddMenu(2)
            // without MenuSelectionType is not ready.
            return result != 0;
        }

        public virtual System.Int32 InstanceID
        { set { System.Nullable<System.Int32> nullableValue = value; _instanceID = nullableValue; } }
        public virtual Braveren.TaltaNia.SelectionType MenuSelectionType
        { set { System.Nullable<Braveren.TaltaNia.SelectionType> nullableValue = value; _menuSelectionType = nullableValue; } }

        /// <summary>
        /// Appends without a duplicate check, so adding the same index twice keeps both entries.
        /// The method returns true in every case.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool AddMenu(System.UInt32 MenuIndex)
        {
            _menuIndices.Add(MenuIndex);
            return true;
        }
    }
    /// <summary>
    /// Selects program chains and anchors by UID with a selection type, recording for each chain
    /// whether to select its start.
    /// </summary>
    [Serializable]
    internal class CDVDProgramChainSelectCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDProgramChainSelectCommand
    {
        protected System.Nullable<Braveren.TaltaNia.SelectionType> _anchorSelectionType;
        private System.Collections.Generic.List<System.UInt32> _anchorUids;
        /// <summary>
        /// This list and _selectStartFlags are filled only together by AddProgramChain, so index i
        /// in one matches index i in the other.
        /// </summary>
        private System.Collections.Generic.List<System.UInt32> _pgcAnchorUids;
        private System.Collections.Generic.List<System.Boolean> _selectStartFlags;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Select Program Chain(s)\""; } }
        public override System.String Description
        { get { return "\"Select Program Chain(s)\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDProgramChainSelectCommand); }
        public CDVDProgramChainSelectCommand()
        {
            // All three lists are created here, so readiness can read their counts without null
            // checks.
            _anchorUids = new System.Collections.Generic.List<System.UInt32>();
            _pgcAnchorUids = new System.Collections.Generic.List<System.UInt32>();
            _selectStartFlags = new System.Collections.Generic.List<System.Boolean>();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
               return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
             int result;
             // Fails when both UID lists are empty or when no selection type has been set. For
             // example, AddAnchor(12) plus AnchorSelectionType is ready, while AddProgramChain(5,
             // true) alone is not ready until a selection type is set.
             if(_pgcAnchorUids.Count == 0 && _anchorUids.Count == 0 ||   this._anchorSelectionType.HasValue == false)
                   result = 0;
              else
                   result = 1;
              return result != 0;
        }

        public virtual Braveren.TaltaNia.SelectionType AnchorSelectionType
        { set { System.Nullable<Braveren.TaltaNia.SelectionType> nullableValue = value; _anchorSelectionType = nullableValue; } }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool AddProgramChain(System.UInt32 AnchorUID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean bSelectStart)
        {
            // These two Add calls must stay paired; adding to only one list would break the index
            // match between a chain and its start flag.
            _pgcAnchorUids.Add(AnchorUID);
            _selectStartFlags.Add(bSelectStart);
            return true;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool AddAnchor(System.UInt32 AnchorUID)
        {
            // Adds to the anchor list only, with no start flag, so this list has no counterpart in
            // _selectStartFlags.
            _anchorUids.Add(AnchorUID);
            return true;
        }
    }
    /// <summary>
    /// Moves the menus added by AddMenu so that they sit before the menu at InsertBeforeIndex.
    /// </summary>
    [Serializable]
    internal class CDVDMenuMoveCommand : CBaseDVDCommand, Braveren.TaltaNia.IDVDMenuMoveCommand
    {
        protected System.Nullable<uint> _insertBeforeIndex;
        /// <summary>
        /// Created in the constructor and grown only by AddMenu.
        /// </summary>
        private System.Collections.Generic.List<System.UInt32> _menuIndices;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }
        public override System.String Name
        { get { return "\"Move Menu\""; } }
        public override System.String Description
        { get { return "\"Move Menu\""; } }
        public override System.Type GetPublicType()
        { return typeof(Braveren.TaltaNia.IDVDMenuMoveCommand); }
        public CDVDMenuMoveCommand()
        {
            _menuIndices = new System.Collections.Generic.List<System.UInt32>();
        }

        public virtual System.UInt32 InsertBeforeIndex
        { set { System.Nullable<uint> nullableValue = value; _insertBeforeIndex = nullableValue; } }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnIsInitialized()
        {
            {
                int result;
                // Needs at least one menu to move and an insert-before index; InsertBeforeIndex 0
                // counts as set.
                if (_menuIndices.Count > 0 && _insertBeforeIndex.HasValue)
                    result = 1;
                else
                    result = 0;
                return result != 0;
            }
        }

        /// <summary>
        /// Appends without a duplicate check and returns true in every case; each call adds one
        /// index to the set of menus to move.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool AddMenu(System.UInt32 MenuIndex)
        {
            _menuIndices.Add(MenuIndex);
            return true;
        }
    }
    #endregion
