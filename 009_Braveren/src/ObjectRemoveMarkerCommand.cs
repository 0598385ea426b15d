/*
 * Describes removing one marker from an object by index. The index is the only parameter, and the
 * command is initialized once it has been set. OnCanDoEditObject attempts the removal only for an
 * initialized command and returns the edit's result.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class ObjectRemoveMarkerCommand : BaseObjectCommand, IObjectRemoveMarkerCommand
{
				/// <summary>
				/// Nullable so that index 0 still counts as set; only the absence of a value leaves
				/// the command uninitialized.
				/// </summary>
				private uint? _index;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Remove Marker\"";

				public override string Description => "\"Remove Marker\"";
				public override Type GetPublicType()
				{
								return typeof(IObjectRemoveMarkerCommand);
				}

				public ObjectRemoveMarkerCommand()
				{
				}

				public virtual uint Index
				{
								set
								{
												uint? nullable = value;
												_index = nullable;
								}
				}
				public override unsafe bool OnCanDoEditObject(HookHandle* cObject)
				{
								bool ready;
								if (base.IsInitialized && OnDoEditObject(cObject))
								{
												ready = true;
								}
								else
								{
												ready = false;
								}
								return ready;
				}
				public override bool OnIsInitialized()
				{
								return _index.HasValue;
				}
}
