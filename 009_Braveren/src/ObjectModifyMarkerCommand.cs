/*
 * Carries an edit to one existing marker of an object, picked by index, with an optional new
 * position, duration and property. Each value is stored through a write-only setter into a
 * nullable field, so a value that was never set can be told apart from a default one.
 * OnCanDoEditObject attempts the edit only after the command is initialized.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;

using vfcore;

[Serializable]
internal class ObjectModifyMarkerCommand : BaseObjectCommand, IObjectModifyMarkerCommand
{
				/// <summary>
				/// Required: without an index OnIsInitialized returns false whatever else is set.
				/// </summary>
				private uint? _index;
				private MTime? _newPosition;
				private MTime? _newDuration;
				private string _newProperty;

				public override bool ProvidesProgress => false;

				public override bool SubCommand => false;

				public override bool ProtectDocumentVesion => false;

				public override string Name => "\"Move Marker\"";

				public override string Description => "\"Move Marker\"";
				public override Type GetPublicType()
				{
								return typeof(IObjectModifyMarkerCommand);
				}

				public ObjectModifyMarkerCommand()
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

				public virtual MTime NewPosition
				{
								set
								{
												MTime? nullable = value;
												_newPosition = nullable;
								}
				}

				public virtual MTime NewDuration
				{
								set
								{
												MTime? nullable = value;
												_newDuration = nullable;
								}
				}

				public virtual string NewProperty
				{
								set
								{
												_newProperty = value;
								}
				}
				public override unsafe bool OnCanDoEditObject(HookHandle* cObject)
				{
								bool result;
								if (base.IsInitialized && OnDoEditObject(cObject))
								{
												result = true;
								}
								else
								{
												result = false;
								}

								return result;
				}

				/// <summary>
				/// Needs the index plus at least one change. For example, index 2 with only
				/// NewProperty set passes both empty MTime checks and returns true because the
				/// property is non-null. Index 2 with nothing else set returns false.
				/// </summary>
				public override bool OnIsInitialized()
				{
								bool result;
								if (_index.HasValue)
								{
												MTime? nullable = _newPosition;

												if (!nullable.HasValue)
												{
																nullable = _newDuration;

																if (!nullable.HasValue)
																{
																				result = (_newProperty != null);
																}
																else
																{
																				result = true;
																}
												}
												else
												{
																result = true;
												}
								}
								else
								{
												result = false;
								}

								return result;
				}
}
