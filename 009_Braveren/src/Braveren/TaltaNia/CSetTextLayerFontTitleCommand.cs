/*
 * Gathers font changes for a title command that sets a text layer's font: family, size, relative
 * grow and shrink flags, and italic, bold, underline and strikeout flags. Each value sits in a
 * null-initialized field and is filled through a write-only setter, so the command records which
 * attributes were chosen rather than a complete font. Unlike the other commands with parameters,
 * OnIsInitialized joins its tests with OR, so any single assigned attribute is enough.
 * OnCanDoEditTitle returns the result of OnDoEditTitle.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;
using System.Drawing;

namespace Braveren.TaltaNia {
	#region ISetTextLayerFontTitleCommand Implementation
	
	[Serializable()]
	internal class CSetTextLayerFontTitleCommand : CBaseTitleCommand, ISetTextLayerFontTitleCommand
	{
		/// <summary>
		/// Null means no family was given; any non-null family alone is enough for OnIsInitialized.
		/// </summary>
		protected String _FontFamily = null;
		protected Int32? _FontSize = null;
		/// <summary>
		/// Grow and shrink are separate nullable flags. Both can be set at once, and nothing here
		/// rejects that combination.
		/// </summary>
		protected Boolean? _FontSizeGrowRelative = null;
		protected Boolean? _FontSizeShrinkRelative = null;
		protected Boolean? _IsItalic = null;
		protected Boolean? _IsBold = null;
		protected Boolean? _IsUnderline = null;
		protected Boolean? _IsStrikeout = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Set Text Layer Font\""; } }
        public override String Description { get { return "\"Set Text Layer Font\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ISetTextLayerFontTitleCommand));
		}

		#region Custom Code

		public CSetTextLayerFontTitleCommand()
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
						
			// Setting only IsBold = false makes this true, because the test checks presence and
			// not value. A command on which no setter was called returns false.
			if((_FontFamily != null) ||
				(_FontSize.HasValue == true) ||
				(_FontSizeGrowRelative.HasValue == true) ||
				(_FontSizeShrinkRelative.HasValue == true) ||
				(_IsItalic.HasValue == true) ||
				(_IsBold.HasValue == true) ||
				(_IsUnderline.HasValue == true) ||
				(_IsStrikeout.HasValue == true))
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion


        #region Custom Code

        public virtual String FontFamily
        {
            set
            {
                _FontFamily = value;
            }
        }
        public virtual Int32 FontSize
        {
            set
            {
                _FontSize = value;
            }
        }
        public virtual Boolean FontSizeGrowRelative
        {
            set
            {
                _FontSizeGrowRelative = value;
            }
        }
        public virtual Boolean FontSizeShrinkRelative
        {
            set
            {
                _FontSizeShrinkRelative = value;
            }
        }
        public virtual Boolean IsItalic
        {
            set
            {
                _IsItalic = value;
            }
        }
        public virtual Boolean IsBold
        {
            set
            {
                _IsBold = value;
            }
        }
        public virtual Boolean IsUnderline
        {
            set
            {
                _IsUnderline = value;
            }
        }
        public virtual Boolean IsStrikeout
        {
            set
            {
                _IsStrikeout = value;
            }
        }

        #endregion
    }

	#endregion
}
