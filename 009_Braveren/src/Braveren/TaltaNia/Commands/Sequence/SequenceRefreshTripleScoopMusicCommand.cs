/*
 * A refresh command with no parameters. It stores nothing, is never a sub-command and always
 * reports itself initialized. Its edit check hands back the inherited IsInitialized and leaves the
 * sequence pointer untouched.
 */
#region Using directives
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
#endregion

namespace Braveren.TaltaNia.Commands.Sequence
{
    [Serializable]
    class SequenceRefreshTripleScoopMusicCommand : BaseSequenceCommand, ISequenceRefreshTripleScoopMusicCommand 
    {
        #region BaseCommand overrides

        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            get { return false; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get
            {
                return "\"Refresh TripleScoopMusic\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Refresh TripleScoopMusic\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceRefreshTripleScoopMusicCommand);
        }
        #endregion

        public SequenceRefreshTripleScoopMusicCommand()
        {
        }

        #region BaseCommand overrides

        public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
        {
            // The sequence is not consulted, so the result is whatever the inherited IsInitialized
            // reports.
            return IsInitialized;
        }

        public override bool OnIsInitialized()
        {
            // Nothing needs to be set first, so a freshly built command already passes.
            return true;
        }
        #endregion

    }
}
