/*
 * Wraps a metadata string to be written to an object. The string is set through a write-only
 * property, and the command is initialized once it is non-null. OnCanDoEditObject runs the edit
 * only in that state and returns its result.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class ObjectSetMetadataCommand : BaseObjectCommand, IObjectSetMetadataCommand
{
				private string _metaData;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Set MetaData\"";

				public override string Description => "\"Set MetaData\"";
				public override Type GetPublicType()
				{
								return typeof(IObjectSetMetadataCommand);
				}

				public ObjectSetMetadataCommand()
				{
								_metaData = null;
				}
				public virtual string Metadata
				{
								set
								{
												_metaData = value;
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
				/// <summary>
				/// Only null leaves the command uninitialized; any non-null string, whatever its
				/// length, is accepted here.
				/// </summary>
				public override bool OnIsInitialized()
				{
								return _metaData != null;
				}
}
