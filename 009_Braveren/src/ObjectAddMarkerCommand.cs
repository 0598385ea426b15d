/*
 * Holds the parameters for adding a marker to an object: a position, a duration and an optional
 * property string, each set through a write-only property. The command counts as initialized once
 * position and duration are both set, and OnCanDoEditObject attempts the edit only when that
 * holds.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class ObjectAddMarkerCommand : BaseObjectCommand, IObjectAddMarkerCommand
{
				/// <summary>
				/// Nullable so HasValue records whether the setter was ever called; OnIsInitialized
				/// reads only these two fields, so the property string is optional.
				/// </summary>
				private MTime? _position;
				private MTime? _duration;
				private string _property;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Add Marker\"";

				public override string Description => "\"Add Marker\"";

				public override Type GetPublicType()
				{
								return typeof(IObjectAddMarkerCommand);
				}

				public ObjectAddMarkerCommand()
				{
								_property = null;
				}
				public virtual MTime Position
				{
								set
								{
												MTime? nullable = value;
												_position = nullable;
								}
				}

				public virtual MTime Duration
				{
								set
								{
												MTime? nullable = value;
												_duration = nullable;
								}
				}

				public virtual string Property
				{
								set
								{
												_property = value;
								}
				}
				/// <summary>
				/// The &amp;&amp; short-circuits, so OnDoEditObject runs only for an initialized
				/// command, and its result becomes the answer.
				/// </summary>
				public override unsafe bool OnCanDoEditObject(HookHandle* cObject)
				{
								if (base.IsInitialized && OnDoEditObject(cObject))
								{
												return true;
								}
								return false;
				}
				public override bool OnIsInitialized()
				{
								if (_position.HasValue && _duration.HasValue)
								{
												return true;
								}
								return false;
				}
}
