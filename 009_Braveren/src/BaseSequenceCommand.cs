/*
 * Abstract base for commands that edit a sequence. SetSequence picks the target by ID and
 * SetEditMode records how to edit. The edit hooks cast the native target to a SequenceHandle
 * pointer and pass it through OnCanDoEditSequence and OnDoEditSequence, whose default hands the
 * command to NativeEdit.Apply. IsInitialized combines the base readiness with each subclass's
 * OnIsInitialized.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using vfcore;

[Serializable]
internal abstract partial class BaseSequenceCommand:
    global::BaseSingleObjectCommand,
    Braveren.TaltaNia.Commands.Sequence.ISequenceEditCommand
{
    /// <summary>
    /// Starts as None from the constructor, and because SetEditMode refuses None, it cannot return
    /// to None once set.
    /// </summary>
    private Braveren.TaltaNia.SequenceEditMode _editMode;
    
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetSequence(Braveren.TaltaNia.ID seqID)
    {
        // An invalid ID is rejected, leaves TargetObjectId unchanged and returns false.
        if (seqID.IsInvalid())
            return false;
        TargetObjectId = seqID as NGID;
        return true;
    }
    
    public virtual void SetEditMode(Braveren.TaltaNia.SequenceEditMode editMode)
    {
        if (editMode == SequenceEditMode.None)
        {
            throw new ArgumentException("EditMode cannot be 'None'");
        }
        _editMode = editMode;
    }
    
    public override CommandContext TargetContext
    {
        get { return CommandContext.Empty; }
    }
    
    public override CommandContext OperationContext
    {
        get { return CommandContext.Empty; }
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsSimulateAbsolute()
    {
        return true;
    }
    
    public BaseSequenceCommand()
    {
        _editMode = SequenceEditMode.None;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CalculateCRC(ref uint crc)
    {
        base.CalculateCRC(ref crc);
        // The edit mode is hashed as its integer value.
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(((int)_editMode).GetHashCode(), crc);
        return false;
    }

    protected Braveren.TaltaNia.SequenceEditMode GetEditMode() { return _editMode; }

    /// <summary>
    /// The default check returns whatever OnDoEditSequence returns, so it follows the same path as
    /// the edit itself.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnCanDoEditSequence(SequenceHandle* iSequence) { return OnDoEditSequence(iSequence); }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnDoEditSequence(SequenceHandle* iSequence) { return NativeEdit.Apply(this, iSequence); }
    // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditSequence((SequenceHandle*)cpTarget) ? cpTarget : null; }
    /// <summary>
    /// A false result from the sequence hook becomes a null pointer for the caller, and success
    /// passes the same target pointer back.
    /// </summary>
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditSequence((SequenceHandle*)cpTarget) ? cpTarget : null; }
    
    [return: MarshalAs(UnmanagedType.U1)]
    // A subclass without mandatory parameters of its own is ready once its sequence is set.
    public virtual bool OnIsInitialized( ) { return true; }

    /// <summary>
    /// Ready only when the target sequence is set and the subclass's own check passes.
    /// </summary>
    public override bool IsInitialized
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return base.IsInitialized && OnIsInitialized(); }
    }
}
