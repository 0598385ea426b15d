/*
 * Collects the shape type, position, size, look id and layer name for a title command that creates
 * one shape layer. Each value is stored in a nullable field or a null string, so an unset value
 * can be told apart from zero. Callers fill the write-only properties, and OnIsInitialized then
 * decides readiness: the shape type, both coordinates, the width and the height must all be set,
 * while the look id and the layer name stay optional. OnCanDoEditTitle reports whatever
 * OnDoEditTitle returns for the same title pointer.
 */
using Braveren.TaltaNia;
using System;
using System.ComponentModel;

namespace Braveren.TaltaNia {
    #region ICreateShapeLayerTitleCommand Implementation
	
	[Serializable()]
	internal class CCreateShapeLayerTitleCommand : CBaseTitleCommand, ICreateShapeLayerTitleCommand
	{
		protected ShapeTypes? _ShapeType = null;
		protected Int32? _LookId = null;
		protected Double? _PositionX = null;
		protected Double? _PositionY = null;
		protected Double? _Width = null;
		protected Double? _Height = null;
		protected String _LayerName = null;

		public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		/// <summary>
		/// Name and Description return text that includes its own quote marks.
		/// </summary>
		public override String Name { get { return "\"Create Shape Layer\""; } }
        public override String Description { get { return "\"Create Shape Layer\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ICreateShapeLayerTitleCommand));
		}

		#region Custom Code

		public CCreateShapeLayerTitleCommand()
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
						
			// All five required values must be present. Setting Width = 0 still counts, because
			// HasValue tests presence and not size, while leaving out Height alone returns false.
			if((_ShapeType.HasValue == true) &&
				(_PositionX.HasValue == true) &&
				(_PositionY.HasValue == true) &&
				(_Width.HasValue == true) &&
				(_Height.HasValue == true))
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion

		#region Custom Code
		public virtual ShapeTypes ShapeType
        {
            set
            {
                _ShapeType = value;
            }
        }
        public virtual Int32 LookId
        {
            set
            {
                _LookId = value;
            }
        }
        public virtual Double PositionX
        {
            set
            {
                _PositionX = value;
            }
        }
        public virtual Double PositionY
        {
            set
            {
                _PositionY = value;
            }
        }
        public virtual Double Width
        {
            set
            {
                _Width = value;
            }
        }
        public virtual Double Height
        {
            set
            {
                _Height = value;
            }
        }
        public virtual String LayerName
        {
            set
            {
                _LayerName = value;
            }
        }
        #endregion
    }

    #endregion
}
