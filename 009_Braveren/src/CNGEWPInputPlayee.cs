using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Braveren.TaltaNia;
using Braveren.AppFramework;

internal class CNGEWPInputPlayee : CNGSequencePlayee
{
	/// <summary>
	/// A playee of an input clip of an EWP object, in a document of its own around the clip, which
	/// the playee closes when it is disposed.
	/// </summary>
	public CNGEWPInputPlayee(ID ewpID, ID clipID)
	{
		uint docId = DocumentManager.Instance().NewObjectIDDocument(clipID);
		if (docId != 0)
		{
			SetId(new NGID(docId));
		}
	}

	/// <summary>
	/// Closes the document only when the id is valid, then always resets it, so a second call does
	/// nothing.
	/// </summary>
	private void ReleaseDocument()
	{
		if (!_id.IsInvalid())
		{
			DocumentManager.Instance().CloseDocument(_id.DocId);
		}
		_id = NGID.InvalidId;
	}

	/// <summary>
	/// Lets the dispose path observe corrupted-state exceptions from the native close, so the base
	/// dispose in finally still runs.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				//Close EWP doc
				ReleaseDocument();


			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}


	}
}
