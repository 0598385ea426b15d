/*
 * Defines six serializable DVD menu commands derived from CBaseDVDCommand, each holding its
 * arguments in protected fields that are set through write-only properties. OnIsInitialized is
 * true only once the command's required fields are assigned; for the button-name command only the
 * link UID is required. All six report no progress, are not sub-commands, do not protect the
 * document version and simulate as absolute. Name and Description return display strings wrapped
 * in literal quote characters, and GetPublicType returns each command's interface type.
 */
using System;

using System.Runtime.InteropServices;

using vfcore;


namespace Braveren.TaltaNia
{
    [Serializable]
    class CDVDMenuActivateNextPreviousButtonCommand : CBaseDVDCommand, IDVDMenuActivateNextPreviousButtonCommand
    {
        /// <summary>
        /// Nullable fields let an unset argument be told apart from 0 or false, which
        /// OnIsInitialized depends on.
        /// </summary>
        protected uint? _menuIndex;
        protected bool? _next;
        protected bool? _active;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }

        /// <summary>
        /// The returned text includes the surrounding double-quote characters.
        /// </summary>
        public override string Name { get { return "\"Activate/Deactivate Next/Previous Menu Button\""; } }

        public override string Description { get { return "\"Activate/Deactivate Next/Previous Menu Button\""; } }

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuActivateNextPreviousButtonCommand);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // All three arguments must have been assigned; Next or Active set to false still
            // counts, since only null means unset.
            return ((_menuIndex != null) &&
                    (_next != null) &&
                    (_active != null));
        }

        /// <summary>
        /// The properties have setters only, so after assignment the values are reachable only
        /// through the protected fields.
        /// </summary>
        public virtual uint MenuIndex
        {
            set
            {
                _menuIndex = value;
            }
        }

        public virtual bool Next
        {
            set
            {
                _next = value;
            }
        }

        public virtual bool Active
        {
            set
            {
                _active = value;
            }
        }
    }

    /// <summary>
    /// Holds a menu index and an auto flag; both must be assigned before OnIsInitialized returns
    /// true.
    /// </summary>
    [Serializable]
    class CDVDMenuSetSceneLinkingModeCommand : CBaseDVDCommand, IDVDMenuSetSceneLinkingModeCommand
    {
        protected uint? _menuIndex;
        protected bool? _auto;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }

        public override string Name { get { return "\"Set Menu Scene Linking Mode\""; } }

        public override string Description { get { return "\"Set Scene Linking Mode Of DVD Menu\""; } }

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuSetSceneLinkingModeCommand);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // Both the menu index and the auto flag must be assigned; Auto set to false still
            // counts as set.
            return ((_menuIndex != null) &&
                    (_auto != null));
        }

        public virtual uint MenuIndex
        {
            set
            {
                _menuIndex = value;
            }
        }

        public virtual bool Auto
        {
            set
            {
                _auto = value;
            }
        }
    }

    /// <summary>
    /// Needs only a menu index, which is its single initialization condition.
    /// </summary>
    [Serializable]
    class CDVDMenuSortCommand : CBaseDVDCommand, IDVDMenuSortCommand
    {
        protected uint? _menuIndex;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }

        public override string Name { get { return "\"Sort Menu\""; } }

        public override string Description { get { return "\"Set Scene Linking Mode Of DVD Menu\""; } }

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuSortCommand);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // A menu index of 0 counts as set; only an unassigned index fails.
            return _menuIndex != null;
        }

        public virtual uint MenuIndex
        {
            set
            {
                _menuIndex = value;
            }
        }
    }

    /// <summary>
    /// Holds two menu indexes, A and B, and a connected flag.
    /// </summary>
    [Serializable]
    class CDVDMenusConnectCommand : CBaseDVDCommand, IDVDMenusConnectCommand
    {
        protected uint? _menuIndexA;
        protected uint? _menuIndexB;
        protected bool? _connected;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }

        public override string Name { get { return "\"Connect/Disconnect Menus\""; } }

        public override string Description { get { return "\"Activate/Deactivate Next/Previous Menu Button\""; } }

        public override Type GetPublicType()
        {
            return typeof(IDVDMenusConnectCommand);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // Both indexes and the connected flag must be assigned. Connected set to false still
            // counts as set.
            return ((_menuIndexA != null) &&
                    (_menuIndexB != null) &&
                    (_connected != null));
        }

        public virtual uint MenuIndexA
        {
            set
            {
                _menuIndexA = value;
            }
        }

        public virtual uint MenuIndexB
        {
            set
            {
                _menuIndexB = value;
            }
        }

        public virtual bool Connected
        {
            set
            {
                _connected = value;
            }
        }
    }

    /// <summary>
    /// Holds a bucket id, a link UID, a position and a snap frame count, and all four must be
    /// assigned before the command counts as initialized.
    /// </summary>
    [Serializable]
    class CDVDMenuInsertLinkCommand : CBaseDVDCommand, IDVDMenuInsertLinkCommand
    {
        protected ID _bucketId;
        protected uint? _linkUID;
        protected MTime? _position;
        protected int? _snapFrames;
        
        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }

        public override string Name { get { return "\"Insert Link\""; } }

        public override string Description { get { return "\"Insert link into menu\""; } }

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuInsertLinkCommand);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // A snap frame count or link UID of 0 counts as set; only null means unset.
            return ((_bucketId != null) &&
                    (_linkUID != null) &&
                    (_position != null) &&
                    (_snapFrames != null));
        }

        public virtual ID BucketId
        {
            set
            {
                _bucketId = value;
            }
        }

        public virtual int SnapFrames
        {
            set
            {
                _snapFrames = value;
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
    /// Holds a link UID and a button name; only the link UID is checked by OnIsInitialized.
    /// </summary>
    [Serializable]
    class CDVDMenuSetButtonNameCommand : CBaseDVDCommand, IDVDMenuSetButtonNameCommand
    {
        protected uint? _linkUID;
        protected string _buttonName;

        public override bool ProvidesProgress { get { return false; } }
        public override bool SubCommand { get { return false; } }
        public override bool ProtectDocumentVesion { get { return false; } }

        public override string Name { get { return "\"Set Menu Button Name DVD Command\""; } }

        public override string Description { get { return "\"Set Menu Button Name DVD Command\""; } }

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuSetButtonNameCommand);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // A button name that was never assigned still leaves the command initialized, because
            // only the link UID is checked.
            return (_linkUID != null);
        }

        public virtual string ButtonName
        {
            set { _buttonName = value; }
        }

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }
    }
}
