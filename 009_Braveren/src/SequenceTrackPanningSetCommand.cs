/*
 * Collects the values for one panning key. The track and object indexes are stored in fields
 * inherited from the base panning command, while the pan values live here. Each setter fills a
 * nullable field so OnIsInitialized can tell which values were given.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using System;

[Serializable]
internal class SequenceTrackPanningSetCommand : BaseSequenceTrackPanningCommand, ISequenceTrackPanningSetCommand
{
				private double? _Angle;
				private double? _XPos;
				private double? _YPos;
				private double? _Spread;
				private double? _Center;
				private double? _LFE;
				private bool? _LFEonly;
				/// <summary>
				/// Focus is an alternative to the full set of pan values, not an addition to it.
				/// </summary>
				private uint? _Focus;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Set panning key\"";

				public override string Description => "\"Set panning key\"";

				public override Type GetPublicType()
				{
								return typeof(ISequenceTrackPanningSetCommand);
				}

				/// <summary>
				/// Because &amp;&amp; binds tighter than ||, this reads as the base check AND (all
				/// seven pan values set OR Focus set). For example, Focus alone with the base check
				/// passing returns true. Angle through LFE without LFEonly and without Focus
				/// returns false.
				/// </summary>
				public override bool OnIsInitialized()
				{
								return base.OnIsInitialized() && (_Angle.HasValue && _XPos.HasValue && _YPos.HasValue && _Spread.HasValue && _Center.HasValue && _LFE.HasValue && _LFEonly.HasValue || _Focus.HasValue);
				}

				public virtual double Angle
				{
								set
								{
												double? nullable = value;
												_Angle = nullable;
								}
				}

				public virtual double XPos
				{
								set
								{
												double? nullable = value;
												_XPos = nullable;
								}
				}

				public virtual double YPos
				{
								set
								{
												double? nullable = value;
												_YPos = nullable;
								}
				}

				public virtual double Spread
				{
								set
								{
												double? nullable = value;
												_Spread = nullable;
								}
				}

				public virtual double Center
				{
								set
								{
												double? nullable = value;
												_Center = nullable;
								}
				}

				public virtual double LFE
				{
								set
								{
												double? nullable = value;
												_LFE = nullable;
								}
				}

				public virtual bool LFEonly
				{
								set
								{
												bool? nullable = value;
												_LFEonly = nullable;
								}
				}

				public virtual uint Focus
				{
								set
								{
												uint? nullable = value;
												_Focus = nullable;
								}
				}

	/// <summary>
	/// These write _trackIndex and _objIndex, which are declared in the base class rather than
	/// here.
	/// </summary>
	public virtual UInt32 TrackIndex
	{
		set { _trackIndex = value; }
	}

	public virtual UInt32 ObjectIndex
	{
		set { _objIndex = value; }
	}
}
