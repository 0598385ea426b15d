/*
 * Gathers the inputs for a title command that creates shape layers filled with media: a list of
 * per-layer media parameters, a shape type, a fill spread type, a layer name, a start position and
 * a list of insert records. The insert records arrive one at a time through two AddInsertInfo
 * overloads, one for record inserts and one for scene inserts, and both write to a single list.
 * OnIsInitialized reports ready only once the parameter list is set and at least one insert record
 * has been added. The shape, fill, name and position values are not checked there.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.TaltaNia {
	#region ICreateShapeLayersWithMediaTitleCommand Implementation
	
	[Serializable()]
	internal class CCreateShapeLayersWithMediaTitleCommand : CBaseTitleCommand, ICreateShapeLayersWithMediaTitleCommand
	{
		protected IList<IShapeLayerMediaParameters> _ShapeLayersMediaParameters = null;
		protected ShapeTypes? _ShapeType = null;
		protected FillSpreadTypes? _FillSpreadType = null;
		protected String _LayerName = null;
		protected Double? _PositionX = null;
		protected Double? _PositionY = null;
        
        /// <summary>
        /// Holds both RecordInsertInfo and SceneInsertInfo items in the order they were added, so
        /// it is typed as Object. It starts empty and has no setter or clear, so entries only build
        /// up for the life of the instance.
        /// </summary>
        List<Object> _insertInfos = new List<Object>();

        public override Boolean ProvidesProgress { get { return false; } }

		public override Boolean SubCommand { get { return false; } }

		public override Boolean ProtectDocumentVesion { get { return false; } }

		public override String Name { get { return "\"Create Shape Layers With Media\""; } }
        public override String Description { get { return "\"Create Shape Layers With Media\""; } }
        			
		public override Type GetPublicType()
		{
			return (typeof(ICreateShapeLayersWithMediaTitleCommand));
		}

		#region Custom Code

		public CCreateShapeLayersWithMediaTitleCommand()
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
						
			// Both conditions are needed. A set list with no AddInsertInfo call returns false, and
			// one AddInsertInfo call without the list also returns false.
			if((_ShapeLayersMediaParameters != null) && (_insertInfos.Count > 0))
			{
				wResult = true;	
			}
			#endregion

			return(wResult);
		}

		#endregion

        #region Custom Code

        public virtual IList<IShapeLayerMediaParameters> ShapeLayersMediaParameters
        {
            set
            {
                _ShapeLayersMediaParameters = value;
            }
        }
        public virtual ShapeTypes ShapeType
        {
            set
            {
                _ShapeType = value;
            }
        }
        public virtual FillSpreadTypes FillSpreadType
        {
            set
            {
                _FillSpreadType = value;
            }
        }
        public virtual String LayerName
        {
            set
            {
                _LayerName = value;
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

        #endregion

        /// <summary>
        /// Appends without checking for null or duplicates and always returns true.
        /// </summary>
        public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
        {
            _insertInfos.Add(info);
            return true;
        }

        public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.SceneInsertInfo info)
        {
            _insertInfos.Add(info);
            return true;
        }
    }

	#endregion
}
