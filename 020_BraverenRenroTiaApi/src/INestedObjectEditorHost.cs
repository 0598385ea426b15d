using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
	/// <summary>
	/// Interface implemented by parent editors and used by child editors to integrate with the
	/// save/save as/new title chain.
	/// </summary>
	public interface INestedObjectEditorHost
	{
		/// <summary>
		/// The "hint" to show in save dialogs indicating where the object is saved.
		/// </summary>
		string HostName { get; }

		/// <summary>
		/// Called by the child editor when the "edit" button is clicked to
		/// edit a parent's nested object.
		/// </summary>
		/// <returns>false if the child editor found problems that should prevent the child
		/// editor from closing.</returns>
		bool OpenObjectEditor(object objData, string hint);

		/// <summary>
		/// Called by the child editor to determine a suggested duration for new objects.
		/// </summary>
		MTime GetSuggestedDuration();

		/// <summary>
		/// Called by the child editor to insert the specified new title into the modal
		/// host editor.
		/// </summary>
		/// <returns>false if something prevents the new object from actually being carried
		/// back into the parent.</returns>
		bool InsertNewObject(object objData);
	}
}
