using System;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Inserts a specified filter onto the currently selected clip.
	/// </summary>
	public interface IStorylineAddFilterCommand : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// The Storyline column whose clip gets the filter.
		/// </summary>
		uint InsertGridIndex { set; }
		bool bRippleSelection { set; }
		/// <summary>
		/// A filter can be given by operator and preset, or by an effect composition GUID.
		/// </summary>
		void AddInsertInfo(OperatorId operatorId, int presetId);
		void AddInsertInfo(Guid dbEffectCompositionGuid);
	}
}
