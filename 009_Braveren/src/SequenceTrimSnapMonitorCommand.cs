/*
 * Carries a time for snapping the trim monitor in a sequence. The command is initialized once the
 * time is set, and OnCanDoEditSequence checks only that. OnDoEditSequence writes a trace of the
 * time when that debug level is active and then returns false in every case.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class SequenceTrimSnapMonitorCommand : BaseSequenceCommand, ISequenceTrimSnapMonitorCommand
{
				private MTime? _time;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"TrimSnapMonitor in Sequence\"";

				public override string Description => "\"TrimSnapMonitor in Sequence\"";
				public override Type GetPublicType()
				{
								return typeof(ISequenceTrimSnapMonitorCommand);
				}

				public SequenceTrimSnapMonitorCommand()
				{
				}
				public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
				{
								return base.IsInitialized;
				}

				public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
				{
								// The argument array is built only inside the check, so nothing is
								// allocated when this trace level is off.
								if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
								{
												object[] args = new object[1] { _time };
												DebugLog.Trace(345u, 3u, "SequenceTrimSnapMonitorCommand::OnDoEditSequence" + " " + " Time: {0}", args);
								}
								return false;
				}
				public override bool OnIsInitialized()
				{
								return _time.HasValue;
				}

	public virtual MTime Time
	{
		set { _time = value; }
	}
}
