/*
 * Describes stepping the monitor position in a sequence, in a direction given as an int. It needs
 * no parameters to count as initialized, and OnCanDoEditSequence answers from initialization only.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class SequenceTrimNextMonitorPositionCommand : BaseSequenceCommand, ISequenceNextMonitorPositionCommand
{
				private int _direction;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"NextMonitorPosition in Sequence\"";

				public override string Description => "\"NextMonitorPosition in Sequence\"";
				public override Type GetPublicType()
				{
								return typeof(ISequenceNextMonitorPositionCommand);
				}

				public SequenceTrimNextMonitorPositionCommand()
				{
								// Defaults to 1, so a command that is never given a direction
								// keeps that value.
								_direction = 1;
				}

				public virtual bool Direction
				{
								set
								{
								}
				}

				public virtual int direction
				{
								set
								{
												_direction = value;
								}
				}
				public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
				{
								return base.IsInitialized;
				}
				public override bool OnIsInitialized()
				{
								return true;
				}
}
