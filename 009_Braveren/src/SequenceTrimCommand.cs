/*
 * Holds the parameters of a trim in a sequence: trim time, focus, position and type, a track
 * index, fade, snap frames and several flags. Only the trim time is required for initialization.
 * OnCanDoEditSequence answers from base.IsInitialized alone, without attempting the edit.
 * CalculateCRC folds every parameter into a running checksum, so two commands with the same
 * settings produce the same value.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;

using vfcore;

[Serializable]
internal class SequenceTrimCommand : BaseSequenceCommand, ISequenceTrimCommand
{
				private MTime? _trimTime;
				private MTime? _trimFocus;
				private bool? _bFade;
				private uint? _trackIndex;
				private TrimType? _trimType;
				private TrimPosition? _trimPosition;
				/// <summary>
				/// Non-nullable fields have no unset state; the constructor gives _snapFrames 0 and
				/// _needRemovePAZKeyframe false.
				/// </summary>
				private int _snapFrames;
				private bool _bAdjustTran;
				private bool _bOverlap;
				private bool _needRemovePAZKeyframe;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Trim in Sequence\"";

				public override string Description => "\"Trim in Sequence\"";
				public override Type GetPublicType()
				{
								return typeof(ISequenceTrimCommand);
				}

				public SequenceTrimCommand()
				{
								_snapFrames = 0;
								_needRemovePAZKeyframe = false;
				}

				public virtual bool bFade
				{
								set
								{
												bool? nullable = value;
												_bFade = nullable;
								}
				}

				public virtual bool bAdjustTran
				{
								set
								{
												_bAdjustTran = value;
								}
				}

				public virtual bool bOverlap
				{
								set
								{
												_bOverlap = value;
								}
				}

				public virtual int SnapFrames
				{
								set
								{
												_snapFrames = value;
								}
				}

				public virtual bool NeedRemovePAZKeyframe
				{
								set
								{
												_needRemovePAZKeyframe = value;
								}
				}
				public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
				{
								return base.IsInitialized;
				}
				/// <summary>
				/// Only the trim time matters here; every other parameter is optional for
				/// initialization.
				/// </summary>
				public override bool OnIsInitialized()
				{
								return _trimTime.HasValue;
				}

				/// <summary>
				/// Starts from the base checksum, then chains each field's hash through
				/// Module1.mfj, with every call taking the previous result, so changing the order
				/// changes the checksum. Unset nullable fields contribute the hash of their
				/// default: an unset track index hashes the same as index 0, and an unset fade the
				/// same as false.
				/// </summary>
				public override bool CalculateCRC(ref uint crc)
				{
								base.CalculateCRC(ref crc);
								MTime trimTime = _trimTime.GetValueOrDefault();
								uint mj = Module1.mfj((uint)trimTime.GetHashCode(), crc);
								crc = mj;
								TrimPosition trimPosition = _trimPosition.GetValueOrDefault();
								mj = Module1.mfj((uint)trimPosition.GetHashCode(), mj);
								crc = mj;
								TrimType trimType = _trimType.GetValueOrDefault();
								crc = Module1.mfj((uint)trimType.GetHashCode(), mj);
								MTime trimFocus = _trimFocus.GetValueOrDefault();
								crc = Module1.mfj((uint)trimFocus.GetHashCode(), crc);
								uint trackIndex = _trackIndex.GetValueOrDefault();
								crc = Module1.mfj((uint)trackIndex.GetHashCode(), crc);
								bool fade = _bFade.GetValueOrDefault();
								mj = Module1.mfj((uint)fade.GetHashCode(), crc);
								crc = mj;
								int snapFrames = _snapFrames;
								mj = Module1.mfj((uint)snapFrames.GetHashCode(), mj);
								crc = mj;
								bool bAdjustTran = _bAdjustTran;
								mj = Module1.mfj((uint)bAdjustTran.GetHashCode(), mj);
								crc = mj;
								bool bOverlap = _bOverlap;
								mj = Module1.mfj((uint)bOverlap.GetHashCode(), mj);
								crc = mj;
								bool needRemovePAZKeyframe = _needRemovePAZKeyframe;
								crc = Module1.mfj((uint)needRemovePAZKeyframe.GetHashCode(), mj);
								// GC.KeepAlive keeps this instance reachable until after the last
								// field read.
								GC.KeepAlive(this);
								return true;
				}

	public virtual uint TrackIndex
	{
		set { _trackIndex = value; }
	}

	public virtual MTime TrimFocus
	{
		set { _trimFocus = value; }
	}

	public virtual TrimPosition TrimPosition
	{
		set { _trimPosition = value; }
	}

	public virtual MTime TrimTime
	{
		set { _trimTime = value; }
	}

	public virtual TrimType TrimType
	{
		set { _trimType = value; }
	}
}
