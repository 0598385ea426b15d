/*
 * Holds the text to insert into a text layer, together with optional delete, font, look and
 * kerning settings, all supplied through write-only properties. The text is the single required
 * input: OnIsInitialized returns true once it is non-null. The two delete flags and the three
 * integer settings can stay unset, and their nullable fields keep that state apart from false or
 * 0. OnCanDoEditTitle returns the result of OnDoEditTitle for the same title pointer.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region IInsertStringIntoTextLayerTitleCommand Implementation
	
	[Serializable()]
	internal class CInsertStringIntoTextLayerTitleCommand : CBaseTitleCommand, IInsertStringIntoTextLayerTitleCommand
	{
		protected String _Text = null;
		protected Boolean? _DeleteExisting = null;
		protected Boolean? _DeleteSelected = null;
		protected Int32? _FontId = null;
		protected Int32? _LookId = null;
		/// <summary>
		/// Stored as an integer rather than a flag; like the other optional settings, it has no
		/// effect on OnIsInitialized.
		/// </summary>
		protected Int32? _AddKerning = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Insert String Into Text Layer\""; } }
        public override String Description { get { return "\"Insert String Into Text Layer\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(IInsertStringIntoTextLayerTitleCommand));
		}

		#region Custom Code

		public CInsertStringIntoTextLayerTitleCommand()
		{
		}
        public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
        {
            return OnDoEditTitle(iTitle);
        }

        #endregion

        #region CBaseTitleCommand Call Backs

        public override Boolean OnIsInitialized() 
		{
			Boolean wResult = false;

			#region OnIsInitialized
						
			// Only null fails; an empty string is assigned like any other value and counts as set.
			if((_Text != null))
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion


        #region Custom Code

        public virtual String Text
        {
            set
            {
                _Text = value;
            }
        }
        public virtual Boolean DeleteExisting
        {
            set
            {
                _DeleteExisting = value;
            }
        }
        public virtual Boolean DeleteSelected
        {
            set
            {
                _DeleteSelected = value;
            }
        }
        public virtual Int32 FontId
        {
            set
            {
                _FontId = value;
            }
        }
        public virtual Int32 LookId
        {
            set
            {
                _LookId = value;
            }
        }
        public virtual Int32 AddKerning
        {
            set
            {
                _AddKerning = value;
            }
        }

        #endregion
    }

	#endregion
}
