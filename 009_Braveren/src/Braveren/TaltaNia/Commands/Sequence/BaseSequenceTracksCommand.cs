/*
 * Gives track commands a settable SubCommand flag that starts false. Only the setter lives here;
 * the delete and modify commands report the flag through their own getters.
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
    abstract class BaseSequenceTracksCommand : BaseSequenceCommand 
    {
        protected bool _IsSub;

        public BaseSequenceTracksCommand()
        {
            _IsSub = false;
        }

        public override bool SubCommand
        {
            set { _IsSub = value; }
        }

    }
}
