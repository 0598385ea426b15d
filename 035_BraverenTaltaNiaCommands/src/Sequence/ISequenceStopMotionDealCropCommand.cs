using System.Collections.Generic;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Docrop all hair change areas in sequence.
	/// </summary>
	public interface ISequenceStopMotionDealCropCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Which property to do the doCrop.
		/// </summary>
		OperatorId Property { set; }

		/// <summary>
		/// One frame time length, tolerance to combine keys.
		/// </summary>
		MTime KeySnapTolerance { set; }

		/// <summary>
		/// Sync all keys into one?
		/// </summary>
		bool SyncKeyframes { set; }

		/// <summary>
		/// The vector of actions to DoCrop. need it in the constructor!
		/// </summary>
		List<DealCropParam> Params { set; }
	}
}
