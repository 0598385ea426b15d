/*
 * Moves objects within a smart collection. ObjectIndices queues the indices of the objects, and
 * PositionShift sets how far they move. Readiness needs at least one index. The shift is not
 * checked, so its constructor default of -1 passes.
 */
using Braveren.ElrenoServices;
using System;
using System.Collections.Generic;

using Braveren.ElrenoServices.Commands.Sequence;

namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SmartMoveCommand : BaseSmartCommand, ISmartMoveCommand
	{
		protected Int32 _positionShift;
		protected readonly List<UInt32> _objectsList = new List<UInt32>();

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Move Objects to new position\""; } }
		public override String Description { get { return "\"Move Objects to new position\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISmartMoveCommand);
		}

		public SmartMoveCommand() : base()
		{
			_positionShift = -1;
		}
		
		public virtual UInt32[] ObjectIndices
		{
			// Appends to the list on every assignment, keeping earlier indices and duplicates. A
			// null array throws at value.Length.
			set
			{
				for (int i = 0; i < value.Length; i++)
	              _objectsList.Add(value[i]);
			}
		}
		
		public virtual Int32 PositionShift
		{
			set
			{
				_positionShift = value;
			}
		}
		
		public override Boolean OnIsInitialized()
		{
			return (_objectsList.Count > 0 ) ? true : false;
		}

	} // end of class SmartMoveCommand

} // end of namespace Braveren.ElrenoServices
