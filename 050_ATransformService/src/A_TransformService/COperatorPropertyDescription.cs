namespace A_TransformService {
/// <summary>
/// Holds a caption and a detail list exactly as passed in.
/// </summary>
public class COperatorPropertyDescription : Braveren.TaltaNia.IOperatorPropertyDescription, System.IDisposable
{
	protected string _caption;

	public virtual string Caption
	{
		get
		{
			return _caption;
		}
	}

	protected System.Collections.Generic.IList<string> _details;

	public virtual System.Collections.Generic.IList<string> Details
	{
		get
		{
			return _details;
		}
	}

	public COperatorPropertyDescription( string caption, System.Collections.Generic.IList<string> details )
	{
		_caption = caption;
		// The caller's list instance itself is kept, so later changes to it show through Details.
		// Null caption or details are accepted and returned as they are.
		_details = details;
	}

	#region IDisposable members
	/// <summary>
	/// This disposes this object
	/// </summary>
	/// <param name="disposing">
	/// If this method is being called through normal code then this parameter is true.
	/// If this method is being called from the desrtuctor then this parameter is false.
	/// </param>
	protected virtual void Dispose( bool disposing )
	{
		if (disposing)
		{
			// Dispose managed resources here since this is called by normal code
		}
		else
		{
			return;
		}
	}
	/// <summary>
	/// This function is called to release any resources this object may be holding
	/// </summary>
	public void Dispose()
	{
		// Clean up any resources being held
		Dispose( true );

		// Suppress finalize since all resources have been released
		System.GC.SuppressFinalize( this );
	}
	#endregion
}
}
