/*
 * Gathers the parameters of a panning change for one clip, addressed by track and object index at
 * a time position. All values arrive through write-only setters. Most land in nullable fields so
 * OnIsInitialized can tell which were supplied, while Position and SnapRange use MTime.Unassigned
 * for the same purpose. OnIsInitialized accepts two shapes of input, a focus value alone or a set
 * of coordinates, and OnCanDoEditSequence simply forwards to OnDoEditSequence.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class SequenceTrackPanKnobCommand : BaseSequenceCommand, ISequenceTrackPanKnobCommand
{
				private uint? _trackIndex;
				private uint? _objIndex;
				private MTime _Position;
				private MTime _SnapRange;
				private double? _Angle;
				private double? _XPos;
				private double? _YPos;
				private double? _Spread;
				private double? _Center;
				private double? _LFE;
				private bool? _LFEonly;
				private uint? _Focus;
				/// <summary>
				/// Plain bools default to false and have no unset state. bBalance changes which
				/// coordinates OnIsInitialized demands.
				/// </summary>
				private bool _bBalance;
				private bool _bForceKeyframe;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Modify the panning of a clip\"";

				public override string Description => "\"Modify the panning of a clip\"";
				public override Type GetPublicType()
				{
								return typeof(ISequenceTrackPanKnobCommand);
				}

				/// <summary>
				/// MTime.Unassigned is the not-yet-set state that OnIsInitialized checks through
				/// IsAssigned.
				/// </summary>
				public SequenceTrackPanKnobCommand()
				{
								_Position = MTime.Unassigned;
								_SnapRange = MTime.Unassigned;
								_bBalance = false;
								_bForceKeyframe = false;
				}

				public virtual MTime Position
				{
								set
								{
												_Position = value;
								}
				}

				public virtual MTime SnapRange
				{
								set
								{
												_SnapRange = value;
								}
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

				public virtual bool bBalance
				{
								set
								{
												_bBalance = value;
								}
				}

				public virtual bool bForceKeyframe
				{
								set
								{
												_bForceKeyframe = value;
								}
				}
				/// <summary>
				/// Unlike the object commands, no initialization check happens here before the edit
				/// is attempted.
				/// </summary>
				public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
				{
								return OnDoEditSequence(iSequence);
				}
				/// <summary>
				/// Position, track index and object index are always required. After that, a focus
				/// value alone suffices; otherwise SnapRange and YPos are needed, plus XPos and LFE
				/// unless bBalance is true. For example, with bBalance true, SnapRange assigned and
				/// only YPos set, the result is true. The same input with bBalance false returns
				/// false because XPos and LFE are missing.
				/// </summary>
				public override bool OnIsInitialized()
				{
								if (_Position.IsAssigned && _trackIndex.HasValue && _objIndex.HasValue)
								{
												if (_Focus.HasValue)
												{
																return true;
												}
												if (_SnapRange.IsAssigned && _YPos.HasValue)
												{
																if (!_bBalance)
																{
																				if (!_XPos.HasValue || !_LFE.HasValue)
																				{
																								return false;
																				}
																}
																return true;
												}
												return false;
								}
								return false;
				}

	public virtual uint TrackIndex
	{
		set { _trackIndex = value; }
	}

	public virtual uint ObjectIndex
	{
		set { _objIndex = value; }
	}
}
