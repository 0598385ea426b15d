using System;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Provide access to get static source for other commands.
	/// </summary>
	public interface IStaticSourceHelper : Braveren.AppFramework.IPublicInterface
	{
		/// <summary>
		/// Returns the stored bytes of the static source with this ID.
		/// </summary>
		byte[] GetStaticSource(Guid id);
	}
}
