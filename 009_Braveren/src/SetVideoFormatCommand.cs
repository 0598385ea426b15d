/*
 * Carries a video format to apply to an object, with optional track and clip indexes and two
 * flags. Only the video format decides initialization, and IsSubCommand feeds the SubCommand
 * override directly. OnCanDoEditObject calls OnDoEditObject without first checking initialization.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using System;

using vfcore;

[Serializable]
internal class SetVideoFormatCommand : BaseObjectCommand, ISetVideoFormatCommand
{
				/// <summary>
				/// Nullable so OnIsInitialized can tell whether the format was supplied.
				/// </summary>
				private VideoFormat? _videoFormat;
				private uint _trackIndex;
				private uint _clipIndex;
				private bool _isSetApply;
				private bool _isSub;

				public override bool ProvidesProgress => false;

				/// <summary>
				/// Reports whatever IsSubCommand last stored, which is false by default.
				/// </summary>
				public override bool SubCommand => _isSub;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Set Video Format\"";

				public override string Description => "\"Set Video Format\"";

				public override Type GetPublicType()
				{
								return typeof(ISetVideoFormatCommand);
				}

				public SetVideoFormatCommand()
				{
								// Using uint.MaxValue rather than 0 keeps an index that was never
								// set apart from the first index.
								_trackIndex = uint.MaxValue;
								_clipIndex = uint.MaxValue;
				}
				public virtual uint TrackIndex
				{
								set
								{
												_trackIndex = value;
								}
				}

				public virtual uint ClipIndex
				{
								set
								{
												_clipIndex = value;
								}
				}

				public virtual bool IsSetApply
				{
								set
								{
												_isSetApply = value;
								}
				}

				public virtual bool IsSubCommand
				{
								set
								{
												_isSub = value;
								}
				}
				public override unsafe bool OnCanDoEditObject(HookHandle* cObject)
				{
								return OnDoEditObject(cObject);
				}
				public override bool OnIsInitialized()
				{
								return _videoFormat.HasValue;
				}

	public virtual VideoFormat VideoFormat
	{
		set { _videoFormat = value; }
	}
}
