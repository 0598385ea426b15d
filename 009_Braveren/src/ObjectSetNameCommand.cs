/*
 * Carries a new name for an object, set through the write-only ObjectName property. The command
 * becomes initialized when that name is non-null, and OnCanDoEditObject attempts the rename only
 * afterwards, passing on OnDoEditObject's result.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class ObjectSetNameCommand : BaseObjectCommand, IObjectSetNameCommand
{
				/// <summary>
				/// The constructor sets this to null, which keeps OnIsInitialized false until
				/// ObjectName is assigned.
				/// </summary>
				private string _name;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Set Clip Name\"";

				public override string Description => "\"Set Clip Name\"";
				public override Type GetPublicType()
				{
								return typeof(IObjectSetNameCommand);
				}

				public ObjectSetNameCommand()
				{
								_name = null;
				}

				public virtual string ObjectName
				{
								set
								{
												_name = value;
								}
				}
				/// <summary>
				/// Because of the short-circuit &amp;&amp;, no edit is attempted on an
				/// uninitialized command.
				/// </summary>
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
								return _name != null;
				}
}
