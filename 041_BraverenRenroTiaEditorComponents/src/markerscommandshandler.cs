/*
 * Moves marker data between an object snapshot and a MarkerList, and turns add, modify and delete
 * edits into registry commands run through a command sequence. Marker text is kept as one
 * Properties XML element whose Title, Comment and Color attributes are written by AddMarker and
 * ModifyMarker and read back by UpdateList. Each edit builds its command, targets the snapshot's
 * object, and runs it only when CanDo succeeds and the sequence grants a lock; otherwise it
 * returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using AF = Braveren.AppFramework;
using Api = Braveren.RenroTia.Api;
using PS = Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class MarkersCommandsHandler
	{
		public static void UpdateList (PS.IObjectSnapshot obj_snap, MarkerList markers_list)
		{
			UInt32 numberOfMarkers = obj_snap.GetNumberOfMarkers();

			List<MarkersListItem> markers = new List<MarkersListItem>();

			// The loop bound is widened to long so the unsigned count and the int index compare
			// cleanly; with zero markers UpdateMarkers still gets an empty list.
			for(int i = 0; i < (long)numberOfMarkers; i++)
			{
				PS.MTime position = obj_snap.GetMarkerPosition((UInt32)i);
				PS.MTime duration = obj_snap.GetMarkerDuration((UInt32)i);

				string properties = obj_snap.GetMarkerProperty((UInt32)i, "Properties");

				string title = "";
                string comment = "";
                string colorIdx = "0";
                if (properties != null)
				{
					using (XmlReader reader = XmlReader.Create(new StringReader(properties)))
					{
                        // Read moves to the first node, the Properties element, so the indexers
                        // below read its attributes.
                        if (reader.Read())
						{
							// Titles are stored name-encoded, so "My Clip" is stored as
							// My_x0020_Clip and decoded back here; the comment needs no decoding
							// because the reader unescapes entities.
							title = XmlConvert.DecodeName(reader["Title"]);
							comment = reader["Comment"];
                            colorIdx = reader["Color"];
						}
					}
				}

                markers.Add(new MarkersListItem(markers_list, title, position, duration, comment, int.Parse(colorIdx), 0, 0, null));
			}

			markers_list.UpdateMarkers(markers);
		}

		public static void ModifyMarker(AF.ICommandSequence cmd_seq, PS.IObjectSnapshot obj_snap, Api.IMarkersListItem markerItem, string newTitle, PS.MTime newPosition, PS.MTime newDuration, string newComment, int newColorIdx, bool bCommit)
		{
			AF.ICommandRegistry api_cmd_reg = AF.PublicInterface.Get<AF.ICommandRegistry>();
			if (api_cmd_reg == null)
				return;

			PS.Commands.IObjectModifyMarkerCommand move = api_cmd_reg.CreateCommand<PS.Commands.IObjectModifyMarkerCommand>();
			move.Index = (uint)markerItem.ItemIndex;
			move.NewPosition = newPosition;
			move.NewDuration = newDuration;

			// Position and duration are always sent, but the properties string only when title,
			// comment or color changed.
			if (markerItem.Comment != newComment || markerItem.Title != newTitle || markerItem.MarkerColor != newColorIdx)
			{
                move.NewProperty = "<Properties Comment=\"" + SecurityElement.Escape(newComment) + "\"" + " Title=\"" + XmlConvert.EncodeLocalName(newTitle) + "\" Color=\"" + newColorIdx.ToString() + "\"></Properties>";
			}

			// With bCommit false the command goes out flagged Simulate.
			move.Simulate = !bCommit;
			move.SetObject(obj_snap.ObjectId);

			if (move.CanDo() && cmd_seq.TryLockContext(move, 0))
				cmd_seq.Execute(move);
		}

        public static void AddMarker(AF.ICommandSequence cmd_seq, PS.IObjectSnapshot obj_snap, string title, PS.MTime position, PS.MTime duration, int color_idx)
		{
			if (obj_snap != null)
			{
                AF.ICommandRegistry api_cmd_reg = AF.PublicInterface.Get<AF.ICommandRegistry>();
                if (api_cmd_reg == null)
                    return;

				PS.Commands.IObjectAddMarkerCommand move = api_cmd_reg.CreateCommand<PS.Commands.IObjectAddMarkerCommand>();
				move.Position = position;
				move.Duration = duration;
				move.Property = "<Properties Comment=\"\" Title=\"" + XmlConvert.EncodeLocalName(title) + "\" Color=\"" + color_idx.ToString() + "\"></Properties>";
				move.SetObject(obj_snap.ObjectId);

				if (move.CanDo() && cmd_seq.TryLockContext(move, 0))
					cmd_seq.Execute(move);
			}
		}

		public static void DeleteMarker (AF.ICommandSequence cmd_seq, PS.IObjectSnapshot obj_snap, int Index)
		{
			AF.ICommandRegistry api_cmd_reg = AF.PublicInterface.Get<AF.ICommandRegistry>();
			if (api_cmd_reg == null)
				return;

			PS.Commands.IObjectRemoveMarkerCommand remove = api_cmd_reg.CreateCommand<PS.Commands.IObjectRemoveMarkerCommand>();
			if (remove == null)
				return;

			remove.Index = (uint)Index;
			remove.SetObject(obj_snap.ObjectId);

			if (remove.CanDo() && cmd_seq.TryLockContext(remove, 0))
				cmd_seq.Execute(remove);
		}
	}
}
