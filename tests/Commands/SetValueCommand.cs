/*
 * Implements the test command on CCommand. The command counts as initialised, and can run, once
 * Value is set. Do saves the static Document and writes the value, Undo writes back the saved
 * value, and Redo writes the value again. An uninitialised Do writes nothing, and QuerySuccess
 * reports the result of the last Do.
 */
using System;
using Braveren.AppFramework;

namespace Tests.Commands
{
    /// <summary>
    /// A command in the form the program's commands take: serializable, known by its public
    /// interface, its success flag not serialized. It edits the static Document.
    /// </summary>
    [Serializable]
    public class SetValueCommand : CCommand, ISetValueCommand
    {
        public static int Document;

        /// <summary>
        /// Null until Value is set; IsInitialized, and through it CanDo, checks this.
        /// </summary>
        int? _value;
        /// <summary>
        /// The Document value from before Do. It stays 0 if Do has not run, which is what an undo
        /// of a command that was never done writes back.
        /// </summary>
        int _old;
        /// <summary>
        /// NonSerialized, so a copy made by serializing starts with false.
        /// </summary>
        [NonSerialized]
        bool _success;

        public int Value { set { _value = value; } }

        public override string Name { get { return "Set Value"; } }
        public override Type GetPublicType() { return typeof(ISetValueCommand); }
        public override CommandContext TargetContext { get { return CommandContext.Empty; } }
        public override CommandContext OperationContext { get { return CommandContext.Empty; } }
        public override bool ProvidesProgress { get { return false; } }
        public override bool IsInitialized { get { return _value.HasValue; } }
        public override bool QuerySuccess() { return _success; }
        public override bool CanDo() { return IsInitialized; }

        public override void Do()
        {
            _success = IsInitialized;
            if (_success)
            {
                _old = Document;
                Document = _value.Value;
            }
        }

        public override bool Undo()
        {
            Document = _old;
            return true;
        }

        public override bool Redo()
        {
            // Reads _value directly, so calling it when Value was never set throws
            // InvalidOperationException from the nullable.
            Document = _value.Value;
            return true;
        }
    }
}
