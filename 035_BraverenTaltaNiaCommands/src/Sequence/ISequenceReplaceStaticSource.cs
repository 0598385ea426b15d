using System;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Replaces the selected static source with a specified another source
	/// </summary>
	public interface ISequenceReplaceStaticSource : ISequenceStaticSourceBase, ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Set the ID value of the new source to replace the old one.
		/// </summary>
		Guid ID { get; set; }

		/// <summary>
		/// The data of the new source.
		/// </summary>
		string Data { set; }
	}
}
