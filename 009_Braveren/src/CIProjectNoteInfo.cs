/*
 * Holds one project note: an id, a done flag and detail text, set by the constructor and
 * changeable through properties that read and write the same private fields without checks.
 */
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public class CIProjectNoteInfo : IProjectNoteInfo
{
	/// <summary>
	/// The done flag crosses to native code as a single byte (UnmanagedType.U1) here and in the
	/// property's getter and setter.
	/// </summary>
	public CIProjectNoteInfo(uint projectNoteID, [MarshalAs (UnmanagedType.U1)] bool projectNoteIsDone, string projectNoteDetail)
	{
		_projectNoteID = projectNoteID;
		_projectNoteIsDone = projectNoteIsDone;
		_projectNoteDetail = projectNoteDetail;
	}

    public virtual uint ProjectNoteID
    {
        get { return _projectNoteID; }
        set { _projectNoteID = value; }
    }

    public virtual bool ProjectNoteIsDone
    {
	    [return: MarshalAs (UnmanagedType.U1)]
        get { return _projectNoteIsDone; }
	    [param: MarshalAs (UnmanagedType.U1)]
        set { _projectNoteIsDone = value; }
    }

    public virtual string ProjectNoteDetail
    {
        get { return _projectNoteDetail; }
        set { _projectNoteDetail = value; }
    }

	private		uint			_projectNoteID;
	private		bool			_projectNoteIsDone;
	private		string			_projectNoteDetail;
};
